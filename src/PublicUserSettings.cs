/// <summary>
/// Settings sent alongside the private ones; -1 means no challenge level completed.
/// </summary>
public class PublicUserSettings
{
	public int HighestCompletedChallengeLevel { get; set; } = -1;
}
