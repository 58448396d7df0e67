// Stand-in for Unity's player loop: Engine.Step advances one frame, Engine.Reset starts clean (stand-in only).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<(MonoBehaviour target, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
		internal static float gameTime;
		internal static int frameCount;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Runs one frame of dt real seconds: Time, Invoke timers, then Start, Update and LateUpdate.</summary>
		public static void Step(float dt)
		{
			frameCount++;
			// No cap is put on deltaTime here, unlike Unity, which limits it to
			// Time.maximumDeltaTime.
			Time.deltaTime = dt * Time.timeScale;
			// realtimeSinceStartup grows only when Step is called, unlike Unity, where it follows
			// the real clock.
			Time.realtimeSinceStartup += dt;
			gameTime += Time.deltaTime;
			foreach (var i in invokes.ToArray())
			{
				if (i.due <= gameTime)
				{
					invokes.Remove(i);
					if (i.target)
					{
						Call(i.target, i.method, null);
					}
				}
			}
			var live = new List<Behaviour>();
			foreach (GameObject go in scene)
			{
				live.AddRange(go.components.OfType<Behaviour>());
			}
			foreach (string message in new[] { "Start", "Update", "LateUpdate" })
			{
				foreach (Behaviour b in live)
				{
					if (b && b.enabled && b.awoken && b.gameObject.activeInHierarchy && (message == "Start") != b.started)
					{
						b.started = true;
						Call(b, message, null);
					}
				}
			}
			Input.EndFrame();
		}

		/// <summary>Destroys every scene object and clears the static state (Time, Input, Resources, timers).</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray())
			{
				if (go && go.transform.parent == null)
				{
					Object.Destroy(go);
				}
			}
			scene.Clear();
			invokes.Clear();
			gameTime = 0;
			Time.deltaTime = Time.realtimeSinceStartup = 0;
			Time.timeScale = 1;
			Input.mousePosition = Vector3.zero;
			Input.EndFrame();
			Resources.cache.Clear();
			PlayerPrefs.loadedFrom = null;
		}

		internal static void Call(object target, string name, object value)
		{
			Type type = target.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
				{
					m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						x => x.Name == name && x.GetParameters().Length <= 1);
				}
				methods[(type, name)] = m;
			}
			m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup { get; internal set; }
	}
}
