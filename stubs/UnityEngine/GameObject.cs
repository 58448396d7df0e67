// Stand-in for UnityEngine.GameObject: components, active flags, scene registration and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, inScene;

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			this.inScene = inScene;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			if (inScene)
			{
				Engine.scene.Add(this);
			}
		}

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which rejects a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return self; } }
		public bool activeInHierarchy { get { return self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Activating only runs Awake on components that have not yet awoken; this stub calls no
		/// OnEnable or OnDisable, unlike Unity.
		/// </summary>
		public void SetActive(bool value)
		{
			self = value;
			AwakeTree();
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			return components.Find(type.IsInstanceOfType);
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var result = new List<T>();
			Collect(result, false);
			return result.ToArray();
		}

		internal void Collect<T>(List<T> result, bool inactive)
		{
			if (!inactive && !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components)
			{
				if (c is T t)
				{
					result.Add(t);
				}
			}
			foreach (Transform child in transform)
			{
				child.gameObject.Collect(result, inactive);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (inScene && activeInHierarchy)
			{
				c.AwakeOnce();
			}
			return c;
		}

		internal void Register()
		{
			var all = new List<Transform>();
			Collect(all, true);
			foreach (Transform t in all)
			{
				t.gameObject.inScene = true;
				Engine.scene.Add(t.gameObject);
			}
			AwakeTree();
		}

		internal void AwakeTree()
		{
			if (!inScene || !activeInHierarchy)
			{
				return;
			}
			foreach (Component c in components.ToArray())
			{
				c.AwakeOnce();
			}
			foreach (Transform child in transform.Children())
			{
				child.gameObject.AwakeTree();
			}
		}

		internal void DestroyTree()
		{
			foreach (Transform child in transform.Children())
			{
				child.gameObject.DestroyTree();
			}
			foreach (Component c in components.ToArray())
			{
				c.Destroyed();
			}
			Engine.scene.Remove(this);
			destroyed = true;
		}
	}
}
