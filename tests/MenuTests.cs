/*
 * Drives the menus through text commands the way a player would, then checks which view, popup and
 * sprite each step leaves shown. The MenuTest helpers build the state the tests need. Done writes
 * completion keys and restarts so the program reads them at start, Play opens a pack and starts a
 * level, and Solve runs moves with a pause after each and a longer wait once they end. Within a
 * test the order of commands matters, since each press acts on whatever view the one before it
 * left.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Menus, pack unlocks and the end of the game, driven as a player would.</summary>
public abstract class MenuTest : SceneTest
{
	/// <summary>Progress of an earlier session: these levels done, then the program restarted.</summary>
	protected static void Done(params string[] titles)
	{
		// Each title becomes a level_completed_ key set to 1, so "1-1" gives level_completed_1-1 =
		// 1. The Restart below starts a new session, which reads these keys.
		foreach (string title in titles) PlayerPrefs.SetInt("level_completed_" + title, 1);
		// Sets the advanced_pack_popup_shown key too, so any setup built with Done starts with
		// that flag already set.
		PlayerPrefs.SetInt("advanced_pack_popup_shown", 1);
		Restart();
	}

	/// <summary>
	/// Every level the pack-unlock tests need done before the last advanced level, 2-32. Those
	/// tests add 2-32 and 3-1 to it, or drop 1-4 from it.
	/// </summary>
	protected static readonly string[] AllButLast = { "1-1", "1-3", "1-4", "1-5", "1-31", "2-1", "2-2", "2-10", "2-31" };

	/// <summary>Opens a pack and taps the level's button (boss buttons have no number).</summary>
	protected static void Play(string pack, string title)
	{
		Do("press MainMenu ShowPacks", "press PackView:" + pack + " ShowPack");
		// Goes through Level, which finds a button by its title, because boss buttons show no
		// number that a press command could name.
		Level(title).PlayLevel();
		// A touch and release near a corner, then a second of frames, before the moves begin;
		// PlayFirstLevel does the same after PlayLevel.
		Do("touch 10 10", "release", "wait 1");
	}

	protected static void Solve(params string[] moves)
	{
		// Half a second of frames after each move and six more after the last, so the finish has
		// played out before the test asserts.
		foreach (string move in moves) Do(move, "wait 0.5");
		Do("wait 6");
	}

	protected static string View
	{
		// The type name of the view the ViewManager shows now, for example "GameView" once a level
		// is open.
		get { return Inst<ViewManager>().CurrentView.GetType().Name; }
	}

	protected static bool Shown<T>() where T : MonoBehaviour
	{
		// Uses activeInHierarchy, so a popup under an inactive parent counts as hidden even when
		// its own object is active.
		return Inst<T>().gameObject.activeInHierarchy;
	}
}

public class MainMenuTests : MenuTest
{
	[Fact]
	public void PlayOffersTheSavedUnfinishedGameFirstElseThePacks()
	{
		// A fresh install has no saved game, so ShowPacks goes straight to the packs with no
		// popup.
		Do("press MainMenu ShowPacks");
		Assert.Equal("PacksMenuView", View);
		Assert.False(Shown<PopUp>());
		Do("back");
		Play("pack1", "1-1");
		// One tap and then a pause, which saves the game with that move. The screen text from the
		// first cell line on is kept to compare after the restarts.
		Do("tap 0", "wait 1", "pause");
		string board = Screen.Substring(Screen.IndexOf("  cell"));
		Restart();
		Do("press MainMenu ShowPacks");
		// After a restart, the saved game is offered before the packs.
		Assert.Contains("popup PopUp: " + Localization.GetText("common_savedGame"), Screen);
		Do("press PopUp CancelPress");
		Assert.Equal("PacksMenuView", View);
		// Cancel did not discard the save: the next start offers it again, and OK resumes 1-1 with
		// the same board text at the end of the screen.
		Restart();
		Do("press MainMenu ShowPacks", "press PopUp OkPress");
		Assert.Equal("GameView", View);
		Assert.Equal("1-1", Inst<GameView>().currentLevel.title);
		Assert.EndsWith(board, Screen);
		// Leaving the resumed game for the level list opens the pack of that level, the basic
		// pack.
		Do("back", "press GamePausePanel GoToLevelListView");
		Assert.Same(Inst<LevelSerialization>().BasicPack, Inst<LevelsMenuView>().currentPack);
	}

	[Fact]
	public void SettingsTreasuryAndTestWindowOpenAndBackQuits()
	{
		Do("press MainMenu ShowSettings");
		Assert.Equal("SettingsMenuView", View);
		Do("back", "press MainMenu ShowTreasury");
		Assert.Equal("TreasuryView", View);
		Do("back");
		Assert.False(Inst<MainMenu>().testWindowBtn.activeSelf);
		// The test button is read at start, so it only appears after a restart whose configure
		// action, passed to the scene build, turns the setting on.
		Restart(() => Inst<BuildTypeSettings>().TestButtonEnabled = true);
		Assert.True(Inst<MainMenu>().testWindowBtn.activeSelf);
		Do("press MainMenu ShowTestWindow");
		Assert.Equal("TestWindowView", View);
		Do("back");
		Assert.Equal("MainMenu", View);
		// Back from the main menu is the only back here that asks the engine loop to quit.
		Assert.False(EngineLoop.QuitRequested);
		Do("back");
		Assert.True(EngineLoop.QuitRequested);
		// With no view left shown, the back key does nothing.
		Inst<ViewManager>().ShowView(null);
		Do("back");
		// Checks that the back key with no view raised no exception in any frame.
		Assert.Empty(EngineLoop.Exceptions);
	}
}

public class PacksMenuTests : MenuTest
{
	[Fact]
	public void PacksShowCountsAndLocksAndOpenOnlyWhenUnlocked()
	{
		// With only 1-1 done, the row shows 1 of 5 basic levels, the next two packs locked and the
		// last pack open.
		Done("1-1");
		Do("press MainMenu ShowPacks");
		Assert.Contains("基础 | 1/5 | 进阶 | 0/5 | 大师 | 0/2 | 大师 | 0/1", Screen);
		Assert.Equal(new[] { "packUnlocked", "packLocked", "packLocked", "packUnlocked" }, Inst<PacksMenuView>().packs.Select(p => p.background.sprite.name));
		Do("press PackView:pack2 ShowPack");
		// The locked advanced pack explains itself instead of opening, with the basic pack's name
		// put in for %s.
		Assert.Contains(Localization.GetText("packs_advanced_locked_desc").Replace("%s", "基础"), Screen);
		Do("back", "press PacksMenuView ToShop");
		Assert.Equal("ShopView", View);
		Do("back", "back", "press PacksMenuView OpenOffer");
		Assert.True(Shown<OfferPopup>());
		Do("back");
		// The master pack opens by watched videos. A count of 199 out of 200 fills the locked text
		// with both numbers, and 200 opens the pack.
		PlayerPrefs.SetInt("play_videos_count", 199);
		Do("press PackView:pack3 ShowPack");
		Assert.Contains(string.Format(Localization.GetText("packs_master_locked_desc"), 199, 200), Screen);
		Do("press PackAvaliblePopUp Back");
		Assert.False(Shown<PackAvaliblePopUp>());
		PlayerPrefs.SetInt("play_videos_count", 200);
		Do("press PackView:pack3 ShowPack");
		Assert.Equal("LevelsMenuView", View);
		// Unlocking by video count is what IsMasterPackUnlocked reports, with no purchase made.
		Assert.True(Inst<PlayerProgressManager>().IsMasterPackUnlocked);
		Do("press LevelsMenuView ToPacks", "press PackView:pack1 ShowPack");
		Assert.Same(Inst<LevelSerialization>().BasicPack, Inst<LevelsMenuView>().currentPack);
		Do("back", "press PacksMenuView ToMainMenu");
		Assert.Equal("MainMenu", View);
	}
}

public class LevelsMenuTests : MenuTest
{
	[Fact]
	public void LevelButtonsAreDoneOpenLockedOrBossAndOnlyOpenOnesPlay()
	{
		Done("1-1");
		Do("press MainMenu ShowPacks", "press PackView:pack1 ShowPack");
		Assert.Contains("基础 1/5", Screen);
		// Button states after only 1-1: 1-1 is done, 1-4 is open with its number shown, and 1-5 is
		// closed with no number. The boss 1-31 has its own closed image over the sprite of the
		// treasure it awards.
		Assert.Equal("levelCompleatedSprite", Level("1-1").background.sprite.name);
		Assert.Equal("levelAvalibleSprite", Level("1-4").background.sprite.name);
		Assert.True(Level("1-4").label.enabled);
		Assert.True(Level("1-5").levelClosedImage.enabled);
		Assert.False(Level("1-5").label.enabled);
		Assert.True(Level("1-31").levelBossClosedImage.enabled);
		Assert.False(Level("1-31").levelClosedImage.enabled);
		Assert.Equal(Inst<TreasuryController>().FindTreasureForLevel("1-31").GetTreasureSprite(false), Level("1-31").background.sprite);
		// Pressing a closed level leaves the level list shown.
		Do("press LevelView:1-5 PlayLevel");
		Assert.Equal("LevelsMenuView", View);
		Do("press LevelsMenuView ToShop");
		Assert.Equal("ShopView", View);
		Do("back", "back", "press LevelsMenuView OpenOffer");
		Assert.True(Shown<OfferPopup>());
		// LevelView:4 names the button by the number it shows, which for 1-4 is 4.
		Do("back", "press LevelView:4 PlayLevel");
		Assert.Equal("1-4", Inst<GameView>().currentLevel.title);
		Do("touch 10 10", "release", "back", "press GamePausePanel GoToLevelListView", "press LevelsMenuView ToPacks");
		Assert.Equal("PacksMenuView", View);
	}

	[Fact]
	public void GrannyStandsBesideTheLevelsOnceUnlockedAndSaysHerPhrase()
	{
		Do("press MainMenu ShowPacks", "press PackView:pack1 ShowPack");
		// FindObjectsOfTypeAll also returns inactive objects, so this checks that no granny object
		// is active before the unlock.
		Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<GrannyPrefab>(), g => g.gameObject.activeInHierarchy);
		// The unlock goes through settings and the contact view; the level list, opened again
		// afterwards, shows her.
		Do("back", "back", "press MainMenu ShowSettings", "press SettingsMenuView ShowConnectUs", "press ConnectUsView UnlockGranny",
			"back", "back", "press MainMenu ShowPacks", "press PackView:pack1 ShowPack");
		GrannyPrefab granny = Resources.FindObjectsOfTypeAll<GrannyPrefab>().Single(g => g.gameObject.activeInHierarchy);
		// She is placed inside the level content holder, so she moves with the buttons.
		Assert.Same(Inst<LevelsMenuView>().contentHolder.transform, granny.transform.parent);
		Assert.Equal("ahead", granny.grannyImage.sprite.name);
		// Her message may come from either phrase list, so any phrase from both is accepted.
		string[] phrases = Localization.GetStringsList("game_baseGrannyPhrases").Concat(Localization.GetStringsList("game_winGrannyPhrases")).ToArray();
		Assert.Contains(granny.popup.messageText.text, phrases);
		Assert.True(granny.popup.gameObject.activeSelf);
		// Tapping her toggles the speech popup: first off, then on again.
		Do("press GrannyPrefab OnClick");
		Assert.False(granny.popup.gameObject.activeSelf);
		Do("press GrannyPrefab OnClick");
		Assert.True(granny.popup.gameObject.activeSelf);
	}

	[Fact]
	public void RateRequestComesOnceAfterMoreBasicLevelsThanTheConfigSays()
	{
		// A saved config sets the threshold to one basic level. The fetch at start fails in tests,
		// so the saved value stays, as the asserts after AwaitConfig check.
		PlayerPrefs.SetString("server_config", "{\"RateLevels\":1}");
		Done("1-1");
		AwaitConfig();
		Assert.Equal(1, Inst<ServerConfig>().Config.RateLevels);
		Do("press MainMenu ShowPacks", "press PackView:pack1 ShowPack");
		// One level done equals the threshold, so no rate request shows yet; it comes only with
		// more.
		Assert.False(Shown<PopUp>());
		Done("1-3");
		AwaitConfig();
		Assert.Equal(1, Inst<ServerConfig>().Config.RateLevels);
		Do("press MainMenu ShowPacks", "press PackView:pack1 ShowPack");
		Assert.Contains("popup PopUp: " + Localization.GetText("common_rate_msg"), Screen);
		// The game counts as rated as soon as the request is shown.
		Assert.True(Inst<ApplicationController>().IsGameRated);
		// Accepting, then five seconds of frames, brings a treasure popup.
		Do("press PopUp OkPress", "wait 5");
		Assert.True(Shown<TreasureRecievedPopup>());
		Do("back", "back", "press PackView:pack1 ShowPack");
		// Opening the list again after that shows no second request.
		Assert.False(Shown<PopUp>());
	}
}

public class PackUnlockTests : MenuTest
{
	[Fact]
	public void FinishingTheRuleLevelsOffersTheAdvancedPack()
	{
		// PlayFirstLevel ends on the finish of 1-1, and the advanced pack is not offered yet.
		PlayFirstLevel();
		Assert.False(Shown<PackAvaliblePopUp>());
		// Declines the offer popup, then goes on to the next level with the same touch, release
		// and wait as Play.
		Do("press OfferPopup Later", "press FinishPanel OnNextClick", "touch 10 10", "release", "wait 1");
		// Solving that level raises the pack popup with the unlocked title.
		Solve("drag 0 3", "drag 5 6");
		Assert.Contains("popup PackAvaliblePopUp: ", Screen);
		Assert.Contains(Localization.GetText("packs_unlocked_title"), Screen);
		Do("press PackAvaliblePopUp TryNow");
		Assert.Equal("LevelsMenuView", View);
		// TryNow opens the advanced pack's level list, and the pack is no longer locked.
		Assert.Same(Inst<LevelSerialization>().AdvancedPack, Inst<LevelsMenuView>().currentPack);
		Assert.False(Inst<LevelSerialization>().IsPackLocked("pack2"));
	}

	[Fact]
	public void LastAdvancedLevelOffersTheMasterPackItsDemoAndAnUnpaidBuy()
	{
		Done(AllButLast);
		// After Done(AllButLast), 2-32 is the only advanced level left undone.
		Play("pack2", "2-32");
		Solve("drag 2 5", "drag 4 6", "tap 5", "tap 5", "tap 3");
		Do("press FinishPanel OnNextClick");
		// After the last advanced level, Next goes to the packs with the master pack popup rather
		// than to another level.
		Assert.Equal("PacksMenuView", View);
		Assert.True(Shown<MasterPackPopup>());
		Do("press MasterPackPopup TryDemo");
		// The demo starts level 4-1. After it is solved the popup shows again, and its buy button,
		// with no store reachable in this class, gives the request error and leaves the pack
		// locked.
		Assert.Equal("4-1", Inst<GameView>().currentLevel.title);
		Solve("drag 1 5", "tap 5", "tap 3");
		Do("press FinishPanel OnNextClick", "press MasterPackPopup BuyPack1");
		Assert.Contains("popup PopUp: " + Localization.GetText("util_requestError"), Screen);
		Assert.False(Inst<PlayerProgressManager>().IsMasterPackUnlocked);
	}

	[Fact]
	public void LastMasterLevelFinishesTheGame()
	{
		Done(AllButLast.Concat(new[] { "2-32", "3-1" }).ToArray());
		// Setting the unlock key directly opens pack3 with no purchase; 3-1 is done, so the boss
		// level 3-2 comes next.
		PlayerPrefs.SetInt("master_pack_unlocked", 1);
		Play("pack3", "3-2");
		Do("press BossStartPopup Play");
		Solve("drag 0 5", "drag 5 6", "drag 1 2", "tap 3", "tap 3", "tap 6", "tap 1");
		Assert.Contains("popup FinishGamePopup: " + Localization.GetText("game_сompleted"), Screen);
		// The completion key is named after the last level solved.
		Assert.Equal(1, PlayerPrefs.GetInt("game_completed_lev_3-2"));
		Do("press FinishGamePopup Back");
		Assert.Equal("MainMenu", View);
	}

	[Fact]
	public void LastMasterLevelWithLevelsLeftPointsToTheFirstUnfinished()
	{
		// The same setup with 1-4 missing, so the game cannot end; the popup's OK opens the first
		// unfinished level, 1-4.
		Done(AllButLast.Where(t => t != "1-4").Concat(new[] { "2-32", "3-1" }).ToArray());
		PlayerPrefs.SetInt("master_pack_unlocked", 1);
		Play("pack3", "3-2");
		Do("press BossStartPopup Play");
		Solve("drag 0 5", "drag 5 6", "drag 1 2", "tap 3", "tap 3", "tap 6", "tap 1");
		Assert.False(Shown<FinishGamePopup>());
		Assert.Contains("popup PopUp: " + Localization.GetText("common_levels_left"), Screen);
		Do("press PopUp OkPress");
		Assert.Equal("1-4", Inst<GameView>().currentLevel.title);
	}
}
