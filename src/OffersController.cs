/*
 * Decides whether a special in-app offer should be shown, records which offer applies in
 * actualOffer, and buys it. The check methods set actualOffer as a side effect, so BuyOffer and
 * the popup key depend on a check having run first. The public checks go through
 * CheckSpecialOfferAvailable, which picks OfferPack4v140 while the master pack is locked and ads
 * are not removed, and each returns false when offers are disabled in the build configuration.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class OffersController : Singleton<OffersController>
{
    public InAppController.InAppItem actualOffer { get; private set; }
    public static InAppController.InAppItem[] Offers = new InAppController.InAppItem[] {
                                                          InAppController.InAppItem.NoItem,
                                                          InAppController.InAppItem.OfferPack1v140,
                                                          InAppController.InAppItem.OfferPack2v140,
                                                          InAppController.InAppItem.OfferPack3v140,
                                                          InAppController.InAppItem.OfferPack4v140
                                                      };

    public Button[] offerBtns;

    public bool ShowOffer()
    {
        if (BuildConfigurator.Instance.Common.OffersDisabled)
            return false;

        return Singleton<ApplicationController>.inst.IsInternetAvailable && CheckSpecialOfferAvailable();
    }

    public bool ShowOfferPopup()
    {
        if (BuildConfigurator.Instance.Common.OffersDisabled)
            return false;

        if (Singleton<ApplicationController>.inst.IsInternetAvailable && CheckSpecialOfferAvailable() && Application.platform != RuntimePlatform.Android)
        {

            // The && chain runs CheckSpecialOfferAvailable first, so the key uses the offer just
            // chosen; the popup shows only while no PlayerPrefs entry exists for that offer's
            // hash.
            return PlayerPrefs.HasKey("offer_popup_shown_" + Singleton<OffersController>.inst.actualOffer.GetHashCode()) ? false : true;
        }

        return false;
    }

    private bool CheckFirstOfferAvailable()
    {
        if (!Singleton<PlayerProgressManager>.inst.IsRemovedAds)
        {
            actualOffer = InAppController.InAppItem.OfferPack1v140;

            return true;
        }

        return false;
    }

    private bool CheckFirstOfferAvailablePopup()
    {
        return CheckFirstOfferAvailable() && CheckFirstOfferTime();
    }

    /// <summary>
    /// Calling CheckFirstOfferAvailable here can set actualOffer to OfferPack1v140 even when this
    /// check then fails; it succeeds only once ads are removed, the master pack is locked, the
    /// configured level is complete and the first-offer delay has passed.
    /// </summary>
    private bool CheckSecondOfferAvailable()
    {
        if (!Singleton<PlayerProgressManager>.inst.IsMasterPackUnlocked && !CheckFirstOfferAvailable() &&
            Singleton<PlayerProgressManager>.inst.IsLevelCompleted(Singleton<ServerConfig>.inst.Config.SecondOfferLevel) && CheckFirstOfferTime())
        {

            actualOffer = InAppController.InAppItem.OfferPack2v140;

            return true;
        }

        return false;
    }

    private bool CheckThirdOfferAvailable()
    {
        if (!Singleton<PlayerProgressManager>.inst.IsUnlimitedHints && Singleton<PlayerProgressManager>.inst.IsMasterPackUnlocked && !CheckSecondOfferAvailable() && CheckFirstOfferTime())
        {

            actualOffer = InAppController.InAppItem.OfferPack3v140;

            return true;
        }

        return false;
    }

    public bool CheckSpecialOfferAvailable()
    {
        if (BuildConfigurator.Instance.Common.OffersDisabled)
            return false;

        if (!Singleton<PlayerProgressManager>.inst.IsMasterPackUnlocked && !Singleton<PlayerProgressManager>.inst.IsRemovedAds)
        {

            actualOffer = InAppController.InAppItem.OfferPack4v140;
            return true;
        }

        return false;
    }

    public void BuyOffer()
    {
        // On success the offer buttons are hidden only for OfferPack4v140 before the shop
        // refreshes; a failure the user did not cancel shows an error popup.
        Singleton<ShopManager>.inst.BuyItem(actualOffer, (bool success, bool canceled) =>
        {
            if (success)
            {
                if(actualOffer == InAppController.InAppItem.OfferPack4v140)
                    HideOfferBtns();
                Singleton<ShopView>.inst.Refill();         
                return;
            } else
            {
                if (!canceled)
                    Singleton<PopUp>.inst.PopupInfo(Localization.GetText("util_requestError"), null, null);
            }
        });
    }

    public void HideOfferBtns()
    {
        foreach (var btn in offerBtns)
        {
            btn.gameObject.SetActive(false);
        }
    }

    public string GetSaveForOffer(InAppController.InAppItem offer)
    {
        return " " + Singleton<ServerConfig>.inst.GetSaveValue(offer) + "%";
    }

    private bool CheckFirstOfferTime()
    {
        // Seconds since the stored first launch date must exceed the server's FirstOfferDelay.
        return (DateTime.Now - PlayerPrefsUtils.GetDateTime("first_launch_date")).TotalSeconds > Singleton<ServerConfig>.inst.Config.FirstOfferDelay;
    }
}
