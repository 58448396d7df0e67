/*
 * Refreshes the challenge countdown every frame and handles exit, which clears the challenge flag
 * and returns to the main map.
 */
using UnityEngine;

public class ChallengeMapViewButtons : UIView
{
	public UILabel eventTimer;

	private void Update()
	{
		eventTimer.text = Director.ChallengeManager.GetTimeRemainingForChallengeAsString();
	}

	private void ExitButtonClicked(UIEvent e)
	{
		Director.ChallengeManager.PlayingChallengeLevel = false;
		Director.Views.FadeAndSwitchView<MapView>();
	}

	private void RewardsButtonClicked(UIEvent e)
	{
	}
}
