/*
 * Schedules local reminder notifications when the app is paused or quits, and cancels them all
 * when it starts or resumes. On start or resume it also checks whether the app was opened from the
 * Common1 reminder and, if the player is low on hints, grants hints and refreshes the pack, level
 * and shop views. Reminders are only scheduled while notifications are enabled and the last level
 * is unfinished, and a fire time from 21:00 to before 9:00 local time is moved to 9:00.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationController : Singleton<NotificationController>
{
    public enum NotificationID
    {
        Default = 0,
        Common1 = 3113,
        VideoAd = 3223
    }

    private const int OneMinuteSeconds = 60;

    /// <summary>
    /// Set once a resume has run SaveOpeningNotification, so Start does not run it a second time.
    /// </summary>
    private bool appPauseCalled = false;

    void Start()
    {
        if (appPauseCalled == false)
        {
            SaveOpeningNotification();
        }
        ClearNotifications();
    }

    protected void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            ScheduleNotifications();
        }
        else
        {
            SaveOpeningNotification();
            ClearNotifications();
            appPauseCalled = true;
        }
    }

    protected void OnApplicationQuit()
    {
        ScheduleNotifications();
    }

    private void ScheduleNotifications()
    {
        if (Singleton<ApplicationController>.inst.IsNotificationsEnabled && !Singleton<PlayerProgressManager>.inst.IsFinishedLastLevel)
        {
            ScheduleVideoAd();
            ScheduleCommon1();
        }
    }

    private void ClearNotifications()
    {
        LocalNotifications.CancelAll();
    }

    private void SaveOpeningNotification()
    {

		// The id of the reminder the game was opened from, else 0.
		int type = LocalNotifications.OpenedFromId;

        if(type < 0)
            return;
        
        if(Singleton<PlayerProgressManager>.inst.GetHintsAvalible() < BuildConfigurator.Instance.Hints.NotificationHints 
            && type == (int)NotificationID.Common1)
        {
            Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(BuildConfigurator.Instance.Hints.NotificationHints);
            Singleton<PacksMenuView>.inst.Refill ();
            Singleton<LevelsMenuView>.inst.Refill ();
            Singleton<ShopView>.inst.Refill ();

        }
    }

    private void ScheduleCommon1()
    {
        int timeSeconds = Singleton<ServerConfig>.inst.Config.NotificationsDelay;

        timeSeconds = CheckLocalTime(timeSeconds, NotificationID.Common1);

        string message = string.Empty;
        // Low hints without unlimited hints get the hint message with %d replaced by the reward
        // count; otherwise a random array entry is used, and a missing or empty array skips this
        // reminder.
        if (Singleton<PlayerProgressManager>.inst.GetHintsAvalible() < BuildConfigurator.Instance.Hints.NotificationHints && !Singleton<PlayerProgressManager>.inst.IsUnlimitedHints)
        {
            message = Localization.GetText("common_notification_hints").Replace("%d", BuildConfigurator.Instance.Hints.NotificationHints.ToString());
        }
        else
        {
            List<string> messages = Localization.GetStringsList("common_notifications");

            if (messages == null || messages.Count == 0)
            {
                return;
            }

            message = messages[UnityEngine.Random.Range(0, messages.Count)];
        }

        ScheduleNotification((int)NotificationID.Common1, timeSeconds, message);
    }

    private void ScheduleVideoAd()
    {
        // Only players without unlimited hints, with the video hint feature on, at most one hint
        // left and a video hint already taken get this reminder.
        if (Singleton<PlayerProgressManager>.inst.IsUnlimitedHints || !BuildConfigurator.Instance.Ads.HintForVideoEnabled || Singleton<PlayerProgressManager>.inst.GetHintsAvalible() > 1 || !Singleton<PlayerProgressManager>.inst.IsVideoHintTaked )
        {
            return;
        }
            
        // Fires 300 seconds after the remaining video hint wait ends.
        int timeSeconds = (int)Singleton<PlayerProgressManager>.inst.VideoHintTimeLeft.TotalSeconds + 300;

        timeSeconds = CheckLocalTime(timeSeconds, NotificationID.Common1);

        ScheduleNotification((int)NotificationID.VideoAd, timeSeconds, Localization.GetText("common_notification_video"));
    }

    private void ScheduleNotification(int type, long timeInSec, string message)
    {
        if (!Singleton<ApplicationController>.inst.IsNotificationsEnabled || Singleton<PlayerProgressManager>.inst.IsFinishedLastLevel)
        {
            return;
        }


        string title = Localization.GetText("common_notification_title");
        LocalNotifications.Schedule(type, timeInSec, title, message);

    }

    /// <summary>
    /// At 20:00 with a 3-hour delay the target is 23:00, so the result is the seconds until 9:00
    /// the next day, 46800; a 02:00 target maps to 9:00 that same morning.
    /// </summary>
    private int CheckLocalTime(int timeSeconds, NotificationID notificationID)
    {
        DateTime localTime = DateTime.Now.AddSeconds (timeSeconds);

        if (IsLocalTimeTooLate(localTime))
        {
            return OffsetLocalTime(localTime);
        }

        return timeSeconds;
    }

    private bool IsLocalTimeTooLate(DateTime localTime)
    {
        return localTime.Hour >= 21 || localTime.Hour < 9;
    }

    private int OffsetLocalTime(DateTime localTime)
    {
        if (localTime.Hour >= 21)
        {
            localTime = localTime.AddDays(1);
        }

        var date = new DateTime(localTime.Year, localTime.Month, localTime.Day, 9, 0, 0);

        return (int)(date - DateTime.Now).TotalSeconds;
    }
}
