using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A spider sits on a web and spreads webs onto larvae each turn. Hit, it escapes to a free web and
/// stays dizzy for two turns; with no web to escape to it is removed.
/// </summary>
public class WebSpider : Piece
{
	public enum SpiderState
	{
		Normal,
		Dizzy,
		DizzyEscaped
	}

	public Hex currentCell;

	public SpiderState State { get; private set; }

	public void SetState(SpiderState s)
	{
		State = s;
	}

	/// <summary>
	/// A random web cell that no spider sits on and that is not hit this turn, or null.
	/// </summary>
	public Hex FindCellForEscape(List<Hex> boardCells, List<WebSpider> spiders)
	{
		List<Hex> cells = boardCells.FindAll(c => c.piece != null && c.piece.Type == PieceType.Web && !c.hitState.hasBeenHit && !spiders.Exists(s => s.currentCell == c));
		return cells.Count > 0 ? cells[Random.Range(0, cells.Count)] : null;
	}

	public void JumpTo(Hex cell, bool escaped, bool lastWeb, float delay)
	{
		if (escaped)
		{
			SetState(SpiderState.DizzyEscaped);
		}
		FiberCtrl.Pool.Run(FiberHelper.RunSerial(FiberHelper.Wait(delay), AnimateJumpTo(cell)));
	}

	/// <summary>
	/// The spider is on the new cell at once; the jump follows.
	/// </summary>
	public IEnumerator AnimateJumpTo(Hex cell)
	{
		currentCell = cell;
		return FiberAnimation.MoveLocalTransform(transform, transform.localPosition, cell.transform.localPosition + Vector3.back * 5f);
	}
}
