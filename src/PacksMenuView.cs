/*
 * Runs the pack selection screen. Show calls Refill before activating it. Refill matches each
 * PackView to the loaded packs by packId, refreshes it, equalizes texts through TextEqualer and
 * sets the store button. Back returns to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PacksMenuView : Singleton<PacksMenuView>, IView
{
    public PackView[] packs;
    public Text HeaderText;
    public RectTransform background;
    public Button storeBtn;
    public Button offerBtn;

    void Awake()
    {
        HeaderText.font = Singleton<ApplicationController>.inst.ActualFont;
        HeaderText.text = Localization.GetText("packs_packs");
    }

    public void Refill()
    {
        FillPacksInfo();
        storeBtn.gameObject.SetActive(!Singleton<PlayerProgressManager>.inst.IsUnlimitedHints);
        storeBtn.gameObject.SetActive(Application.platform != RuntimePlatform.Android);
    }

    void FillPacksInfo()
    {
        Fill(Singleton<LevelSerialization>.inst.Packs);
    }

    void Fill(List<PackInfo> packInfos)
    {
        foreach (var packView in this.packs)
        {
            // A PackView whose packId matches no loaded pack is left as it was.
            PackInfo packInfo = packInfos.Find(pa => pa.packId == packView.packId);
            if (packInfo != null)
                packView.FillPack(packInfo);
        }
        // Fill runs on every Refill, so removing first keeps exactly one subscription and a
        // progress reset redraws the tiles once.
        Singleton<PlayerProgressManager>.inst.OnProgressResetted -= FillPacksInfo;
        Singleton<PlayerProgressManager>.inst.OnProgressResetted += FillPacksInfo;
        // Runs after every matched tile has its new text.
        GetComponent<TextEqualer>().EqualTexts();
    }

    public void ToShop()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ShopView>.inst.TryToShow();
    }

    public void OpenOffer()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<OfferPopup>.inst.TryPopup(InAppController.InAppItem.NoItem);
    }

    public void ToMainMenu()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void Show()
    {
        Refill();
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
        Singleton<ViewManager>.inst.ShowView(Singleton<MainMenu>.inst);
    }
}
