using System;
using UnityEngine;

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

	public static Direction EnsureUpright(this Direction d)
	{
		throw new NotImplementedException();
	}

	public static Direction ApproximateFromDirVector(Vector2 v)
	{
		throw new NotImplementedException();
	}
}
