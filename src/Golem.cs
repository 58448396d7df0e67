using System;
using System.Collections;
using System.Collections.Generic;

public class Golem : Piece
{
	public enum CreatureState
	{
		Stunned,
		Recovering,
		Active
	}

	public Hex currentCell;
	public float jumpDelay;

	public CreatureState State { get; private set; }

	public void ChangeState(CreatureState s)
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimateRecovery()
	{
		throw new NotImplementedException();
	}

	public Hex FindCellToMoveTo(List<Hex> targets, List<Golem> golems)
	{
		throw new NotImplementedException();
	}

	public void PlaySpineAnimation(string name)
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimateJumpTo(Hex cell, bool b, float delay)
	{
		throw new NotImplementedException();
	}
}
