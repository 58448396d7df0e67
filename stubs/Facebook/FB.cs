// Stand-in for the Facebook SDK (sign-in and social): logs in as the account of StubData/Facebook/facebook.json; prints "facebook login <name>", "facebook request <data> to <ids>" and "facebook feed <message>".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook
{
	/// <summary>
	/// API paths: "me" → {id, name}; "me/friends" → [{id, name}]; "me/apprequests" → the incoming requests not deleted,
	/// [{id, from: {id, name}, data}]. The session (logged in, deleted and sent requests, feed posts) is kept in
	/// &lt;persistentDataPath&gt;/Facebook/session.json.
	/// </summary>
	public static class FB
	{
		static string loadedFrom;
		static JsonObject seed, session;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return (bool)Session["loggedIn"]; } }

		static string SessionPath { get { return Path.Combine(Application.persistentDataPath, "Facebook", "session.json"); } }

		static JsonObject Session
		{
			get
			{
				if (loadedFrom != Application.persistentDataPath)
				{
					loadedFrom = Application.persistentDataPath;
					seed = (JsonObject)JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StubData", "Facebook", "facebook.json")));
					session = File.Exists(SessionPath) ? (JsonObject)JsonNode.Parse(File.ReadAllText(SessionPath))
						: new JsonObject { ["loggedIn"] = false, ["deletedRequests"] = new JsonArray(), ["sentRequests"] = new JsonArray() };
				}
				return session;
			}
		}

		public static void Init(string appId)
		{
			IsInitialized = true;
		}

		public static void Login()
		{
			Session["loggedIn"] = true;
			Save();
			Console.WriteLine("facebook login " + (string)seed["me"]["name"]);
		}

		/// <summary>Answers a Graph API path of the logged-in user with JSON.</summary>
		public static string API(string path)
		{
			if (!IsLoggedIn)
				throw new InvalidOperationException("not logged in");
			var deleted = Session["deletedRequests"].AsArray().Select(d => (string)d).ToList();
			switch (path)
			{
				case "me": return seed["me"].ToJsonString();
				case "me/friends": return seed["friends"].ToJsonString();
				case "me/apprequests": return new JsonArray(seed["appRequests"].AsArray().Where(r => !deleted.Contains((string)r["id"])).Select(r => r.DeepClone()).ToArray()).ToJsonString();
				default: throw new ArgumentException("unknown path " + path);
			}
		}

		public static void DeleteRequest(string requestId)
		{
			Session["deletedRequests"].AsArray().Add(requestId);
			Save();
		}

		/// <summary>Sends an app request with data (e.g. "key", "challengeHelp") to friends.</summary>
		public static void AppRequest(string message, IEnumerable<string> to, string data)
		{
			JsonArray sent = Session["sentRequests"].AsArray();
			sent.Add(new JsonObject { ["id"] = "sent-" + (sent.Count + 1), ["to"] = new JsonArray(to.Select(t => (JsonNode)t).ToArray()), ["message"] = message, ["data"] = data });
			Save();
			Console.WriteLine("facebook request " + data + " to " + string.Join(",", to));
		}

		/// <summary>Posts a story to the logged-in user's feed, through the share dialog or directly.</summary>
		public static void Feed(string message, bool dialog)
		{
			if (!IsLoggedIn)
				throw new InvalidOperationException("not logged in");
			(Session["posts"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["message"] = message, ["dialog"] = dialog });
			Save();
			Console.WriteLine("facebook feed " + message);
		}

		/// <summary>A blank portrait of the user.</summary>
		public static Texture2D GetPicture(string userId)
		{
			return new Texture2D { name = userId };
		}

		static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(SessionPath));
			File.WriteAllText(SessionPath, session.ToJsonString());
		}
	}
}
