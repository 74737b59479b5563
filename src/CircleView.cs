/*
 * Runs the circle mini-game overlay. Show enters the main menu state and starts circle music.
 * ToMainMenu closes the popup, shows the treasury screen, restarts normal music and then checks
 * the stored best score against the treasure threshold.
 */
using UnityEngine;

public class CircleView : Singleton<CircleView>, IOverlay, IPopup
{
	public void ToMainMenu()
	{
		Singleton<ViewManager>.inst.HidePopup(Singleton<CircleView>.inst);
		Singleton<TreasuryView>.inst.circleContainer.SetActive(false);
		Singleton<TreasuryView>.inst.gameObject.SetActive(true);
		Singleton<AudioController>.inst.StopMusic();
		Singleton<AudioController>.inst.StartMusic();
		// The write-to-us prompt appears on every exit until the player picks OK; picking later
		// only runs the treasure check.
		if (PlayerPrefs.GetInt("circle_mail_sent", 0) == 0)
		{
			Singleton<PopUp>.inst.Popup(Singleton<Localization>.inst["circle_writeUs"], delegate
			{
				CheckCircleTreasure();
				PlayerPrefs.SetInt("circle_mail_sent", 1);
			}, delegate
			{
				CheckCircleTreasure();
			}, Singleton<Localization>.inst["util_ok"], Singleton<Localization>.inst["util_later"]);
		}
		else
		{
			CheckCircleTreasure();
		}
	}

	private void CheckCircleTreasure()
	{
		// A missing best score reads as 0, so the event is reported only once a stored score
		// reaches the threshold.
		if (PlayerPrefs.GetInt("circle_best_score", 0) >= Singleton<BuildTypeSettings>.inst.CircleTreasureScores)
		{
			Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.CircleScores);
		}
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
		GameManager.Instance.EnterMainMenu();
		Singleton<AudioController>.inst.StartCircleMusic();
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
		GameManager.Instance.HandleBack();
	}
}
