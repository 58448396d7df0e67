/*
 * Asset that maps piece types to prefabs and lists type pairs allowed in a drag chain, with static
 * helpers that pack a type and colour into one integer id and unpack it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PiecesDatabase : ScriptableObject
{
	[Serializable]
	public class PiecePrefab
	{
		public PieceType type;
		public GameObject prefab;
	}

	/// <summary>
	/// Two piece types that may follow each other in a drag chain, in either order.
	/// </summary>
	[Serializable]
	public class DragPair
	{
		public PieceType a;
		public PieceType b;
	}

	public List<PiecePrefab> prefabs;
	public List<DragPair> dragCompatiblePairs;

	public static int GetPieceId(PieceType type, PieceColor color)
	{
		// The colour takes the two low decimal digits: a type of value 3 with Blue (3) gives 303,
		// and GetPieceType and GetPieceColor reverse this with /100 and %100.
		return (int)type * 100 + (int)color;
	}

	public static PieceType GetPieceType(int pieceId)
	{
		return (PieceType)(pieceId / 100);
	}

	public static PieceColor GetPieceColor(int pieceId)
	{
		return (PieceColor)(pieceId % 100);
	}

	public GameObject GetPrefabForType(PieceType type)
	{
		return prefabs.Find(p => p.type == type).prefab;
	}

	public bool AreTypesDragCompatible(PieceType a, PieceType b)
	{
		// Matches only a listed pair whose a equals the first argument and whose b equals the
		// second.
		return dragCompatiblePairs.Exists(p => p.a == a && p.b == b);
	}
}
