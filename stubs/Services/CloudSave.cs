// Stand-in for the cloud-save service (it needs sign-in and a server): it only records what it is sent.
using System.Collections.Generic;

public static class CloudSave
{
	public static readonly List<string> Sent = new List<string>();

	public static void SaveProgress(int completedLevels, int hints)
	{
		Sent.Add("completed=" + completedLevels + ";hints=" + hints);
	}
}
