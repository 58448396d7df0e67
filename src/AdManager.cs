/// <summary>
/// Requests an interstitial ad for the scene-transition placement.
/// </summary>
public class AdManager
{
	private const string SCENE_TRANSITION_PLACEMENT = "SceneTransition";

	public void RequestSceneTransitionInterstitial()
	{
		Interstitials.Request(SCENE_TRANSITION_PLACEMENT);
	}
}
