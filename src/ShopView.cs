/*
 * Runs the hint shop. Awake fills the labels with pack sizes and savings from ServerConfig and
 * with default prices from InAppController. Start subscribes LoadLocalPrices so that
 * store-localized prices replace those defaults once ShopManager loads its data. OnShow refreshes
 * the hint count, the rewarded-video button and the animated offer button; it runs on Show, on
 * Refill and after purchases, watched videos and restores. While a video hint is on cooldown,
 * Update redraws the countdown each frame, and Hide removes the price subscription before
 * deactivating.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopView : Singleton<ShopView>, IView
{
    public Text hintsText;
    public Text headerText;
    public Button videoHintBtn;
    public Text videoHintText;
    public Text videoHintTimer;
    /// <summary>
    /// True while the free video hint has been taken and its cooldown runs. Update works only in
    /// this mode, and the video button is not interactable during it.
    /// </summary>
    private bool isVideoTimerMode;

    public Text Pack1Text, Pack1Cost;
    public Text Pack2Text, Pack2Cost, Pack2Save;
    public Text Pack3Text, Pack3Cost, Pack3Save;
    public Text Pack4Text, Pack4Cost, Pack4Save;
    public Text InfHints, InfHintsCost, InfHintsSave;
    public Text resetPaymentsText;

    public Image offerImage, giftImage;
    public Image videoImage;

    public GameObject contentGO;
    public Text offerTipText;
    private Tweener outlineTweener;

    /// <summary>
    /// Offer pulse: the gift image's y scale goes to SCALE over SCALE_TIME seconds and back, driven
    /// by AnimateOfferBtn.
    /// </summary>
    private const float SCALE_TIME = 0.1f;
    private const float SCALE = 1.04f;
    
    private void Awake()
    {
        headerText.font = Singleton<ApplicationController>.inst.ActualFont;
        headerText.text = Localization.GetText("common_buyHints");

        hintsText.font = Singleton<ApplicationController>.inst.ActualFont;
        videoHintText.font = Singleton<ApplicationController>.inst.ActualFont;
        videoHintTimer.font = Singleton<ApplicationController>.inst.ActualFont;

        // The localized template has a %d placeholder that is replaced by the video hint count.
        // Pack1Cost below uses the same text, so the first pack's price slot shows the reward
        // rather than a price.
        videoHintText.text = Localization.GetText("common_hints2").Replace("%d", BuildConfigurator.Instance.Hints.VideoHints.ToString());

        Pack2Save.font = Singleton<ApplicationController>.inst.ActualFont;
        Pack3Save.font = Singleton<ApplicationController>.inst.ActualFont;
        Pack4Save.font = Singleton<ApplicationController>.inst.ActualFont;
        InfHintsSave.font = Singleton<ApplicationController>.inst.ActualFont;

        var serverConfig = Singleton<ServerConfig>.inst;

		Pack1Text.font	= Singleton<ApplicationController>.inst.ActualFont;
		Pack2Text.font  = Singleton<ApplicationController>.inst.ActualFont;
		Pack3Text.font 	= Singleton<ApplicationController>.inst.ActualFont;
        Pack4Text.font  = Singleton<ApplicationController>.inst.ActualFont;

        // Pack sizes come from ServerConfig, except the first pack, which is the rewarded video:
        // with 3 video hints configured it reads "x3".
        Pack1Text.text = "x" + BuildConfigurator.Instance.Hints.VideoHints;
        Pack2Text.text = "x" + serverConfig.GetHintsCount(InAppController.InAppItem.HintsPack2v140);
        Pack3Text.text = "x" + serverConfig.GetHintsCount(InAppController.InAppItem.HintsPack3v140);
        Pack4Text.text = "x" + serverConfig.GetHintsCount(InAppController.InAppItem.HintsPack4v140);
        InfHints.text = Singleton<Localization>.inst["common_unlimitedHints"];

        // A save value of 20 gives the save label, a space, then "20%".
        Pack2Save.text = Localization.GetText("common_market_save") + " " + Singleton<ServerConfig>.inst.GetSaveValue(InAppController.InAppItem.HintsPack2v140) + "%";
        Pack3Save.text = Localization.GetText("common_market_save") + " " + Singleton<ServerConfig>.inst.GetSaveValue(InAppController.InAppItem.HintsPack3v140) + "%";
        Pack4Save.text = Localization.GetText("common_market_save") + " " + Singleton<ServerConfig>.inst.GetSaveValue(InAppController.InAppItem.HintsPack4v140) + "%";
        InfHintsSave.text = Localization.GetText("common_market_bestdeal");

        InAppController inAppController = Singleton<InAppController>.inst;
        Pack1Cost.font = Singleton<ApplicationController>.inst.ActualFont;
        Pack2Cost.font = Singleton<ApplicationController>.inst.ActualFont;
        Pack3Cost.font = Singleton<ApplicationController>.inst.ActualFont;
        Pack4Cost.font = Singleton<ApplicationController>.inst.ActualFont;
        InfHintsCost.font = Singleton<ApplicationController>.inst.ActualFont;

        Pack1Cost.text = Localization.GetText("common_hints2").Replace("%d", BuildConfigurator.Instance.Hints.VideoHints.ToString());
        // DefaultPriceString fills the prices until LoadLocalPrices swaps in the localized
        // strings.
        Pack2Cost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPack2v140).DefaultPriceString;
        Pack3Cost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPack3v140).DefaultPriceString;
        Pack4Cost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPack4v140).DefaultPriceString;
        InfHintsCost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPackUnlimv140).DefaultPriceString;

        resetPaymentsText.font = Singleton<ApplicationController>.inst.ActualFont;
        resetPaymentsText.text = Localization.GetText("settings_restorePurchases");

        offerTipText.text = Localization.GetText("common_offer_tip");
    }

    private void Start()
    {
        Singleton<GameBoard>.inst.Awake();
        OnShow();
        // ShopManager calls LoadLocalPrices when its data loads, and Hide removes this handler.
        Singleton<ShopManager>.inst.SubscribeForLoadData(LoadLocalPrices);
    }

    public void TryToShow()
    {
        // The shop opens only with internet. Otherwise a no-internet message shows and the current
        // view stays.
        if (Singleton<ApplicationController>.inst.IsInternetAvailable)
        {
            Singleton<ViewManager>.inst.ShowView(Singleton<ShopView>.inst);
        }
        else
        {
            Singleton<PopUp>.inst.PopupInfo(Singleton<Localization>.inst["util_noInternet"]);
        }
    }

    /// <summary>
    /// Each call restarts the AnimateOfferBtn coroutine while the offer is active, so calls to Show,
    /// Refill and purchases keep one pulse loop. The outline fade tween is created only once and
    /// kept alive with SetAutoKill(false).
    /// </summary>
    public void OnShow()
    {
        UpdateHintsCount();
        UpdateVideoHintState();

        bool offerActive = Singleton<OffersController>.inst.ShowOffer();

        offerImage.gameObject.SetActive(offerActive);
        // The video image shows with the offer, but stays hidden, as UpdateVideoHintState left it,
        // when video hints are disabled.
        videoImage.gameObject.SetActive(offerActive && BuildConfigurator.Instance.Ads.HintForVideoEnabled);

        if (offerImage.gameObject.activeSelf)
        {
            StopCoroutine("AnimateOfferBtn");
            StartCoroutine("AnimateOfferBtn");
            if (outlineTweener == null)
            {
                Outline outline = giftImage.GetComponent<Outline>();
                outlineTweener = outline.DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo).SetAutoKill(false);
            }
        }
    }

    public void Refill()
    {
        OnShow();
    }

    void UpdateVideoHintState()
    {
        // With rewarded video hints disabled, both the button and the video image are hidden, and
        // isVideoTimerMode keeps its previous value.
        if (!BuildConfigurator.Instance.Ads.HintForVideoEnabled)
        {
            videoImage.gameObject.SetActive(false);
            videoHintBtn.gameObject.SetActive(false);
            return;
        }

        isVideoTimerMode = Singleton<PlayerProgressManager>.inst.IsVideoHintTaked;
        videoHintBtn.interactable = !isVideoTimerMode;

        // In timer mode the label keeps its last countdown text until Update writes the next one.
        if (!isVideoTimerMode)
        {
            videoHintTimer.text = Singleton<Localization>.inst["common_watchVideo"];
        }
    }

    private void Update()
    {
        if (!isVideoTimerMode)
        {
            return;
        }

        TimeSpan timeLeft = Singleton<PlayerProgressManager>.inst.VideoHintTimeLeft;
        // Once the cooldown has expired, the state is read again from PlayerProgressManager, which
        // can leave timer mode and make the button interactable.
        if (timeLeft.TotalSeconds <= 0)
        {
            UpdateVideoHintState();
            return;
        }

        // TimeSpan.Hours leaves out whole days, so 1 day, 2 hours, 3 minutes and 4 seconds shows
        // as "02:03:04".
        videoHintTimer.text = string.Format("{0:00}:{1:00}:{2:00}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
    }

    void LoadLocalPrices()
    {
        InAppController inAppController = Singleton<InAppController>.inst;
        Pack1Cost.text = Localization.GetText("common_hints2").Replace("%d", BuildConfigurator.Instance.Hints.VideoHints.ToString());
        Pack2Cost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPack2v140).LocalizedPriceString;
        Pack3Cost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPack3v140).LocalizedPriceString;
        Pack4Cost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPack4v140).LocalizedPriceString;
        InfHintsCost.text = inAppController.GetItemInfo(InAppController.InAppItem.HintsPackUnlimv140).LocalizedPriceString;

        // After the price strings change, each TextEqualer on the content object runs EqualTexts
        // again over the new texts.
        TextEqualer[] equalers = contentGO.GetComponents<TextEqualer>();
        foreach (var equaler in equalers)
        {
            equaler.EqualTexts();
        }
            
    }

    public void Close()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Back();
    }

    public void OpenOffer()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<OfferPopup>.inst.TryPopup(InAppController.InAppItem.NoItem);
    }

    /// <summary>
    /// item is the InAppItem value passed as an int and cast directly. A success refreshes the
    /// shop, a cancel stays silent, and any other failure shows a request error.
    /// </summary>
    public void BuyPack(int item)
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        Singleton<ShopManager>.inst.BuyItem((InAppController.InAppItem)item, (success, canceled) =>
        {
            if (success)
            {
                Refill();
            }
            else if (!canceled)
            {
                Singleton<PopUp>.inst.PopupInfo(Localization.GetText("util_requestError"));
            }
        });
    }

    /// <summary>
    /// Grants the video hints, starts the cooldown through TakeVideoHint, refreshes the shop and
    /// leaves it through Back.
    /// </summary>
    private void GiveFreeHint()
    {
        Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(BuildConfigurator.Instance.Hints.VideoHints);
        Singleton<PlayerProgressManager>.inst.TakeVideoHint();
        OnShow();
        Back();
    }

    public void GetVideoHint()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);

        // Runs after a fully watched video. It grants the hints, records the video hint as taken,
        // lets OnShow read the video state again, and reports the count.
        Action complete = () =>
        {
            int hints = BuildConfigurator.Instance.Hints.VideoHints;
            Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(hints);
            Singleton<PlayerProgressManager>.inst.TakeVideoHint();
            OnShow();
            Singleton<PopUp>.inst.PopupInfo(string.Format(Singleton<Localization>.inst["util_finishAd"], hints));
        };

        Action skip = () =>
        {
            Singleton<PopUp>.inst.PopupInfo(Singleton<Localization>.inst["util_skipAd"]);
        };

        // The videos start only from the tip popup's callback, with complete and skip passed on to
        // the player.
        Singleton<PopUp>.inst.Popup(Singleton<Localization>.inst["util_showAdTip"], () =>
        {
            Jallaren.Instance.PlayVideos(complete, skip);
        });
    }

    public void RestorePurchases()
    {
        Singleton<AudioController>.inst.PlaySound(SoundType.ButtonClick);
        
        // The delegate maps a restored item to its entitlement. Each legacy ID and its v140
        // counterpart grant the same thing.
        bool success = Singleton<InAppController>.inst.RestorePurchases(item =>
        {
            switch (item)
            {
                case InAppController.InAppItem.HintsPackUnlim:
                case InAppController.InAppItem.HintsPackUnlimv140:
                    Singleton<PlayerProgressManager>.inst.SetUnlimitedHints();
                    break;

                case InAppController.InAppItem.MasterPack1:
                case InAppController.InAppItem.MasterPack1v140:
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                    break;

                case InAppController.InAppItem.OfferPack1:
                case InAppController.InAppItem.OfferPack1v140:
                    Singleton<PlayerProgressManager>.inst.SetRemovedAds();
                    break;

                case InAppController.InAppItem.OfferPack2:
                case InAppController.InAppItem.OfferPack2v140:
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                    break;

                case InAppController.InAppItem.OfferPack3:
                case InAppController.InAppItem.OfferPack3v140:
                    Singleton<PlayerProgressManager>.inst.SetUnlimitedHints();
                    break;
                // The fourth offer pack grants both the master pack and ad removal. Items not
                // listed here are ignored.
                case InAppController.InAppItem.OfferPack4:
                case InAppController.InAppItem.OfferPack4v140:
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                    Singleton<PlayerProgressManager>.inst.SetRemovedAds();
                    break;
            }
        });

        // success comes back from the call itself. On success, Refill is passed as the info
        // popup's callback.
        if (success)
        {
            Singleton<PopUp>.inst.PopupInfo(Localization.GetText("settings_purchasesRestored"), () => { Refill(); });
        }
        else
        {
            Singleton<PopUp>.inst.PopupInfo(Localization.GetText("util_requestError"));
        }
    }

    private void UpdateHintsCount()
    {
        if (Singleton<PlayerProgressManager>.inst.IsUnlimitedHints)
        {
            // Unlimited hints show the infinity sign instead of a count.
            hintsText.text = "∞";
        }
        else
        {
            hintsText.text = Singleton<PlayerProgressManager>.inst.GetHintsAvalible().ToString();
        }

        // The in-game hint counter is refreshed together with the shop's.
        Singleton<GameView>.inst.HintsCountTextUpdate();
    }

    IEnumerator AnimateOfferBtn()
    {
        // Waits one second after each start, then pulses every three seconds until StopCoroutine
        // is called or the object goes inactive.
        yield return new WaitForSeconds(1.0f);
        
        while(true)
        {
            // Each leg of the tween lasts SCALE_TIME seconds, so the pulse is brief within each
            // three-second wait.
            LeanTween.scale(giftImage.rectTransform, new Vector2(1f, SCALE), SCALE_TIME).setLoopPingPong(2);
            yield return new WaitForSeconds(3f);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        OnShow();
        // After the shop refreshes, OfferPopup decides whether to show its popup.
        Singleton<OfferPopup>.inst.ShowPopupWithCheck();
    }

    public void Hide()
    {
        // The null check lets Hide run when no ShopManager instance exists.
        if (Singleton<ShopManager>.inst != null)
        {
            Singleton<ShopManager>.inst.UnsubscribeForLoadData(LoadLocalPrices);
        }
        
        gameObject.SetActive(false);
    }

    public bool isActive()
    {
        return gameObject.activeSelf;
    }

    public void Back()
    {
        // Returns to whichever view ViewManager recorded as previous.
        Singleton<ViewManager>.inst.Back();
    }
}
