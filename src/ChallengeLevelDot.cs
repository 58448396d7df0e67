/*
 * Shows a challenge-map dot as locked, unlocked or completed, with a matching sprite and label. A
 * dot finds its index by walking its siblings' instantiators in order, counting levels and gates
 * separately. A level counts as completed once level progress has an entry for its challenge level
 * id.
 */
using UnityEngine;

/// <summary>
/// A dot is the instance of one Instantiator under the map's levelDotsPivot; its id is its place among the
/// dots of its kind there.
/// </summary>
public class ChallengeLevelDot : MonoBehaviour
{
	public UILabel label;
	public UISprite sprite;

	public virtual bool IsUnlocked
	{
		// With HighestLevelUnlocked at 0 only the first level dot is unlocked.
		get { return DotId <= Director.ChallengeManager.State.HighestLevelUnlocked; }
	}

	public bool IsGate
	{
		get { return this is ChallengeGateDot; }
	}

	public virtual bool IsCompleted
	{
		get { return IsLevelCompleted(DotId); }
	}

	public int DotId
	{
		get { return CountDotsBefore(IsGate); }
	}

	public virtual void UpdateUI()
	{
		name = "Level" + (DotId + 1);
		Show("dot_", string.Format(L.Get("Level {0}"), Director.Levels.GetLevelDisplayName(DotId)));
	}

	protected void Show(string spritePrefix, string title)
	{
		// Completed takes precedence over unlocked; a completed level shows sprite
		// "dot_completed".
		string state = IsCompleted ? "completed" : IsUnlocked ? "unlocked" : "locked";
		sprite.SpriteName = spritePrefix + state;
		label.text = title + " (" + L.Get(state) + ")";
		label.gameObject.SetActive(true);
	}

	protected int CountDotsBefore(bool gates)
	{
		int count = 0;
		// Only dots placed before this one are counted. For siblings Level, Level, Gate, this
		// Level, the level id is 2.
		foreach (Transform t in transform.parent.parent)
		{
			ChallengeLevelDot dot = t.GetComponent<Instantiator>().GetInstance<ChallengeLevelDot>();
			if (dot == this)
			{
				break;
			}
			if (dot.IsGate == gates)
			{
				count++;
			}
		}
		return count;
	}

	protected static bool IsLevelCompleted(int levelIndex)
	{
		int levelId = Director.Levels.GetChallengeLevelId(levelIndex, Director.ConfigurationManager.Config.Challenge.PeriodId);
		return Director.UserSettingsManager.LevelProgress.Levels.ContainsKey(levelId.ToString());
	}
}
