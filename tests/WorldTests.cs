/*
 * Starts the program from prepared data: WorldTest writes a prefs JSON file and old-edition rows
 * into the data folder before the scene is built. Subclasses override Prefs or Rows to set what a
 * launch finds. The tests then check what the program makes of it: treasures, videos, settings,
 * reminders, transferred progress and the server config, plus popups driven directly. Tinted and
 * Music read the state the asserts need, namely whether a treasure's lock tint shows and which
 * clip the second audio source holds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Lays the saved prefs and the older edition's rows in the data folder before the start.</summary>
public abstract class WorldTest : SceneTest
{
	protected virtual string Prefs { get { return null; } }
	protected virtual string Rows { get { return null; } }

	protected override void BeforeStart(string folder)
	{
		// Only values that are overridden get written; with both null, the start sees a fresh
		// install.
		if (Prefs != null) File.WriteAllText(Path.Combine(folder, "playerprefs.json"), Prefs);
		if (Rows != null) File.WriteAllText(Path.Combine(folder, "old_edition_rows.txt"), Rows);
	}

	protected static bool Tinted(int treasure)
	{
		// Treasure numbers start at 1 and the tints are indexed from 0, so treasure 6 is tint 5. A
		// shown tint marks a locked treasure.
		return Inst<TreasuryView>().treasureImageTints[treasure - 1].gameObject.activeSelf;
	}

	protected static AudioSource Music
	{
		// The second AudioSource on the controller is the one whose clip and playing state the
		// tests check as music.
		get { return Inst<AudioController>().GetComponents<AudioSource>()[1]; }
	}
}

public class TreasuryTests : WorldTest
{
	/// <summary>
	/// tr6 is owned from the start, so its tint is off and tapping it opens its info popup, while
	/// tr14 is still locked.
	/// </summary>
	protected override string Prefs { get { return "{\"treasure_unlocked_tr6\":1}"; } }

	[Fact]
	public void GalleryTintsLockedTreasuresTellsHowToGetThemAndShowsTheReceivedOnes()
	{
		Do("press MainMenu ShowTreasury");
		Assert.False(Tinted(6));
		Assert.True(Tinted(14));
		Do("press TreasuryView ClickTreasure tr7");
		// The text for tr7 names level 2 followed by the master pack's name.
		Assert.Contains(Localization.GetText("treasure_howGet_level").Replace("%s", "2 (" + Inst<LevelSerialization>().GetPackName("pack3") + ")"), Screen);
		Do("press PopUp OkPress", "press TreasuryView ClickTreasure tr17");
		Assert.Contains("100", Screen);
		Do("press PopUp OkPress", "press TreasuryView ClickTreasure tr6");
		Assert.Contains("popup TreasureInfoPopup: " + Localization.GetText("tr6_name"), Screen);
		// Unlocking granny awards tr14: the received popup comes after a second and a half and
		// leads to the gallery, where its tint is now off.
		Do("press TreasureInfoPopup Close", "press TreasuryView ToMain", "press MainMenu ShowSettings", "press SettingsMenuView ShowConnectUs", "press ConnectUsView UnlockGranny", "wait 1.5");
		Assert.Contains("popup TreasureRecievedPopup: ", Screen);
		Assert.Contains(Localization.GetText("tr14_name"), Screen);
		Do("press TreasureRecievedPopup ToTreasury");
		Assert.StartsWith("VIEW TreasuryView", Screen);
		Assert.False(Tinted(14));
	}
}

public class VideoTreasureTests : WorldTest
{
	/// <summary>
	/// 49 videos are saved, so one more video hint makes the fiftieth.
	/// </summary>
	protected override string Prefs { get { return "{\"play_videos_count\":49}"; } }

	[Fact]
	public void TheFiftiethWatchedVideoGivesTheFirstTwoVideoTreasuresOnOpeningTheTreasury()
	{
		Do("press MainMenu ShowPacks", "press PacksMenuView ToShop", "press ShopView GetVideoHint", "press PopUp OkPress", "press PopUp OkPress");
		Assert.Equal(50, Inst<PlayerProgressManager>().PlayVideosCount);
		Do("back", "back", "press MainMenu ShowTreasury");
		// Both treasures come on opening the gallery, tr16 first and tr15 a second and a half
		// later, while tr17 stays locked.
		Assert.Contains(Localization.GetText("tr16_name"), Screen);
		Do("wait 1.5");
		Assert.Contains(Localization.GetText("tr15_name"), Screen);
		Assert.False(Tinted(15) || Tinted(16));
		Assert.True(Tinted(17));
	}
}

public class CircleTests : WorldTest
{
	/// <summary>
	/// tr6 is owned and a best score of 100 is saved.
	/// </summary>
	protected override string Prefs { get { return "{\"treasure_unlocked_tr6\":1,\"circle_best_score\":100}"; } }

	static void Rub(int times)
	{
		// One rub is a touch at (10, 10) and then a touch at (540, 960), with no release between.
		for (int i = 0; i < times; i++) Do("touch 10 10", "touch 540 960");
	}

	[Fact]
	public void RubbingTheCircleTreasureOpensTheCircleAndBackLeavesItWithTheWriteUsPromptAndTheScoreTreasure()
	{
		Do("press MainMenu ShowTreasury", "press TreasuryView ClickTreasure tr6");
		// Four rubs are not enough. The fifth, then a release, opens the circle view in place of
		// the info popup and switches to the circle music.
		Rub(4);
		Assert.False(Inst<CircleView>().isActive());
		Rub(1);
		Do("release", "wait 0.1");
		Assert.True(Inst<CircleView>().isActive());
		Assert.False(Inst<TreasureInfoPopup>().isActive());
		Assert.Same(Inst<AudioController>().circle_music, Music.clip);
		Do("back");
		// Leaving asks the player to write in, and the gallery and one of the normal music clips
		// come back.
		Assert.Contains("popup PopUp: " + Localization.GetText("circle_writeUs"), Screen);
		Assert.False(Inst<CircleView>().isActive());
		Assert.True(Inst<TreasuryView>().isActive());
		Assert.Contains(Music.clip, Inst<AudioController>().music);
		Do("press PopUp CancelPress");
		// Cancelling the prompt gives tr17 and sends no mail, so circle_mail_sent stays 0.
		Assert.Contains(Localization.GetText("tr17_name"), Screen);
		Assert.Equal(0, PlayerPrefs.GetInt("circle_mail_sent"));
	}

	[Fact]
	public void OnlyTheCircleTreasureCanBeRubbed()
	{
		Do("press MainMenu ShowSettings", "press SettingsMenuView ShowConnectUs", "press ConnectUsView UnlockGranny", "wait 1.5", "press TreasureRecievedPopup ToTreasury", "press TreasuryView ClickTreasure tr14");
		// Rubbing tr14 six times does nothing, since only tr6 opens the circle.
		Rub(6);
		Assert.False(Inst<CircleView>().isActive());
	}
}

public class SettingsTests : WorldTest
{
	/// <summary>
	/// A saved boss hint counter, so the reset can be seen to remove it.
	/// </summary>
	protected override string Prefs { get { return "{\"boss_hints_left_N31\":0}"; } }

	[Fact]
	public void TogglesRateResetAndCreditsDoWhatTheySay()
	{
		Do("press MainMenu ShowSettings", "press SoundButton OnMouseClick", "press MusicButton OnMouseClick", "press NotificationsButton OnMouseClick", "press SyncButton OnMouseClick");
		// Each toggle flips its default: sound, music and notifications go off, and sync comes on.
		Assert.Equal(new[] { 0, 0, 0, 1 }, new[] { "sound", "music", "notifications", "sync" }.Select(k => PlayerPrefs.GetInt(k)));
		Assert.False(Music.isPlaying);
		// The first rate press opens the rating; after 4.5 seconds and OK, a second press reports
		// it done. Hints stand at 8, three more than the 5 a fresh install starts with.
		Do("press SettingsMenuView RateGame", "wait 4.5", "press PopUp OkPress", "press SettingsMenuView RateGame");
		Assert.Contains(Localization.GetText("common_rate_complete"), Screen);
		Assert.Equal(8, Inst<PlayerProgressManager>().GetHintsAvalible());
		// Cancelling the second confirmation keeps the game. Confirming both steps and cancelling
		// the sync question resets it, and sends one record to the cloud save.
		Do("press PopUp OkPress", "press SettingsMenuView ResetGame", "press PopUp OkPress", "press PopUp CancelPress");
		Assert.Contains(Localization.GetText("settings_resetGame_notReseted"), Screen);
		Do("press PopUp OkPress", "press SettingsMenuView ResetGame", "press PopUp OkPress", "press PopUp OkPress");
		Assert.Contains(Localization.GetText("settings_resetGame_sync"), Screen);
		Do("press PopUp CancelPress");
		Assert.Equal(new[] { "completed=0;hints=8" }, CloudSave.Sent);
		Assert.False(PlayerPrefs.HasKey("boss_hints_left_N31"));
		Do("press SettingsMenuView ShowAuthors", "press AuthorsView MailTo");
		// Mail opens a mailto URL with the localized subject escaped.
		Assert.Contains("URL mailto:support@studio.example?subject=" + Uri.EscapeDataString(Localization.GetText("mail_subject")), Screen);
		// Unlocking granny from the authors view also awards tr14 and sets granny_unlocked.
		Do("press AuthorsView UnlockGranny", "wait 1.5");
		Assert.Contains(Localization.GetText("tr14_name"), Screen);
		Assert.Equal(1, PlayerPrefs.GetInt("granny_unlocked"));
	}
}

public class NotificationTests : WorldTest
{
	/// <summary>
	/// Starts with no hints, so the hints reminder gets scheduled.
	/// </summary>
	protected override string Prefs { get { return "{\"hints\":0}"; } }

	[Fact]
	public void RemindersAreScheduledOnPauseOutOfTheNightClearedOnResumeAndTheHintsReminderGivesHints()
	{
		// After a video hint and a pause, two reminders are scheduled, with ids 3223 and 3113, and
		// the hints one offers 2.
		Do("press MainMenu ShowPacks", "press PacksMenuView ToShop", "press ShopView GetVideoHint", "press PopUp OkPress", "press PopUp OkPress", "pause");
		Assert.Equal(new[] { "3223", "3113" }, LocalNotifications.Scheduled.Select(s => s.Split(' ')[0]));
		Assert.Contains(Localization.GetText("common_notification_hints").Replace("%d", "2"), LocalNotifications.Scheduled[1]);
		foreach (string s in LocalNotifications.Scheduled)
		{
			// The third field of each entry is a delay in seconds. Added to now, it must fall
			// between 9:00, with five seconds of slack, and 21:00.
			TimeSpan time = DateTime.Now.AddSeconds(long.Parse(s.Split(' ')[2].TrimEnd('s', ':'))).TimeOfDay;
			Assert.InRange(time, TimeSpan.FromHours(9) - TimeSpan.FromSeconds(5), TimeSpan.FromHours(21));
		}
		// Resume clears the schedule, and the 1 hint is the one from the video.
		Do("resume");
		Assert.Empty(LocalNotifications.Scheduled);
		Assert.Equal(1, Inst<PlayerProgressManager>().GetHintsAvalible());
		// Resuming from reminder 3113 gives its 2 hints, so 1 becomes 3.
		Do("pause", "resume 3113");
		Assert.Equal(3, Inst<PlayerProgressManager>().GetHintsAvalible());
		// With notifications turned off, quitting schedules nothing.
		Do("back", "back", "press MainMenu ShowSettings", "press NotificationsButton OnMouseClick", "quit");
		Assert.Empty(LocalNotifications.Scheduled);
	}
}

public class TransferTests : WorldTest
{
	/// <summary>
	/// The saved config sets the master threshold to 3 levels. The rows bring three done levels,
	/// enough to unlock the master pack.
	/// </summary>
	protected override string Prefs { get { return "{\"server_config\":\"{\\\"MasterFreeLevels\\\":3}\"}"; } }
	/// <summary>
	/// Rows are key=value lines in which true counts in either case and false does not.
	/// </summary>
	protected override string Rows { get { return "hints=25\nno_ads=true\nlevel_completed_1-1=true\nlevel_completed_1-3=True\nlevel_completed_2-1=true\nlevel_completed_1-4=false\n"; } }

	[Fact]
	public void RowsGiveHintsNoAdsLevelsGrannyAndTheMasterPackByTheSavedServerConfig()
	{
		AwaitConfig();
		PlayerProgressManager progress = Inst<PlayerProgressManager>();
		Assert.Equal(3, Inst<ServerConfig>().Config.MasterFreeLevels);
		Assert.Equal(25, progress.GetHintsAvalible());
		Assert.True(progress.IsRemovedAds);
		Assert.Equal(new[] { true, true, true, false }, new[] { "1-1", "1-3", "2-1", "1-4" }.Select(progress.IsLevelCompleted));
		// Granny's place in pack2 is set somewhere from 0 to 3.
		Assert.InRange(PlayerPrefs.GetInt("granny_progress_lev_pack2", -1), 0, 3);
		Assert.True(progress.IsMasterPackUnlocked);
		Do("press MainMenu ShowPacks");
		// Two basic levels done and one advanced level done.
		Assert.Contains("2/5 | " + Inst<LevelSerialization>().GetPackName("pack2") + " | 1/5", Screen);
		// With the whole pack done, granny stays on its last level whatever the random offset.
		progress.CompleteLevelsBatch(Inst<LevelSerialization>().BasicPack, 5);
		for (int i = 0; i < 20; i++)
		{
			Inst<GrannyController>().TransferedProgressCorrection();
			// Every one of the 20 corrections keeps her place in pack1 between 2 and 4.
			Assert.InRange(PlayerPrefs.GetInt("granny_progress_lev_pack1"), 2, 4);
		}
	}
}

public class TransferUnlimitedTests : WorldTest
{
	/// <summary>
	/// A count of -999 hints in the rows means unlimited. One done level is far below the default
	/// threshold of 200.
	/// </summary>
	protected override string Rows { get { return "hints=-999\nlevel_completed_1-1=true\n"; } }

	[Fact]
	public void UnlimitedHintsRowAndTheDefaultMasterThreshold()
	{
		AwaitConfig();
		Assert.True(Inst<PlayerProgressManager>().IsUnlimitedHints);
		Assert.False(Inst<PlayerProgressManager>().IsMasterPackUnlocked);
	}
}

public class NoTransferTests : WorldTest
{
	[Fact]
	public void FirstLaunchWithoutRowsKeepsTheStartAndTheConfigFallsBackToItsDefaults()
	{
		AwaitConfig();
		// Without rows the start keeps 5 hints, no levels and no removed_ads key. The failed fetch
		// leaves the default config, with a threshold of 200 and IsLevelWithFS true for 1-10.
		Assert.Equal(5, Inst<PlayerProgressManager>().GetHintsAvalible());
		Assert.Equal(0, Inst<PlayerProgressManager>().CompletedLevelsCount);
		Assert.False(PlayerPrefs.HasKey("removed_ads"));
		Assert.Equal(200, Inst<ServerConfig>().Config.MasterFreeLevels);
		Assert.True(Inst<ServerConfig>().IsLevelWithFS("1-10"));
	}
}

public class ServedConfigTests : WorldTest
{
	/// <summary>
	/// The served config asks for a rate after 4 levels and lists 1-3 as its only
	/// AdsFullscreenLevels entry.
	/// </summary>
	const string Served = "{\"RateLevels\":4,\"AdsFullscreenLevels\":[\"1-3\"]}";

	// The servers' folder holds the build's config file for this start.
	protected override void BeforeStart(string folder)
	{
		// The file sits at the path the build fetches, under the served folder that the
		// environment variable points to.
		string served = Path.Combine(folder, "served");
		string file = Path.Combine(served, "studio.example/services/projects/hex.nd/data/v140/config/gp/config.json");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, Served);
		Environment.SetEnvironmentVariable("SERVED_FILES_PATH", served);
	}

	[Fact]
	public void TheConfigFetchedAtStartIsUsedAndSaved()
	{
		try
		{
			AwaitConfig();
			Assert.Equal(4, Inst<ServerConfig>().Config.RateLevels);
			// The served list replaces the default one: 1-10 is no longer in it, and 1-3 is.
			Assert.False(Inst<ServerConfig>().IsLevelWithFS("1-10"));
			Assert.True(Inst<ServerConfig>().IsLevelWithFS("1-3"));
			// The fetched text is stored as it came, under server_config.
			Assert.Equal(Served, PlayerPrefs.GetString("server_config"));
		}
		finally
		{
			// The variable is process-wide, so it is cleared for the tests that run after this
			// one.
			Environment.SetEnvironmentVariable("SERVED_FILES_PATH", null);
		}
	}
}

public class TestWindowTests : WorldTest
{
	[Fact]
	public void TestWindowOpensTheSamplePopups()
	{
		Do("press MainMenu ShowTestWindow", "press TestWindowView OpenOfferPopup");
		Assert.Contains("popup OfferPopup", Screen);
		Do("back", "press TestWindowView OpenBossPopup");
		Assert.Contains("popup BossStartPopup", Screen);
		Do("press BossStartPopup Play", "press TestWindowView OpenPackAvailablePopup");
		Assert.Contains(Localization.GetText("packs_unlocked_title"), Screen);
		Do("back", "press TestWindowView OpenPackUnavailablePopup");
		Assert.Contains("popup PackAvaliblePopUp", Screen);
		Do("back", "press TestWindowView OpenFinishGamePopup");
		Assert.Contains("popup FinishGamePopup", Screen);
		// The sample finish popup does not record the game as finished.
		Assert.False(PlayerPrefs.HasKey("game_completed_lev_3-2"));
	}
}

public class PopupTests : WorldTest
{
	/// <summary>
	/// A saved config with a recommendation enabled and texts for two locales, of which the Chinese
	/// one is shown.
	/// </summary>
	protected override string Prefs { get { return "{\"server_config\":\"{\\\"RecomendationEnabled\\\":true,\\\"RecomendationId\\\":\\\"r1\\\",\\\"RecomendationLink\\\":\\\"https://jones.example\\\",\\\"RecomendationDesc\\\":[{\\\"loc\\\":\\\"en\\\",\\\"text\\\":\\\"Play Jones\\\"},{\\\"loc\\\":\\\"ch\\\",\\\"text\\\":\\\"玩琼斯\\\"}]}\"}"; } }

	[Fact]
	public void MessagePopupModesTextEntryAndTheBannerOfTheServerConfig()
	{
		string said = "";
		PopUp popup = Inst<PopUp>();
		// Back on a yes/no popup runs its cancel action.
		popup.Popup("Sure?", () => said += "ok", () => said += "cancel");
		Do("back");
		// Back on an info popup runs its one callback.
		popup.PopupInfo("Done", () => said += "+info");
		Do("back");
		popup.Popup("Again?", null, () => said += "+stale");
		// PopupWait takes the place of the pending question. Neither the back key, nor the back
		// button, nor Close runs the earlier cancel.
		popup.PopupWait();
		Do("back");
		popup.backButton.onClick.Invoke();
		Assert.Equal("cancel+info", said);
		Assert.Contains("popup PopUp: " + Localization.GetText("util_pleaseWait"), Screen);
		popup.Close();
		Assert.Equal("cancel+info", said);
		Inst<InputPopUp>().Popup("Name?", "abc", s => said = s, () => said = "none");
		Inst<InputPopUp>().input.text = "jo";
		// OnTextChanged upper-cases the input, so "jo" comes back as JO.
		Do("press InputPopUp OnTextChanged", "press InputPopUp OkPress");
		Assert.Equal("JO", said);
		Inst<InputPopUp>().Popup("Name?", null, s => said = s, () => said = "none");
		// Back on the input popup runs its cancel action.
		Do("back");
		Assert.Equal("none", said);
		AwaitConfig();
		// Once the config has loaded, ShowPopup shows the banner and returns true; a second call
		// returns false.
		Assert.True(Inst<RecomendationPopup>().ShowPopup(() => said = "banner closed"));
		Assert.Contains("玩琼斯", Screen);
		// Opening the link closes the banner and runs its close callback.
		Do("press RecomendationPopup OpenGameUrl");
		Assert.Contains("URL https://jones.example", Screen);
		Assert.Equal("banner closed", said);
		Assert.False(Inst<RecomendationPopup>().ShowPopup(null));
	}
}
