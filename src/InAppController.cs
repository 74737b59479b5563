/*
 * Wraps Unity IAP for the game. It builds a product catalog from a fixed table of items, starts
 * store initialization when the network is reachable, and turns store purchase, failure and
 * restore events into one callback shape. InitializePurchasing registers each table entry under
 * its full store id. OnInitialized keeps the controller and extensions in static fields and copies
 * localized prices back into the same table objects. BuyItem and RestorePurchases park a handler
 * in purchaseCallback, and ProcessPurchase or OnPurchaseFailed later deliver the result through
 * CallPurchaseCallback, which consumes the handler and falls back to ShopManager.ParseBuy when
 * none is pending.
 */
using Stores;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Object = System.Object;

public class InAppController : Singleton<InAppController>, IStoreListener
{
    /// <summary>
    /// Raised with true after OnInitialized and with false after OnInitializeFailed.
    /// </summary>
    public event Action<bool> OnInAppsInitialized;

    /// <summary>
    /// True from InitializePurchasing until Unity IAP answers through OnInitialized or
    /// OnInitializeFailed; it blocks a second initialization from starting meanwhile.
    /// </summary>
    public bool IsInitializing { get; private set; }

    public bool IsInitialized 
    {
        // Initialized means both store objects were received in OnInitialized; they are static, so
        // this state is shared by every instance of the class.
        get { return storeController != null && storeExtensionProvider != null; }
    }

    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;

    /// <summary>
    /// Pending result handler for the next purchase event; CallPurchaseCallback clears it before
    /// invoking, so each handler serves one result unless it reinstalls itself.
    /// </summary>
    private Action<bool, PurchaseResultData> purchaseCallback;

