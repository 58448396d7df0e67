using System.Collections;

/// <summary>The standing in the joined tournament, refreshed from the cloud.</summary>
public class TournamentCloudManager
{
	private readonly CloudClient cloudClient;

	public TournamentCloudManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public bool TournamentJoined { get; private set; }
	public int Position { get; private set; }

	public void Update()
	{
		FiberCtrl.Pool.Run(UpdateCr());
	}

	private IEnumerator UpdateCr()
	{
		yield return TactileRequest.Send("getTournament", new { userId = cloudClient.UserId }, response =>
		{
			TournamentJoined = (bool)response["joined"];
			Position = (int)response["position"];
		});
	}
}
