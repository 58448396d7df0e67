using System;
using System.Collections.Generic;

public class ChallengeConfig
{
	public int PeriodId { get; set; }
	/// <summary>Challenge version (as a string) to the date it ends.</summary>
	public Dictionary<string, DateTime> ExpirationDates { get; set; } = new Dictionary<string, DateTime>();
	/// <summary>The chests along the challenge map, rank 1 first.</summary>
	public List<Chest> Chests { get; set; } = new List<Chest>();

	public DateTime GetExpirationDateForVersion(int version)
	{
		return ExpirationDates.TryGetValue(version.ToString(), out DateTime date) ? date : DateTime.MinValue;
	}

	public class Chest
	{
		public int RequiredFriends { get; set; }
		/// <summary>Reward key (a booster name, a TournamentRank name + "Ticket", or "Stars") to amount.</summary>
		public Dictionary<string, int> Rewards { get; set; } = new Dictionary<string, int>();
	}
}
