using System;
using System.Collections;
using System.Collections.Generic;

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
		throw new NotImplementedException();
	}

	public Hex FindCellForEscape(List<Hex> boardCells, List<WebSpider> spiders)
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
