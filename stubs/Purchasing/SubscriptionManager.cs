// Stand-in for Unity IAP's SubscriptionManager and the Google Play receipt it reads
// (UnityEngine.Purchasing.Security.GooglePlayReceipt): parses the product's unified receipt, the
// purchase JSON inside it and the SKU's ISO 8601 subscription period to tell whether the subscription
// is owned and whether it has expired.
using System;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// Only Purchased is named here, while Unity IAP's enum also names Cancelled and Refunded, so
    /// any other state read from the receipt becomes an unnamed value.
    /// </summary>
    public enum GooglePurchaseState
    {
        Purchased = 0
    }

    public class GooglePlayReceipt
    {
        public GooglePlayReceipt(string productID, DateTime purchaseDate, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.purchaseDate = purchaseDate;
            this.purchaseState = purchaseState;
        }

        public string productID { get; }
        public DateTime purchaseDate { get; }
        public GooglePurchaseState purchaseState { get; }
    }
}

namespace UnityEngine.Purchasing
{
    public enum Result
    {
        True,
        False,
        Unsupported
    }

    public class SubscriptionManager
    {
        private readonly Product product;

        // intro_json carries introductory price details in Unity IAP; this store has none, and the
        // subscription is read from the product's own receipt.
        public SubscriptionManager(Product product, string intro_json)
        {
            this.product = product;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            using (var unified = JsonDocument.Parse(product.receipt))
            {
                var store = unified.RootElement.GetProperty("Store").GetString();
                // Only Google Play receipts are read here, and any other store throws
                // NotSupportedException, whereas Unity IAP's SubscriptionManager also reads App
                // Store receipts.
                if (store != GooglePlay.Name)
                {
                    throw new NotSupportedException("SubscriptionManager: receipts of " + store + " are not read by this stand-in");
                }
                using (var payload = JsonDocument.Parse(unified.RootElement.GetProperty("Payload").GetString()))
                using (var purchase = JsonDocument.Parse(payload.RootElement.GetProperty("json").GetString()))
                using (var sku = JsonDocument.Parse(payload.RootElement.GetProperty("skuDetails").GetString()))
                {
                    var data = purchase.RootElement;
                    var receipt = new GooglePlayReceipt(
                        data.GetProperty("productId").GetString(),
                        DateTimeOffset.FromUnixTimeMilliseconds(data.GetProperty("purchaseTime").GetInt64()).UtcDateTime,
                        (GooglePurchaseState)data.GetProperty("purchaseState").GetInt32());
                    var period = sku.RootElement.GetProperty("subscriptionPeriod").GetString();
                    return new SubscriptionInfo(receipt, product.definition.storeSpecificId, period);
                }
            }
        }
    }

    public class SubscriptionInfo
    {
        private readonly bool subscribed;
        private readonly bool periodKnown;
        private readonly DateTime expireDate;

        internal SubscriptionInfo(GooglePlayReceipt receipt, string productId, string period)
        {
            subscribed = receipt.productID == productId && receipt.purchaseState == GooglePurchaseState.Purchased;
            var match = Regex.Match(period ?? string.Empty, @"^P(\d+)([DWMY])$");
            periodKnown = match.Success;
            if (periodKnown)
            {
                var count = int.Parse(match.Groups[1].Value);
                switch (match.Groups[2].Value)
                {
                    case "D": expireDate = receipt.purchaseDate.AddDays(count); break;
                    case "W": expireDate = receipt.purchaseDate.AddDays(7 * count); break;
                    case "M": expireDate = receipt.purchaseDate.AddMonths(count); break;
                    default: expireDate = receipt.purchaseDate.AddYears(count); break;
                }
            }
        }

        public Result isSubscribed()
        {
            return subscribed ? Result.True : Result.False;
        }

        public Result isExpired()
        {
            if (!periodKnown)
            {
                return Result.Unsupported;
            }
            return DateTime.UtcNow >= expireDate ? Result.True : Result.False;
        }
    }
}
