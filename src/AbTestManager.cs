/// <summary>
/// Asks the ad manager whether the player is in the target segment.
/// </summary>
public class AbTestManager
{
	public void RequestEngagement()
	{
		Director.DiscoDucksAdManager.RequestIsInTargetSegment();
	}
}
