/*
 * Presents a special offer with a localized title, price, savings text and a buy button. TryPopup
 * checks the internet connection. ShowPopup decides which item to show and fills the texts.
 * ShowPopupWithCheck adds OffersController's gate and skips showing while PackAvaliblePopUp is
 * open. Buying is delegated to OffersController.BuyOffer, and each item that is shown is recorded
 * in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

public class OfferPopup : Singleton<OfferPopup>, IPopup
{
    public Text headerText;
    public Text titleText;
    public Text costText;
    public Text saveText;
    public Text buyText;
    public Text laterText;

    private InAppController.InAppItem choosedItem;

    void Awake ()
    {
        headerText.font = ApplicationController.inst.ActualFont;
        headerText.text = Localization.GetText ("common_offer_header");
        buyText.font = ApplicationController.inst.ActualFont;
        buyText.text = Localization.GetText ("util_buynow");
        laterText.font = ApplicationController.inst.ActualFont;
        laterText.text = Localization.GetText ("util_later");
    }

    public void TryPopup(InAppController.InAppItem item = InAppController.InAppItem.NoItem)
    {
        if (ApplicationController.inst.IsInternetAvailable)
        {
            this.ShowPopup(item);
        }
        else
        {
            PopUp.inst.PopupInfo(Localization.inst["util_noInternet"]);
        }
    }

    void ShowPopup(InAppController.InAppItem item = InAppController.InAppItem.NoItem)
    {
        // NoItem means OffersController's current offer is used; any other item is shown as given.
        InAppController.InAppItem showItem = item == InAppController.InAppItem.NoItem ? OffersController.inst.actualOffer : item;
        ViewManager.inst.ShowPopup(this);        
        titleText.font = ApplicationController.inst.ActualFont;

        // Only the two offer packs have a title with a hint-count placeholder. For OfferPack1v140
        // the key is "common_offer_OfferPack1v140", and its first format slot receives
        // ServerConfig's hint count.
        if (showItem == InAppController.InAppItem.OfferPack1v140 || showItem == InAppController.InAppItem.OfferPack2v140)
        {
            var hintsCount = ServerConfig.inst.GetHintsCount(showItem);
            titleText.text = string.Format(Localization.GetText ("common_offer_" + showItem.ToString()), hintsCount);            
        }
        else
        {
            titleText.text = Localization.GetText ("common_offer_" + showItem.ToString());
        }

        var localizedPrice = InAppController.inst.GetItemInfo(showItem).LocalizedPriceString;
        // A null or empty localized price falls back to the item's default price string.
        if (string.IsNullOrEmpty(localizedPrice))
        {
            this.costText.text = InAppController.inst.GetItemInfo(showItem).DefaultPriceString;
        }
        else
        {
            this.costText.text = localizedPrice;
        }
        saveText.font = ApplicationController.inst.ActualFont;
        saveText.text = Localization.GetText ("common_market_save") + OffersController.inst.GetSaveForOffer (showItem);
        // The key contains the item's hash code, so each item gets its own "shown" flag.
        PlayerPrefs.SetInt ("offer_popup_shown_" + showItem.GetHashCode (), 1);
    }

    public void ShowPopupWithCheck()
    {
        // Both conditions must hold, and even then TryPopup still requires an internet connection.
        if(OffersController.inst.ShowOfferPopup() && !PackAvaliblePopUp.inst.isActive())
        {
            TryPopup ();
        }
    }

    public void Buy()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        ViewManager.inst.HidePopup(this);        
        OffersController.inst.BuyOffer ();
    }

    public void Later()
    {
        AudioController.inst.PlaySound(SoundType.ButtonClick);
        ViewManager.inst.HidePopup(this);        
    }

    /// <summary>
    /// Shows the popup without refreshing any text, so it displays whatever the last ShowPopup
    /// filled in.
    /// </summary>
    public void Popup()
    {
        ViewManager.inst.ShowPopup(this);        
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
