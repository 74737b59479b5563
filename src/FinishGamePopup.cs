/*
 * Shows the end-of-game popup with a localized header and share message. ShowPopup displays it and
 * records completion in PlayerPrefs, while ShowPopupTest displays it without recording. Back
 * returns to the main menu and reports the full-progress treasure event.
 */
using UnityEngine.UI;

using UnityEngine;
public class FinishGamePopup : Singleton<FinishGamePopup>, IPopup
{

    public Text headerText, messageText;

    void Awake()
    {
        headerText.font = Singleton<ApplicationController>.inst.ActualFont;
        headerText.text = Localization.GetText("game_сompleted");
    
        messageText.font = Singleton<ApplicationController>.inst.ActualFont;
        messageText.text = Localization.GetText("game_сompletedShare");
    }

    public void ShowPopup()
    {
        Singleton<ViewManager>.inst.ShowPopup(this);
        // The key ends with BuildTypeSettings.MasterLastLevel, so each value of that setting gets
        // its own completion flag set to 1.
        PlayerPrefs.SetInt("game_completed_lev_" + Singleton<BuildTypeSettings>.inst.MasterLastLevel, 1);
    }

    public void ShowPopupTest()
    {
        Singleton<ViewManager>.inst.ShowPopup(this);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public bool isActive()
    {
        return this.gameObject.activeSelf;
    }

    public void Back()
    {
        Singleton<ViewManager>.inst.HidePopup(this);
        Singleton<ViewManager>.inst.ShowView(Singleton<MainMenu>.inst);
        Singleton<TreasuryController>.inst.ReportEvent(TreasuryController.TreasureEventType.FullProgress);
    }
}
