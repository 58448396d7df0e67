using System;

public class TournamentCloudManager
{
	private readonly CloudClient cloudClient;

	public TournamentCloudManager(CloudClient cloudClient)
	{
		this.cloudClient = cloudClient;
	}

	public bool TournamentJoined { get { throw new NotImplementedException(); } }

	public void Update()
	{
		throw new NotImplementedException();
	}
}