    /// <summary>
    /// Catalog for every InAppItem value; NoItem maps to null and is skipped wherever the table is
    /// scanned. DefaultPriceInt is the default price in hundredths of the currency unit, matching
    /// DefaultPriceString (199 for "$1.99", 8800 for "￥88.00"). The Localized fields start empty
    /// and are filled in OnInitialized from store metadata, so these objects are shared mutable
    /// state.
    /// </summary>
    private Dictionary<InAppItem, InAppItemInfo> itemsInfoDictionary = new Dictionary<InAppItem, InAppItemInfo>
    {
        {InAppItem.NoItem, null},

        #region oldItems

        {InAppItem.HintsPack1, new InAppItemInfo
            {
                StoreShortId = ".hints.pack1",
                Type = ProductType.Consumable,
                DefaultPriceInt = 199,
                DefaultPriceString = "$1.99"
            }
        },
        {InAppItem.HintsPack2, new InAppItemInfo
            {
                StoreShortId = ".hints.pack2",
                Type = ProductType.Consumable,
                DefaultPriceInt = 399,
                DefaultPriceString = "$3.99"
            }
        },
        {InAppItem.HintsPack3, new InAppItemInfo
            {
                StoreShortId = ".hints.pack3",
                Type = ProductType.Consumable,
                DefaultPriceInt = 599,
                DefaultPriceString = "$5.99"
            }
        },
        {InAppItem.HintsPack4, new InAppItemInfo
            {
                StoreShortId = ".hints.pack4",
                Type = ProductType.Consumable,
                DefaultPriceInt = 1499,
                DefaultPriceString = "$14.99"
            }
        },
        {InAppItem.HintsPackUnlim, new InAppItemInfo
            {
                StoreShortId = ".hints.unlimited_pack",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 1999,
                DefaultPriceString = "$19.99"
            }
        },
        {InAppItem.MasterPack1, new InAppItemInfo
            {
                StoreShortId = ".master.pack1",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 199,
                DefaultPriceString = "$1.99"
            }
        },
        {InAppItem.OfferPack1, new InAppItemInfo
            {
                StoreShortId = ".offers.pack1",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 199,
                DefaultPriceString = "$1.99"
            }
        },
        {InAppItem.OfferPack2, new InAppItemInfo
            {
                StoreShortId = ".offers.pack2",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 299,
                DefaultPriceString = "$2.99"
            }
        },
        {InAppItem.OfferPack3, new InAppItemInfo
            {
                StoreShortId = ".offers.pack3",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 1599,
                DefaultPriceString = "$15.99"
            }
        },
        {InAppItem.OfferPack4, new InAppItemInfo
            {
                StoreShortId = ".offers.pack4",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 199,
                DefaultPriceString = "$1.99"
            }
        },

        #endregion

        {InAppItem.HintsPack1v140, new InAppItemInfo
            {
                StoreShortId = ".v140.hints.pack1",
                Type = ProductType.Consumable,
                DefaultPriceInt = 199,
                DefaultPriceString = "$1.99"
            }
        },
        {InAppItem.HintsPack2v140, new InAppItemInfo
            {
                StoreShortId = ".hints_6",
                Type = ProductType.Consumable,
                DefaultPriceInt = 600,
                DefaultPriceString = "￥6.00"
            }
        },
        {InAppItem.HintsPack3v140, new InAppItemInfo
            {
                StoreShortId = ".hints_30",
                Type = ProductType.Consumable,
                DefaultPriceInt = 3000,
                DefaultPriceString = "￥30.00"
            }
        },
        {InAppItem.HintsPack4v140, new InAppItemInfo
            {
                StoreShortId = ".hints_88",
                Type = ProductType.Consumable,
                DefaultPriceInt = 8800,
                DefaultPriceString = "￥88.00"
            }
        },
        {InAppItem.HintsPackUnlimv140, new InAppItemInfo
            {
                StoreShortId = ".hints_98_once",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 9800,
                DefaultPriceString = "￥98.00"
            }
        },
        {InAppItem.MasterPack1v140, new InAppItemInfo
            {
                StoreShortId = ".v140.master.pack1",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 199,
                DefaultPriceString = "$1.99"
            }
        },
        {InAppItem.OfferPack1v140, new InAppItemInfo
            {
                StoreShortId = ".v140.offers.pack1",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 299,
                DefaultPriceString = "$2.99"
            }
        },
        {InAppItem.OfferPack2v140, new InAppItemInfo
            {
                StoreShortId = ".v140.offers.pack2",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 399,
                DefaultPriceString = "$3.99"
            }
        },
        {InAppItem.OfferPack3v140, new InAppItemInfo
            {
                StoreShortId = ".v140.offers.pack3",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 1999,
                DefaultPriceString = "$19.99"
            }
        },
        {InAppItem.OfferPack4v140, new InAppItemInfo
            {
                StoreShortId = ".iten_18_once",
                Type = ProductType.NonConsumable,
                DefaultPriceInt = 1800,
                DefaultPriceString = "￥18.00"
            }
        }
    };

    private const int MaxTries = 20;
    private int triesCounter;

    /// <summary>
    /// Keys of itemsInfoDictionary; NoItem is -1, so the first real item, HintsPack1, has the value
    /// 0.
    /// </summary>
    public enum InAppItem 
    {
        NoItem = -1,
        HintsPack1,
        HintsPack2,
        HintsPack3,
        HintsPack4,
        HintsPackUnlim,
        MasterPack1,
        OfferPack1,
        OfferPack2,
        OfferPack3,
        OfferPack4,
        HintsPack1v140,
        HintsPack2v140,
        HintsPack3v140,
        HintsPack4v140,
        HintsPackUnlimv140,
        MasterPack1v140,
        OfferPack1v140,
        OfferPack2v140,
        OfferPack3v140,
        OfferPack4v140
    }

    public class InAppItemInfo
    {
        public string StoreShortId;
        public ProductType Type;

        public decimal LocalizedPrice;
        public string LocalizedCurrency;
        public string LocalizedPriceString;

        public int DefaultPriceInt;
        public string DefaultPriceString;

        public string LocalizedTitle;

