/*
 * Imports progress from another Android app through its content provider. TransferProgress queries
 * the provider and reads the first two columns of each row into a key-to-value dictionary.
 * PortActivityPrefs then applies ad removal, the hint count and the completed levels of both
 * packs, refreshes available levels, corrects granny progress and waits for server config to
 * decide the master pack unlock. PortSaveStatePrefs and CheckForReplace map saved unfinished games
 * onto this game's level files, with some titles remapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransferProgressFlow : Singleton<TransferProgressFlow>
{
	private const string ActivityPrefsName = "screens.GameActivity";

	private const string SaveStatePrefsName = "hex_savestateprefs";

	private const string PrefsLevelCompletedKey = "level_completed_";

	public void TransferProgress()
	{
		AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("parse", "content://com.bravinor.hex.progress");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = GetContentResolver(currentActivity);
		// Without a resolver or cursor the transfer stops with a log and nothing is changed.
		if (contentResolver.GetRawObject() == IntPtr.Zero)
		{
			Debug.Log("HEXUS, Hex content resolver is null!");
			return;
		}
		AndroidJavaObject cursor = GetCursor(contentResolver, uri);
		if (cursor.GetRawObject() == IntPtr.Zero)
		{
			Debug.Log("HEXUS, Hex cursor is null!");
			return;
		}
		Dictionary<string, string> rows = new Dictionary<string, string>();
		while (cursor.Call<bool>("moveToNext"))
		{
			// Dictionary.Add throws ArgumentException if the provider returns the same key twice.
			rows.Add(cursor.Call<string>("getString", 0), cursor.Call<string>("getString", 1));
		}
		cursor.Call("close");
		PortActivityPrefs(rows);
	}

	private void PortActivityPrefs(Dictionary<string, string> data)
	{
		if (DataGetBool(data, "no_ads", false))
		{
			Singleton<PlayerProgressManager>.inst.SetRemovedAds();
		}
		// Keys absent from the data keep defaults: StartHints for hints and false for flags.
		int hints = DataGetInt(data, "hints", BuildConfigurator.Instance.Hints.StartHints);
		// UnlimitedHintsNumber (-999) marks unlimited hints; any other number becomes the hint count.
		if (hints == PlayerProgressManager.UnlimitedHintsNumber)
		{
			Singleton<PlayerProgressManager>.inst.SetUnlimitedHints();
		}
		else
		{
			Singleton<PlayerProgressManager>.inst.SetHintsAvalible(hints);
		}
		foreach (LevelListItemInfo level in Singleton<LevelSerialization>.inst.BasicPack.levels)
		{
			// Looks up keys such as level_completed_1-5; only levels marked true are saved and
			// have their menu entries redrawn.
			if (DataGetBool(data, PrefsLevelCompletedKey + level.title, false))
			{
				Singleton<PlayerProgressManager>.inst.SaveLevelCompleted(level.title, true);
				Singleton<LevelsMenuView>.inst.RefillLevel(level);
			}
		}
		foreach (LevelListItemInfo level in Singleton<LevelSerialization>.inst.AdvancedPack.levels)
		{
			if (DataGetBool(data, PrefsLevelCompletedKey + level.title, false))
			{
				Singleton<PlayerProgressManager>.inst.SaveLevelCompleted(level.title, true);
				Singleton<LevelsMenuView>.inst.RefillLevel(level);
			}
		}
		Singleton<PlayerProgressManager>.inst.RefreshAvailableLevels();
		Singleton<GrannyController>.inst.TransferedProgressCorrection();
		// The master pack check needs Config.MasterFreeLevels, so it waits for server data to
		// load.
		Singleton<ServerConfig>.inst.SubscribeForLoadData(CheckMasterPackUnlock);
	}

	private void CheckMasterPackUnlock()
	{
		if (Singleton<PlayerProgressManager>.inst.CompletedLevelsCount >= Singleton<ServerConfig>.inst.Config.MasterFreeLevels)
		{
			Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
		}
		if (Singleton<ServerConfig>.inst != null)
		{
			// Removing the handler keeps the check from running again on later config loads.
			Singleton<ServerConfig>.inst.UnsubscribeForLoadData(CheckMasterPackUnlock);
		}
	}

	private void PortSaveStatePrefs(Dictionary<string, string> data)
	{
		int stateCount = DataGetInt(data, "state_list_size", 0);
		if (stateCount != 0)
		{
			// Entries are indexed from 0, so a size of 3 reads state_list_file_0 to
			// state_list_file_2 and the matching state_list_state_ keys.
			for (int i = 0; i < stateCount; i++)
			{
				string title = DataGetString(data, "state_list_file_" + i, null);
				title = CheckForReplace(title);
				// Null or empty titles, including 1-67 after CheckForReplace, are skipped, and so
				// are levels already completed.
				if (!string.IsNullOrEmpty(title) && !Singleton<PlayerProgressManager>.inst.IsLevelCompleted(title))
				{
					string state = DataGetString(data, "state_list_state_" + i, null);
					Singleton<PlayerProgressManager>.inst.SaveUncompletedGame(Singleton<LevelSerialization>.inst.FindLevelFilenameByTitle(title), state);
				}
			}
		}
	}

	private string CheckForReplace(string levelTitle)
	{
		// Swaps four pairs of titles, so a state saved under 1-29 is stored as 1-31 and the
		// reverse; 1-67 maps to null and is dropped.
		switch (levelTitle)
		{
		case "1-29":
			return "1-31";
		case "1-31":
			return "1-29";
		case "1-89":
			return "1-91";
		case "1-91":
			return "1-89";
		case "1-121":
			return "1-123";
		case "1-123":
			return "1-121";
		case "2-23":
			return "2-30";
		case "2-30":
			return "2-23";
		case "1-67":
			return null;
		default:
			return levelTitle;
		}
	}

	private int DataGetInt(Dictionary<string, string> data, string key, int defValue)
	{
		if (data.ContainsKey(key))
		{
			// int.Parse throws FormatException on non-numeric text, which skips the rest of the
			// port.
			return int.Parse(data[key]);
		}
		return defValue;
	}

	private string DataGetString(Dictionary<string, string> data, string key, string defValue)
	{
		if (data.ContainsKey(key))
		{
			return data[key];
		}
		return defValue;
	}

	private bool DataGetBool(Dictionary<string, string> data, string key, bool defValue)
	{
		if (data.ContainsKey(key))
		{
			// bool.Parse accepts true or false in any letter case and throws on anything else,
			// such as 1.
			return bool.Parse(data[key]);
		}
		return defValue;
	}

	private AndroidJavaObject GetContentResolver(AndroidJavaObject ourContext)
	{
		return ourContext.Call<AndroidJavaObject>("getContentResolver");
	}

	private AndroidJavaObject GetCursor(AndroidJavaObject contentResolver, AndroidJavaObject uriObject)
	{
		return contentResolver.Call<AndroidJavaObject>("query", uriObject, new string[0], string.Empty, new string[0], string.Empty);
	}
}
