// Stand-in for the game's cloud server: devices, users by Facebook id, settings blobs, level scores, tournament standings, the remote configuration and the asset bundle list; prints "cloud <method>" per request.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Cloud
{
	/// <summary>A request in flight: the server's answer arrives with the next frame.</summary>
	public class CloudRequest
	{
		readonly float sentAt = Time.realtimeSinceStartup;

		public bool IsDone { get { return Time.realtimeSinceStartup > sentAt; } }
		public string Response { get; internal set; }
		public string Error { get; internal set; }
	}

	/// <summary>
	/// JSON in, JSON out. Methods: registerDevice {deviceId?, userId?} → {deviceId}; registerUser {facebookId} → {userId};
	/// getUsers {facebookIds} → [{userId, facebookId, publicSettings}]; getSettings {userId} → {settings: string or null};
	/// putSettings {userId, settings: string, publicSettings}; getScores {facebookIds, levelIds} → [{facebookId, levelId, points, stars}];
	/// submitScores {userId, scores: {levelId: {points, stars}}} keeps the best; getTournament {userId} → {joined, position};
	/// getConfiguration → the configuration; getAssetBundles → {id: {filename, url, version}}.
	/// State: StubData/Cloud/cloud.json at first, then &lt;persistentDataPath&gt;/Cloud/state.json.
	/// </summary>
	public static class CloudServer
	{
		static string loadedFrom;
		static JsonObject state;

		static string StatePath { get { return Path.Combine(Application.persistentDataPath, "Cloud", "state.json"); } }
		static string SeedFolder { get { return Path.Combine(AppContext.BaseDirectory, "StubData", "Cloud"); } }

		public static CloudRequest Send(string method, string body)
		{
			Console.WriteLine("cloud " + method);
			var request = new CloudRequest();
			try
			{
				request.Response = Handle(method, JsonNode.Parse(body)).ToJsonString();
			}
			catch (Exception e)
			{
				request.Error = e.Message;
			}
			return request;
		}

		static JsonNode Handle(string method, JsonNode body)
		{
			if (loadedFrom != Application.persistentDataPath)
			{
				loadedFrom = Application.persistentDataPath;
				state = (JsonObject)JsonNode.Parse(File.ReadAllText(File.Exists(StatePath) ? StatePath : Path.Combine(SeedFolder, "cloud.json")));
			}
			JsonObject devices = (JsonObject)state["devices"], users = (JsonObject)state["users"];
			JsonObject user = (string)body["userId"] is string userId ? (JsonObject)users[userId] ?? throw new InvalidOperationException("unknown user " + userId) : null;
			switch (method)
			{
				case "registerDevice":
					string deviceId = (string)body["deviceId"] is string known && devices.ContainsKey(known) ? known : "device-" + (devices.Count + 1);
					devices[deviceId] = new JsonObject { ["userId"] = (string)body["userId"] };
					return Save(new JsonObject { ["deviceId"] = deviceId });
				case "registerUser":
					string facebookId = (string)body["facebookId"];
					string id = users.FirstOrDefault(u => (string)u.Value["facebookId"] == facebookId).Key;
					if (id == null)
					{
						users[id = "user-" + (users.Count + 1)] = new JsonObject { ["facebookId"] = facebookId, ["scores"] = new JsonObject() };
					}
					return Save(new JsonObject { ["userId"] = id });
				case "getUsers":
					var wanted = body["facebookIds"].AsArray().Select(f => (string)f).ToList();
					return new JsonArray(users.Where(u => wanted.Contains((string)u.Value["facebookId"]))
						.Select(u => (JsonNode)new JsonObject { ["userId"] = u.Key, ["facebookId"] = (string)u.Value["facebookId"], ["publicSettings"] = u.Value["publicSettings"]?.DeepClone() ?? new JsonObject() }).ToArray());
				case "getSettings":
					return new JsonObject { ["settings"] = user["settings"]?.ToJsonString() };
				case "putSettings":
					user["settings"] = JsonNode.Parse((string)body["settings"]);
					user["publicSettings"] = body["publicSettings"].DeepClone();
					return Save(new JsonObject());
				case "getScores":
					var friends = body["facebookIds"].AsArray().Select(f => (string)f).ToList();
					var levels = body["levelIds"].AsArray().Select(l => l.ToString()).ToList();
					return new JsonArray(users.Select(u => u.Value).Where(u => friends.Contains((string)u["facebookId"]))
						.SelectMany(u => ((JsonObject)u["scores"]).Where(s => levels.Contains(s.Key)).Select(s => (JsonNode)new JsonObject
						{ ["facebookId"] = (string)u["facebookId"], ["levelId"] = int.Parse(s.Key), ["points"] = (int)s.Value["points"], ["stars"] = (int)s.Value["stars"] })).ToArray());
				case "submitScores":
					JsonObject scores = (JsonObject)user["scores"];
					foreach (var s in body["scores"].AsObject())
					{
						JsonNode old = scores[s.Key];
						scores[s.Key] = new JsonObject { ["points"] = Math.Max((int)s.Value["points"], (int?)old?["points"] ?? 0), ["stars"] = Math.Max((int)s.Value["stars"], (int?)old?["stars"] ?? 0) };
					}
					return Save(new JsonObject());
				case "getTournament":
					JsonObject standings = (JsonObject)state["tournament"];
					bool joined = standings.ContainsKey((string)body["userId"]);
					return new JsonObject { ["joined"] = joined, ["position"] = joined ? 1 + standings.Count(t => (int)t.Value > (int)standings[(string)body["userId"]]) : 0 };
				case "getConfiguration":
					return state["configuration"].DeepClone();
				case "getAssetBundles":
					var list = new JsonObject();
					foreach (var b in state["assetBundles"].AsObject())
					{
						list[b.Key] = new JsonObject { ["filename"] = (string)b.Value["filename"], ["url"] = new Uri(Path.Combine(SeedFolder, (string)b.Value["file"])).AbsoluteUri, ["version"] = (int)b.Value["version"] };
					}
					return list;
				default:
					throw new InvalidOperationException("unknown method " + method);
			}
		}

		static JsonNode Save(JsonNode answer)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(StatePath));
			File.WriteAllText(StatePath, state.ToJsonString());
			return answer;
		}
	}
}
