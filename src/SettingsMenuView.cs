/*
 * Builds the settings screen. On Awake each label gets the application font and a localized
 * string, and the rate entry is hidden on Android. The button handlers play a click sound and then
 * switch views through ViewManager, run the nested reset confirmations, or start the rating flow.
 * Back always shows MainMenu rather than ViewManager's previous view, so leaving settings lands on
 * the main menu whichever view opened it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class SettingsMenuView : Singleton<SettingsMenuView>, IView
{
    public GameObject rateObj;

    public Text headerText;
    public Text notificationsText;
    public Text syncText;
    public Text rateText;
    public Text authorsText;
    public Text resetText;
    public Text connectUsText;
    public GameObject syncBlock;

    private void Awake()
    {
        // Fonts and texts are set only here in Awake, so a later font or language change does not
        // reach these labels.
        headerText.font = Singleton<ApplicationController>.inst.ActualFont;
        headerText.text = Localization.GetText("settings_settings");

        notificationsText.font = Singleton<ApplicationController>.inst.ActualFont;
        notificationsText.text = Localization.GetText("settings_notifications");

        syncText.font = Singleton<ApplicationController>.inst.ActualFont;
        syncText.text = Localization.GetText("settings_sync");

        authorsText.font = Singleton<ApplicationController>.inst.ActualFont;
        authorsText.text = Localization.GetText("credits_credits");

        resetText.font = Singleton<ApplicationController>.inst.ActualFont;
        resetText.text = Localization.GetText("settings_resetGame");

        // The rate entry stays active on every platform except Android.
        rateObj.SetActive(Application.platform != RuntimePlatform.Android);
        rateText.font = Singleton<ApplicationController>.inst.ActualFont;
        rateText.text = Localization.GetText("settings_rateApp");

        connectUsText.font = Singleton<ApplicationController>.inst.ActualFont;
        connectUsText.text = Localization.GetText("settings_connectUs");
    }

    public void ShowConnectUs()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ViewManager>.inst.ShowView(Singleton<ConnectUsView>.inst);
    }

    public void ShowAuthors()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ViewManager>.inst.ShowView(Singleton<AuthorsView>.inst);
    }

    public void ResetGame()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        // Progress is reset only after both confirmations are accepted. Declining either one shows
        // the not-reset message and changes nothing.
        Singleton<PopUp>.inst.Popup(Localization.GetText("settings_resetGame_confirm1"), delegate
	    {
            Singleton<PopUp>.inst.Popup(Localization.GetText("settings_resetGame_confirm2"), delegate
		    {
			    Singleton<PlayerProgressManager>.inst.ResetProgress();
                // With sync on, a third popup asks what to do with the synced progress: one
                // delegate turns sync off, the other sends the reset to the server, and each has
                // its own localized label.
                if (Singleton<SyncController>.inst.IsSyncEnabled) {
					Singleton<PopUp>.inst.Popup(Localization.GetText("settings_resetGame_sync"), delegate
						{
                            Singleton<SyncController>.inst.IsSyncEnabled = false;
                        }, delegate
						{
                            Singleton<SyncController>.inst.SendResetProgress();
                        }, Localization.GetText("settings_resetGame_sync_disable"), Localization.GetText("settings_resetGame_sync_remove")
					);
				}
				else {
					Singleton<PopUp>.inst.PopupInfo(Localization.GetText("settings_resetGame_reseted"));
				}
            }, delegate
		    {
                Singleton<PopUp>.inst.PopupInfo(Localization.GetText("settings_resetGame_notReseted"));
            });

        }, delegate
	    {
            Singleton<PopUp>.inst.PopupInfo(Localization.GetText("settings_resetGame_notReseted"));
        });
    }

    public void RateGame()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        if (Singleton<ApplicationController>.inst.IsGameRated) {
			Singleton<PopUp>.inst.PopupInfo(Singleton<Localization>.inst["common_rate_complete"]);
		}
		else {
            // The delegate is the reward: it adds the configured rate hints, refreshes the game
            // view's counter and shows the count in the result message.
            Singleton<ApplicationController>.inst.RateGameLogic(delegate
            {
                int hints = BuildConfigurator.Instance.Hints.RateHints;
                Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(hints);
                Singleton<GameView>.inst.HintsCountTextUpdate();
                Singleton<PopUp>.inst.PopupInfo(string.Format(Singleton<Localization>.inst["common_rate_result"], hints));
            });
            // SetGameRated runs as soon as RateGameLogic returns, so a second tap shows the
            // already-rated message whether or not the reward delegate has run yet.
            Singleton<ApplicationController>.inst.SetGameRated();
		}
    }

    public void ToMainMenu()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
    public bool isActive()
    {
        return gameObject.activeSelf;
    }

    public void Back()
    {
        Singleton<ViewManager>.inst.ShowView(Singleton<MainMenu>.inst);
    }
}
