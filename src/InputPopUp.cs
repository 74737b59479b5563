/*
 * Shows a modal text-entry dialog with OK and Cancel buttons and hands the typed text to a
 * callback the caller supplies. Popup fills the fonts, labels, message and starting text, and it
 * stores both callbacks. OkPress, CancelPress and Back all end in ClosePopup, which hides the
 * dialog and runs at most one of the two callbacks. The callbacks last for one showing only, so
 * every Popup call must supply them again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InputPopUp : Singleton<InputPopUp>, IPopup
{
    public Text messageText;
    public Button okButton;
    public Text okText;
    public Button cancelButton;
    public Text cancelText;
    public InputField input;
    /// <summary>
    /// Set by Popup and cleared by ClosePopup; it receives input.text when OK is pressed.
    /// </summary>
    private Action<string> onOK;
    private Action onCancel;
    public TextEqualer textEqualer;

    /// <summary>
    /// A null ok_text or cancel_text falls back to the localized default label. A null or empty
    /// default_text clears the field, so text typed in an earlier showing never carries over.
    /// </summary>
    public void Popup(string message, string default_text = null, Action<string> okAction = null, Action cancelAction = null, string ok_text = null, string cancel_text = null)
    {
        ViewManager.inst.ShowPopup(this);        
        okText.font = ApplicationController.inst.ActualFont;
        cancelText.font = ApplicationController.inst.ActualFont;

        if (ok_text == null) {
            okText.text = Localization.GetText ("util_ok");
        } else {
            okText.text = ok_text;
        }
        if (cancel_text == null) {
            cancelText.text = Localization.GetText ("util_cancel");
        } else {
            cancelText.text = cancel_text;
        }

        // Both labels are reset to white and then only the OK label gets the highlight color, so a
        // SetCancelYellow call from an earlier showing is undone.
        okText.color = Color.white;
        cancelText.color = Color.white;
        SetOKYellow ();
        messageText.font = ApplicationController.inst.ActualFont;
            
        messageText.text = message;
        input.textComponent.font = ApplicationController.inst.ActualFont;
        if (!string.IsNullOrEmpty (default_text)) {
            input.text = default_text;
        } else {
            input.text = "";
        }
        onOK = okAction;
        onCancel = cancelAction;
        textEqualer.EqualTexts ();
    }

    public void OkPress()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        ClosePopup(true);
    }

    public void CancelPress()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        ClosePopup(false);
    }

    private void ClosePopup(bool isOk)
    {
        ViewManager.inst.HidePopup(this);        
        // The callbacks are copied and cleared before one is invoked. A callback that calls Popup
        // again therefore keeps its new callbacks instead of having them wiped afterwards.
        var cacheOnOK = onOK;
        var cacheOnCancel = onCancel;
        onOK = null;
        onCancel = null;
        if (isOk && cacheOnOK != null) {
            cacheOnOK (input.text);
        } else if (!isOk && cacheOnCancel != null) {
            cacheOnCancel ();
        }
    }

    public void SetOKYellow()
    {
        okText.color = new Color (254.0f/255, 222.0f/255, 155.0f/255);
    }

    public void SetCancelYellow()
    {
        cancelText.color = new Color (254.0f/255, 222.0f/255, 155.0f/255);
    }
        
    public void OnTextChanged()
    {
        // Upper-cases the whole field: "abc" becomes "ABC". Running it on text that is already
        // upper-case leaves the text unchanged.
        input.text = input.text.ToUpper ();
    }

    #region IPopup implementation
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
        // Back cancels: it can only run the cancel callback, never the OK one.
        ClosePopup(false);
    }
    #endregion
}
