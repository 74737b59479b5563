/*
 * Shows the contact screen. Awake localizes the heading and body text in the current application
 * font and shows the treasure button while the granny_unlocked pref is 0. Its handlers unlock that
 * treasure or go back to the settings menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectUsView : Singleton<ConnectUsView>, IView
{
	public Text connectHeader;

	public Text connectText;

	public Button grannyButton;

	private void Awake()
	{
		connectHeader.font = Singleton<ApplicationController>.inst.ActualFont;
		connectHeader.text = Localization.GetText("settings_connectUs");
		connectText.font = Singleton<ApplicationController>.inst.ActualFont;
		connectText.text = Localization.GetText("settings_connectUsText");
		grannyButton.gameObject.SetActive(PlayerPrefs.GetInt("granny_unlocked") == 0);
	}

	public void UnlockGranny()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.TreasureOpen);
		// AuthorsView reads the same pref, so unlocking here also keeps that button hidden the
		// next time its Awake runs.
		grannyButton.gameObject.SetActive(false);
		PlayerPrefs.SetInt("granny_unlocked", 1);
		Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.Grandma);
	}

	public void ToSettings()
	{
		Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
		Back();
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public bool isActive()
	{
		return base.gameObject.activeSelf;
	}

	public void Back()
	{
		Singleton<ViewManager>.inst.ShowView(Singleton<SettingsMenuView>.inst);
	}
}
