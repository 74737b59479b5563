/*
 * Collects the PlayerPrefs key names used across the game and stores a DateTime as seven integer
 * prefs derived from one key. Keys ending in an underscore are prefixes that take an identifier,
 * such as a level title. SetDateTime writes the parts and saves, HasDateTime tests for them, and
 * GetDateTime rebuilds the value.
 */
using System;
using UnityEngine;

public static class PlayerPrefsUtils
{
	public const string ServerConfig = "server_config";

	public const string UserIdKey = "user_id";

	public const string DeviceIdKey = "device_id";

	public const string VersionCodeKey = "version_code";

	public const string GameRatedKey = "game_rated";

	/// <summary>
	/// Used as a prefix with a level title appended; TransferProgressFlow uses the same text when
	/// reading the other app's data.
	/// </summary>
	public const string LevelCompletedKey = "level_completed_";

	public const string UncompletedLevelProgressKey = "level_progress_";

	public const string UncompletedLevelNamesKey = "uncompleted_level_names";

	public const string HintsAvailableKey = "hints";

	public const string HintsDeltaKey = "hints_delta";

	/// <summary>
	/// Differs from HintsUseKey only by the trailing underscore, which makes that one a prefix.
	/// </summary>
	public const string HintsTotalUseKey = "hints_use";

	public const string HintsUseKey = "hints_use_";

	public const string VideoHintUsedDayKey = "video_hint_used_day";

	public const string VideoHintsCount = "video_hint_count";

	public const string RemovedAds = "removed_ads";

	public const string PlayVideosCount = "play_videos_count";

	public const string MasterPackUnlocked = "master_pack_unlocked";

	public const string SoundPrefsKey = "sound";

	public const string MusicPrefsKey = "music";

	public const string NotificationsKey = "notifications";

	public const string SynchronizationKey = "sync";

	public const string TreasureUnlockedKey = "treasure_unlocked_";

	public const string RecommendShownKey = "recommend_shown_";

	public const string RecommendClickedKey = "recommend_clicked_";

	public const string CircleBestScore = "circle_best_score";

	public const string CircleMailSent = "circle_mail_sent";

	public const string BossHintsLeft = "boss_hints_left_";

	public const string GameCompleted = "game_completed_lev_";

	public const string PurchasesCount = "purchases_count";

	public const string SharesCount = "shares_count";

	public const string OfferPopupShown = "offer_popup_shown_";

	public const string AdvancedPackPopupShown = "advanced_pack_popup_shown";

	public const string GrannyProgressLev = "granny_progress_lev_";

	/// <summary>
	/// The views read and write this key through the literal string rather than this constant, so a
	/// rename must be made in both places.
	/// </summary>
	public const string GrannyUnlocked = "granny_unlocked";

	public const string TreasuryOpened = "treasury_opened";

	public const string ABTestHintPacksValue = "ABTestHintPacksValue";

	public static DateTime GetDateTime(string key)
	{
		// Missing parts read as 0, and a zero month or day makes the DateTime constructor throw
		// ArgumentOutOfRangeException, so check HasDateTime first.
		return new DateTime(PlayerPrefs.GetInt(key + "_year"), PlayerPrefs.GetInt(key + "_month"), PlayerPrefs.GetInt(key + "_day"), PlayerPrefs.GetInt(key + "_hour"), PlayerPrefs.GetInt(key + "_minute"), PlayerPrefs.GetInt(key + "_second"), PlayerPrefs.GetInt(key + "_msecond"));
	}

	public static void SetDateTime(string key, DateTime datetime)
	{
		PlayerPrefs.SetInt(key + "_year", datetime.Year);
		PlayerPrefs.SetInt(key + "_month", datetime.Month);
		PlayerPrefs.SetInt(key + "_day", datetime.Day);
		PlayerPrefs.SetInt(key + "_hour", datetime.Hour);
		PlayerPrefs.SetInt(key + "_minute", datetime.Minute);
		PlayerPrefs.SetInt(key + "_second", datetime.Second);
		// Only the parts down to milliseconds are kept, and DateTime.Kind is not stored;
		// 14:05:09.250 comes back as exactly that, but finer ticks are lost.
		PlayerPrefs.SetInt(key + "_msecond", datetime.Millisecond);
		PlayerPrefs.Save();
	}

	public static bool HasDateTime(string key)
	{
		// Only the _minute part is tested; the other six are taken as present because SetDateTime
		// writes all seven together.
		return PlayerPrefs.HasKey(key + "_minute");
	}
}
