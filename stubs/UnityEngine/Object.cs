// Stand-in for UnityEngine.Object: names, Unity's null semantics, Instantiate (deep clone), Destroy and FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		/// <summary>
		/// Only a GameObject or a Component can be copied here; any other Object fails the cast to
		/// Component, unlike Unity, which also clones assets such as ScriptableObjects.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(src, map);
			clone.name = src.name + "(Clone)";
			clone.transform.localPosition = src.transform.position;
			clone.transform.localRotation = src.transform.rotation;
			foreach (KeyValuePair<object, object> p in map)
			{
				if (p.Key is Component c && !(c is Transform))
				{
					CopyFields(c, p.Value, typeof(Component), map);
				}
			}
			clone.Register();
			return (Object)map[original];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject g ? g.transform : ((Component)o).transform;
			t.localPosition = position;
			t.localRotation = rotation;
			return o;
		}

		/// <summary>
		/// Destruction happens at once here, unlike Unity, which waits until after the current
		/// update loop; a Transform passed in is removed from its object, where Unity refuses to
		/// destroy a Transform.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (!obj)
			{
				return;
			}
			if (obj is GameObject go)
			{
				go.DestroyTree();
				go.transform.SetParentRaw(null);
			}
			else if (obj is Component c)
			{
				c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
				c.Destroyed();
			}
			else
			{
				obj.destroyed = true;
			}
		}

		/// <summary>The active components of type T in the scene, in creation order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var result = new List<T>();
			// Only components are searched, so GameObject as T finds nothing here, unlike Unity,
			// which returns the active GameObjects.
			foreach (GameObject go in Engine.scene)
			{
				if (go.activeInHierarchy)
				{
					result.AddRange(go.components.OfType<T>());
				}
			}
			return result.ToArray();
		}

		// The stand-in has one scene and never loads another.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			go.layer = src.layer;
			go.self = src.self;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localScale = src.transform.localScale;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			foreach (Component c in src.components)
			{
				if (!(c is Transform))
				{
					map[c] = go.AddComponent(c.GetType());
				}
			}
			foreach (Transform child in src.transform)
			{
				CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
			}
			return go;
		}

		// Unity's serialization: public or [SerializeField] fields of serializable types, by value; the stand-in's
		// own components keep all their state. References into the cloned hierarchy are remapped.
		static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != stop && t != typeof(object); t = t.BaseType)
			{
				bool own = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (own || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
					{
						f.SetValue(to, Copy(f.GetValue(from), map));
					}
				}
			}
		}

		internal static bool Serializable(Type t)
		{
			if (t.IsArray)
			{
				return Serializable(t.GetElementType());
			}
			if (t.IsGenericType)
			{
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType)
			{
				return v;
			}
			if (v is Object o)
			{
				return map.TryGetValue(o, out object c) ? c : o;
			}
			if (v is IList list)
			{
				IList r = v is Array a ? Array.CreateInstance(a.GetType().GetElementType(), a.Length) : (IList)Activator.CreateInstance(v.GetType());
				for (int i = 0; i < list.Count; i++)
				{
					if (r is Array)
					{
						r[i] = Copy(list[i], map);
					}
					else
					{
						r.Add(Copy(list[i], map));
					}
				}
				return r;
			}
			object n = Activator.CreateInstance(v.GetType(), true);
			CopyFields(v, n, typeof(object), map);
			return n;
		}
	}
}
