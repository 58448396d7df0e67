using System;

/// <summary>
/// Gives back one life per LIFE_REFILL_MINUTES, up to START_LIVES, counted from the time saved with the
/// lives; UserSettingsManager asks it each time the lives are read or changed.
/// </summary>
public class LivesManager
{
	public const int START_LIVES = 5;
	private const int LIFE_REFILL_MINUTES = 30;

	/// <summary>
	/// The lives with those earned since refillStartedAt (UTC ticks) added; the clock moves on by the
	/// intervals used, and stays at now while the lives are full.
	/// </summary>
	public int RefillLives(int lives, ref long refillStartedAt)
	{
		long now = DateTime.UtcNow.Ticks;
		if (lives < START_LIVES)
		{
			long interval = TimeSpan.FromMinutes(LIFE_REFILL_MINUTES).Ticks;
			long earned = Math.Min(START_LIVES - lives, (now - refillStartedAt) / interval);
			lives += (int)earned;
			refillStartedAt += earned * interval;
		}
		if (lives >= START_LIVES)
		{
			refillStartedAt = now;
		}
		return lives;
	}
}
