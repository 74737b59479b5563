using System;
using UnityEngine;

/// <summary>
/// Cloud synchronization switch; the progress itself goes to the cloud-save service.
/// </summary>
public class SyncController : Singleton<SyncController>
{
	public event Action OnSyncStateChanged;

	public bool IsSyncEnabled
	{
		get { return PlayerPrefs.GetInt(PlayerPrefsUtils.SynchronizationKey, 0) > 0; }
		set
		{
			PlayerPrefs.SetInt(PlayerPrefsUtils.SynchronizationKey, value ? 1 : 0);
			if (OnSyncStateChanged != null) OnSyncStateChanged();
		}
	}

	public void SendResetProgress()
	{
		PlayerProgressManager progress = Singleton<PlayerProgressManager>.inst;
		CloudSave.SaveProgress(progress.CompletedLevelsCount, progress.GetHintsAvalible());
	}
}
