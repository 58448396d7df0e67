/*
 * Asks the cloud server, through a getTournament request, whether the user has joined a
 * tournament, and keeps the answer.
 */
using System.Collections;

public class TournamentCloudManager
{
	private readonly CloudClient cloudClient;

	public TournamentCloudManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public bool TournamentJoined { get; private set; }

	public void Update()
	{
		// Runs the request on a fiber so the caller does not wait; TournamentJoined keeps its old
		// value until an answer arrives.
		FiberCtrl.Pool.Run(UpdateCr());
	}

	private IEnumerator UpdateCr()
	{
		yield return TactileRequest.Send("getTournament", new { userId = cloudClient.UserId }, response => TournamentJoined = (bool)response["joined"]);
	}
}
