/*
 * Loads the level catalogue from the Levels/list resource once, caches it as four packs in fixed
 * order (basic, advanced, master, master demo), and answers lookups over it. ParsePacks links the
 * packs, gives each level its pack, and builds a flat list of the first three packs before asking
 * PlayerProgressManager to refresh availability. Next-level, lock and numbering queries walk these
 * links and lists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelSerialization : Singleton<LevelSerialization>
{
	private const string levelsPath = "/Resources/Levels/";

	/// <summary>
	/// Filled by ParsePacks on the first read of Packs or AllLevelsList; indexes 0 to 3 back the
	/// four pack properties.
	/// </summary>
	private List<PackInfo> cachedPacks;

	/// <summary>
	/// Holds basic, advanced and master levels in that order; master demo levels are left out.
	/// </summary>
	private List<LevelListItemInfo> allLevels;

	public List<PackInfo> Packs
	{
		get
		{
			if (cachedPacks == null)
			{
				ParsePacks();
			}
			return cachedPacks;
		}
	}

	public PackInfo BasicPack
	{
		get
		{
			return Packs[0];
		}
	}

	public PackInfo AdvancedPack
	{
		get
		{
			return Packs[1];
		}
	}

	public PackInfo MasterPack
	{
		get
		{
			return Packs[2];
		}
	}

    public PackInfo MasterDemoPack
    {
        get
        {
            return Packs[3];
        }
    }

    public List<LevelListItemInfo> AllLevelsList
	{
		get
		{
			if (allLevels == null)
			{
				ParsePacks();
			}
			return allLevels;
		}
	}

	public LevelInfo LoadFromFile(string filename)
	{
		// Loads Levels/<filename> as text and parses it; fileName is then set to the requested
		// name.
		LevelInfo levelInfo = JsonParser.ParseJson(((TextAsset)Resources.Load("Levels/" + filename, typeof(TextAsset))).text, typeof(LevelInfo)) as LevelInfo;
		levelInfo.fileName = filename;
		return levelInfo;
	}

	public LevelListItemInfo FindLevelListItemInfoByName(string name)
	{
		foreach (PackInfo pack in Packs)
		{
			foreach (LevelListItemInfo level in pack.levels)
			{
				if (level.fileName == name)
				{
					return level;
				}
			}
		}
		return null;
	}

	public LevelListItemInfo FindLevelListItemInfoByTitle(string title)
	{
		foreach (PackInfo pack in Packs)
		{
			foreach (LevelListItemInfo level in pack.levels)
			{
				if (level.title == title)
				{
					return level;
				}
			}
		}
		return null;
	}

	public string FindLevelFilenameByTitle(string title)
	{
		foreach (PackInfo pack in Packs)
		{
			LevelListItemInfo levelListItemInfo = pack.levels.Find(l => l.title == title);
			if (levelListItemInfo != null)
			{
				return levelListItemInfo.fileName;
			}
		}
		// Falls back to the title itself when no level has it.
		return title;
	}

	public string FindLevelTitleByFilename(string fileName)
	{
		foreach (PackInfo pack in Packs)
		{
			LevelListItemInfo levelListItemInfo = pack.levels.Find(l => l.fileName == fileName);
			if (levelListItemInfo != null)
			{
				return levelListItemInfo.title;
			}
		}
		// Falls back to the file name itself when no level has it.
		return fileName;
	}

    //---------------------------------
    public LevelListItemInfo FindNextLevelTo(LevelListItemInfo level, bool onlyUnfinished)
    {
        // Calls the private one-argument overload; when only unfinished levels are wanted,
        // completed ones are skipped by recursing until an unfinished level or null is reached.
        LevelListItemInfo levelInfo = Singleton<LevelSerialization>.inst.FindNextLevelTo(level);
        if (onlyUnfinished && levelInfo != null && Singleton<PlayerProgressManager>.inst.IsLevelCompleted(levelInfo.title))
        {
            return this.FindNextLevelTo(levelInfo, onlyUnfinished);
        }
        return levelInfo;
    }

    private LevelListItemInfo FindNextLevelTo(LevelListItemInfo level)
    {
        PackInfo pack = level.pack;
        List<LevelListItemInfo> levels = pack.levels;
        // The last level of a pack leads to the first level of nextPackInfo, which ParsePacks sets
        // only for basic and advanced; otherwise null.
        if (levels.Last() == level)
        {
            if (pack.nextPackInfo != null)
            {
                return pack.nextPackInfo.levels[0];
            }
        }
        else
        {
            return levels[levels.IndexOf(level) + 1];
        }
        return null;
    }
    //---------------------------------

    public PackInfo FindPackById(string packId)
	{
		return Packs.FirstOrDefault(p => p.packId == packId);
	}

	public bool IsPackLocked(string packId)
	{
		// The cheat flag unlocks every pack.
		if (Singleton<BuildTypeSettings>.inst.LevelsUnlocked)
		{
			return false;
		}

        if(packId == Singleton<LevelSerialization>.inst.MasterPack.packId)
        {
            return !Singleton<PlayerProgressManager>.inst.IsMasterPackUnlocked;
        }

        PackInfo packInfo = FindPackById(packId);

		// Locked while fewer levels of the previous pack are completed than unlockRuleLevels, e.g.
		// 15 done against a rule of 20; packs without prevPackInfo, and unknown ids, stay open.
		if (packInfo != null && packInfo.prevPackInfo != null && Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(packInfo.prevPackInfo).Count < packInfo.unlockRuleLevels)
		{
			return true;
		}
		return false;
	}

	public string GetPackName(string packId)
	{
		if (packId == AdvancedPack.packId)
		{
			return Localization.inst["packs_advanced"];
		}
		// Master demo shares the master name; any other id, including unknown ones, gets the basic
		// name.
		if (packId == MasterPack.packId || packId == MasterDemoPack.packId)
		{
			return Localization.inst["packs_master"];
		}
		return Localization.inst["packs_basic"];
	}

	private void ParsePacks()
    {
        PackInfoList packInfoList = JsonParser.ParseJson(((TextAsset)Resources.Load("Levels/list", typeof(TextAsset))).text, typeof(PackInfoList)) as PackInfoList;

        List<PackInfo> packList = new List<PackInfo>();
        packList.Add(packInfoList.basicPack);
        packList.Add(packInfoList.advancedPack);
        packList.Add(packInfoList.masterPack);
        packList.Add(packInfoList.masterDemoPack);

        packList[0].nextPackInfo = packList[1];
        packList[1].nextPackInfo = packList[2];
        // Only advanced gets a previous pack here, which IsPackLocked's completion rule needs.
        packList[1].prevPackInfo = packList[0];
        foreach (PackInfo item in packList)
        {
            foreach (LevelListItemInfo level in item.levels)
            {
                level.pack = item;
            }
        }
         
        // Both caches are set before RefreshAvailableLevels, so if that call reads Packs or
        // AllLevelsList it gets them without parsing again.
        cachedPacks = packList; 

        allLevels = new List<LevelListItemInfo>();
		allLevels.AddRange(BasicPack.levels);
		allLevels.AddRange(AdvancedPack.levels);
		allLevels.AddRange(MasterPack.levels);
		Singleton<PlayerProgressManager>.inst.RefreshAvailableLevels();
	}


	public int GetLevelTotalNumber(LevelListItemInfo levelInfo)
	{
		// 1-based position in the flat list, e.g. with 150 basic levels the first advanced level
		// gives 151; reads the field directly, so the catalogue must already be parsed, and master
		// demo levels give -1.
		if (allLevels.Contains(levelInfo))
		{
			return allLevels.IndexOf(levelInfo) + 1;
		}
		return -1;
	}
}
