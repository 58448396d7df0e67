/*
 * Challenge progress for one period, saved as JSON: the highest chest opened, the highest level
 * unlocked, and the ids of the friends who helped open each chest, keyed by rank.
 */
using System.Collections.Generic;

public class ChallengeState
{
	[JsonSerializable("highestChestOpened")]
	public int HighestChestOpened { get; set; }

	[JsonSerializable("highestLevelUnlocked")]
	public int HighestLevelUnlocked { get; set; }

	[JsonSerializable("openedChests", JsonOption.Container, typeof(List<string>))]
	public Dictionary<string, List<string>> OpenedChests { get; set; } = new Dictionary<string, List<string>>();
}
