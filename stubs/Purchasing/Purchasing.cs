// Stand-in for Unity IAP (UnityEngine.Purchasing): no billing service is reached. The store answers a
// frame later: it initializes with the builder's products (available, no receipt, titled and priced
// from its catalogue, catalog.json beside this file), every purchase fails as PaymentDeclined and an
// Apple restore reports failure. Only a test's own UnityPurchasing.TestAcceptsPurchases = true makes
// purchases succeed, with a Google Play style receipt that SubscriptionManager reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable = 1,
        Subscription = 2
    }

    public enum PurchaseFailureReason
    {
        UserCancelled = 4,
        PaymentDeclined = 5,
        Unknown = 7
    }

    public enum InitializationFailureReason
    {
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>
    /// Unity IAP's IStoreListener also has OnInitializeFailed. Here initialization cannot report
    /// failure, so that member is left out.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonApps";
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> storeToId = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                storeToId[store] = id;
            }
        }

        internal string IdFor(string store, string fallback)
        {
            string id;
            return storeToId.TryGetValue(store, out id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return storeToId.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // The modules are ignored here; Unity IAP uses them to choose the store it talks to.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Only the GooglePlay entry of storeIDs is used, on any platform, whereas Unity IAP
            // picks the ID for the store in use. A product with no GooglePlay entry keeps its
            // generic id: AddProduct("coins", …, ids) with only an AppleAppStore entry gives
            // "coins".
            var storeSpecificId = storeIDs == null ? id : storeIDs.IdFor(GooglePlay.Name, id);
            Products.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; init; } = string.Empty;
        public string localizedTitle { get; init; } = string.Empty;
        public string isoCurrencyCode { get; init; } = string.Empty;
        public decimal localizedPrice { get; init; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here; in Unity IAP it is false for a product the store did not return.
        /// </summary>
        public bool availableToPurchase { get; } = true;
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all => products;

        public Product WithID(string id)
        {
            return products.FirstOrDefault(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        // Host/test-only switch: while true, purchases succeed. Never set by the game or the example.
        public static bool TestAcceptsPurchases;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("Purchasing: Initialize " + builder.Products.Count + " products");
            // The catalogue file is read again on every Initialize. A missing or malformed file
            // throws here, before any listener callback, whereas Unity IAP reports failures
            // through OnInitializeFailed.
            var catalog = JsonSerializer.Deserialize<Dictionary<string, ProductMetadata>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Purchasing", "catalog.json")));
            var store = new StandInStore(listener, builder.Products
                .Select(definition => new Product(definition, catalog.GetValueOrDefault(definition.storeSpecificId) ?? new ProductMetadata())).ToArray());
            LeanTween.delayedCall(0f, () => listener.OnInitialized(store, store));
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        // Every subscription of this store renews weekly.
        private const string SubscriptionPeriod = "P1W";

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static int lastOrder;
        private readonly IStoreListener listener;

        public StandInStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            // A second purchase may start while one is pending, whereas Unity IAP fails it with
            // ExistingPurchasePending. The switch is read now, so changing it before the next
            // frame does not affect this purchase.
            var accept = UnityPurchasing.TestAcceptsPurchases;
            Debug.Log("Purchasing: InitiatePurchase " + product.definition.storeSpecificId + (accept ? " (accepted)" : " (declined)"));
            LeanTween.delayedCall(0f, () =>
            {
                if (!accept)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.transactionID = "GPA.0000-" + (++lastOrder).ToString("D4");
                product.receipt = MakeReceipt(product);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("Purchasing: RestoreTransactions (nothing to restore)");
            callback?.Invoke(false);
        }

        private static string MakeReceipt(Product product)
        {
            var subscription = product.definition.type == ProductType.Subscription;
            var json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", product.transactionID },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", Guid.NewGuid().ToString("N") },
                { "autoRenewing", subscription }
            }, JsonOptions);
            var skuDetails = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "productId", product.definition.storeSpecificId },
                { "type", subscription ? "subs" : "inapp" },
                { "subscriptionPeriod", subscription ? SubscriptionPeriod : string.Empty }
            }, JsonOptions);
            var payload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "json", json },
                { "signature", Convert.ToBase64String(Encoding.UTF8.GetBytes("unsigned:" + product.transactionID)) },
                { "skuDetails", skuDetails }
            }, JsonOptions);
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", product.transactionID },
                { "Payload", payload }
            }, JsonOptions);
        }
    }
}
