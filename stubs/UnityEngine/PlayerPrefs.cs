// Stand-in for UnityEngine.PlayerPrefs: one JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		internal static string loadedFrom;
		static Dictionary<string, JsonElement> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (loadedFrom != Application.persistentDataPath)
				{
					loadedFrom = Application.persistentDataPath;
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}

		/// <summary>
		/// Every set or delete writes the file at once here, unlike Unity, which writes on Save or
		/// when the application quits.
		/// </summary>
		static void Set<T>(string key, T value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}
	}
}
