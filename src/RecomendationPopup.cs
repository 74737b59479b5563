/*
 * Shows a banner recommending another game, with the text, image and link taken from the server
 * configuration. ShowPopup runs CheckShow; when the check passes, it shows the popup, fills it
 * through LoadInfo and stores a callback that Back runs on every close. PlayerPrefs keep the day
 * of the last showing and a per-recommendation "clicked" flag, and CheckShow reads both to limit
 * showings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DateTime = System.DateTime;

public class RecomendationPopup : Singleton<RecomendationPopup>, IPopup
{	
	/// <summary>
	/// Static, so it is shared across instances. It is assigned only inside CheckShow, when the
	/// delay condition holds.
	/// </summary>
	private static ServerConfig.ServerConfigDO serverConfigDO;
	public Text okText;
	public Text cancelText;
	public Text headerText;
	public Image bannerImage;
	public Text bannerText;

	private string currentOpenURL;
	private Action callback;

	void Awake ()	
	{
		okText.font = ApplicationController.inst.ActualFont;
		okText.text = Localization.GetText ("util_ok");
		cancelText.font = ApplicationController.inst.ActualFont;
		cancelText.text = Localization.GetText ("util_cancel");
		headerText.font = ApplicationController.inst.ActualFont;
		headerText.text = Localization.GetText ("banner_newGame");
	}
	
	
	private void LoadInfo()
	{
		string currentLoc = "ch";
		// The entry of the game's language (Localization loads "ch"); the English entry is used
		// when there is none or its text is null.
		var description = serverConfigDO.RecomendationDesc.Find(x => x.loc == currentLoc)?.text;
		bannerText.font = ApplicationController.inst.ActualFont;
		if (description != null)
		{
			bannerText.text = description;
		}
		else
		{
			bannerText.text = serverConfigDO.RecomendationDesc.Find(x => x.loc == "en")?.text;
		}
		
		currentOpenURL = serverConfigDO.RecomendationLink;
		bannerImage.sprite = ServerConfig.inst.recommendSprite;
	}

	public void OpenGameUrl()
	{
		AudioController.inst.PlaySound(SoundType.ButtonClick);
		Application.OpenURL(currentOpenURL);
		PlayerPrefs.SetInt("recommend_clicked_" + serverConfigDO.RecomendationId, 1);
		Back();
	}

	public bool ShowPopup(Action callback)
	{
		if (this.CheckShow())
		{
			ViewManager.inst.ShowPopup(this);
			this.LoadInfo();
			this.callback = callback;
			// Stores only the day of the month, which CheckShow compares with today's day.
			PlayerPrefs.SetInt("recommend_shown__day", DateTime.Now.Day);
			return true;
		}
		return false;
	}

	public void Close()
	{
		AudioController.inst.PlaySound(SoundType.ButtonClick);
		Back();
	}

	private bool CheckShow()
	{
		if (!BuildConfigurator.Instance.Common.ShowRecomendationBanner || !ApplicationController.inst.IsInternetAvailable)
		{
			Debug.Log("NOT CONNECTED TO INTERNET");
			return false;
		}
        
		var firstLaunch = PlayerPrefsUtils.GetDateTime("first_launch_date");

		// While the seconds since first launch are below RecomendationDelay, the current config is
		// copied. Later calls keep the copy already cached.
		if ((DateTime.Now - firstLaunch).TotalSeconds < ServerConfig.inst.Config.RecomendationDelay)
		{
			serverConfigDO = ServerConfig.inst.Config;
		}
		
		if (serverConfigDO != null && serverConfigDO.RecomendationEnabled)
		{
			// GetInt returns 0 when the key is missing, and Day is always between 1 and 31, so the
			// first check passes this test.
			if (ServerConfig.inst.recommendSprite != null && DateTime.Now.Day != PlayerPrefs.GetInt("recommend_shown__day"))
			{
				// Once the link for this id has been opened, CheckShow returns false for that id.
				return !PlayerPrefs.HasKey("recommend_clicked_" + serverConfigDO.RecomendationId);
			}				
		}
		return false;
	}

	#region IPopup implementation

	public void Show()
	{
		gameObject.SetActive (true);
	}

	public void Hide()
	{
		gameObject.SetActive (false);
	}

	public bool isActive()
	{
		return gameObject.activeSelf;
	}

	public void Back()
	{
		ViewManager.inst.HidePopup(this);
		// Runs the callback given to ShowPopup on every close path, including the one that follows
		// opening the link.
		if (this.callback != null)
		{
			this.callback();
		}
	}
	
	#endregion
}
