// Stand-in for Unity's ParticleSystem, Camera, AnimationCurve, Texture/Texture2D and the serialization attributes.
using System;

namespace UnityEngine
{
	/// <summary>Headless: there is nothing to emit.</summary>
	public class ParticleSystem : Component
	{
		public void Play() { }
		public void Stop() { }
	}

	/// <summary>Screen pixels to world units: the screen centre is the world origin, one unit a pixel, z kept.</summary>
	public class Camera : Behaviour
	{
		public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x + Screen.width / 2f, p.y + Screen.height / 2f, p.z); }
	}

	public struct Keyframe
	{
		public float time, value;
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public float Evaluate(float time)
		{
			if (keys.Length == 0)
			{
				return 0;
			}
			if (time <= keys[0].time)
			{
				return keys[0].value;
			}
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time <= b.time)
				{
					return b.time == a.time ? b.value : a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
				}
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
