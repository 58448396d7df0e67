/*
 * Checks that background music plays, pauses and resumes, and that while DisableBackgroundMusic is
 * set neither PauseMusic(false) nor SetMusic starts it, until UpdateMusic applies the setting
 * again.
 */
using UnityEngine;
using Xunit;

public class MusicTests
{
	[Fact]
	public void MusicFollowsTheSettingAndPauses()
	{
		TestGame.Boot();
		AudioSource music = Director.Instance.BackgroundMusic;
		Director.SetMusic(Director.Sounds.menuMusic);
		TestGame.Run(1);
		Assert.True(music.isPlaying);
		Assert.Same(Director.Sounds.menuMusic.sound.Clip, music.clip);

		Director.Instance.PauseMusic(true);
		Assert.False(music.isPlaying);
		Director.Instance.PauseMusic(false);
		Assert.True(music.isPlaying);

		Director.UserSettingsManager.DisableBackgroundMusic = true;
		Director.UpdateMusic();
		Assert.False(music.isPlaying);
		Director.Instance.PauseMusic(false);
		Director.SetMusic(Director.Sounds.menuMusic);
		Assert.False(music.isPlaying);

		Director.UserSettingsManager.DisableBackgroundMusic = false;
		Director.UpdateMusic();
		Assert.True(music.isPlaying);
	}
}
