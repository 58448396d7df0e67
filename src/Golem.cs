using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A golem stands on a lava pool. It starts stunned and wakes over two turns; awake, each turn it
/// jumps onto a larva up to two cells away and leaves a new lava pool there, or, with nowhere to go,
/// keeps its pool alive and laughs. Only a cascade removes it.
/// </summary>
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
		State = s;
	}

	public IEnumerator AnimateRecovery()
	{
		return FiberAnimation.ScaleTransform(transform, Vector3.one * 1.2f, Vector3.one, null, 0.2f);
	}

	/// <summary>
	/// A random target holding an untrapped larva that no golem stands on, or null.
	/// </summary>
	public Hex FindCellToMoveTo(List<Hex> targets, List<Golem> golems)
	{
		List<Hex> cells = targets.FindAll(c => c.piece != null && c.piece.Type == PieceType.Normal && !c.Trapped && !golems.Exists(g => g.currentCell == c));
		return cells.Count > 0 ? cells[Random.Range(0, cells.Count)] : null;
	}

	public void PlaySpineAnimation(string name)
	{
		GetComponent<SkeletonAnimation>().AnimationName = name;
	}

	public IEnumerator AnimateJumpTo(Hex cell, bool escaped, float delay)
	{
		currentCell = cell;
		yield return FiberHelper.Wait(delay);
		yield return FiberAnimation.MoveLocalTransform(transform, transform.localPosition, cell.transform.localPosition + Vector3.back * 4.9f);
	}
}
