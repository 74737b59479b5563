/*
 * Offers a paid level pack: it can start a demo level or run a purchase through ShopManager, and
 * it displays the pack's price. Awake shows the default price string. Start subscribes
 * LoadLocalPrices so that the localized price replaces the default when shop data loads, and Hide
 * removes that subscription. TryPopup opens the popup only when the internet is available;
 * otherwise it shows an info message through PopUp.
 */
using UnityEngine;
using UnityEngine.UI;

public class MasterPackPopup : Singleton<MasterPackPopup>, IPopup
{
    public Text DemoText;
    public Text UnlockText;
    public Text headerText;
    public Text headerMessageText;
    public Text unlockCost;
    public Text bottomAttentionText;
    public Text bottomGoodluckText;
    public PackView MasterPackView;

    void Awake ()
    {
        headerText.font = ApplicationController.inst.ActualFont;
        headerText.text = Localization.GetText ("packs_master");
        headerMessageText.font = ApplicationController.inst.ActualFont;
        headerMessageText.text = Localization.GetText ("packs_master_desc");
        bottomAttentionText.font = ApplicationController.inst.ActualFont;
        bottomAttentionText.text = Localization.GetText ("packs_master_desc_attent");
        bottomGoodluckText.font = ApplicationController.inst.ActualFont;
        bottomGoodluckText.text = Localization.GetText ("packs_master_desc_goodlck");
        DemoText.font = ApplicationController.inst.ActualFont;
        DemoText.text = Localization.GetText ("util_demo");
        UnlockText.font = ApplicationController.inst.ActualFont;
        UnlockText.text = Localization.GetText ("packs_master_unlock");
        // The default price is set first, so the label already has a value before LoadLocalPrices
        // runs.
        unlockCost.text = InAppController.inst.GetItemInfo(InAppController.InAppItem.MasterPack1v140).DefaultPriceString;
    }

    void Start()
    {
        ShopManager.inst.SubscribeForLoadData(LoadLocalPrices);
    }

    public void TryPopup()
    {
        if (ApplicationController.inst.IsInternetAvailable)
        {
            ViewManager.inst.ShowPopup(this);
        } else
        {
            PopUp.inst.PopupInfo(Localization.inst["util_noInternet"]);
        }
    }

    private void LoadLocalPrices()
    {
        this.unlockCost.text = InAppController.inst.GetItemInfo(InAppController.InAppItem.MasterPack1v140).LocalizedPriceString;
    }

    public void Close()
    {
        ViewManager.inst.HidePopup(this);
    }

    public void TryDemo()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        ViewManager.inst.HidePopup (this);
        // Starts the first level of the demo pack, so that pack must hold at least one level.
        GameView.inst.StartGame (LevelSerialization.inst.MasterDemoPack.levels [0]);
    }

    public void BuyPack1()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        // The popup is hidden before the purchase starts. On success, Close is called again and
        // the pack view opens. A failure shows an error message, and a cancelled purchase shows
        // nothing.
        ViewManager.inst.HidePopup (this);
        ShopManager.inst.BuyItem (
            InAppController.InAppItem.MasterPack1v140, 
            (bool success, bool canceled) => {
                if (success) {
                    Close();
                    MasterPackView.ShowPack();
                } else {
                    if (!canceled)
                    {
                        PopUp.inst.PopupInfo(Localization.GetText("util_requestError"));
                    }
                }
            }
        );
    }

    #region IPopup implementation
    public void Show()
    {
        gameObject.SetActive (true);
    }

    public void Hide()
    {
        if (ShopManager.inst != null)
        {
            // After the first Hide, LoadLocalPrices no longer runs, so later shop loads leave the
            // price text unchanged. The call is skipped when no ShopManager instance exists.
            ShopManager.inst.UnsubscribeForLoadData(LoadLocalPrices);
        }
        gameObject.SetActive (false);
    }

    public bool isActive()
    {
        return gameObject.activeSelf;
    }

    public void Back()
    {
        Close();
    }
    #endregion
}
