// Stand-in for Unity IAP's SubscriptionManager and SubscriptionInfo (UnityEngine.Purchasing): reads a
// subscription's state from its Google Play receipt as Unity IAP does on the device. The purchase time
// and auto-renew flag come from the purchase JSON, the billing period (ISO 8601, e.g. "P1M") from the
// skuDetails in the payload; the expiry is the end of the billing period that holds now when the
// subscription renews, else the end of the first period.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine.Purchasing
{
    public enum Result { True, False }

    public class SubscriptionManager
    {
        readonly string receipt;
        readonly string productId;

        // intro_json (the introductory-price details of App Store products) plays no part on Google Play.
        public SubscriptionManager(Product product, string intro_json)
        {
            receipt = product.receipt;
            productId = product.definition.storeSpecificId;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            if (string.IsNullOrEmpty(receipt)) throw new InvalidOperationException("The product has no receipt.");
            Dictionary<string, object> wrapper = MiniJson.JsonDecode(receipt) as Dictionary<string, object>;
            if (wrapper == null || !wrapper.ContainsKey("Store") || !wrapper.ContainsKey("Payload"))
                throw new InvalidOperationException("The receipt is not a Unity IAP receipt.");
            if ((string)wrapper["Store"] != GooglePlay.Name)
                throw new NotSupportedException("Store not supported: " + wrapper["Store"]);

            Dictionary<string, object> payload = MiniJson.JsonDecode((string)wrapper["Payload"]) as Dictionary<string, object>;
            Dictionary<string, object> purchase = MiniJson.JsonDecode((string)payload["json"]) as Dictionary<string, object>;
            Dictionary<string, object> skuDetails = payload.ContainsKey("skuDetails") ? MiniJson.JsonDecode((string)payload["skuDetails"]) as Dictionary<string, object> : null;

            string period = skuDetails != null && skuDetails.ContainsKey("subscriptionPeriod") ? (string)skuDetails["subscriptionPeriod"] : null;
            if (string.IsNullOrEmpty(period)) throw new NotSupportedException("The product " + productId + " is not a subscription.");

            DateTime purchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(purchase["purchaseTime"])).UtcDateTime;
            bool autoRenewing = purchase.ContainsKey("autoRenewing") && Convert.ToBoolean(purchase["autoRenewing"]);
            bool purchased = !purchase.ContainsKey("purchaseState") || Convert.ToInt64(purchase["purchaseState"]) == 0;
            return new SubscriptionInfo(purchaseDate, period, autoRenewing, purchased);
        }
    }

    public class SubscriptionInfo
    {
        readonly DateTime expireDate;
        readonly bool purchased;

        internal SubscriptionInfo(DateTime purchaseDate, string period, bool autoRenewing, bool purchased)
        {
            this.purchased = purchased;

            DateTime now = DateTime.UtcNow;
            DateTime end = AddPeriod(purchaseDate, period);
            while (autoRenewing && end <= now) end = AddPeriod(end, period);
            expireDate = end;
        }

        static DateTime AddPeriod(DateTime from, string period)
        {
            Match m = Regex.Match(period, @"^P(?:(\d+)Y)?(?:(\d+)M)?(?:(\d+)W)?(?:(\d+)D)?$");
            if (!m.Success) throw new FormatException("Unknown subscription period " + period);
            int Part(int i) { return m.Groups[i].Success ? int.Parse(m.Groups[i].Value) : 0; }
            return from.AddYears(Part(1)).AddMonths(Part(2)).AddDays(7 * Part(3) + Part(4));
        }

        public Result isSubscribed() { return purchased ? Result.True : Result.False; }

        public Result isExpired() { return expireDate <= DateTime.UtcNow ? Result.True : Result.False; }

        public DateTime getExpireDate() { return expireDate; }

        public TimeSpan getRemainingTime() { return expireDate - DateTime.UtcNow; }
    }
}
