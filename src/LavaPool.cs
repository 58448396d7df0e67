using System.Collections;
using UnityEngine;

/// <summary>
/// The lava pool a golem leaves (PieceType.GroundCrack): it lives a few turns and fades, unless its
/// golem stays on it. A hit clears it when no golem stands on it.
/// </summary>
public class LavaPool : Piece
{
	public int life = 3;

	public int TurnsLeftToLive { get; private set; }

	public override void ResetHitState()
	{
		RefreshLife();
	}

	public override bool CanBeRemoved(HitCause cause)
	{
		Hex cell = gameBoard.FindCellWithPiece(this);
		foreach (Golem golem in gameBoard.GetComponentsInChildren<Golem>())
		{
			if (golem.currentCell == cell)
			{
				return false;
			}
		}
		return true;
	}

	public void CountDownLife()
	{
		TurnsLeftToLive--;
	}

	public void RefreshLife()
	{
		TurnsLeftToLive = life;
	}

	public IEnumerator AnimateFadeOut()
	{
		return FiberAnimation.ScaleTransform(transform, Vector3.one, Vector3.zero, null, 0.3f);
	}
}
