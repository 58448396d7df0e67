// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject.
namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		/// <summary>
		/// A method name that no component has is ignored silently in this stub, unlike Unity,
		/// whose SendMessage by default logs a no-receiver error.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in gameObject.components.ToArray())
			{
				Engine.Call(c, methodName, value);
			}
		}

		internal void AwakeOnce()
		{
			if (!awoken)
			{
				awoken = true;
				Engine.Call(this, "Awake", null);
			}
		}

		internal void Destroyed()
		{
			if (awoken)
			{
				Engine.Call(this, "OnDestroy", null);
			}
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add((this, methodName, Engine.gameTime + time));
		}
	}

	public class ScriptableObject : Object
	{
	}
}
