// Stand-in for the AppsFlyer Unity plugin (global class AppsFlyer): nothing is sent. The tracked
// events and the receipts given for validation are kept in memory (AppsFlyer.Events,
// AppsFlyer.Validations) for tests to read, with the keys, listener and uninstall token set.
using System;
using System.Collections.Generic;

public static class AppsFlyer
{
    // One tracked event: its name and values.
    public sealed class TrackedEvent
    {
        public TrackedEvent(string name, Dictionary<string, string> values)
        {
            Name = name;
            Values = new Dictionary<string, string>(values ?? new Dictionary<string, string>());
        }

        public string Name { get; private set; }
        public Dictionary<string, string> Values { get; private set; }
    }

    // One in-app purchase handed over for receipt validation.
    public sealed class ReceiptValidation
    {
        public string PublicKey, PurchaseData, Signature, Price, Currency;
        public Dictionary<string, string> ExtraParams;
    }

    public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();
    public static readonly List<ReceiptValidation> Validations = new List<ReceiptValidation>();

    public static string DevKey { get; private set; }
    public static string AppId { get; private set; }
    public static string CallbackObject { get; private set; }
    public static string ValidateListenerObject { get; private set; }
    public static string ValidateSuccessMethod { get; private set; }
    public static string ValidateFailureMethod { get; private set; }
    public static string UninstallToken { get; private set; }

    static string appsFlyerId;

    public static void setAppsFlyerKey(string key) { DevKey = key; }

    public static void setAppID(string appleAppId) { AppId = appleAppId; }

    public static void init(string devKey, string callbackObject)
    {
        DevKey = devKey;
        CallbackObject = callbackObject;
    }

    public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
    {
        ValidateListenerObject = aObject;
        ValidateSuccessMethod = callbackMethod;
        ValidateFailureMethod = callbackFailedMethod;
    }

    // The install's AppsFlyer id, made on first use as the SDK does: "<epoch ms>-<random digits>".
    public static string getAppsFlyerId()
    {
        if (appsFlyerId == null)
        {
            Random random = new Random();
            appsFlyerId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "-" + ((long)(random.NextDouble() * 1e18)).ToString("D19");
        }
        return appsFlyerId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Events.Add(new TrackedEvent(eventName, eventValues));
    }

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
    {
        Validations.Add(new ReceiptValidation
        {
            PublicKey = publicKey, PurchaseData = purchaseData, Signature = signature, Price = price, Currency = currency,
            ExtraParams = extraParams,
        });
    }

    public static void updateServerUninstallToken(string token) { UninstallToken = token; }
}
