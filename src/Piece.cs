using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TravelInfo
{
	public int time;
	public Vector3 pos;
}

public class Piece : MonoBehaviour
{
	public GameBoard gameBoard;
	public Direction direction;
	public bool hasBeenDropped;
	public List<TravelInfo> travelRoute = new List<TravelInfo>();

	public PieceType Type { get; set; }
	public PieceColor PieceColor { get; set; }
	public bool IsPartOfVictoryAnimation { get; protected set; }

	public bool Selected
	{
		set { throw new NotImplementedException(); }
	}

	public virtual void UpdateFromCellInfo(Level.CellInfo info)
	{
		throw new NotImplementedException();
	}

	public virtual void HideChildren()
	{
		throw new NotImplementedException();
	}

	public virtual void HideDuringBoardBuildup()
	{
		throw new NotImplementedException();
	}

	public virtual IEnumerator PlayParticles()
	{
		throw new NotImplementedException();
	}

	public virtual void ResetHitState()
	{
		throw new NotImplementedException();
	}

	public virtual void PlayRandomExpression()
	{
		throw new NotImplementedException();
	}

	public virtual void DoActionOnPressed()
	{
		throw new NotImplementedException();
	}

	public virtual void RemovedFromChain()
	{
		throw new NotImplementedException();
	}

	public virtual void AddedToChain(List<Hex> chain)
	{
		throw new NotImplementedException();
	}

	public virtual bool IsDraggable()
	{
		throw new NotImplementedException();
	}

	public virtual bool CompatibleWithColor(PieceColor c)
	{
		throw new NotImplementedException();
	}

	public virtual IEnumerator AnimateRemoval()
	{
		throw new NotImplementedException();
	}

	public virtual bool CanBeMovedToChainEnd()
	{
		throw new NotImplementedException();
	}

	public virtual void AnimateHitState()
	{
		throw new NotImplementedException();
	}

	public virtual void ApplyHitState()
	{
		throw new NotImplementedException();
	}

	public virtual bool CanBeRemoved(HitCause cause)
	{
		throw new NotImplementedException();
	}

	public virtual bool HasGravity()
	{
		throw new NotImplementedException();
	}

	public bool DidTravelThisIteration(int iteration)
	{
		throw new NotImplementedException();
	}

	public void AddTravel(int iteration, Vector3 pos, bool first)
	{
		throw new NotImplementedException();
	}

	public IEnumerator AnimateDropTravel2()
	{
		throw new NotImplementedException();
	}
}
