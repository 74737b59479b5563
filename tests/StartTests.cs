/*
 * Checks a fresh start, where default sound, music and notification settings are written, the
 * texts load and the main menu shows. Then checks that solving 1-1 saves it and that Next opens
 * 1-3.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void FreshInstallWritesDefaultsLoadsLanguageAndShowsMainMenu()
	{
		Assert.Equal(1, PlayerPrefs.GetInt("sound"));
		Assert.Equal(1, PlayerPrefs.GetInt("music"));
		Assert.Equal(1, PlayerPrefs.GetInt("notifications"));
		Assert.Equal("关卡包", Localization.GetText("packs_packs"));
		Assert.StartsWith("VIEW MainMenu", Screen);
	}
}

public class PlayTests : SceneTest
{
	[Fact]
	public void SolvingTheBoardFinishesTheLevelSavesItAndOpensTheNext()
	{
		PlayFirstLevel();
		Assert.True(Inst<PlayerProgressManager>().IsLevelCompleted("1-1"));
		Assert.Contains("popup FinishPanel", Screen);
		Do("press FinishPanel OnNextClick");
		Assert.Equal("1-3", Inst<GameView>().currentLevel.title);
	}
}
