// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service, plain: FB.Init succeeds
// (its callback on the next engine frame); a login is cancelled (Cancelled, no access token, so
// FB.IsLoggedIn stays false); graph calls, app requests, shares, app links and token refreshes end in
// an error result (Error set, RawResult a graph error body {"error":{...}}). Every callback comes on
// the engine loop. App events and purchases logged are kept in memory (FB.LoggedEvents).
// Facebook.MiniJSON is in stubs/MiniJSON.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IGraphResult : IResult { }

    public interface ILoginResult : IResult { }

    public interface IShareResult : IResult { }

    public interface IAccessTokenRefreshResult : IResult { }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
        string Ref { get; }
    }

    public class AccessToken
    {
        // The signed-in user's token; null while nobody is logged in (always here).
        public static AccessToken CurrentAccessToken { get; internal set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
    }

    // One logged app event (a purchase is logged as "fb_mobile_purchase" with its currency).
    public sealed class LoggedAppEvent
    {
        public string Name;
        public float? ValueToSum;
        public Dictionary<string, object> Parameters;
    }

    // A result the SDK hands back: cancelled, or failed with an error.
    sealed class StandInResult : IGraphResult, ILoginResult, IShareResult, IAccessTokenRefreshResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public string RequestID { get { return null; } }
        public IEnumerable<string> To { get { return new string[0]; } }
        public string Url { get { return null; } }
        public string TargetUrl { get { return null; } }
        public string Ref { get { return null; } }

        public static StandInResult CancelledResult()
        {
            return new StandInResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        }

        public static StandInResult ErrorResult(string message)
        {
            return new StandInResult
            {
                Error = message,
                RawResult = "{\"error\":{\"message\":" + System.Text.Json.JsonSerializer.Serialize(message) + ",\"type\":\"FacebookApiException\",\"code\":-1}}",
            };
        }
    }

    public static class FB
    {
        const string Unreachable = "Facebook cannot be reached.";

        public static readonly List<LoggedAppEvent> LoggedEvents = new List<LoggedAppEvent>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            EngineLoop.Post(() =>
            {
                IsInitialized = true;
                if (onInitComplete != null) onInitComplete();
            });
        }

        public static void ActivateApp()
        {
            Log("fb_mobile_activate_app", null, null);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Log(logEvent, valueToSum, parameters);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Dictionary<string, object> values = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
            values["fb_currency"] = currency;
            Log("fb_mobile_purchase", logPurchase, values);
        }

        static void Log(string name, float? valueToSum, Dictionary<string, object> parameters)
        {
            LoggedEvents.Add(new LoggedAppEvent
            {
                Name = name, ValueToSum = valueToSum,
                Parameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>(),
            });
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Answer(callback, StandInResult.CancelledResult());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Answer(callback, StandInResult.ErrorResult(Unreachable));
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            Answer(callback, StandInResult.ErrorResult(Unreachable));
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Answer(callback, StandInResult.ErrorResult(Unreachable));
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) EngineLoop.Post(() => callback(result));
        }

        public static class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Answer(callback, StandInResult.ErrorResult(Unreachable));
            }

            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Answer(callback, StandInResult.ErrorResult(Unreachable));
            }
        }
    }
}
