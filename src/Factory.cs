using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each turn a factory may make a piece of its cell's spawn list, each type with its probability, and
/// sends it to the nearest free cell.
/// </summary>
public class Factory : Piece
{
	private List<PieceType> spawnList;
	private List<float> spawnProbabilities;
	private Hex target;

	public override void UpdateFromCellInfo(Level.CellInfo info)
	{
		spawnList = info.spawnList;
		spawnProbabilities = info.spawnProbabilities;
	}

	/// <summary>
	/// Empty when the draw makes nothing or no cell is free.
	/// </summary>
	public PieceType GetPieceToSpawn(Hex cell)
	{
		target = FindFreeCell(cell);
		float r = Random.value;
		for (int i = 0; target != null && i < spawnList.Count; i++)
		{
			if (r < spawnProbabilities[i])
			{
				return spawnList[i];
			}
			r -= spawnProbabilities[i];
		}
		return PieceType.Empty;
	}

	/// <summary>
	/// The piece takes its cell at once and travels there.
	/// </summary>
	public IEnumerator AnimatePieceTravel(Piece piece)
	{
		target.piece = piece;
		return FiberAnimation.MoveLocalTransform(piece.transform, piece.transform.localPosition, target.transform.localPosition);
	}

	static Hex FindFreeCell(Hex from)
	{
		var seen = new List<Hex> { from };
		for (int i = 0; i < seen.Count; i++)
		{
			foreach (Hex n in seen[i].GetActiveNeighboors())
			{
				if (n.piece == null && !n.Trapped)
				{
					return n;
				}
				if (!seen.Contains(n))
				{
					seen.Add(n);
				}
			}
		}
		return null;
	}
}