        /// <summary>
        /// Full product id seen by the stores: the bundle id from BuildConfigurator followed by
        /// StoreShortId, which in every entry begins with a dot, e.g. the bundle id plus
        /// ".hints_6". ItemById and ItemInfoById compare store ids against this value.
        /// </summary>
        public string StoreId()
        {
            return BuildConfigurator.Instance.GetBundleId() + this.StoreShortId;
        }
    }

    /// <summary>
    /// Result handed to every purchase callback; Receipt and Signature are empty strings for
    /// purchases the store delivers and null for failures and for the already-owned shortcut in
    /// BuyItem.
    /// </summary>
    public class PurchaseResultData
    {
        public string TransactionId;
        public InAppItem Item;
        public InAppItemInfo Info;

        public string Receipt;
        public string Signature;

        public PurchaseFailureReason FailureReason;

        public bool Restored;
    }


    /// <summary>
    /// ReceiptDO, GooglePayloadDO and AmazonPayloadDO mirror the JSON read by ParceReceipt; JsonFx
    /// matches JSON keys to these field names, so renaming a field stops it from being filled.
    /// </summary>
    private class ReceiptDO
    {
        public String Store;
        public String Payload;
    }

    private class GooglePayloadDO
    {
        public String json;
        public String signature;
    }

    private class AmazonPayloadDO
    {
        public String receiptId;
        public String userId;
    }

