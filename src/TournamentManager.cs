using System;

public class TournamentManager
{
	private readonly TimeStampManager timeStampManager;

	public TournamentManager(TimeStampManager timeStampManager)
	{
		this.timeStampManager = timeStampManager;
	}

	public TournamentRank GetCurrentRank()
	{
		throw new NotImplementedException();
	}

	public string GetRankAsString(TournamentRank rank)
	{
		throw new NotImplementedException();
	}

	public void AddTicketsToUser(TournamentRank rank, int amount)
	{
		throw new NotImplementedException();
	}
}
