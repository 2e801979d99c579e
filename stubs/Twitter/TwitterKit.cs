// Stand-in for Twitter Kit for Unity (TwitterKit.Unity), a sign-in service, plain: no session is ever
// held, a login ends in the failure callback (the login is cancelled), and a compose dialog ends in
// the failure callback. Callbacks come on the engine loop.
using System;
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

    public static class Twitter
    {
        public static bool Initialized { get; private set; }

        public static TwitterSession Session { get; private set; }

        public static void Init()
        {
            Initialized = true;
        }

        public static void LogIn(Action<TwitterSession> successCallback, Action<ApiError> failureCallback)
        {
            EngineLoop.Post(() =>
            {
                if (failureCallback != null) failureCallback(new ApiError(1, "User cancelled the login."));
            });
        }

        public static void LogOut()
        {
            Session = null;
        }

        public static void Compose(TwitterSession session, string imageUri, string text, string[] hashtags,
            Action<string> successCallback, Action<ApiError> failureCallback, Action cancelCallback)
        {
            EngineLoop.Post(() =>
            {
                if (failureCallback != null) failureCallback(new ApiError(2, "The tweet could not be sent: there is no Twitter session."));
            });
        }
    }
}
