/*
 * Shows a fixed promotional popup whose labels are localized once in Awake. Its play button opens
 * an external address taken from the build configuration, and every exit hides the popup through
 * ViewManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class JonesPopup : Singleton<JonesPopup>, IPopup
{
    public Text okText;
    public Text cancelText;
    public Text headerText;


    void Awake () {
        okText.font = ApplicationController.inst.ActualFont;
        okText.text = Localization.GetText ("game_boss_play");
        cancelText.font = ApplicationController.inst.ActualFont;
        cancelText.text = Localization.GetText ("util_close");
        headerText.font = ApplicationController.inst.ActualFont;
        headerText.text = Localization.GetText ("banner_newGame");
    }

    public void ShowPopup()
    {
        ViewManager.inst.ShowPopup(this);
    }

    public void OpenGameUrl()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        // The address comes from BuildConfigurator's common settings. After the URL is handed to
        // the platform, Back hides the popup.
        Application.OpenURL(BuildConfigurator.Instance.Common.JonesUri);
        Back ();
    }
    /// <summary>
    /// Same hiding as Back, but it also plays the click sound; Back hides without a sound.
    /// </summary>
    public void Close()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        ViewManager.inst.HidePopup(this);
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
    }
    #endregion
}
