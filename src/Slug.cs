using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A slug sits on a trapped cell and each turn crawls onto a neighbouring larva, trapping it in goo.
/// When its cell's goo is lifted it escapes to its other goo and stays dizzy for two turns; with no
/// goo left to escape to it is removed.
/// </summary>
public class Slug : Piece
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
	/// A random other trapped cell that no slug sits on and that is not hit this turn, or null.
	/// </summary>
	public Hex FindCellForEscape(List<Hex> boardCells, List<Slug> slugs)
	{
		List<Hex> cells = boardCells.FindAll(c => c.Trapped && !c.hitState.hasBeenHit && !slugs.Exists(s => s.currentCell == c));
		return cells.Count > 0 ? cells[Random.Range(0, cells.Count)] : null;
	}

	/// <summary>
	/// A random untrapped neighbour holding a larva, not taken this turn, or null.
	/// </summary>
	public Hex FindCellToSpread(List<Hex> boardCells, List<Hex> occupied)
	{
		List<Hex> cells = currentCell.GetActiveNeighboors().FindAll(c => c.piece != null && c.piece.Type == PieceType.Normal && !c.Trapped && !occupied.Contains(c));
		return cells.Count > 0 ? cells[Random.Range(0, cells.Count)] : null;
	}

	public void JumpTo(Hex cell, bool escaped, bool lastGoo, float delay)
	{
		if (escaped)
		{
			SetState(SpiderState.DizzyEscaped);
		}
		FiberCtrl.Pool.Run(FiberHelper.RunSerial(FiberHelper.Wait(delay), AnimateJumpTo(cell)));
	}

	/// <summary>
	/// The slug is on the new cell at once; the jump follows.
	/// </summary>
	public IEnumerator AnimateJumpTo(Hex cell)
	{
		currentCell = cell;
		return FiberAnimation.MoveLocalTransform(transform, transform.localPosition, cell.transform.localPosition + Vector3.back * 5f);
	}
}
