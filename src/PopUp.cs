/*
 * A general message dialog with three modes: two buttons with OK and cancel actions, a single
 * centred OK button, or a wait screen with no buttons. Each Popup method sets the fonts, the
 * visible buttons, the message, the callbacks and the mode, and it rewires the back button.
 * ClosePopup hides the dialog and runs the callback for the chosen side. Back checks the stored
 * mode, so in wait mode it does nothing and the dialog stays open until code calls Close or
 * another Popup method.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopUp : Singleton<PopUp>, IPopup
{
    public Text messageText;
    public Button backButton;

    public Button OkButton;
    public Text OkText;
    public Button CancelButton;
    public Text CancelText;

    public Button CenterOkBtn;
    public Text CenterOkText;

    /// <summary>
    /// Popup and PopupWait set both actions, while PopupInfo sets only OnOK. ClosePopup clears both
    /// before running the selected one.
    /// </summary>
    public Action OnOK;
    public Action OnCancel;

    public TextEqualer textEqualer;

    public enum PopUpMode {
        TwoButtons,
        SingleButton,
        Wait
    };

    /// <summary>
    /// Decides what Back does; it is set at the end of each Popup method.
    /// </summary>
    private PopUpMode mode;

    public void Popup(string message, Action okAction = null, Action cancelAction = null, string ok_text = null, string cancel_text = null)
    {
        ViewManager.inst.ShowPopup(this);
        messageText.font = ApplicationController.inst.ActualFont;
        OkText.font = ApplicationController.inst.ActualFont;
        CancelText.font = ApplicationController.inst.ActualFont;
        CenterOkText.font = ApplicationController.inst.ActualFont;

        if (ok_text == null) {
            OkText.text = Localization.GetText ("util_ok");
        } else {
            OkText.text = ok_text;
        }
        if (cancel_text == null) {
            CancelText.text = Localization.GetText ("util_cancel");
        } else {
            CancelText.text = cancel_text;
        }

        OkText.color = Color.white;
        CancelText.color = Color.white;
        // Both labels are reset to white and SetOKYellow then recolors the OK labels. The cancel
        // label stays white unless SetCancelYellow is called.
        SetOKYellow ();

        CancelButton.gameObject.SetActive (true);
        OkButton.gameObject.SetActive (true);
        CenterOkBtn.gameObject.SetActive (false);

        messageText.text = message;
        OnOK = okAction;
        OnCancel = cancelAction;
        mode = PopUpMode.TwoButtons;

        backButton.onClick.RemoveAllListeners ();
        backButton.onClick.AddListener (Close);
        textEqualer.EqualTexts ();
    }

    public void PopupInfo(string message, Action okAction = null, string ok_text = null)
    {
        ViewManager.inst.ShowPopup(this);
        messageText.font = ApplicationController.inst.ActualFont;
        OkText.font = ApplicationController.inst.ActualFont;
        CancelText.font = ApplicationController.inst.ActualFont;
        CenterOkText.font = ApplicationController.inst.ActualFont;

        if (ok_text == null) {
            CenterOkText.text = Localization.GetText ("util_ok");
        } else {
            CenterOkText.text = ok_text;
        }

        CenterOkText.color = Color.white;
        SetOKYellow ();

        CancelButton.gameObject.SetActive (false);
        OkButton.gameObject.SetActive (false);
        CenterOkBtn.gameObject.SetActive (true);

        messageText.text = message;
        // OnCancel is not reset here. In this mode the back button and Back both close through
        // CloseOK, which clears OnCancel without running it.
        OnOK = okAction;
        mode = PopUpMode.SingleButton;

        backButton.onClick.RemoveAllListeners ();
        backButton.onClick.AddListener (CloseOK);
    }

    public void PopupWait ()
    {
        ViewManager.inst.ShowPopup(this);
        messageText.font = ApplicationController.inst.ActualFont;
        OkText.font = ApplicationController.inst.ActualFont;
        CancelText.font = ApplicationController.inst.ActualFont;
        CenterOkText.font = ApplicationController.inst.ActualFont;

        CancelButton.gameObject.SetActive (false);
        OkButton.gameObject.SetActive (false);
        CenterOkBtn.gameObject.SetActive (false);

        // Wait mode clears both callbacks and hides every button, so closing it runs nothing.
        messageText.text = Singleton<Localization>.inst ["util_pleaseWait"];
        OnOK = null;
        OnCancel = null;
        mode = PopUpMode.Wait;

        backButton.onClick.RemoveAllListeners ();
        backButton.onClick.AddListener (Back);
    }

    public void OkPress()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        CloseOK();
    }


    public void CancelPress()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        Close();
    }

    public void Close()
    {
        ClosePopup (false);
    }

    private void CloseOK ()
    {
        ClosePopup (true);
    }

    private void ClosePopup(bool isOk)
    {
        ViewManager.inst.HidePopup(this);    
        // The object is also deactivated here directly, after ViewManager.HidePopup.
        gameObject.SetActive (false);
        // The callbacks are copied and cleared before one is invoked, so a callback that opens
        // this dialog again keeps its new callbacks.
        var cacheOk = OnOK;
        var cacheCancel = OnCancel;
        OnOK = null;
        OnCancel = null;
        if (isOk) {
            if (cacheOk != null) {
                cacheOk ();
            }
        } else {
            if (cacheCancel != null) {
                cacheCancel ();
            }
        }
    }

    public void SetOKYellow()
    {
        OkText.color = new Color (254.0f / 255, 222.0f / 255, 155.0f / 255);
        CenterOkText.color = new Color (254.0f / 255, 222.0f / 255, 155.0f / 255);
    }

    public void SetCancelYellow()
    {
        CancelText.color = new Color (254.0f / 255, 222.0f / 255, 155.0f / 255);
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
        // Wait mode has no branch here, so Back leaves the wait dialog open.
        if (mode == PopUpMode.TwoButtons) {
            Close ();
        } else if (mode == PopUpMode.SingleButton) {
            CloseOK ();
        }
    }
    #endregion
}
