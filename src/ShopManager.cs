/*
 * Routes purchase requests from the game to InAppController and grants purchased content to the
 * player. BuyItem stores the caller's handler, marks the purchase as player-started and passes
 * ParseBuy as the store callback; ParseBuy applies rewards through PlayerProgressManager,
 * registers player-started purchases, reports to the handler and resets both fields. Listeners
 * that need store data are queued until InAppController signals a successful initialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class ShopManager : Singleton<ShopManager>
{
    /// <summary>
    /// Caller's handler for the current purchase: the first argument is success, the second whether
    /// the user cancelled.
    /// </summary>
    private Action<bool, bool> purchaseCallback;
    /// <summary>
    /// Set only by BuyItem; ParseBuy also runs for purchases the store delivers on its own, where
    /// this stays false.
    /// </summary>
    private bool purchaseClicked;

    private List<Action> initListeners = new List<Action>();

    /// <summary>
    /// The event subscription is kept, so each later successful initialization runs the listeners
    /// again.
    /// </summary>
    void Start()
    {
		if (Singleton<InAppController>.inst.IsInitialized)
		{
			OnIAPInited (true);
		}
		else 
		{
			Singleton<InAppController>.inst.OnInAppsInitialized += OnIAPInited;
		}
    }

    void OnIAPInited(bool success)
    {
        if (success)
        {
            // The queue is not cleared here; after a failure nothing runs and listeners wait for a
            // later success.
            foreach (Action listener in initListeners)
            {
                listener();
            }
        }
    }

    public void SubscribeForLoadData(Action listener)
    {
        if (listener == null)
            return;

        if (Singleton<InAppController>.inst.IsInitialized)
        {
            listener();
            return;
        }

        initListeners.Add(listener);
    }

    public void UnsubscribeForLoadData(Action listener)
    {
        if (listener == null)
            return;


        if (initListeners.Contains(listener))
            initListeners.Remove(listener);
    }

    public void BuyItem(InAppController.InAppItem itemToPass, Action<bool, bool> handler = null)
    {
        purchaseCallback = handler;
        purchaseClicked = true;

        // False means no result will ever arrive, so the handler gets a failure at once.
        if (!Singleton<InAppController>.inst.BuyItem(itemToPass, ParseBuy))
        {            
            if (purchaseCallback != null)
                purchaseCallback(false, false);

            purchaseCallback = null;
        }
    }


    public void ParseBuy(bool success, InAppController.PurchaseResultData result)
    {
        if (success)
        {
            // Hint packs and two offers add the count ServerConfig gives for the item; unlimited,
            // master-pack and ad-removal items set permanent flags.
            switch (result.Item)
            {
                case InAppController.InAppItem.HintsPack1v140:
                case InAppController.InAppItem.HintsPack2v140:
                case InAppController.InAppItem.HintsPack3v140:
                case InAppController.InAppItem.HintsPack4v140:
                    Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(Singleton<ServerConfig>.inst.GetHintsCount(result.Item));
                    break;
                case InAppController.InAppItem.HintsPackUnlimv140:
                    Singleton<PlayerProgressManager>.inst.SetUnlimitedHints();
                    break;
                case InAppController.InAppItem.OfferPack1v140:
                    Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(Singleton<ServerConfig>.inst.GetHintsCount(result.Item));
                    Singleton<PlayerProgressManager>.inst.SetRemovedAds();
                    break;
                case InAppController.InAppItem.OfferPack2v140:
                    Singleton<PlayerProgressManager>.inst.IncreaseHintsAvailible(Singleton<ServerConfig>.inst.GetHintsCount(result.Item));
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                    break;
                case InAppController.InAppItem.OfferPack3v140:
                    Singleton<PlayerProgressManager>.inst.SetUnlimitedHints();
                    break;
                case InAppController.InAppItem.OfferPack4v140:
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                    Singleton<PlayerProgressManager>.inst.SetRemovedAds();
                    break;
                case InAppController.InAppItem.MasterPack1v140:
                    Singleton<PlayerProgressManager>.inst.SetMasterPackUnlocked();
                    break;
                default:
                    return;
            }
            // A purchase the player made (not a restored or owned one) is registered and validated.
            if (purchaseClicked && result.Receipt != null)
            {
                BraviNor.ConsoleUtils utils = Singleton<BraviNor.ConsoleUtils>.inst;
                utils.RegisterInApp(result.Info.StoreShortId, result.Info.DefaultPriceInt, result.Receipt, result.Signature);
                utils.StartCoroutine(utils.ValidatePurchase(result.Receipt, result.Signature, null));
            }
        }

        // The second argument is true only for a user cancellation; successes carry
        // DuplicateTransaction from InAppController and so give false.
        if (purchaseCallback != null)
            purchaseCallback(success, result.FailureReason == PurchaseFailureReason.UserCancelled);

        purchaseCallback = null;
        purchaseClicked = false;
    }
}
