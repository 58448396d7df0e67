/*
 * Shows the daily quest result. On appearing it silences music, hides the label and listed
 * objects, and reports the quest level as completed. After appearing, a manually stepped fiber
 * animates the label, then reveals the objects and starts four singing babees. Dismissing restores
 * menu music and closes the view.
 */
using System.Collections;
using Fibers;
using UnityEngine;

public class DailyQuestResultView : UIView
{
	public UILabel completed;

	public GameObject[] hideUntilAnimated;

	public Instantiator singingBabees;

	/// <summary>
	/// The Manual bucket means this fiber advances only when Update calls Step, so it runs once per
	/// frame of this view.
	/// </summary>
	public Fiber animFiber = new Fiber(FiberBucket.Manual);

	protected override void ViewWillAppear()
	{
		Director.SetMusic(null);
		completed.gameObject.SetActive(false);
		foreach (GameObject hiddenObject in hideUntilAnimated)
		{
			hiddenObject.SetActive(false);
		}
		Director.DailyQuestManager.QuestLevelWasCompleted();
	}

	protected override void ViewDidAppear()
	{
		animFiber.Start(Animate());
	}

	private void Update()
	{
		animFiber.Step();
	}

	private void DismissClicked(UIEvent e)
	{
		Director.SetMusic(Director.Sounds.menuMusic);
		Close(0);
	}

	private IEnumerator AnimateCompletedLabel()
	{
		completed.gameObject.SetActive(true);
		yield return FiberAnimation.Animate(0.2f, delegate(float t)
		{
			// Over 0.2 seconds the label shrinks from 8x to 1x while alpha rises from 0 to 1; at
			// t=0.5 the scale is 4.5.
			completed.transform.localScale = Vector3.one * Mathf.Lerp(8f, 1f, t);
			completed.Color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, t);
		});
		Director.Effects.SpawnFlowerExplosion(completed.transform.position, base.gameObject.layer);
		yield return CameraShaker.ShakeDecreasing(0.3f, 10f, 20f, 0f);
	}

	private IEnumerator Animate()
	{
		Director.Sounds.resultScreenAfterStars.Play();
		yield return FiberHelper.RunParallel(AnimateCompletedLabel());
		foreach (GameObject hiddenObject in hideUntilAnimated)
		{
			hiddenObject.SetActive(true);
		}
		SingingBabees babees = singingBabees.GetInstance<SingingBabees>();
		babees.SetMultiTrack(Director.Sounds.GetRandomVictoryMultiTrack());
		babees.SetNumBabees(4);
		babees.StartSinging();
	}
}
