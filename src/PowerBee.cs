using System.Collections;
using UnityEngine;

/// <summary>
/// The bees: a power bee fires its line, a queen bee (any colour) all three lines through its cell,
/// a war bee hits the cells around it.
/// </summary>
public class PowerBee : Piece
{
	private bool canBeRotated;

	/// <summary>
	/// Set by the rotator booster: a tap turns the bee to its next line.
	/// </summary>
	public bool CanBeRotated
	{
		set { canBeRotated = value; }
	}

	public override void ResetHitState()
	{
		transform.localRotation = Quaternion.Euler(0f, 0f, -direction.AngleDegrees());
	}

	public override void DoActionOnPressed()
	{
		if (canBeRotated)
		{
			direction = ((Direction)(((int)direction + 1) % 6)).EnsureUpright();
			ResetHitState();
		}
	}

	public override bool CompatibleWithColor(PieceColor c)
	{
		return Type == PieceType.QueenBee || base.CompatibleWithColor(c);
	}

	public override bool CanBeMovedToChainEnd()
	{
		return true;
	}

	/// <summary>
	/// Fires the bee from the cell: a Cascade along each of its lines to the grid's edges, timed one
	/// step per cell. A line already fired through the cell this turn is not fired again.
	/// </summary>
	public void Fire(Hex cell, HitInfo hit)
	{
		if (!hit.preview)
		{
			Director.GameEvents.Emit(GameEventType.PowerBeeCascaded, this);
		}
		if (Type == PieceType.WarBee)
		{
			foreach (Hex n in cell.GetActiveNeighboors())
			{
				n.CalculateHitState(Cascade(hit, 1));
			}
			return;
		}
		foreach (Direction line in Type == PieceType.QueenBee ? new[] { Direction.Up, Direction.UpRight, Direction.UpLeft } : new[] { direction.EnsureUpright() })
		{
			if (cell.markedDirections.Contains(line))
			{
				continue;
			}
			cell.markedDirections.Add(line);
			foreach (Direction d in new[] { line, line.Opposite() })
			{
				int step = 0;
				for (Hex n = cell.GetNeighboor(d); n != null; n = n.GetNeighboor(d))
				{
					n.markedDirections.Add(line);
					n.CalculateHitState(Cascade(hit, ++step));
				}
			}
		}
	}

	static HitInfo Cascade(HitInfo hit, int step)
	{
		return new HitInfo { cause = HitCause.Cascade, timing = hit.timing + step, preview = hit.preview };
	}

	public IEnumerator AnimateFlyout(int index, float tweenX)
	{
		Vector3 from = transform.position;
		Vector3 to = Director.Views.CurrentOrientation == UIOrientation.Portrait
			? new Vector3(from.x + index * 60f, tweenX, from.z)
			: new Vector3(tweenX, from.y + index * 60f, from.z);
		yield return FiberAnimation.Animate(0.3f, null, f => transform.position = FiberAnimation.LerpNoClamp(from, to, f));
	}

	public IEnumerator AnimateFlyin(Vector3 target)
	{
		Vector3 from = transform.position;
		yield return FiberAnimation.Animate(0.3f, null, f => transform.position = FiberAnimation.LerpNoClamp(from, target, f));
	}
}
