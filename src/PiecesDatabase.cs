using System;
using UnityEngine;

public class PiecesDatabase : ScriptableObject
{
	public static int GetPieceId(PieceType type, PieceColor color)
	{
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
		throw new NotImplementedException();
	}

	public bool AreTypesDragCompatible(PieceType a, PieceType b)
	{
		throw new NotImplementedException();
	}
}
