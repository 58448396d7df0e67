using System;
using System.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cloud;
using UnityEngine;

/// <summary>
/// Requests to the cloud server. Each attempt waits until the game is not playing and gives up after the
/// timeout; a failed attempt is repeated up to the given number of retries. onResponse is called only
/// with an answer.
/// </summary>
public static class TactileRequest
{
	private static Func<bool> isGamePlaying;
	private static float timeoutSeconds;
	private static int retries;

	public static void Configure(Func<bool> isGamePlaying, float timeoutSeconds, int retries)
	{
		TactileRequest.isGamePlaying = isGamePlaying;
		TactileRequest.timeoutSeconds = timeoutSeconds;
		TactileRequest.retries = retries;
	}

	public static IEnumerator Send(string method, object body, Action<JsonNode> onResponse)
	{
		for (int attempt = 0; attempt <= retries; attempt++)
		{
			while (isGamePlaying())
				yield return null;
			CloudRequest request = CloudServer.Send(method, JsonSerializer.Serialize(body, JsonSerializerOptions.Web));
			float giveUpAt = Time.realtimeSinceStartup + timeoutSeconds;
			while (!request.IsDone && Time.realtimeSinceStartup < giveUpAt)
				yield return null;
			if (request.IsDone && request.Error == null)
			{
				onResponse(JsonNode.Parse(request.Response));
				yield break;
			}
		}
	}
}