    /// <summary>
    /// Starts initialization only with a network connection and no controller yet; when offline at
    /// launch, the next resume through OnApplicationPause tries again.
    /// </summary>
    private void Start()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable && storeController == null)
        {
            InitializePurchasing();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Runs only on resume (pause is false), under the same conditions as Start.
        if (!pause)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable && storeController == null)
            {
                InitializePurchasing();
            }
        }
    }

    public void InitializePurchasing()
    {
        // Returning here makes repeated calls from Start, resume and other callers harmless while
        // a store connection exists or is pending.
        if (IsInitialized || IsInitializing) 
            return;

        IsInitializing = true;
    
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var itemInfo in itemsInfoDictionary.Values)
        {
            if (itemInfo != null)
            {
                // The same full id serves as the product id and as the store-specific id for
                // Google Play, the Apple App Store and Amazon, so one table entry covers all three
                // stores.
                builder.AddProduct(itemInfo.StoreId(), 
                                   itemInfo.Type,
                                   new IDs{
                                       { 
                                         itemInfo.StoreId(), 
                                         GooglePlay.Name, 
                                         AppleAppStore.Name,
                                         AmazonApps.Name 
                                       }
                                   });
            }
        }

        // Asynchronous: the outcome arrives later in OnInitialized or OnInitializeFailed, which
        // clear IsInitializing.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Returns true when a result will reach callback (at once for an owned non-consumable,
    /// otherwise later through ProcessPurchase or OnPurchaseFailed) and false when nothing was
    /// started: NoItem, no store yet, a product not found or not purchasable, or an exception.
    /// </summary>
    public bool BuyItem(InAppItem item, Action<bool, PurchaseResultData> callback)
    {
        if (item == InAppItem.NoItem || !IsInitialized)
        {
            return false;
        }

        try
        {
            var product = storeController.products.WithID(itemsInfoDictionary[item].StoreId());

            if (product != null)
            {
                // Assume if it's consumable, it's been consumed already
                // So force it to be purchased again.
                // If it's a Non-Consumable and restore has already been performed, we want to go to buy flow anyway
                // Unity IAP does not raise ProcessPurchase once again in that case

                if (product.definition.type == ProductType.NonConsumable && product.hasReceipt)
                {
                    purchaseCallback = callback;
                    // Already owned: reports success synchronously with the stored transaction id
                    // and null receipt and signature, without opening the store flow.
                    CallPurchaseCallback(true, product.transactionID, item, null, null, PurchaseFailureReason.DuplicateTransaction, true);
                    return true;
                }
                else if (product.availableToPurchase)
                {
                    storeController.InitiatePurchase(product);

                    // Replaces any pending handler; the result reaches it through
                    // CallPurchaseCallback once the store answers.
                    purchaseCallback = callback;
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is only logged, and the method falls through to return false.
            UnityEngine.Debug.Log("BuyProduct: FAIL. Exception during purchase. " + e);
        }

        return false;
    }

    /// <summary>
    /// Returns true when a restore ran for the current build type; false without a store connection
    /// or for any other build type.
    /// </summary>
    public bool RestorePurchases(Action<InAppItem> callback)
    {
        if (!IsInitialized)
            return false;

        if (BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.GooglePlay || 
            BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.Amazon)
        {
            // Google Play and Amazon: ownership is read from receipts already attached to the
            // products, so callback runs synchronously, once per owned non-consumable; consumables
            // are never reported.
            foreach (Product product in storeController.products.all)
            {
                InAppItem item = ItemById(product.definition.id);

                if (item != InAppItem.NoItem && product.definition.type == ProductType.NonConsumable)
                {
                    if (product.hasReceipt && product.receipt != null)
                    {
                        if (callback != null)
                            callback(item);
                    }
                }
            }

            return true;
        }
        else if (BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.AppleStore)
        {
            Action<bool, PurchaseResultData> restorePurchasesCallback = null;
            // Apple: restored transactions arrive one by one through ProcessPurchase and
            // CallPurchaseCallback. Because CallPurchaseCallback clears purchaseCallback before
            // invoking, the wrapper puts itself back after each call so every restored item
            // reaches callback; it stays installed until another handler is assigned, for instance
            // by BuyItem.
            restorePurchasesCallback = (result, data) =>
            {
                if (callback != null)
                    callback(data.Item);

                purchaseCallback = restorePurchasesCallback;
            };

            purchaseCallback = restorePurchasesCallback;

            var apple = storeExtensionProvider.GetExtension<IAppleExtensions>();
            // The completion result is ignored; items are reported only through the wrapper above.
            apple.RestoreTransactions(result =>
            {
            });

            return true;
        }


        return false;
    }

    /// <summary>
    /// Indexes the table directly, so the returned object is the shared entry, carrying localized
    /// prices once OnInitialized has run; NoItem yields null.
    /// </summary>
    public InAppItemInfo GetItemInfo(InAppItem item)
    {
        return itemsInfoDictionary[item];
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // IsInitialized becomes true here, before the price copy and before the event fires.
        storeController = controller;
        storeExtensionProvider = extensions;

        foreach (Product product in storeController.products.all)
        {
            // Copies store metadata onto the matching table entry; products without an entry are
            // skipped.
            InAppItemInfo itemInfo = ItemInfoById(product.definition.id);

            if (itemInfo != null)
            {
                itemInfo.LocalizedPriceString = product.metadata.localizedPriceString;
                itemInfo.LocalizedTitle = product.metadata.localizedTitle;
                itemInfo.LocalizedCurrency = product.metadata.isoCurrencyCode;
                itemInfo.LocalizedPrice = product.metadata.localizedPrice;
            }
        }

        IsInitializing = false;

        if (OnInAppsInitialized != null)
            OnInAppsInitialized(true);
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        UnityEngine.Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // The store objects stay null, so a later InitializePurchasing call, such as the one on
        // resume, can retry.
        IsInitializing = false;

        if (OnInAppsInitialized != null)
            OnInAppsInitialized(false);
    }

    /// <summary>
    /// Called by Unity IAP for new purchases and for restored Apple transactions; each one goes to
    /// the pending handler or, without one, to ShopManager.ParseBuy.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        InAppItem item = ItemById(args.purchasedProduct.definition.id);

        string receipt, signature;
        ParceReceipt(args.purchasedProduct.receipt, out receipt, out signature);

        // Nulls become empty strings, so handlers can tell a store-delivered purchase (non-null
        // Receipt) from the owned-item shortcut in BuyItem and from failures, which pass null.
        if (receipt == null)
            receipt = string.Empty;

        if (signature == null)
            signature = string.Empty;
        
        CallPurchaseCallback(true, args.purchasedProduct.transactionID, item, receipt, signature, PurchaseFailureReason.DuplicateTransaction);

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete; 
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        InAppItem item = ItemById(product.definition.id);

		UnityEngine.Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
	    // Failure result with null transaction id, receipt and signature and the store's reason,
	    // which ShopManager checks for a user cancellation.
	    CallPurchaseCallback(false, null, item, null, null, failureReason);
    }

    /// <summary>
    /// Delivers one result to the pending handler and consumes it. Falls back to
    /// ShopManager.ParseBuy so purchases arriving without a BuyItem or restore call still grant
    /// their rewards.
    /// </summary>
    private void CallPurchaseCallback(bool success, 
                                      string transactionId, 
                                      InAppItem inAppItem, 
                                      string receipt, 
                                      string signature, 
                                      PurchaseFailureReason failureReason,
                                      bool restored = false)
    {
        if (purchaseCallback == null)
            purchaseCallback = Singleton<ShopManager>.inst.ParseBuy;

        // The field is cleared before invoking, so a handler may install a new one (the Apple
        // restore wrapper does) without it being wiped afterwards.
        var callback = purchaseCallback;
        purchaseCallback = null;

        // Info is the shared table entry for the item, and null for NoItem.
        callback(success,
                new PurchaseResultData
                {
                    TransactionId = transactionId,
                    Item = inAppItem,             
                    Info = itemsInfoDictionary[inAppItem],
                    Receipt = receipt,
                    Signature = signature,
                    FailureReason = failureReason
                }
            );
    }

    private InAppItem ItemById(string itemId)
    {
        // Linear scan comparing each entry's full store id, skipping the null NoItem entry;
        // StoreId() is rebuilt for every entry checked.
        return itemsInfoDictionary.Keys.FirstOrDefault(item => itemsInfoDictionary[item] != null && itemsInfoDictionary[item].StoreId() == itemId);
    }

    private InAppItemInfo ItemInfoById(string itemId)
    {
        // Same scan as ItemById but returns the entry itself, or null when no entry matches.
        return itemsInfoDictionary.Values.FirstOrDefault(itemInfo => itemInfo != null && itemInfo.StoreId() == itemId);
    }

    /// <summary>
    /// Splits the unified Unity IAP receipt, a JSON object with Store and Payload, into the store's
    /// own receipt and signature; both stay null for empty input, a failed parse or a store not
    /// listed here.
    /// </summary>
    private void ParceReceipt(string jsonData, out string receipt, out string signature)
    {
        receipt = null;
        signature = null;

        if (string.IsNullOrEmpty(jsonData))
            return;

        var recieptDO = JsonFx.Json.JsonReader.Deserialize<ReceiptDO>(jsonData);
        if (recieptDO == null)
            return;

        if (recieptDO.Store == AppleAppStore.Name)
        {
            // Apple: the payload is the receipt itself, with no signature.
            receipt = recieptDO.Payload;
        }
        else if (recieptDO.Store == GooglePlay.Name)
        {
            // Google Play: the payload is a further JSON string holding the purchase data and its
            // signature.
            var googleDO = JsonFx.Json.JsonReader.Deserialize<GooglePayloadDO>(recieptDO.Payload);
            if (googleDO == null)
                return;

            receipt = googleDO.json;
            signature = googleDO.signature;
        }
        else if (recieptDO.Store == AmazonApps.Name)
        {
            var amazonDO = JsonFx.Json.JsonReader.Deserialize<AmazonPayloadDO>(recieptDO.Payload);
            if (amazonDO == null)
                return;

            // Amazon: the receipt id serves as the receipt and the user id travels in the
            // signature slot.
            receipt = amazonDO.receiptId;
            signature = amazonDO.userId;
        }
    }
}
