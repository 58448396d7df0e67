/*
 * Converts objects to and from JSON text by reflection over System.Text.Json nodes. Strings, enums
 * and primitives go through JsonSerializer, enums as their names. Dictionaries become JSON objects
 * and lists become arrays. Any other object becomes an object holding only its JsonSerializable
 * properties, keyed by the attribute's name. Reading runs the same way back: FromNode builds a new
 * instance and Overwrite fills the marked properties found in the JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

public static class JsonSerialization
{
	private static readonly JsonSerializerOptions options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

	public static string ToJson(object o)
	{
		// A null object gives a null node, which is written as the JSON literal null.
		return ToNode(o)?.ToJsonString() ?? "null";
	}

	public static T FromJson<T>(string json) where T : new()
	{
		return (T)FromNode(JsonNode.Parse(json), typeof(T));
	}

	public static void FromJsonOverwrite(string json, object o)
	{
		Overwrite(JsonNode.Parse(json), o);
	}

	private static JsonNode ToNode(object o)
	{
		if (o == null || o is string || o is Enum || o.GetType().IsPrimitive)
		{
			return JsonSerializer.SerializeToNode(o, options);
		}
		if (o is IDictionary dictionary)
		{
			var obj = new JsonObject();
			foreach (DictionaryEntry entry in dictionary)
			{
				// Keys are cast to string, so a dictionary with another key type throws
				// InvalidCastException.
				obj[(string)entry.Key] = ToNode(entry.Value);
			}
			return obj;
		}
		if (o is IList list)
		{
			var array = new JsonArray();
			foreach (object item in list)
			{
				array.Add(ToNode(item));
			}
			return array;
		}
		var node = new JsonObject();
		foreach (PropertyInfo p in o.GetType().GetProperties())
		{
			JsonSerializable a = p.GetCustomAttribute<JsonSerializable>();
			if (a != null)
			{
				node[a.Name] = ToNode(p.GetValue(o));
			}
		}
		return node;
	}

	private static object FromNode(JsonNode node, Type type)
	{
		if (node == null || type == typeof(string) || type.IsEnum || type.IsPrimitive)
		{
			return node?.Deserialize(type, options);
		}
		// Needs a public parameterless constructor; a dictionary's value type is generic argument
		// 1 and a list's element type is argument 0.
		object o = Activator.CreateInstance(type);
		if (o is IDictionary dictionary)
		{
			foreach (KeyValuePair<string, JsonNode> p in node.AsObject())
			{
				dictionary[p.Key] = FromNode(p.Value, type.GetGenericArguments()[1]);
			}
		}
		else if (o is IList list)
		{
			foreach (JsonNode item in node.AsArray())
			{
				list.Add(FromNode(item, type.GetGenericArguments()[0]));
			}
		}
		else
		{
			Overwrite(node, o);
		}
		return o;
	}

	private static void Overwrite(JsonNode node, object o)
	{
		foreach (PropertyInfo p in o.GetType().GetProperties())
		{
			JsonSerializable a = p.GetCustomAttribute<JsonSerializable>();
			// The node must be a JSON object, since AsObject throws otherwise; properties the JSON
			// lacks keep their current values.
			if (a != null && node.AsObject().TryGetPropertyValue(a.Name, out JsonNode value))
			{
				p.SetValue(o, FromNode(value, p.PropertyType));
			}
		}
	}
}
