using System;
using System.Collections.Generic;
using Facebook;

/// <summary>
/// Keeps the incoming requests that the prune filter does not prune (pruned ones are deleted on Facebook).
/// A kept "key" request is taken at once: the key is remembered for the current gate and the request deleted.
/// </summary>
public class FacebookRequestManager
{
	private readonly Func<FacebookRequestData, bool> pruneFilter;

	public FacebookRequestManager(Func<FacebookRequestData, bool> pruneFilter)
	{
		this.pruneFilter = pruneFilter;
	}

	public List<FacebookRequestData> Requests { get; private set; } = new List<FacebookRequestData>();

	public void HandleRequests(List<FacebookRequestData> incoming)
	{
		foreach (FacebookRequestData request in incoming)
		{
			if (Requests.Exists(r => r.RequestId == request.RequestId))
				continue;
			if (pruneFilter(request))
			{
				FB.DeleteRequest(request.RequestId);
				continue;
			}
			Requests.Add(request);
			if (request.RequestType == "key")
			{
				Director.GateManager.TakeKey(request.RequestSenderFacebookId);
				FB.DeleteRequest(request.RequestId);
			}
		}
	}
}
