/*
 * Checks rules that need no menus. HexRulesTests builds bare HexInfo tiles, turns them and
 * compares them. DataRulesTests reads level-name parsing, date storage and server config lookups
 * from a started scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HexRulesTests
{
	static HexInfo Hex(RotationType type, params (LineDirectionType, LineColorType)[] lines)
	{
		// Every tile starts at the Top turn with only the edges given, so any other edge has no
		// entry in lineColors.
		HexInfo hex = new HexInfo { rotationType = type, currentRotation = LineDirectionType.Top, lineColors = new Dictionary<LineDirectionType, LineColorType>() };
		foreach (var line in lines) hex.lineColors[line.Item1] = line.Item2;
		return hex;
	}

	[Fact]
	public void TurningMovesEachEdgeOneStepClockwiseAndWrapsAfterSix()
	{
		HexInfo hex = Hex(RotationType.RotateAndMove, (LineDirectionType.Top, LineColorType.Red));
		// After one turn, GetColor finds the red edge at TopRight, ColorFor reports red for
		// BottomLeft, and the angle is -60 degrees.
		hex.RotateNext();
		Assert.Equal(LineColorType.Red, hex.GetColor(LineDirectionType.TopRight));
		Assert.Equal(LineColorType.NoColor, hex.GetColor(LineDirectionType.Top));
		Assert.Equal(LineColorType.Red, hex.ColorFor(LineDirectionType.BottomLeft));
		Assert.Equal(-60f, hex.GetRotationAngle());
		// Five more turns make six, which brings the tile back to Top, where GetRotatedDirection
		// returns an edge unchanged.
		for (int i = 0; i < 5; i++) hex.RotateNext();
		Assert.Equal(LineDirectionType.Top, hex.currentRotation);
		Assert.Equal(LineDirectionType.Bottom, hex.GetRotatedDirection(LineDirectionType.Bottom));
	}

	[Fact]
	public void TilesMatchByTheirColoursWhateverTheirTurnButNotAcrossRotationTypes()
	{
		HexInfo a = Hex(RotationType.RotateAndMove, (LineDirectionType.Top, LineColorType.Red), (LineDirectionType.Bottom, LineColorType.Blue));
		HexInfo b = Hex(RotationType.RotateAndMove, (LineDirectionType.Top, LineColorType.Red), (LineDirectionType.Bottom, LineColorType.Blue));
		b.RotateNext();
		// IsMatch ignores the turn: b has been turned once and still matches a.
		Assert.True(a.IsMatch(b));
		Assert.False(a.IsMatch(Hex(RotationType.NoRotate, (LineDirectionType.Top, LineColorType.Red), (LineDirectionType.Bottom, LineColorType.Blue))));
		Assert.False(a.IsMatch(Hex(RotationType.RotateAndMove, (LineDirectionType.Top, LineColorType.Red), (LineDirectionType.Bottom, LineColorType.Green))));
		// A missing edge counts as a difference, just as a different colour does.
		Assert.False(a.IsMatch(Hex(RotationType.RotateAndMove, (LineDirectionType.Top, LineColorType.Red))));
		// A cell with no hex does not match a cell that holds a tile.
		Assert.False(new CellInfo().IsMatchInfo(new CellInfo { hexInfo = a }));
	}
}

public class DataRulesTests : SceneTest
{
	[Fact]
	public void LevelNamesGiveTheirNumberLetterAndPack()
	{
		LevelSerialization levels = Inst<LevelSerialization>();
		// The number is the digits after the letters, and a name with no digits gives 0. MD1 gives
		// the letter M yet belongs to the master demo pack, while M2 belongs to the master pack.
		Assert.Equal(12, new LevelListItemInfo { fileName = "N12" }.GetLevelNum());
		Assert.Equal(0, new LevelListItemInfo { fileName = "N" }.GetLevelNum());
		Assert.Equal(1, new LevelListItemInfo { fileName = "MD1" }.GetLevelNum());
		Assert.Equal("M", new LevelListItemInfo { fileName = "MD1" }.GetLevelLetter());
		Assert.Same(levels.MasterDemoPack, new LevelListItemInfo { fileName = "MD1" }.GetPack());
		Assert.Same(levels.MasterPack, new LevelListItemInfo { fileName = "M2" }.GetPack());
		Assert.Same(levels.AdvancedPack, new LevelListItemInfo { fileName = "A10" }.GetPack());
		// The level after the basic pack's fifth and last one is the advanced pack's first.
		Assert.Same(levels.BasicPack.levels[1], levels.FindNextLevelTo(levels.BasicPack.levels[0], false));
		Assert.Same(levels.AdvancedPack.levels[0], levels.FindNextLevelTo(levels.BasicPack.levels[4], false));
	}

	[Fact]
	public void DatesAreKeptToTheMillisecond()
	{
		Assert.False(PlayerPrefsUtils.HasDateTime("test_date"));
		DateTime date = new DateTime(2026, 12, 13, 23, 5, 7, 250);
		// Three ticks are less than a millisecond and do not survive the round trip, so the value
		// read back equals the whole-millisecond date.
		PlayerPrefsUtils.SetDateTime("test_date", date.AddTicks(3));
		Assert.True(PlayerPrefsUtils.HasDateTime("test_date"));
		Assert.Equal(date, PlayerPrefsUtils.GetDateTime("test_date"));
	}

	[Fact]
	public void ServerConfigLooksUpHintsAndSavingsByPack()
	{
		ServerConfig config = Inst<ServerConfig>();
		// Hints and savings are looked up per item, and an item with none gives 0.
		Assert.Equal(7, config.GetHintsCount(InAppController.InAppItem.OfferPack1v140));
		Assert.Equal(0, config.GetHintsCount(InAppController.InAppItem.OfferPack3v140));
		Assert.Equal(40, config.GetSaveValue(InAppController.InAppItem.OfferPack1v140));
		Assert.Equal(0, config.GetSaveValue(InAppController.InAppItem.HintsPack1v140));
		Assert.True(config.IsLevelWithFS("2-32"));
	}
}
