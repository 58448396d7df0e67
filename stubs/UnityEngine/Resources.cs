// Stand-in for UnityEngine.Resources: the JSON asset loader (<output>/Resources/<path>.json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		public static Object Load(string path, Type type)
		{
			if (!cache.TryGetValue(path, out Object asset))
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
				if (!File.Exists(file))
				{
					return null;
				}
				asset = ReadAsset(file, type, path);
			}
			return Adapt(asset, type);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>
		/// Does nothing here, so the cache keeps every loaded asset, unlike Unity, which frees
		/// unreferenced assets and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}

		internal static Object ReadAsset(string file, Type type, string path)
		{
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options);
			JsonElement root = doc.RootElement;
			if (root.TryGetProperty("components", out _))
			{
				GameObject go = Prefab(root);
				go.name ??= Path.GetFileName(path);
				return path == null ? go : cache[path] = go;
			}
			Object asset = Create(root, type);
			asset.name ??= Path.GetFileName(path);
			if (path != null)
			{
				cache[path] = asset;
			}
			Fill(asset, root, null);
			return asset;
		}

		static Object Adapt(Object o, Type type)
		{
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type))
			{
				return go.GetComponent(type);
			}
			return type.IsInstanceOfType(o) ? o : null;
		}

		static Object Create(JsonElement e, Type type)
		{
			return (Object)Activator.CreateInstance(e.TryGetProperty("$type", out JsonElement t) ? FindType(t.GetString()) : type, true);
		}

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out Type t))
			{
				t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(x => x != null)
					?? throw new InvalidDataException("Unknown type " + name);
				types[name] = t;
			}
			return t;
		}

		// A prefab: nodes built first, then the fields filled, so that "#Name" finds any node of the prefab.
		static GameObject Prefab(JsonElement node)
		{
			var fills = new List<(Component, JsonElement)>();
			GameObject root = Node(node, null, fills);
			foreach ((Component c, JsonElement fields) in fills)
			{
				Fill(c, fields, root);
			}
			return root;
		}

		static GameObject Node(JsonElement node, Transform parent, List<(Component, JsonElement)> fills)
		{
			var go = new GameObject(node.TryGetProperty("name", out JsonElement n) ? n.GetString() : null, false);
			go.transform.SetParentRaw(parent);
			go.self = !node.TryGetProperty("active", out JsonElement a) || a.GetBoolean();
			go.layer = node.TryGetProperty("layer", out JsonElement l) ? l.GetInt32() : 0;
			foreach (JsonProperty p in node.GetProperty("components").EnumerateObject())
			{
				fills.Add((p.Name == "Transform" ? go.transform : go.AddComponent(FindType(p.Name)), p.Value));
			}
			if (node.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
				{
					Node(child, go.transform, fills);
				}
			}
			return go;
		}

		static void Fill(object target, JsonElement fields, GameObject root)
		{
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				if (p.Name == "$type")
				{
					continue;
				}
				FieldInfo f = null;
				PropertyInfo prop = null;
				for (Type t = target.GetType(); f == null && prop == null && t != null; t = t.BaseType)
				{
					const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
					f = t.GetField(p.Name, flags);
					prop = f == null ? t.GetProperty(p.Name, flags) : null;
				}
				if (f == null && prop == null)
				{
					throw new InvalidDataException(target.GetType().Name + " has no field " + p.Name);
				}
				object value = Read(p.Value, f?.FieldType ?? prop.PropertyType, root);
				if (f != null)
				{
					f.SetValue(target, value);
				}
				else
				{
					prop.SetValue(target, value);
				}
			}
		}

		static object Read(JsonElement e, Type type, GameObject root)
		{
			if (e.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			if (type == typeof(string))
			{
				return e.GetString();
			}
			if (type.IsEnum)
			{
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
			}
			if (type.IsPrimitive)
			{
				return type == typeof(bool) ? e.GetBoolean() : Convert.ChangeType(e.GetDouble(), type);
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				return Reference(e, type, root);
			}
			Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
			if (element != null)
			{
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JsonElement x in e.EnumerateArray())
				{
					list.Add(Read(x, element, root));
				}
				if (!type.IsArray)
				{
					return list;
				}
				Array array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			object o = Activator.CreateInstance(type, true);
			if (e.ValueKind == JsonValueKind.Array)
			{
				FieldInfo[] fs = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
				int i = 0;
				foreach (JsonElement x in e.EnumerateArray())
				{
					fs[i].SetValue(o, Read(x, fs[i++].FieldType, root));
				}
			}
			else
			{
				Fill(o, e, root);
			}
			return o;
		}

		// "@Path" another asset, "#Name" an object of this prefab, or an inline asset or template node.
		static Object Reference(JsonElement e, Type type, GameObject root)
		{
			if (e.ValueKind == JsonValueKind.String)
			{
				string s = e.GetString();
				if (s.StartsWith("@"))
				{
					return Load(s.Substring(1), type) ?? throw new InvalidDataException("Missing asset " + s);
				}
				var found = new List<Transform>();
				root.Collect(found, true);
				return Adapt(found.Find(t => t.name == s.Substring(1))?.gameObject ?? throw new InvalidDataException("No object " + s), type);
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				return Adapt(Prefab(e), type);
			}
			Object asset = Create(e, type);
			Fill(asset, e, root);
			return asset;
		}
	}
}
