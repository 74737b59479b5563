// Stand-in for the phone's local notifications (a device service): it prints and keeps what is scheduled.
using System;
using System.Collections.Generic;

public static class LocalNotifications
{
	public static readonly List<string> Scheduled = new List<string>();

	// Set by the host when the game is opened from a reminder; 0 when it was opened otherwise.
	public static int OpenedFromId;

	public static void Schedule(int id, long delaySeconds, string title, string message)
	{
		string text = id + " in " + delaySeconds + "s: " + title + " / " + message;
		Scheduled.Add(text);
		Console.WriteLine("NOTIFICATION scheduled " + text);
	}

	public static void CancelAll()
	{
		if (Scheduled.Count > 0) Console.WriteLine("NOTIFICATIONS cancelled: " + Scheduled.Count);
		Scheduled.Clear();
	}
}
