using System;

/// <summary>
/// One entry of the level list. The pack link is filled in by LevelSerialization.ParsePacks.
/// </summary>
public class LevelListItemInfo
{
	public string fileName;

	public string title;

	public PackInfo pack;

    public bool boss;

	public int GetLevelNum()
	{
		try
		{
			// Drops the pack's letter, or the two of "MD", so "N12" gives 12 and "MD1" gives 1. Any
			// name that fails to parse gives 0.
			return int.Parse(fileName.Remove(0, fileName.StartsWith("MD") ? 2 : 1));
		}
		catch (Exception)
		{
			return 0;
		}
	}

	public string GetLevelLetter()
	{
		// N is tested before A and M; an "MD" name returns "M". Names with no letter count as N.
		if (fileName.Contains("N"))
		{
			return "N";
		}
		if (fileName.Contains("A"))
		{
			return "A";
		}
		if (fileName.Contains("M"))
		{
			return "M";
		}
		return "N";
	}

	public PackInfo GetPack()
	{
		if (fileName.Contains("N"))
		{
			return Singleton<LevelSerialization>.inst.BasicPack;
		}
		if (fileName.Contains("A"))
		{
			return Singleton<LevelSerialization>.inst.AdvancedPack;
		}
		// "MD" must be tested before "M", because every MD name also contains M.
		if (fileName.Contains("MD"))
		{
			return Singleton<LevelSerialization>.inst.MasterDemoPack;
		}
		if (fileName.Contains("M"))
		{
			return Singleton<LevelSerialization>.inst.MasterPack;
		}
		return Singleton<LevelSerialization>.inst.BasicPack;
	}
}
