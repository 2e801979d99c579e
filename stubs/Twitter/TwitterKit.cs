// Stand-in for Twitter Kit for Unity (TwitterKit.Unity), a sign-in service, plain: its records (the account the
// device signs in as, whether the device holds its session, and the tweets sent) are read at first use from
// "<folder>/Twitter.json" when the setting GAME_SERVER_FOLDER names a folder and written back after each change;
// unset, they live in memory (no account, so a login fails). A login signs in as that account and the session
// holds across starts until Twitter.LogOut; a compose with a session sends the tweet and answers its id.
// Callbacks come on the engine loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TwitterKit.Unity
{
    public class TwitterSession
    {
        public long id;
        public string userName;
    }

    public class ApiError
    {
        public ApiError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public int code;
        public string message;
    }

    public class TwitterData
    {
        public class Tweet
        {
            public string Id;
            public long UserId;
            public string Text;
            public string Image;
            public DateTime Created;
        }

        public TwitterSession Account;
        public bool SignedIn;
        public List<Tweet> Tweets = new List<Tweet>();
        public long LastId = 900000;

        static TwitterData current;
        string file;

        public static TwitterData Current
        {
            get
            {
                if (current != null) return current;
                current = StandInServer.ServerFolder.Read<TwitterData>("Twitter.json", out string path);
                current.file = path;
                return current;
            }
        }

        public void Store()
        {
            StandInServer.ServerFolder.Write(file, this);
        }
    }

    public static class Twitter
    {
        public static bool Initialized { get; private set; }

        public static TwitterSession Session { get; private set; }

        // Takes back the session the device kept.
        public static void Init()
        {
            Initialized = true;
            TwitterData data = TwitterData.Current;
            Session = data.SignedIn ? data.Account : null;
        }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            TwitterData data = TwitterData.Current;
            if (data.Account != null)
            {
                data.SignedIn = true;
                data.Store();
                Session = data.Account;
            }
            EngineLoop.Post(() =>
            {
                if (Session == null) { if (failureCallback != null) failureCallback(new ApiError(1, "No Twitter account on this device.")); }
                else if (successCallback != null) successCallback(Session);
            });
        }

        public static void LogOut()
        {
            Session = null;
            TwitterData.Current.SignedIn = false;
            TwitterData.Current.Store();
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags,
            Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            TwitterData data = TwitterData.Current;
            TwitterData.Tweet tweet = null;
            if (session != null && Session != null && session.id == Session.id)
            {
                tweet = new TwitterData.Tweet { Id = (++data.LastId).ToString(), UserId = session.id, Text = text, Image = imageUri, Created = DateTime.UtcNow };
                data.Tweets.Add(tweet);
                data.Store();
            }
            EngineLoop.Post(() =>
            {
                if (tweet != null) { if (successCallback != null) successCallback(tweet.Id); }
                else if (failureCallback != null) failureCallback(new ApiError(2, "The tweet could not be sent: there is no Twitter session."));
            });
        }
    }
}
