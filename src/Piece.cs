using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TravelInfo
{
	public int time;
	public Vector3 pos;
}

/// <summary>
/// A piece on the board. Plain pieces (larvae, webs, jars, presents) use this class as it is;
/// special pieces derive from it and override the virtual members.
/// </summary>
public class Piece : MonoBehaviour
{
	const float DROP_STEP_SECONDS = 0.08f;
	static readonly string[] expressions = { "blink", "smile", "look around" };

	public GameBoard gameBoard;
	public Direction direction;
	public bool hasBeenDropped;
	public List<TravelInfo> travelRoute = new List<TravelInfo>();

	/// <summary>
	/// Whether a drag chain may go through the piece.
	/// </summary>
	public bool draggable;

	/// <summary>
	/// The hit causes that land on the piece: a larva is cleared by drag chains and cascades, a web
	/// also by splash from a chain next to it.
	/// </summary>
	public List<HitCause> hitBy;

	/// <summary>
	/// Whether the piece falls into free cells below it; webs, rocks, lava pools, factories and frozen
	/// babees stay where they are.
	/// </summary>
	public bool gravity = true;

	private PieceType type;

	/// <summary>
	/// Setting the type dresses a piece taken from the pool afresh, full size after its last removal.
	/// </summary>
	public PieceType Type
	{
		get { return type; }
		set
		{
			type = value;
			transform.localScale = Vector3.one;
		}
	}

	public PieceColor PieceColor { get; set; }

	public bool IsPartOfVictoryAnimation
	{
		get { return Type.HasColor(); }
	}

	public bool Selected
	{
		set { transform.localScale = Vector3.one * (value ? 1.2f : 1f); }
	}

	// Hooks for pieces that react to these moments; a plain piece does nothing.
	public virtual void UpdateFromCellInfo(Level.CellInfo info)
	{
	}

	public virtual void ResetHitState()
	{
	}

	public virtual void DoActionOnPressed()
	{
	}

	public virtual void RemovedFromChain()
	{
	}

	public virtual void AddedToChain(List<Hex> chain)
	{
	}

	public virtual void AnimateHitState()
	{
	}

	public virtual void ApplyHitState()
	{
	}

	public virtual void HideChildren()
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Kept out of sight until the board's spawn animation scales it in.
	/// </summary>
	public virtual void HideDuringBoardBuildup()
	{
		transform.localScale = Vector3.zero;
	}

	public virtual IEnumerator PlayParticles()
	{
		Director.Effects.SpawnBlast(transform.position, gameObject.layer);
		yield break;
	}

	public virtual void PlayRandomExpression()
	{
		GetComponent<SkeletonAnimation>().AnimationName = expressions[Random.Range(0, expressions.Length)];
	}

	public virtual bool IsDraggable()
	{
		return draggable;
	}

	public virtual bool CompatibleWithColor(PieceColor c)
	{
		return c == PieceColor;
	}

	public virtual IEnumerator AnimateRemoval()
	{
		return FiberAnimation.ScaleTransform(transform, Vector3.one, Vector3.zero, null, 0.15f);
	}

	public virtual bool CanBeMovedToChainEnd()
	{
		return false;
	}

	public virtual bool CanBeRemoved(HitCause cause)
	{
		return true;
	}

	public virtual bool HasGravity()
	{
		return gravity;
	}

	public bool DidTravelThisIteration(int iteration)
	{
		return travelRoute.Count > 0 && travelRoute[travelRoute.Count - 1].time == iteration;
	}

	/// <summary>
	/// Adds a step of the drop route: in drop pass `iteration` the piece moves to `pos`. The first
	/// step of a newly spawned piece starts a fresh route.
	/// </summary>
	public void AddTravel(int iteration, Vector3 pos, bool first)
	{
		if (first)
		{
			travelRoute.Clear();
		}
		travelRoute.Add(new TravelInfo { time = iteration, pos = pos });
	}

	/// <summary>
	/// Moves along the route one step per drop pass, so pieces of the same pass fall together.
	/// </summary>
	public IEnumerator AnimateDropTravel2()
	{
		float time = 0f;
		Vector3 from = transform.localPosition;
		foreach (TravelInfo travel in travelRoute)
		{
			float start = travel.time * DROP_STEP_SECONDS;
			if (start > time)
			{
				yield return FiberHelper.Wait(start - time);
				time = start;
			}
			yield return FiberAnimation.MoveLocalTransform(transform, from, travel.pos, null, DROP_STEP_SECONDS);
			time += DROP_STEP_SECONDS;
			from = travel.pos;
		}
		hasBeenDropped = true;
	}
}
