using System.Collections.Generic;
using UnityEngine;

public struct HexCoord
{
	public int x;
	public int y;
}

/// <summary>
/// The board's grid: numX columns of numY flat-topped hexagons, index = x * numY + y, y counting
/// upwards, odd columns half a cell higher.
/// </summary>
public static class HexGridUtils
{
	public const float WIDTH_TO_HEIGHT = 0.8660254f;

	public static List<Vector2> GenerateHexagonGrid(float cellSize, int numX, int numY, bool center)
	{
		float dx = cellSize * 0.75f, dy = cellSize * WIDTH_TO_HEIGHT;
		Vector2 offset = center ? new Vector2(-(numX - 1) * dx / 2f, -(numY - 0.5f) * dy / 2f) : Vector2.zero;
		var positions = new List<Vector2>();
		for (int i = 0; i < numX * numY; i++)
		{
			HexCoord c = GetCoordFromIndex(numY, i);
			positions.Add(offset + new Vector2(c.x * dx, (c.y + (c.x % 2) * 0.5f) * dy));
		}
		return positions;
	}

	/// <summary>
	/// The index of the neighbour in that direction, or -1 off the grid.
	/// </summary>
	public static int GetNeighboor(int numX, int numY, int index, Direction dir)
	{
		HexCoord c = GetCoordFromIndex(numY, index);
		int odd = c.x % 2;
		int x = c.x, y = c.y;
		switch (dir)
		{
			case Direction.Up: y++; break;
			case Direction.Down: y--; break;
			case Direction.UpRight: x++; y += odd; break;
			case Direction.DownRight: x++; y += odd - 1; break;
			case Direction.UpLeft: x--; y += odd; break;
			case Direction.DownLeft: x--; y += odd - 1; break;
		}
		return x < 0 || x >= numX || y < 0 || y >= numY ? -1 : GetIndexFromCoord(numY, x, y);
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
