// Stand-in for the UnityEngine engine's in-app purchasing (UnityEngine.Purchasing, .Security, Stores); not the engine
// itself. The store answers unpaid: unavailable unless a test sets StoreStandIn.Available, and purchases are declined
// unless it sets StoreStandIn.ApprovePurchases. Answers come on the next frame, as a store's do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static partial class StoreStandIn
    {
        public static bool Available;
        public static bool ApprovePurchases;
        // Non-consumables bought in this process: they keep their receipt and come back on restore.
        internal static readonly Dictionary<string, string> Bought = new Dictionary<string, string>();
        private static readonly List<Action> pending = new List<Action>();
        private static int transactions;

        static StoreStandIn()
        {
            EngineLoop.OnFrame += () =>
            {
                Action[] now = pending.ToArray();
                pending.Clear();
                foreach (Action a in now)
                    a();
            };
            EngineLoop.OnReset += () =>
            {
                Available = false;
                ApprovePurchases = false;
                Bought.Clear();
                pending.Clear();
            };
        }

        internal static void Later(Action a) { pending.Add(a); }

        internal static void Buy(Product p, IStoreListener listener)
        {
            p.transactionID = "standin-" + (++transactions);
            string payload = JsonFx.Json.JsonWriter.Serialize(new Dictionary<string, string> {
                { "json", JsonFx.Json.JsonWriter.Serialize(new Dictionary<string, string> { { "orderId", p.transactionID }, { "productId", p.definition.storeSpecificId } }) },
                { "signature", "standin-signature" } });
            p.receipt = JsonFx.Json.JsonWriter.Serialize(new Dictionary<string, string> {
                { "Store", GooglePlay.Name }, { "TransactionID", p.transactionID }, { "Payload", payload } });
            if (p.definition.type == ProductType.NonConsumable)
                Bought[p.definition.id] = p.receipt;
            // The listener's returned result is ignored, so a Pending answer is never delivered
            // again, unlike Unity IAP, which redelivers a pending purchase until it is confirmed.
            listener.ProcessPurchase(new PurchaseEventArgs(p));
        }
    }

    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined, UserCancelled, DuplicateTransaction }

    public static partial class GooglePlay { public const string Name = "GooglePlay"; }
    public static partial class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static partial class AmazonApps { public const string Name = "AmazonAppStore"; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }

    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public partial class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public partial class ProductMetadata
    {
        public string localizedPriceString;
        public string localizedTitle;
        public string isoCurrencyCode;
        public decimal localizedPrice;
    }

    public partial class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
        public string transactionID;
        public string receipt;
        public bool hasReceipt { get { return receipt != null; } }
    }

    public partial class ProductCollection
    {
        public Product[] all;
        /// <summary>
        /// Only the general id matches here, unlike Unity IAP, which also finds a product by its
        /// store-specific id.
        /// </summary>
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public partial class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public partial class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string s in stores)
                ids[s] = id;
        }

        internal string For(string store, string fallback) { return ids.TryGetValue(store, out string id) ? id : fallback; }

        public IEnumerator GetEnumerator() { return ids.GetEnumerator(); }
    }

    public partial class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public partial class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The Google Play id is always taken, with the general id as the fallback, unlike
            // Unity IAP, which uses the id for the store the app runs on.
            products.Add(new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs.For(GooglePlay.Name, id) });
            return this;
        }
    }

    public static partial class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn.Later(() =>
            {
                if (!StoreStandIn.Available)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                    return;
                }
                StandInStore store = new StandInStore { listener = listener };
                // Every product gets the fixed price 0.99 in USD and its id as title, unlike a
                // real store, which supplies its own localized metadata.
                store.products = new ProductCollection { all = builder.products.Select(d => new Product {
                    definition = d, availableToPurchase = true,
                    receipt = StoreStandIn.Bought.TryGetValue(d.id, out string r) ? r : null,
                    metadata = new ProductMetadata { localizedPrice = 0.99m, localizedPriceString = "$0.99", isoCurrencyCode = "USD", localizedTitle = d.id }
                }).ToArray() };
                listener.OnInitialized(store, store);
            });
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }

        public void InitiatePurchase(Product product)
        {
            StoreStandIn.Later(() =>
            {
                if (StoreStandIn.ApprovePurchases)
                    StoreStandIn.Buy(product, listener);
                else
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        public void RestoreTransactions(Action<bool> callback)
        {
            StoreStandIn.Later(() =>
            {
                foreach (Product p in products.all.Where(p => p.definition.type == ProductType.NonConsumable && p.hasReceipt))
                    listener.ProcessPurchase(new PurchaseEventArgs(p));
                callback(true);
            });
        }
    }
}

// The usings of the purchasing code name these namespaces; nothing in them is called.
namespace UnityEngine.Purchasing.Security { internal static class SecurityNamespace { } }
namespace Stores { internal static class StoresNamespace { } }
