// Stand-in for the AppsFlyer Unity plugin (global class AppsFlyer): nothing is sent. The tracked
// events are kept in memory (AppsFlyer.Events) for tests to read.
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

    public static readonly List<TrackedEvent> Events = new List<TrackedEvent>();

    static string appsFlyerId;

    public static void setAppsFlyerKey(string key) { }

    public static void setAppID(string appleAppId) { }

    public static void init(string devKey, string callbackObject) { }

    public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod) { }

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

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams) { }

    public static void updateServerUninstallToken(string token) { }
}
