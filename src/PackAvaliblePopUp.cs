/*
 * Shows one of two layouts for a level pack. The unlocked layout has try-now and later buttons;
 * the locked layout has a single OK button. Show(PackInfo) keeps the pack for TryNow, which opens
 * the levels menu for that pack. ShowLocked picks the sprite and message by comparing the pack id
 * with the advanced and master packs. Both methods activate the object before registering it with
 * ViewManager, and both clear the back button's code-added listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackAvaliblePopUp : Singleton<PackAvaliblePopUp>, IPopup
{
    public Image packImage;
    public Button backButton;
    public Button OkButton;
    public Text OkText;
    public Text CancelText;
    public Button CancelButton;
    public Text headerText;
    public Text messageText;
    public Button SingleOkButton;
    public Text SingleOkText;
    public Sprite advancedPackSprite;
    public Sprite masterPackSprite;
    public TextEqualer textEqualer;

    /// <summary>
    /// Set only by Show(PackInfo) and read by TryNow; ShowLocked leaves it unchanged.
    /// </summary>
    private PackInfo currentPack;

    public void Awake()
    {
        OkText.font = ApplicationController.inst.ActualFont;
        OkText.text = Localization.GetText ("util_tryNow");            
        CancelText.font = ApplicationController.inst.ActualFont;
        CancelText.text = Localization.GetText ("util_later");
        SingleOkText.font = ApplicationController.inst.ActualFont;
        SingleOkText.text = Localization.GetText ("util_ok");
    }

    public void Show(PackInfo pack)
    {

        SingleOkButton.gameObject.SetActive (false);
        OkButton.gameObject.SetActive (true);
        CancelButton.gameObject.SetActive (true);
        currentPack = pack;
        packImage.sprite = advancedPackSprite;
        messageText.font = ApplicationController.inst.ActualFont;
        // The localized text uses a "%s" placeholder, which is replaced here with the advanced
        // pack's name. The sprite and wording are always the advanced pack's.
        messageText.text = Localization.GetText ("packs_unlocked_desc").Replace("%s", Localization.GetText ("packs_advanced"));
        headerText.font = ApplicationController.inst.ActualFont;
        headerText.text = Localization.GetText ("packs_unlocked_title");
        gameObject.SetActive (true);
        ViewManager.inst.ShowPopup(this);        
        // RemoveAllListeners drops only listeners added from code, and none is added afterwards.
        // In this layout the back button runs only listeners set in the editor.
        backButton.onClick.RemoveAllListeners ();
        PlayerPrefs.SetInt ("advanced_pack_popup_shown", 1);
        textEqualer.EqualTexts ();
    }

    public void ShowLocked(PackInfo pack)
    {
        this.SingleOkButton.gameObject.SetActive (true);
        this.OkButton.gameObject.SetActive (false);
        this.CancelButton.gameObject.SetActive (false);
        // A pack that is neither the advanced nor the master pack keeps the sprite and message
        // from the previous showing. For the master pack, PlayVideosCount and
        // UnlockMasterPackAdCount fill format slots 0 and 1.
        if (pack.packId == LevelSerialization.inst.AdvancedPack.packId) {
            this.packImage.sprite = this.advancedPackSprite;
            this.messageText.text = Localization.GetText ("packs_advanced_locked_desc").Replace("%s", Localization.GetText ("packs_basic"));
        } else if (pack.packId == LevelSerialization.inst.MasterPack.packId) {
            this.packImage.sprite = this.masterPackSprite;
            this.messageText.text = string.Format (Localization.GetText ("packs_master_locked_desc"), PlayerProgressManager.inst.PlayVideosCount, BuildTypeSettings.inst.UnlockMasterPackAdCount);
        }
        headerText.text = Localization.GetText ("packs_locked_title");
        messageText.font = ApplicationController.inst.ActualFont;
        headerText.font = ApplicationController.inst.ActualFont;
        this.gameObject.SetActive (true);
        ViewManager.inst.ShowPopup(this);        
        backButton.onClick.RemoveAllListeners ();
        backButton.onClick.AddListener (Back);
    }

    public void TryNow()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        // The levels menu is initialized with the pack before it is shown.
        LevelsMenuView.inst.InitByPack (currentPack);
        ViewManager.inst.HidePopup(this);
        ViewManager.inst.ShowView (LevelsMenuView.inst);
    }

    public void Later()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        Back ();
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
