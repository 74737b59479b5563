/*
 * Keeps the player's progress in PlayerPrefs: completed levels, hint balances, purchase flags,
 * video-hint timing and saved mid-game boards. Saved boards live in an in-memory dictionary keyed
 * by level file name. Start loads them, and each save writes every board under "level_progress_"
 * plus its file name, along with a JSON array of those names. Which levels a player may open is
 * cached per pack by RefreshAvailableLevels, and IsLevelAvalible only reads that cache. Hints come
 * from a global "hints" balance with a running "hints_delta", or in boss mode from a separate
 * counter for each level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

public class PlayerProgressManager : Singleton<PlayerProgressManager>
{
    /// <summary>
    /// Stored under "hints" to mean unlimited; Increase and Decrease leave the balance alone while
    /// it is set, so the stored value stays at this number.
    /// </summary>
    public const int UnlimitedHintsNumber = -999;

    /// <summary>
    /// Level file name mapped to its serialized board, which LoadUncompletedGame parses as a JSON
    /// list of CellInfo.
    /// </summary>
    private Dictionary<string, string> uncompletedGames = new Dictionary<string, string>();
    /// <summary>
    /// Pack id mapped to the level titles the player may open, rebuilt by RefreshAvailableLevels.
    /// </summary>
    private Dictionary<string, List<string>> availableLevels = new Dictionary<string, List<string>>();

    /// <summary>
    /// Raised last in ResetProgress, after keys are deleted and availability is rebuilt.
    /// </summary>
    public event Action OnProgressResetted;

    public Dictionary<string, string> UncompletedGames
    {
        get { return uncompletedGames; }
    }

    public bool IsUnlimitedHints
    {
        get
        {
            return GetHintsAvalible() == UnlimitedHintsNumber;
        }
    }

    public bool IsRemovedAds
    {
        get
        {
            return PlayerPrefs.GetInt("removed_ads", 0) > 0;
        }
    }

    public int CompletedLevelsCount
    {
        get
        {
            // Counts completed titles in the basic, advanced and master packs only.
            return Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelSerialization>.inst.BasicPack).Count +
                Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelSerialization>.inst.AdvancedPack).Count +
                Singleton<PlayerProgressManager>.inst.LevelsCompletedInPack(Singleton<LevelSerialization>.inst.MasterPack).Count;
        }
    }

    public bool AllLevelsCompleted
    {
        get
        {
            // Stays true only if each of the three packs has as many completed titles as levels;
            // the checks stop at the first pack that falls short.
            bool result = true;

            if(LevelsCompletedInPack(Singleton<LevelSerialization>.inst.BasicPack).Count != Singleton<LevelSerialization>.inst.BasicPack.levels.Count)
            {
                result = false;
            }
            else if(LevelsCompletedInPack(Singleton<LevelSerialization>.inst.AdvancedPack).Count != Singleton<LevelSerialization>.inst.AdvancedPack.levels.Count)
            {
                result = false;
            }
            else if(LevelsCompletedInPack(Singleton<LevelSerialization>.inst.MasterPack).Count != Singleton<LevelSerialization>.inst.MasterPack.levels.Count)
            {
                result = false;
            }

            return result;
        }
    }

    public bool IsMasterPackUnlocked
    {
        get
        {
            return PlayerPrefs.GetInt("master_pack_unlocked", 0) > 0;
        }
    }

    public string UserId
    {
        get
        {
            // Falls back to DeviceId when no user id was stored, which creates the device id on
            // first read.
            if(!PlayerPrefs.HasKey("user_id"))
            {
                return DeviceId;
            }
            else
            {
                return PlayerPrefs.GetString("user_id");
            }
        }

        set
        {
            PlayerPrefs.SetString("user_id", value);
        }
    }

    public string DeviceId
    {
        get
        {
            if(!PlayerPrefs.HasKey("device_id"))
            {
                // A lowercased GUID is generated once and stored, so later reads return the same
                // value.
                PlayerPrefs.SetString("device_id", System.Guid.NewGuid().ToString().ToLower());
            }

            return PlayerPrefs.GetString("device_id");
        }
    }

    public bool IsFinishedLastLevel
    {
        get
        {
            // The master pack's last level counts as the final one only when that pack is
            // unlocked; otherwise the advanced pack's last level does.
            return IsLevelCompleted(IsMasterPackUnlocked ? Singleton<BuildTypeSettings>.inst.MasterLastLevel : Singleton<BuildTypeSettings>.inst.AdvancedLastLevel);
        }
    }

    public bool IsVideoHintTaked
    {
        get
        {
            if(PlayerPrefsUtils.HasDateTime("video_hint_used_day"))
            {
                // True while fewer than VideoDelay seconds have passed since TakeVideoHint; with a
                // delay of 3600 and a hint taken 1000 seconds ago it is true. With no stored date
                // it is false.
                return (DateTime.Now - PlayerPrefsUtils.GetDateTime("video_hint_used_day")).TotalSeconds < Singleton<ServerConfig>.inst.Config.VideoDelay;
            }

            return false;
        }
    }

    public int PlayVideosCount
    {
        get
        {
            return PlayerPrefs.GetInt("play_videos_count");
        }
    }

    public TimeSpan VideoHintTimeLeft
    {
        get
        {
            // Delay minus elapsed time, so a delay of 3600 with 1000 seconds elapsed gives 2600
            // seconds; the result goes negative once the delay has passed.
            return TimeSpan.FromSeconds(Singleton<ServerConfig>.inst.Config.VideoDelay - (DateTime.Now - PlayerPrefsUtils.GetDateTime("video_hint_used_day")).TotalSeconds);
        }
    }

    public int DaysFromFirstLaunch
    {
        get
        {
            DateTime firstLaunchDate = PlayerPrefsUtils.GetDateTime("first_launch_date");

            Debug.Log("FL = " + firstLaunchDate.ToLongDateString());

            // Moves the first launch to midnight so the result counts calendar days: a first
            // launch yesterday at 23:50 gives 1 at any time today.
            TimeSpan daysFromFLTimeSpan = DateTime.Today - new DateTime(firstLaunchDate.Year, firstLaunchDate.Month, firstLaunchDate.Day, 0, 0, 0);

            Debug.Log("Timespan = " + daysFromFLTimeSpan.ToString());
            Debug.Log("Days = " + daysFromFLTimeSpan.TotalDays.ToString());

            return (int)daysFromFLTimeSpan.TotalDays;
        }
    }

    /// <summary>
    /// Switches hint reads and decrements over to the per-level boss counter.
    /// </summary>
    public bool IsBossMode
    {
        get;
        set;
    }

    void Start()
    {
        // Saved games are loaded first so later reads of uncompletedGames see them; progress
        // transfer runs only on a first launch with the build option on.
        LoadUncompletedGames();

        if(Singleton<BraviNor.ConsoleUtils>.inst.IsFirstLaunch &&
            BuildConfigurator.Instance.Common.TransferProgress)
        {
            Singleton<TransferProgressFlow>.inst.TransferProgress();
        }
    }

    protected void OnApplicationQuit()
    {
        // A board is saved only when a game is running and the user has made the first move.
        if(Singleton<GameView>.inst != null &&
            Singleton<GameView>.inst.GameInProgress && Singleton<GameView>.inst.userMakedFirstTurn)
        {
            Singleton<PlayerProgressManager>.inst.SaveCurrentUncompletedGame();
        }
    }

    protected void OnApplicationPause(bool pause)
    {
        if(pause)
        {
            if(Singleton<GameView>.inst.GameInProgress && Singleton<GameView>.inst.userMakedFirstTurn)
            {
                Singleton<PlayerProgressManager>.inst.SaveCurrentUncompletedGame();
            }

            // Flushes PlayerPrefs on every pause, whether or not a board was saved.
            PlayerPrefs.Save();
        }
    }

    public void ShowContinuePopup(Action noCallback)
    {
        // The continue prompt is shown only when saved games exist and there is no previous view;
        // otherwise noCallback runs directly, if given.
        if(Singleton<PlayerProgressManager>.inst.HasUncompletedGames() && Singleton<ViewManager>.inst.PreviousView == null)
        {
            Singleton<PopUp>.inst.Popup(Localization.GetText("common_savedGame"), () =>
            {
                // Resumes the saved game LoadUncompletedGame picks, finds its list entry by file
                // name, starts it and then opens the levels menu on that level's pack.
                LevelInfo levelInfo = Singleton<PlayerProgressManager>.inst.LoadUncompletedGame();
                LevelListItemInfo levelListInfo = Singleton<LevelSerialization>.inst.FindLevelListItemInfoByName(levelInfo.fileName);

                Singleton<GameView>.inst.StartGame(levelListInfo);
                Singleton<LevelsMenuView>.inst.InitByPack(Singleton<GameView>.inst.currentLevel.pack);
            }, noCallback, null, null);
        }
        else if(null != noCallback)
        {
            noCallback();
        }
    }

    public void SetUnlimitedHints()
    {
        PlayerPrefs.SetInt("hints", UnlimitedHintsNumber);
        // The running delta restarts at zero when hints become unlimited.
        PlayerPrefs.SetInt("hints_delta", 0);
    }

    public void SetRemovedAds()
    {
        PlayerPrefs.SetInt("removed_ads", 1);
    }

    public void IncreasePlayVideosCount()
    {
        var currentCount = PlayerPrefs.GetInt("play_videos_count");

        PlayerPrefs.SetInt("play_videos_count", currentCount + 1);
    }

    public void SetMasterPackUnlocked()
    {
        PlayerPrefs.SetInt("master_pack_unlocked", 1);
    }

    public void ResetProgress()
    {
        // Raises the balance to StartHints only when it is below that; a higher balance is kept
        // and unlimited hints are not touched.
        if(!IsUnlimitedHints && GetHintsAvalible() < BuildConfigurator.Instance.Hints.StartHints)
        {
            SetHintsAvalible(BuildConfigurator.Instance.Hints.StartHints);
        }
        PlayerPrefs.DeleteKey("hints_delta");

        // Completion keys use the level title and boss hint keys use the file name, matching how
        // each is written.
        foreach(LevelListItemInfo levelInfo in Singleton<LevelSerialization>.inst.AllLevelsList)
        {
            PlayerPrefs.DeleteKey("level_completed_" + levelInfo.title);
            PlayerPrefs.DeleteKey("boss_hints_left_" + levelInfo.fileName);
        }

        RemoveAllUncompletedGames();

        foreach(Treasure treasure in Singleton<TreasuryController>.inst.treasuries)
        {
            treasure.Lock();
        }

        foreach(PackInfo packInfo in Singleton<LevelSerialization>.inst.Packs)
        {
            PlayerPrefs.DeleteKey("granny_progress_lev_" + packInfo.packId);
        }

        // Only the master pack's last level has its game-completed key removed.
        PlayerPrefs.DeleteKey("game_completed_lev_" + Singleton<BuildTypeSettings>.inst.MasterLastLevel);

        PlayerPrefs.DeleteKey("circle_best_score");
        PlayerPrefs.DeleteKey("advanced_pack_popup_shown");

        PlayerPrefs.DeleteKey("video_hint_count");
        PlayerPrefs.DeleteKey("video_hint_used_day");

        // Runs after the completion keys are gone, so each pack's availability is counted again
        // from scratch.
        RefreshAvailableLevels();

        if(OnProgressResetted != null)
        {
            OnProgressResetted();
        }
            
    }

    public bool SaveLevelCompleted(string levelTitle)
    {
        return SaveLevelCompleted(levelTitle, false);
    }

    public bool SaveLevelCompleted(string levelTitle, bool checkTreasure)
    {
        // Read before the write below, so the result is true only on the first completion.
        bool levelCompletedFirstTime = !IsLevelCompleted(levelTitle);

        PlayerPrefs.SetInt("level_completed_" + levelTitle, 1);
        // Completing a level discards its saved mid-game board.
        RemoveUncompletedGame(Singleton<LevelSerialization>.inst.FindLevelListItemInfoByTitle(levelTitle).fileName);

        // Clears only this level's hint-use counter; the global "hints_use" total remains.
        ClearHintsUse(levelTitle);

        if(!checkTreasure)
        {
            return levelCompletedFirstTime;
        }

        // Treasure is unlocked only when checkTreasure is set and a still-locked treasure exists
        // for the level.
        Treasure treasure = Singleton<TreasuryController>.inst.FindTreasureForLevel(levelTitle);

        if(null != treasure && !treasure.Unlocked)
        {
            treasure.Unlock();
        }

        return levelCompletedFirstTime;
    }

    public bool IsLevelCompleted(string levelTitle)
    {
        // A stored value other than 1 counts as not completed.
        return PlayerPrefs.HasKey("level_completed_" + levelTitle) && PlayerPrefs.GetInt("level_completed_" + levelTitle) == 1;
    }

    public bool IsLevelAvalible(string levelTitle, PackInfo pack)
    {
        // The dictionary indexer throws KeyNotFoundException for a pack that was never refreshed.
        return availableLevels[pack.packId].Contains(levelTitle);
    }

    public List<string> LevelsCompletedInPack(PackInfo pack)
    {
        List<string> completedLevels = new List<string>();

        // A null or empty pack gives an empty list instead of throwing.
        if(pack == null || pack.levels == null || pack.levels.Count == 0)
        {
            return completedLevels;
        }

        foreach(LevelListItemInfo levelInfo in pack.levels)
        {
            if(IsLevelCompleted(levelInfo.title))
            {
                completedLevels.Add(levelInfo.title);
            }
        }

        return completedLevels;
    }

    public List<string> LevelsAvailableInPack(PackInfo pack)
    {
        // Walks the pack in order, adding titles until LevelsAvailable uncompleted non-boss levels
        // have been included; completed and boss levels use none of the allowance. With an
        // allowance of 2 and levels A (done), B, C (boss), D, E, the result is A, B, C, D, and it
        // stops before E. An allowance below 1 gives an empty list.
        int freeLevels = Singleton<BuildTypeSettings>.inst.LevelsAvailable;

        List<string> availableLevels = new List<string>();
        foreach(LevelListItemInfo levelInfo in pack.levels)
        {
            if(freeLevels < 1)
            {
                return availableLevels;
            }
            else
            {
                if(!IsLevelCompleted(levelInfo.title) && !levelInfo.boss)
                {
                    freeLevels--;
                }

                availableLevels.Add(levelInfo.title);
            }
        }

        return availableLevels;
    }

    public void CompleteLevelsBatch(PackInfo pack, int levelCount)
    {
        // Completes the first levelCount levels, stopping early if the pack is shorter, and skips
        // those already done. Availability is rebuilt after every index, including skipped ones.
        for(int levelIndex = 0; levelIndex < levelCount; levelIndex++)
        {
            if(pack.levels.Count <= levelIndex)
            {
                break;
            }

            LevelListItemInfo levelInfo = pack.levels[levelIndex];

            if(!IsLevelCompleted(levelInfo.title))
            {
                SaveLevelCompleted(levelInfo.title, true);
                Singleton<LevelsMenuView>.inst.RefillLevel(levelInfo);
            }

            RefreshAvailableLevels(pack);
        }
    }

    public void RefreshAvailableLevels()
    {
        foreach(PackInfo pack in Singleton<LevelSerialization>.inst.Packs)
        {
            RefreshAvailableLevels(pack);
        }
    }

    public void RefreshAvailableLevels(PackInfo pack)
    {
        // The old entry is removed first because Dictionary.Add throws on an existing key.
        if(availableLevels.ContainsKey(pack.packId))
        {
            availableLevels.Remove(pack.packId);
        }

        availableLevels.Add(pack.packId, LevelsAvailableInPack(pack));
    }


	public int GetHintsAvalible()
	{
		// With no stored key the balance reads as StartHints; nothing is written until a setter
		// runs.
		if (PlayerPrefs.HasKey("hints"))
		{
			return PlayerPrefs.GetInt("hints");
		}
		else
		{
            return BuildConfigurator.Instance.Hints.StartHints;
		}
	}

    public int GetHintsAvalibleGameMode()
    {
        if(!IsBossMode)
        {
            return GetHintsAvalible();    
        }
        else
        {
            // The boss counter is keyed by the current level's file name and reads as BossHints
            // until the first decrement stores it.
            if(PlayerPrefs.HasKey("boss_hints_left_" + Singleton<GameView>.inst.currentLevelInfo.fileName))
            {
                return PlayerPrefs.GetInt("boss_hints_left_" + Singleton<GameView>.inst.currentLevelInfo.fileName);
            }
            else
            {
                return BuildConfigurator.Instance.Hints.BossHints;
            }
        }
    }

	public void SetHintsAvalible (int count)
	{
		PlayerPrefs.SetInt("hints", count);
	}

	public void IncreaseHintsAvailible (int count)
	{
        // Balance and delta change together: a balance of 3 with a delta of 0 becomes 8 and 5
        // after adding 5.
        if(!IsUnlimitedHints)
        {
            PlayerPrefs.SetInt("hints", GetHintsAvalible() + count);
            PlayerPrefs.SetInt("hints_delta", PlayerPrefs.GetInt("hints_delta", 0) + count);

            Debug.Log("HEXUS, delta = " + PlayerPrefs.GetInt("hints_delta", 0));
        }
	}

	public void DecreaseHintsAvailible (int count)
	{
        if(!IsBossMode)
        {
            if(!IsUnlimitedHints)
            {
                PlayerPrefs.SetInt("hints", GetHintsAvalible() - count);
                PlayerPrefs.SetInt("hints_delta", PlayerPrefs.GetInt("hints_delta", 0) - count);
            }
        }
        else
        {
            // Boss mode spends only the per-level counter, even with unlimited hints; the global
            // balance and delta stay unchanged. No lower bound is applied.
            PlayerPrefs.SetInt("boss_hints_left_" + Singleton<GameView>.inst.currentLevelInfo.fileName, GetHintsAvalibleGameMode() - count);
        }
	}

    public void UseOneHintAvailible()
    {
        DecreaseHintsAvailible(1);
    }

    public void RegisterHintUse(string levelTitle)
    {
        // Increments both the per-level counter and the overall counter.
        PlayerPrefs.SetInt("hints_use_" + levelTitle, PlayerPrefs.GetInt("hints_use_" + levelTitle, 0) + 1);
        PlayerPrefs.SetInt("hints_use", PlayerPrefs.GetInt("hints_use", 0) + 1);
    }

    public void ClearHintsUse(string levelTitle)
    {
        PlayerPrefs.DeleteKey("hints_use_" + levelTitle);
    }

    public void TakeVideoHint()
    {
        PlayerPrefsUtils.SetDateTime("video_hint_used_day", DateTime.Now);

        PlayerPrefs.SetInt("video_hint_count", PlayerPrefs.GetInt("video_hint_count", 0) + 1);
    }

    public bool HasUncompletedGames()
    {
        return uncompletedGames.Count > 0;
    }

    public bool HasUncompletedGameForTitle(string title)
    {
        var fileName = Singleton<LevelSerialization>.inst.FindLevelFilenameByTitle(title);
        return (uncompletedGames.ContainsKey(fileName));

    }

    public LevelInfo LoadUncompletedGame()
    {
        if(!HasUncompletedGames())
        {
            return null;
        }

        // Takes the last key in the dictionary's enumeration order.
        string fileName = uncompletedGames.Keys.Last();

        return LoadUncompletedGame(fileName);
    }

    public LevelInfo LoadUncompletedGame(string fileName)
    {
        if(!uncompletedGames.ContainsKey(fileName))
        {
            return null;
        }

        // The level is loaded from its file, then its start cells are replaced with the saved
        // board so play resumes where it stopped.
        LevelInfo levelInfo = Singleton<LevelSerialization>.inst.LoadFromFile(fileName);
        levelInfo.startCellsInfo = (List<CellInfo>)JsonParser.ParseJson(uncompletedGames[fileName], typeof(List<CellInfo>));
        levelInfo.fileName = fileName;

        return levelInfo;
    }

    public void SaveCurrentUncompletedGame()
    {
        string serializedState = Singleton<GameBoard>.inst.GetSerializedGameState();

        SaveUncompletedGame(Singleton<GameView>.inst.currentLevelInfo.fileName, serializedState);
    }

    public void SaveUncompletedGame(string fileName, string savedState)
    {
        // Inserts or overwrites the entry, then rewrites every saved board and the names list.
        if(uncompletedGames.Keys.Contains(fileName))
        {
            uncompletedGames[fileName] = savedState;
        }
        else
        {
            uncompletedGames.Add(fileName, savedState);
        }

        SaveUncompletedGames();
    }

    public void RemoveUncompletedGame(string fileName)
    {
        // The names list is not rewritten here; LoadUncompletedGames skips names whose progress
        // key is empty, so the name drops out on the next load.
        PlayerPrefs.DeleteKey("level_progress_" + fileName);
        uncompletedGames.Remove(fileName);
    }

    public void RemoveAllUncompletedGames()
    {
        foreach(string key in uncompletedGames.Keys)
        {
            PlayerPrefs.DeleteKey("level_progress_" + key);
        }

        // The names list is deleted too, so the next load finds no saved games.
        PlayerPrefs.DeleteKey("uncompleted_level_names");

        uncompletedGames.Clear();
    }

    private void LoadUncompletedGames()
    {
        uncompletedGames.Clear();

        // The names are a JSON string array, and each board is read from its own key; names with a
        // missing or empty board are skipped.
        string joinedUncompletedGames = PlayerPrefs.GetString("uncompleted_level_names", null);

        if(string.IsNullOrEmpty(joinedUncompletedGames))
        {
            return;
        }
        
        List<string> uncompletedGameNames = (JsonReader.Deserialize<string[]>(joinedUncompletedGames)).ToList();

        foreach(string levelKey in uncompletedGameNames)
        {
            string uncompletedGame = PlayerPrefs.GetString("level_progress_" + levelKey, null);

            if(!string.IsNullOrEmpty(uncompletedGame))
            {
                uncompletedGames.Add(levelKey, uncompletedGame);
            }
        }
    }

    private void SaveUncompletedGames()
    {
        foreach(string key in uncompletedGames.Keys)
        {
            PlayerPrefs.SetString("level_progress_" + key, uncompletedGames[key]);
        }

        // The names list is rebuilt from the current keys, then Save flushes everything to disk.
        PlayerPrefs.SetString("uncompleted_level_names", JsonWriter.Serialize(uncompletedGames.Keys.ToArray()));
        PlayerPrefs.Save();
    }
}
