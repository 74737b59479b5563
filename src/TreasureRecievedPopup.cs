/*
 * Announces a newly received treasure with its name and sprite, and offers a shortcut to the
 * treasury view. The fixed labels are localized in Awake. Popup fills the treasure-specific parts,
 * shows the popup, plays the new-treasure sound and refreshes the treasury images.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreasureRecievedPopup : Singleton<TreasureRecievedPopup>, IPopup
{
    public Text closeText;
    public Text treasuryText;

    public Text headerText;
    public Text treasureNameText;
    public Image treasureImage;
    public Text messageText;

    void Awake ()
    {
        headerText.font = ApplicationController.inst.ActualFont;
        headerText.text = Localization.inst ["packs_unlocked_title"];
        messageText.font = ApplicationController.inst.ActualFont;
        messageText.text = Localization.GetText ("treasure_get");
        closeText.font = ApplicationController.inst.ActualFont;
        closeText.text = Localization.GetText ("util_close");
        treasuryText.font = ApplicationController.inst.ActualFont;
        treasuryText.text = Localization.GetText ("treasury_treasury");
    }

    public void Popup(Treasure treasure)
    {
        treasureNameText.font = ApplicationController.inst.ActualFont;
        treasureNameText.text = Localization.GetText (treasure.titleId);
        treasureImage.sprite = treasure.GetTreasureSprite();
        ViewManager.inst.ShowPopup(this);
        AudioController.inst.PlaySound(SoundType.NewTreasure);
        // Refreshing here means TreasuryView already shows the new treasure when it is opened
        // through ToTreasury.
        TreasuryView.inst.RefillImages ();
    }


    public void Close()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void ToTreasury()
    {
        // The popup is hidden before the treasury view is shown.
        AudioController.inst.PlaySound(SoundType.ButtonClick);ViewManager.inst.HidePopup(this);        
        ViewManager.inst.ShowView (TreasuryView.inst);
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
        // Hides without a sound; Close adds the click sound before calling this.
        ViewManager.inst.HidePopup(this);        
    }
    #endregion
}
