/*
 * Drives the game with text commands passed to Do, such as pressing a named method on a view,
 * touch, release, dragging between cells, tap, wait and back. It then checks the result both in
 * the Screen text and on live objects reached through Inst, Driver.Cell and Hex. Most tests start
 * at the main menu and reach a level through Open. Several first change state directly, by
 * unlocking levels, setting the hint stock or completing pack levels, so those calls must come
 * before the menu presses.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing levels: the board, pause and resume, hints, tutorials and boss levels.</summary>
public class GameTests : SceneTest
{
	/// <summary>
	/// Returns the live GameView instance, so each read reflects the current level, hint mode and
	/// counters.
	/// </summary>
	static GameView Game
	{
		get { return Inst<GameView>(); }
	}

	/// <summary>
	/// Gives the HexInfo object sitting in a cell; Assert.Same on two reads shows whether a tile
	/// stayed in its cell.
	/// </summary>
	static HexInfo Hex(int cell)
	{
		return Driver.Cell(cell).boardHex.cellInfo.hexInfo;
	}

	/// <summary>From the packs menu: opens the pack and taps the level's button (boss buttons show no number).</summary>
	static void Open(string pack, string title)
	{
		Do("press PackView:" + pack + " ShowPack");
		Level(title).PlayLevel();
	}

	/// <summary>Pause, the pause panel's level list, then back to the packs menu.</summary>
	static void LeaveToPacks()
	{
		// The first back opens the pause popup, as the pause test asserts; the last back leaves
		// the level list.
		Do("back", "press GamePausePanel GoToLevelListView", "back");
	}

	[Fact]
	public void MatchedEdgesLightAndTheMenuShowsTheLevelDoneAndTheNextTwoOpen()
	{
		Do("press MainMenu ShowPacks");
		Open("pack1", "1-1");
		// The touch and release close the tutorial panel, as the tutorial test shows, so later
		// drags reach the board.
		Do("touch 10 10", "release", "wait 1");
		Assert.Equal("Green", Driver.Cell(0).boardHex.Bottom.sprite.name);
		// Dragging tile 0 onto cell 1 makes the touching edges match, and both switch to the
		// GreenLight sprite.
		Do("drag 0 1");
		Assert.Equal("GreenLight", Driver.Cell(1).boardHex.Bottom.sprite.name);
		Assert.Equal("GreenLight", Driver.Cell(0).boardHex.Top.sprite.name);
		Do("wait 3", "press FinishPanel OnMenuClick");
		Assert.StartsWith("VIEW LevelsMenuView", Screen);
		// FindObjectsOfTypeAll also returns inactive objects, so only active level buttons are
		// kept and indexed.
		LevelView[] levels = Resources.FindObjectsOfTypeAll<LevelView>().Where(l => l.gameObject.activeInHierarchy).ToArray();
		Assert.True(levels[0].compleated);
		// Buttons 1 and 2 are open and button 3 is closed, so finishing 1-1 opened the next two
		// levels.
		Assert.Equal(new[] { false, false, true }, levels.Skip(1).Take(3).Select(l => l.levelClosedImage.enabled));
		Assert.True(levels[4].levelBossClosedImage.enabled);
	}

	[Fact]
	public void TapTurnsATileWhileFixedTilesAndTurnOnlyTilesStayInPlace()
	{
		// Unlocking all levels lets 2-2 open without finishing the earlier ones.
		Inst<BuildTypeSettings>().LevelsUnlocked = true;
		Do("press MainMenu ShowPacks");
		Open("pack2", "2-2");
		Do("touch 10 10", "release");
		HexInfo turnOnly = Hex(3), locked = Hex(2);
		// Each drag tries to move a tile that must stay, and tap 2 tries to turn the fixed tile,
		// which keeps rotation Top.
		Do("drag 3 0", "drag 0 2", "drag 2 0", "tap 2");
		Assert.Same(turnOnly, Hex(3));
		Assert.Same(locked, Hex(2));
		Assert.Equal(LineDirectionType.Top, locked.currentRotation);
		Do("tap 3", "wait 0.5");
		// A tap turns the turn-only tile in place; a second tap and one drag then finish the
		// level.
		Assert.Equal(LineDirectionType.TopLeft, turnOnly.currentRotation);
		Do("tap 3", "wait 0.5", "drag 0 5", "wait 1");
		Assert.Contains("popup FinishPanel", Screen);
	}

	[Fact]
	public void PauseSavesTheMovedBoardWhichTheMainMenuOffersAfterARestart()
	{
		Do("press MainMenu ShowPacks");
		Open("pack1", "1-3");
		Do("touch 10 10", "release", "back");
		Assert.Contains("popup GamePausePanel", Screen);
		// Pausing before any move leaves no unfinished game to offer; after ResetLevel the
		// tutorial shows again and there is still none.
		Assert.False(Inst<PlayerProgressManager>().HasUncompletedGames());
		Do("press GamePausePanel ContinuePlay", "drag 0 3", "back", "press GamePausePanel ResetLevel");
		Assert.Contains("popup EducationPanel", Screen);
		Assert.False(Inst<PlayerProgressManager>().HasUncompletedGames());
		Do("touch 10 10", "release", "drag 0 3", "back", "press GamePausePanel ShowTreasury");
		Assert.StartsWith("VIEW TreasuryView", Screen);
		// Reopening 1-3 from the list keeps the moved board and skips the tutorial.
		Do("back", "press GamePausePanel GoToLevelListView", "press LevelView:3 PlayLevel");
		Assert.DoesNotContain("EducationPanel", Screen);
		Assert.Contains("cell 3: TopRight=Red", Screen);
		Do("drag 1 2");
		// After Restart, the packs button asks to resume, and OK restores the last drag, the
		// earlier move and the level.
		Restart();
		Do("press MainMenu ShowPacks");
		Assert.Contains("popup PopUp: 有一局没有完成，要继续吗？", Screen);
		Do("press PopUp OkPress");
		Assert.Contains("cell 2: TopRight=Yellow Bottom=Yellow", Screen);
		Assert.Contains("cell 3: TopRight=Red", Screen);
		Assert.Equal("1-3", Game.currentLevel.title);
	}

	[Fact]
	public void AHintMovesOrTurnsTheTappedTileToItsSolutionFixesItAndCostsOne()
	{
		Inst<BuildTypeSettings>().LevelsUnlocked = true;
		Do("press MainMenu ShowPacks");
		Open("pack1", "1-4");
		Do("touch 10 10", "release", "press GameView OnHintPress");
		Assert.True(Game.hintText.enabled);
		// In hint mode a drag does not move the tile, so cell 5 does not show the dragged tile's
		// edge.
		Do("drag 2 5");
		Assert.DoesNotContain("cell 5: TopRight=Orange", Screen);
		Do("tap 7");
		Assert.False(Game.hintText.enabled);
		// Tapping cell 7 spends one hint, 5 to 4, stored under "hints"; once it settles, cell 8
		// shows the solved tile fixed.
		Assert.Equal("4", Game.hintsCountText.text);
		Assert.Equal(4, PlayerPrefs.GetInt("hints"));
		Do("wait 1.5");
		Assert.Contains("cell 8: Top=Red Bottom=Green TopLeft=Red fixed solved", Screen);
		LeaveToPacks();
		Open("pack2", "2-2");
		Do("touch 10 10", "release", "press GameView OnHintPress", "tap 3", "wait 1");
		// A hint on a turn-only tile turns it to its solution and fixes it, and the stock drops
		// from 4 to 3.
		Assert.Equal(LineDirectionType.Top, Hex(3).currentRotation);
		Assert.True(Hex(3).@fixed);
		Assert.Equal("3", Game.hintsCountText.text);
	}

	[Fact]
	public void WithNoHintsLeftTheAdTipShowsAVideoGivesHintsAndUnlimitedHintsShowInfinity()
	{
		Inst<PlayerProgressManager>().SetHintsAvalible(0);
		PlayFirstLevel();
		Do("press FinishPanel OnNextClick", "touch 10 10", "release", "press GameView OnHintPress");
		// With no hints left, the hint button shows a popup instead of entering hint mode.
		Assert.Contains("popup PopUp: 看一段视频就能得到提示", Screen);
		Assert.False(Game.hintMode);
		Do("press PopUp OkPress", "press GameView OnGetVideosHitPress", "press PopUp OkPress");
		Assert.Contains("你得到了1个提示", Screen);
		Assert.Equal("1", Game.hintsCountText.text);
		Do("press PopUp OkPress");
		Inst<PlayerProgressManager>().SetUnlimitedHints();
		// SetUnlimitedHints alone does not update the label, so the test refreshes it; a spent
		// hint still shows ∞.
		Game.HintsCountTextUpdate();
		Assert.Equal("∞", Game.hintsCountText.text);
		Do("press GameView OnHintPress", "tap 0", "wait 1.5");
		Assert.True(Inst<PlayerProgressManager>().IsUnlimitedHints);
		Assert.Equal("∞", Game.hintsCountText.text);
	}

	[Fact]
	public void AnUnlimitedHintsBuildRefillsAnEmptyStockInsteadOfTheAdTip()
	{
		Inst<BuildTypeSettings>().UnlimitedHints = true;
		Inst<PlayerProgressManager>().SetHintsAvalible(0);
		PlayFirstLevel();
		Do("press FinishPanel OnNextClick", "touch 10 10", "release", "press GameView OnHintPress");
		Assert.DoesNotContain("popup PopUp", Screen);
		Assert.False(Game.hintMode);
		// The build setting refills the empty stock to 5 and shows no popup or hint mode.
		Assert.Equal("5", Game.hintsCountText.text);
	}

	[Fact]
	public void EachTutorialLevelShowsItsTutorialAndATouchClosesIt()
	{
		Inst<BuildTypeSettings>().LevelsUnlocked = true;
		Do("press MainMenu ShowPacks");
		string[] titles = { "1-1", "1-3", "1-4", "1-5", "2-1", "2-2", "2-10", "2-31", "2-32" };
		// Each key is its title without the dash, so "2-31" gives "231"; only 1-5, index 3, has a
		// "5 | " prefix.
		string[] keys = { "1", "3", "4", "5", "21", "22", "210", "231", "232" };
		for (int i = 0; i < titles.Length; i++)
		{
			Open("pack" + titles[i][0], titles[i]);
			Do("wait 2");
			Assert.Contains("popup EducationPanel: " + (i == 3 ? "5 | " : "") + Localization.GetText("tutorial_" + keys[i]), Screen);
			Do("wait 6", "touch 10 10", "release");
			Assert.DoesNotContain("EducationPanel", Screen);
			LeaveToPacks();
		}
		Open("pack3", "3-1");
		Assert.DoesNotContain("EducationPanel", Screen);
		LeaveToPacks();
		Inst<PlayerProgressManager>().SetHintsAvalible(0);
		// With the hint stock at zero, reopening 1-5 shows no tutorial panel.
		Open("pack1", "1-5");
		Assert.DoesNotContain("EducationPanel", Screen);
	}

	[Fact]
	public void AClosedTutorialLeavesTheNextFingerVisibleAndLaterLevelsTweensRunning()
	{
		Inst<BuildTypeSettings>().LevelsUnlocked = true;
		Do("press MainMenu ShowPacks");
		Open("pack2", "2-1");
		Do("wait 3.5", "touch 10 10", "release");
		LeaveToPacks();
		Open("pack1", "1-1");
		Do("wait 16");
		// Sixteen seconds after 1-1 opens, the finger image is fully opaque, even though the 2-1
		// tutorial was closed earlier.
		Assert.Equal(1f, Game.educationPanel.fingerImage.color.a);
		Do("touch 10 10", "release");
		bool ran = false;
		// The delayed call is set up before leaving the level and has run 1.5 seconds after 3-1
		// opens, so leaving and opening levels do not cancel pending tweens.
		LeanTween.delayedCall(1, () => ran = true);
		LeaveToPacks();
		Open("pack3", "3-1");
		Do("wait 1.5");
		Assert.True(ran);
	}

	[Fact]
	public void ABossLevelIntroducesItsTreasureCountsItsOwnHintsAndAwardsTheTreasure()
	{
		// Completing four pack levels opens the boss level 1-31.
		Inst<PlayerProgressManager>().CompleteLevelsBatch(Inst<LevelSerialization>().BasicPack, 4);
		Do("press MainMenu ShowPacks");
		Open("pack1", "1-31");
		Assert.Contains("popup BossStartPopup: 跳过 | 开始 | 首领关 | 过关可得宝物： | 古老的圆盘", Screen);
		Do("press BossStartPopup Play");
		// The boss level starts with its own count of 1, and spending it leaves the general stock
		// at 5.
		Assert.Equal("1", Game.hintsCountText.text);
		Do("press GameView OnHintPress", "tap 0", "wait 1.5");
		Assert.Equal("0", Game.hintsCountText.text);
		Assert.Equal(5, Inst<PlayerProgressManager>().GetHintsAvalible());
		Do("press GameView OnHintPress");
		// When the boss count is 0, the hint button does not enter hint mode.
		Assert.False(Game.hintMode);
		Do("drag 2 5", "wait 0.5", "drag 1 4", "wait 1");
		FinishPanel finish = Game.finishPanel;
		// Finishing the boss level unlocks tr6 and shows its gem as the prize, which hides after 3
		// seconds while the finish tutorial appears.
		Assert.True(Inst<TreasuryController>().FindTreasureById("tr6").Unlocked);
		Assert.True(finish.prizeImage.gameObject.activeSelf);
		Assert.Same(Inst<TreasuryController>().gemsClean[5], finish.prizeImage.sprite);
		Do("wait 3");
		Assert.False(finish.prizeImage.gameObject.activeSelf);
		Assert.True(finish.tutorial.activeSelf);
		Do("press FinishPanel OnMenuClick");
		// While that tutorial shows, the menu button stays in GameView; only ShowTreasury moves on
		// and sets treasury_opened to 1.
		Assert.StartsWith("VIEW GameView", Screen);
		Do("press FinishPanel ShowTreasury");
		Assert.StartsWith("VIEW TreasuryView", Screen);
		Assert.False(finish.tutorial.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("treasury_opened"));
	}

	[Fact]
	public void SkippingABossPlaysTheVideoAndStartsTheNextLevelWhileAResumedBossKeepsItsHintCount()
	{
		Inst<PlayerProgressManager>().CompleteLevelsBatch(Inst<LevelSerialization>().BasicPack, 4);
		Do("press MainMenu ShowPacks");
		Open("pack1", "1-31");
		Do("press BossStartPopup Skip");
		// Skip plays one video and starts 2-1.
		Assert.Equal("2-1", Game.currentLevel.title);
		Assert.Equal(1, Inst<PlayerProgressManager>().PlayVideosCount);
		Do("touch 10 10", "release");
		LeaveToPacks();
		Open("pack1", "1-31");
		Do("press BossStartPopup Play", "press GameView OnHintPress", "tap 0", "wait 1.5");
		LeaveToPacks();
		Open("pack1", "1-31");
		// A started boss level reopens without the intro popup and keeps its spent hint count of
		// 0.
		Assert.DoesNotContain("BossStartPopup", Screen);
		Assert.Equal("0", Game.hintsCountText.text);
	}
}
