/// <summary>
/// Root configuration holding challenge and DiscoDucks settings, each starting as an empty object.
/// </summary>
public class Config
{
	public ChallengeConfig Challenge { get; set; } = new ChallengeConfig();
	public DiscoDucksConfig DiscoDucks { get; set; } = new DiscoDucksConfig();
}
