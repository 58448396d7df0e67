using System;
using System.Collections.Generic;

/// <summary>
/// Tickets are kept per rank (the TournamentRank name); the current rank is the highest one the
/// player holds a ticket for.
/// </summary>
public class TournamentManager
{
	public TournamentManager(TimeStampManager timeStampManager)
	{
	}

	public TournamentRank GetCurrentRank()
	{
		TournamentRank rank = TournamentRank.None;
		foreach (KeyValuePair<string, int> tickets in Director.UserSettingsManager.TournamentTickets)
		{
			TournamentRank ticketRank = Enum.Parse<TournamentRank>(tickets.Key);
			if (tickets.Value > 0 && ticketRank > rank)
			{
				rank = ticketRank;
			}
		}
		return rank;
	}

	public string GetRankAsString(TournamentRank rank)
	{
		return L.Get(rank.ToString());
	}

	public void AddTicketsToUser(TournamentRank rank, int amount)
	{
		Dictionary<string, int> tickets = Director.UserSettingsManager.TournamentTickets;
		int held;
		tickets.TryGetValue(rank.ToString(), out held);
		tickets[rank.ToString()] = held + amount;
		Director.UserSettingsManager.Save();
	}
}
