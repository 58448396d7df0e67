public class ChallengeState
{
	public int HighestChestOpened { get; set; }
	public int HighestLevelUnlocked { get; set; } = -1;
}
