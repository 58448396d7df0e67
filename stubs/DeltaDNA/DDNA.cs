// Stand-in for the DeltaDNA analytics SDK: engagements answer from StubData/DeltaDNA/engagements.json, events go to a log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace DeltaDNA
{
	public class DDNA : Singleton<DDNA>
	{
		/// <summary>
		/// In this stub the callback runs before this method returns; the DeltaDNA SDK answers only
		/// after its network request completes.
		/// </summary>
		public void RequestEngagement(string decisionPoint, Dictionary<string, object> engageParams, Action<Dictionary<string, object>, string> callback)
		{
			using JsonDocument seed = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StubData", "DeltaDNA", "engagements.json")));
			bool found = seed.RootElement.TryGetProperty(decisionPoint, out JsonElement e);
			callback(found ? (Dictionary<string, object>)ToObject(e) : new Dictionary<string, object>(), found ? e.GetRawText() : "{}");
		}

		public void RecordEvent(string name, Dictionary<string, object> parameters)
		{
			string line = "ddna " + name + " " + JsonSerializer.Serialize(parameters);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.AppendAllText(Path.Combine(Application.persistentDataPath, "ddna-events.log"), line + "\n");
			Console.WriteLine(line);
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
