using System;
using System.Collections.Generic;
using UnityEngine;

public struct HexCoord
{
	public int x;
	public int y;
}

public static class HexGridUtils
{
	public const float WIDTH_TO_HEIGHT = 0.8660254f;

	public static List<Vector2> GenerateHexagonGrid(float cellSize, int numX, int numY, bool center)
	{
		throw new NotImplementedException();
	}

	public static int GetNeighboor(int numX, int numY, int index, Direction dir)
	{
		throw new NotImplementedException();
	}

	public static HexCoord GetCoordFromIndex(int numY, int index)
	{
		return new HexCoord { x = index / numY, y = index % numY };
	}

	public static int GetIndexFromCoord(int numY, int x, int y)
	{
		return x * numY + y;
	}
}
