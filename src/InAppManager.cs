/*
 * Sells and restores in-app products through Unity IAP. A fixed table maps each InAppItem to a
 * store id suffix, a product type and a fallback price. When the app gains focus with a network
 * available, InitializePurchasing registers every entry for the Google Play, Apple and Amazon
 * stores, and OnInitialized fills in localized prices. BuyItem starts a purchase and keeps one
 * pending callback, which store results from ProcessPurchase and OnPurchaseFailed reach through
 * CallPurchaseCallback; with nothing pending, they go to ShopManager.ParseBuy. ParceReceipt
 * unwraps receipts per store for subscription checks and purchase results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;
using Debug = UnityEngine.Debug;

public class InAppManager : Singleton<InAppManager>, IStoreListener
{
    /// <summary>
    /// Static, so every instance shares the store connection; IsInitialized needs both this and the
    /// extension provider.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;
    /// <summary>
    /// At most one pending result handler; CallPurchaseCallback clears it before invoking it.
    /// </summary>
    private Action<bool, PurchaseResultData> purchaseCallback;

    public event Action<bool> OnInAppsInitialized;

    /// <summary>
    /// Outer receipt JSON: the store name and its store-specific payload.
    /// </summary>
    private class ReceiptDO
    {
        public string Store;
        public string Payload;
    }

    /// <summary>
    /// Google Play payload JSON: the purchase data and its signature.
    /// </summary>
    private class GooglePayloadDO
    {
        public string json;
        public string signature;
    }

    private class AmazonPayloadDO
    {
        public string receiptId;
        public string userId;
    }

    /// <summary>
    /// Keys of the item table; NoItem maps to a null info, so a lookup with it returns null instead
    /// of throwing.
    /// </summary>
    public enum InAppItem
    {
        NoItem = -1,
        SubscriptionDiamond = 1,
        RemoveAds = 2,
        PlayerTaxi = 3,
        PlayerUFO = 4,
        PlayerPanda = 5,
        PlayerMorfer = 6,
    }

    public class InAppItemInfo
    {
        public string StoreShortId;
        public ProductType Type;
        /// <summary>
        /// The localized fields stay unset until OnInitialized copies store metadata;
        /// DefaultPriceInt holds the default price times 100, e.g. 399 for $3.99.
        /// </summary>
        public decimal LocalizedPrice;
        public string LocalizedCurrency;
        public string LocalizedPriceString;
        public int DefaultPriceInt;
        public string DefaultPriceString;
        public string LocalizedTitle;

        /// <summary>
        /// The full product id is the bundle id followed by the short id, e.g. bundle id B gives
        /// B.remove_ads for RemoveAds.
        /// </summary>
        public string StoreId()
        {
            return BuildConfigurator.Instance.GetBundleId() + StoreShortId;
        }
    }
    
    private Dictionary<InAppItem, InAppItemInfo> itemsInfoDictionary;

    /// <summary>
    /// Set while an initialization is in flight so repeated focus events do not start a second one;
    /// both initialization callbacks clear it.
    /// </summary>
    private bool IsInitializing { get; set; }

    public bool IsInitialized
    {
        get { return storeController != null && storeExtensionProvider != null; }
    }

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

    public InAppManager()
    {
        // Every non-null entry is registered as a product; a new item needs an enum member, an
        // entry here and a case in ShopManager.ParseBuy to be granted.
        itemsInfoDictionary = new Dictionary<InAppItem, InAppItemInfo>
        {
            {InAppItem.NoItem, null},
            {
                InAppItem.SubscriptionDiamond,
                new InAppItemInfo
                {
                    StoreShortId = ".subscription.premium.weekly",
                    Type = ProductType.Subscription,
                    DefaultPriceInt = 399,
                    DefaultPriceString = "$3.99"
                }
            },
            {
                InAppItem.RemoveAds,
                new InAppItemInfo
                {
                    StoreShortId = ".remove_ads",
                    Type = ProductType.NonConsumable,
                    DefaultPriceInt = 399,
                    DefaultPriceString = "$3.99"
                }
            },
            {
                InAppItem.PlayerTaxi,
                new InAppItemInfo
                {
                    StoreShortId = ".players.taxi",
                    Type = ProductType.NonConsumable,
                    DefaultPriceInt = 199,
                    DefaultPriceString = "$1.99"
                }
            },
            {
                InAppItem.PlayerUFO,
                new InAppItemInfo
                {
                    StoreShortId = ".players.ufo",
                    Type = ProductType.NonConsumable,
                    DefaultPriceInt = 399,
                    DefaultPriceString = "$3.99"
                }
            },
            {
                InAppItem.PlayerPanda,
                new InAppItemInfo
                {
                    StoreShortId = ".players.panda",
                    Type = ProductType.NonConsumable,
                    DefaultPriceInt = 199,
                    DefaultPriceString = "$1.99"
                }
            },
            {
                InAppItem.PlayerMorfer,
                new InAppItemInfo
                {
                    StoreShortId = ".players.morfer",
                    Type = ProductType.NonConsumable,
                    DefaultPriceInt = 199,
                    DefaultPriceString = "$1.99"
                }
            },
        };
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Retries initialization on each focus gain while no store controller exists and the
        // device reports some network.
        if (Application.internetReachability != NetworkReachability.NotReachable && storeController == null)
        {
            InitializePurchasing();
        }
    }

    private void InitializePurchasing()
    {
        if (IsInitialized || IsInitializing)
        {
            return;
        }

        IsInitializing = true;
        
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var itemInfo in itemsInfoDictionary.Values)
        {
            if (itemInfo == null)
            {
                continue;
            }

            // The same id is used on all three stores.
            builder.AddProduct(itemInfo.StoreId(), itemInfo.Type, new IDs
            {
                {
                    itemInfo.StoreId(), new[]
                    {
                        GooglePlay.Name,
                        AppleAppStore.Name,
                        AmazonApps.Name
                    }
                }
            });
        }

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Returns false without invoking the callback when not initialized, for NoItem, when the
    /// product is missing or not purchasable, or when an exception is caught, so the caller must
    /// handle that case itself.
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
                // An owned non-consumable is reported as an immediate success with Restored set
                // and no store dialog.
                if (product.definition.type == ProductType.NonConsumable && product.hasReceipt)
                {
                    purchaseCallback = callback;
                    CallPurchaseCallback(true, product.transactionID, item, null, null, PurchaseFailureReason.Unknown, true);
                    return true;
                }

                if (product.availableToPurchase)
                {
                    // The result arrives later through ProcessPurchase or OnPurchaseFailed, which
                    // hand it to the callback stored here.
                    storeController.InitiatePurchase(product);
                    purchaseCallback = callback;
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProduct: FAIL. Exception during purchase. " + e);
        }

        return false;
    }

    /// <summary>
    /// True only for a subscription item whose parsed receipt makes SubscriptionManager report
    /// subscribed True and expired False; Unknown from either check gives false.
    /// </summary>
    public bool IsSubscriptionActive(InAppItem item)
    {
        if (item == InAppItem.NoItem || !IsInitialized)
        {
            return false;
        }

        var info = itemsInfoDictionary[item];

        if (info.Type != ProductType.Subscription)
        {
            return false;
        }

        var product = storeController.products.WithID(info.StoreId());

        string receipt = null, signature = null;
        // The product's receipt is unwrapped to its store payload before it goes to
        // SubscriptionManager; no receipt means not active.
        ParceReceipt(product.receipt, out receipt, out signature);
        if (string.IsNullOrEmpty(receipt))
        {
            return false;
        }

        var subscriptionManager = new SubscriptionManager(product, receipt);
        if (subscriptionManager == null)
        {
            return false;
        }

        var subscriptionInfo = subscriptionManager.getSubscriptionInfo();
        if (subscriptionInfo == null)
        {
            return false;
        }

        var isSubscribed = subscriptionInfo.isSubscribed();
        var isExpired = subscriptionInfo.isExpired();
        var isActive = isSubscribed == Result.True && isExpired == Result.False;

        return isActive;
    }

    /// <summary>
    /// The return value tells whether a restore was carried out or started, not whether anything
    /// was found.
    /// </summary>
    public bool RestorePurchases(Action<InAppItem> callback)
    {
        if (!IsInitialized)
        {
            return false;
        }

        if (BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.Testing || BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.Amazon)
        {
            // Testing and Amazon builds restore from local product data: each owned non-consumable
            // with a receipt is reported synchronously, and subscriptions are not reported.
            foreach (var product in storeController.products.all)
            {
                var item = ItemById(product.definition.id);
                if (item == InAppItem.NoItem)
                {
                    continue;
                }

                if (product.definition.type == ProductType.NonConsumable &&
                    product.hasReceipt && product.receipt != null)
                {
                    if (callback != null)
                    {
                        callback(item);
                    }
                }
            }

            return true;
        }
        else if (BuildConfigurator.Instance.CurrentBuildType == BuildConfigurator.BuildType.AppleStore)
        {
            // Apple restores arrive one by one through ProcessPurchase; because
            // CallPurchaseCallback clears purchaseCallback each time, this handler puts itself
            // back after each item. It stays installed after the restore until another caller sets
            // purchaseCallback, and the method returns true before any item arrives.
            Action<bool, PurchaseResultData> restorePurchasesCallback = null;
            restorePurchasesCallback = (result, data) =>
            {
                if (callback != null)
                {
                    callback(data.Item);
                }
                purchaseCallback = restorePurchasesCallback;
            };

            purchaseCallback = restorePurchasesCallback;

            storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => { });
            return true;
        }

        // Any other build type has no restore path.
        return false;
    }

    /// <summary>
    /// Returns null for NoItem; a value missing from the table makes the dictionary throw.
    /// </summary>
    public InAppItemInfo GetItemInfo(InAppItem item)
    {
        return itemsInfoDictionary[item];
    }

    #region IStoreListener

    /// <summary>
    /// Copies the store-localized price, title and currency into the matching item infos so they
    /// can be shown instead of the defaults, then clears the in-flight flag and raises the event
    /// with true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        storeExtensionProvider = extensions;

        foreach (var product in storeController.products.all)
        {
            var itemInfo = ItemInfoById(product.definition.id);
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
        {
            OnInAppsInitialized(true);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        IsInitializing = false;
        if (OnInAppsInitialized != null)
        {
            OnInAppsInitialized(false);
        }
    }

    /// <summary>
    /// Reports each delivered purchase as a success, with receipt and signature as empty strings
    /// when absent, and returns Complete so Unity IAP finishes the transaction instead of keeping
    /// it pending.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        InAppItem inAppItem = ItemById(args.purchasedProduct.definition.id);

        string receipt = null, signature = null;
        ParceReceipt(args.purchasedProduct.receipt, out receipt, out signature);
        if (receipt == null) { receipt = string.Empty; }
        if (signature == null) { signature = string.Empty; }
        CallPurchaseCallback(true, args.purchasedProduct.transactionID, inAppItem, receipt, signature, PurchaseFailureReason.Unknown, false);

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        InAppItem inAppItem = ItemById(product.definition.id);
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // The item goes to the callback with the store's failure reason and no transaction id or
        // receipt.
        CallPurchaseCallback(false, null, inAppItem, null, null, failureReason, false);
    }

    /// <summary>
    /// With no pending handler, results go to ShopManager.ParseBuy, e.g. a purchase the store
    /// delivers without a BuyItem call. The field is cleared before invoking so the handler may
    /// install a new one, as the Apple restore handler does.
    /// </summary>
    private void CallPurchaseCallback(bool success, string transactionId, InAppItem inAppItem, string receipt, string signature, PurchaseFailureReason failureReason, bool restored)
    {
        if (purchaseCallback == null)
        {
            purchaseCallback = Singleton<ShopManager>.Instance.ParseBuy;
        }

        var callback = purchaseCallback;
        purchaseCallback = null;

        callback(success, new PurchaseResultData
        {
            TransactionId = transactionId,
            Item = inAppItem,
            Info = itemsInfoDictionary[inAppItem],
            Receipt = receipt,
            Signature = signature,
            FailureReason = failureReason,
            Restored = restored
        });
    }

    /// <summary>
    /// Linear search of the table; with no match FirstOrDefault returns default(InAppItem), the
    /// value 0.
    /// </summary>
    private InAppItem ItemById(string itemId)
    {
        return itemsInfoDictionary.Keys.FirstOrDefault(item =>
        {
            return itemsInfoDictionary[item] != null && itemsInfoDictionary[item].StoreId() == itemId;
        });
    }

    private InAppItemInfo ItemInfoById(string itemId)
    {
        return itemsInfoDictionary.Values.FirstOrDefault(itemInfo =>
        {
            return itemInfo != null && itemInfo.StoreId() == itemId;
        });
    }
    #endregion

    /// <summary>
    /// Both outputs stay null unless the store is recognized and its payload parses. Google gives
    /// the inner json and signature, Apple the raw payload with no signature, and Amazon the
    /// receipt id and user id.
    /// </summary>
    private void ParceReceipt(string jsonData, out string receipt, out string signature)
    {
        receipt = null;
        signature = null;

        if (string.IsNullOrEmpty(jsonData))
        {
            return;
        }

        var deserializeReceipt = JsonReader.Deserialize<ReceiptDO>(jsonData);
        if (deserializeReceipt == null)
        {
            return;
        }

        if (deserializeReceipt.Store == GooglePlay.Name)
        {
            var googlePayload = JsonReader.Deserialize<GooglePayloadDO>(deserializeReceipt.Payload);
            if (googlePayload == null)
            {
                return;
            }

            receipt = googlePayload.json;
            signature = googlePayload.signature;
        }
        else if (deserializeReceipt.Store == AppleAppStore.Name)
        {
            receipt = deserializeReceipt.Payload;
        }
        else if (deserializeReceipt.Store == AmazonApps.Name)
        {
            var amazonPayload = JsonReader.Deserialize<AmazonPayloadDO>(deserializeReceipt.Payload);
            if (amazonPayload == null)
            {
                return;
            }

            receipt = amazonPayload.receiptId;
            signature = amazonPayload.userId;//не понятно сигнатура это или userId, ибо в json она как userId
        }
    }
}
