using System;
using UnityEngine;

/// <summary>
/// Directions run clockwise from Up in steps of 60 degrees.
/// </summary>
public static class DirectionExtension
{
	public static float AngleDegrees(this Direction d)
	{
		return (int)d * 60f;
	}

	public static Direction Opposite(this Direction d)
	{
		return (Direction)(((int)d + 3) % 6);
	}

	/// <summary>
	/// The same line pointing into the upper half: Up, UpRight or UpLeft.
	/// </summary>
	public static Direction EnsureUpright(this Direction d)
	{
		return d == Direction.DownRight || d == Direction.Down || d == Direction.DownLeft ? d.Opposite() : d;
	}

	public static Direction ApproximateFromDirVector(Vector2 v)
	{
		float degrees = MathF.Atan2(v.x, v.y) * 180f / MathF.PI;
		return (Direction)(((int)MathF.Round(degrees / 60f) + 6) % 6);
	}
}
