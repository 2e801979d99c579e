// Stand-in for the Google Play store behind Unity IAP (UnityEngine.Purchasing).
// - The store lists the products the game sells in its own catalog (Resources "DataFiles/InAppData",
//   <skudetail sku=".." baseprice=".." currancyCode=".." description="..">), at that base price:
//   "$0.99" for baseprice 0.99 in USD. A configured product the catalog does not list is unavailable.
// - Billing is UNPAID: every purchase fails with PaymentDeclined, and restore finds nothing.
// - Paid is the one switch to a paying player, and only tests set it (nothing in src/, stubs/ or the
//   host does). While it is set, a purchase is charged: the product gets a Google Play receipt, shaped
//   as Unity IAP gives it on Android ({"Store":"GooglePlay","TransactionID":..,"Payload":"{\"json\":..,
//   \"signature\":..,\"skuDetails\":..}"}) and the listener's ProcessPurchase gets it. A non-consumable
//   or subscription bought that way is kept in Owned (the player's account): buying it again fails with
//   DuplicateTransaction, and initialisation and restore hand it back with its receipt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Linq;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        // Set only by tests: true makes purchases succeed.
        public static bool Paid;

        // The player's owned non-consumables and subscriptions: product id → receipt.
        public static readonly Dictionary<string, string> Owned = new Dictionary<string, string>();

        const string CatalogPath = "DataFiles/InAppData";
        const string SubscriptionPeriod = "P1M";

        static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly System.Random random = new System.Random();

        internal static Product CreateProduct(ProductDefinition definition)
        {
            XElement listing = FindListing(definition.storeSpecificId);
            Product product;
            if (listing == null)
            {
                product = new Product(definition, new ProductMetadata("", "", "", "", 0m), false);
            }
            else
            {
                string currency = (string)listing.Attribute("currancyCode");
                if (string.IsNullOrEmpty(currency)) currency = "USD";
                decimal price = ParsePrice((string)listing.Attribute("baseprice")) ?? ParsePrice((string)listing.Attribute("price")) ?? 0m;
                string description = (string)listing.Attribute("description") ?? "";
                product = new Product(definition, new ProductMetadata(FormatPrice(price, currency), definition.id, description, currency, price), true);
            }
            string receipt;
            if (Owned.TryGetValue(definition.id, out receipt)) product.receipt = receipt;
            return product;
        }

        static XElement FindListing(string sku)
        {
            TextAsset catalog = Resources.Load(CatalogPath) as TextAsset;
            if (catalog == null) return null;
            try
            {
                return XDocument.Parse(catalog.text).Descendants("skudetail").FirstOrDefault(e => (string)e.Attribute("sku") == sku);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        static decimal? ParsePrice(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            string digits = new string(text.Where(c => char.IsDigit(c) || c == '.').ToArray());
            decimal value;
            return decimal.TryParse(digits, NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : (decimal?)null;
        }

        static string FormatPrice(decimal price, string currency)
        {
            string amount = price.ToString("0.00", CultureInfo.InvariantCulture);
            return currency == "USD" ? "$" + amount : currency + " " + amount;
        }

        static string Json(Dictionary<string, object> values)
        {
            return JsonSerializer.Serialize(values, jsonOptions);
        }

        static string RandomString(string alphabet, int length)
        {
            char[] chars = new char[length];
            lock (random)
                for (int i = 0; i < length; i++) chars[i] = alphabet[random.Next(alphabet.Length)];
            return new string(chars);
        }

        // A Google Play purchase receipt in Unity IAP's wrapper.
        static string CreateReceipt(Product product)
        {
            const string digits = "0123456789";
            string orderId = "GPA." + RandomString(digits, 4) + "-" + RandomString(digits, 4) + "-" + RandomString(digits, 4) + "-" + RandomString(digits, 5);
            string purchaseToken = RandomString("abcdefghijklmnopqrstuvwxyz", 24);
            bool subscription = product.definition.type == ProductType.Subscription;

            string developerPayload = Json(new Dictionary<string, object>
            {
                { "developerPayload", "" },
                { "is_free_trial", false },
                { "has_introductory_price_trial", false },
                { "is_updated", false },
                { "accountId", "" },
            });
            string purchaseJson = Json(new Dictionary<string, object>
            {
                { "orderId", orderId },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "developerPayload", developerPayload },
                { "purchaseToken", purchaseToken },
                { "autoRenewing", subscription },
            });
            Dictionary<string, object> skuDetails = new Dictionary<string, object>
            {
                { "productId", product.definition.storeSpecificId },
                { "type", subscription ? "subs" : "inapp" },
                { "price", product.metadata.localizedPriceString },
                { "price_amount_micros", (long)(product.metadata.localizedPrice * 1000000m) },
                { "price_currency_code", product.metadata.isoCurrencyCode },
                { "title", product.metadata.localizedTitle },
                { "description", product.metadata.localizedDescription },
            };
            if (subscription) skuDetails["subscriptionPeriod"] = SubscriptionPeriod;
            string signature;
            using (SHA256 sha = SHA256.Create())
                signature = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(purchaseJson)));

            string payload = Json(new Dictionary<string, object>
            {
                { "json", purchaseJson },
                { "signature", signature },
                { "skuDetails", Json(skuDetails) },
            });
            return Json(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", purchaseToken },
                { "Payload", payload },
            });
        }

        // The initialised store: the controller and the Google Play extension.
        internal sealed class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            readonly IStoreListener listener;

            internal Controller(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                EngineLoop.Post(() =>
                {
                    if (!product.availableToPurchase)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                        return;
                    }
                    if (!Paid)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    bool durable = product.definition.type != ProductType.Consumable;
                    if (durable && Owned.ContainsKey(product.definition.id))
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.DuplicateTransaction);
                        return;
                    }
                    product.receipt = CreateReceipt(product);
                    if (durable) Owned[product.definition.id] = product.receipt;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            // Hands every owned non-consumable and subscription to ProcessPurchase, then reports success, after the
            // store's round trip (a second on the engine clock).
            public void RestoreTransactions(Action<bool> callback)
            {
                float due = Time.unscaledTime + 1f;
                Action answer = null;
                answer = () =>
                {
                    if (Time.unscaledTime < due) { EngineLoop.Post(answer); return; }
                    foreach (Product product in products.all)
                    {
                        string receipt;
                        if (product.definition.type == ProductType.Consumable || !Owned.TryGetValue(product.definition.id, out receipt)) continue;
                        product.receipt = receipt;
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                    if (callback != null) callback(true);
                };
                EngineLoop.Post(answer);
            }
        }
    }
}
