using System;
using System.Collections;
using System.Collections.Generic;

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
		throw new NotImplementedException();
	}

	public Hex FindCellForEscape(List<Hex> boardCells, List<Slug> slugs)
	{
		throw new NotImplementedException();
	}

	public Hex FindCellToSpread(List<Hex> boardCells, List<Hex> occupied)
	{
		throw new NotImplementedException();
	}

	public void JumpTo(Hex cell, bool b1, bool b2, float delay)
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimateJumpTo(Hex cell)
	{
		throw new NotImplementedException();
	}
}
