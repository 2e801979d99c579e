// Stand-in for the Facebook SDK for Unity (Facebook.Unity), a sign-in service, plain: the accounts, friendships,
// app requests and posts are kept in FacebookData (read at first use from "<folder>/Facebook.json" when the
// setting GAME_SERVER_FOLDER names a folder, written back after each change; else in memory). FB.Init succeeds
// and takes back the device's kept login; a login signs in as the account the data names for the device, with
// the permissions asked (FB.IsLoggedIn holds across starts until FB.LogOut); graph calls (/me, /me/friends,
// /me/invitable_friends, /me/apprequests, a request's DELETE), app requests and feed shares answer from and write
// to that data, and need a login (else a graph error body {"error":{...}}). The profile pictures
// (graph.facebook.com/<id>/picture) are answered by the stand-in server (stubs/Server). Every callback comes on
// the engine loop. App events and purchases logged are kept in memory (FB.LoggedEvents).
// Facebook.MiniJSON is in stubs/MiniJSON.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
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
        // The signed-in user's token; null while nobody is logged in.
        public static AccessToken CurrentAccessToken { get; internal set; }

        internal AccessToken(FacebookData.Login login)
        {
            UserId = login.UserId;
            Permissions = login.Permissions.ToArray();
        }

        public string UserId { get; private set; }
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

    // A result the SDK hands back: its raw JSON body, and an error or a cancel when there is one.
    sealed class StandInResult : IGraphResult, ILoginResult, IShareResult, IAccessTokenRefreshResult, IAppRequestResult, IAppLinkResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string RawResult { get; private set; }
        public string RequestID { get; private set; }
        public IEnumerable<string> To { get; private set; } = new string[0];
        public string Url { get { return null; } }
        public string TargetUrl { get { return null; } }
        public string Ref { get { return null; } }

        public static StandInResult Of(object body)
        {
            return new StandInResult { RawResult = JsonSerializer.Serialize(body) };
        }

        public static StandInResult Request(string id, List<string> to)
        {
            return new StandInResult { RawResult = JsonSerializer.Serialize(new { request = id, to }), RequestID = id, To = to };
        }

        public static StandInResult CancelledResult()
        {
            return new StandInResult { Cancelled = true, RawResult = "{\"cancelled\":true}" };
        }

        public static StandInResult ErrorResult(string message)
        {
            return new StandInResult
            {
                Error = message,
                RawResult = "{\"error\":{\"message\":" + JsonSerializer.Serialize(message) + ",\"type\":\"OAuthException\",\"code\":-1}}",
            };
        }
    }

    public static class FB
    {
        const string NoToken = "An active access token must be used to query information about the current user.";

        public static readonly List<LoggedAppEvent> LoggedEvents = new List<LoggedAppEvent>();

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        // Comes up with the login the device kept from an earlier start, if any.
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            EngineLoop.Post(() =>
            {
                FacebookData.Login kept = FacebookData.Current.DeviceLogin;
                if (kept != null && kept.Expires > DateTime.UtcNow) AccessToken.CurrentAccessToken = new AccessToken(kept);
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

        // Signs in as the device's account (cancelled when the data names none); a player already signed in is
        // asked again and the permissions join the token's.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            FacebookData data = FacebookData.Current;
            FacebookData.Account me = data.Find(data.Device);
            if (me == null) { Answer(callback, StandInResult.CancelledResult()); return; }
            FacebookData.Login login = data.DeviceLogin;
            if (login == null || login.UserId != me.Id)
                login = new FacebookData.Login { UserId = me.Id, Token = Guid.NewGuid().ToString("N") };
            login.Expires = DateTime.UtcNow.AddDays(60);
            login.Permissions = login.Permissions.Union(permissions ?? new string[0]).ToList();
            data.DeviceLogin = login;
            me.UsesApp = true;
            data.Store();
            AccessToken.CurrentAccessToken = new AccessToken(login);
            Answer(callback, StandInResult.Of(new { access_token = login.Token, user_id = login.UserId, permissions = login.Permissions, expiration_timestamp = new DateTimeOffset(login.Expires).ToUnixTimeSeconds() }));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            FacebookData.Current.DeviceLogin = null;
            FacebookData.Current.Store();
        }

        // The graph paths the game asks, for the signed-in account: "/me?fields=id,name", "/me/friends" (the friends
        // who use the app), "/me/invitable_friends" (those who don't), "/me/apprequests" (the requests to the
        // player), and DELETE of a request by its id.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            FacebookData data = FacebookData.Current;
            FacebookData.Account me = IsLoggedIn ? data.Find(AccessToken.CurrentAccessToken.UserId) : null;
            if (me == null) { Answer(callback, StandInResult.ErrorResult(NoToken)); return; }
            string path = query.Split('?')[0].Trim('/');
            if (method == HttpMethod.DELETE)
            {
                if (data.Requests.RemoveAll(r => r.Id == path && r.To == me.Id) == 0) { Answer(callback, StandInResult.ErrorResult("Unsupported delete request.")); return; }
                data.Store();
                Answer(callback, StandInResult.Of(new { success = true }));
            }
            else if (path == "me")
                Answer(callback, StandInResult.Of(new { id = me.Id, name = me.Name }));
            else if (path == "me/friends")
            {
                List<FacebookData.Account> friends = data.FriendsOf(me.Id).Where(f => f.UsesApp).ToList();
                Answer(callback, StandInResult.Of(new
                {
                    data = friends.Select(f => new { id = f.Id, name = f.Name }),
                    summary = new { total_count = data.FriendsOf(me.Id).Count() },
                }));
            }
            else if (path == "me/invitable_friends")
                Answer(callback, StandInResult.Of(new
                {
                    data = data.FriendsOf(me.Id).Where(f => !f.UsesApp).Select(f => new
                    {
                        id = f.Id, name = f.Name,
                        picture = new { data = new { is_silhouette = true, url = "https://graph.facebook.com/" + f.Id + "/picture?type=large" } },
                    }),
                }));
            else if (path == "me/apprequests")
                Answer(callback, StandInResult.Of(new
                {
                    data = data.Requests.Where(r => r.To == me.Id).Select(r => new
                    {
                        id = r.Id, message = r.Message, data = r.Data, created_time = r.Created.ToString("yyyy-MM-ddTHH:mm:ss+0000"),
                        from = new { id = r.From, name = data.Find(r.From).Name }, to = new { id = me.Id, name = me.Name },
                    }),
                }));
            else
                Answer(callback, StandInResult.ErrorResult("Unknown path components: /" + path));
        }

        // Sends the request to each recipient who has an account: one request id, each recipient's copy under
        // "<id>_<recipient>"; answers the id and the recipients reached.
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            FacebookData store = FacebookData.Current;
            if (!IsLoggedIn) { Answer(callback, StandInResult.ErrorResult(NoToken)); return; }
            List<string> reached = (to ?? new string[0]).Where(id => store.Find(id) != null).Distinct().ToList();
            if (reached.Count == 0) { Answer(callback, StandInResult.CancelledResult()); return; }
            string requestId = store.NextId();
            foreach (string id in reached)
                store.Requests.Add(new FacebookData.Request
                {
                    Id = requestId + "_" + id, From = AccessToken.CurrentAccessToken.UserId, To = id,
                    Message = message, Data = data, Title = title, Created = DateTime.UtcNow,
                });
            store.Store();
            Answer(callback, StandInResult.Request(requestId, reached));
        }

        // Posts the link to the signed-in player's feed; answers the post's id.
        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
            string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            FacebookData data = FacebookData.Current;
            if (!IsLoggedIn) { Answer(callback, StandInResult.ErrorResult(NoToken)); return; }
            FacebookData.Post post = new FacebookData.Post
            {
                Id = AccessToken.CurrentAccessToken.UserId + "_" + data.NextId(), From = AccessToken.CurrentAccessToken.UserId,
                Link = link == null ? null : link.ToString(), Name = linkName, Caption = linkCaption,
                Picture = picture == null ? null : picture.ToString(), Created = DateTime.UtcNow,
            };
            data.Posts.Add(post);
            data.Store();
            Answer(callback, StandInResult.Of(new { id = post.Id, postId = post.Id }));
        }

        static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) EngineLoop.Post(() => callback(result));
        }

        public static class Mobile
        {
            // No campaign brought the install: a result without a link.
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                Answer(callback, StandInResult.Of(new { }));
            }

            // Renews the kept login's expiry and answers with its token.
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                FacebookData data = FacebookData.Current;
                if (!IsLoggedIn || data.DeviceLogin == null) { Answer(callback, StandInResult.ErrorResult(NoToken)); return; }
                data.DeviceLogin.Expires = DateTime.UtcNow.AddDays(60);
                data.Store();
                AccessToken.CurrentAccessToken = new AccessToken(data.DeviceLogin);
                Answer(callback, StandInResult.Of(new { access_token = data.DeviceLogin.Token, expiration_timestamp = new DateTimeOffset(data.DeviceLogin.Expires).ToUnixTimeSeconds() }));
            }
        }
    }
}
