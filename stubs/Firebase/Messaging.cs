// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): there is no messaging service here, so no
// registration token and no message ever arrives; the TokenReceived and MessageReceived events keep
// their handlers and are never raised. Subscribed topics are kept in FirebaseMessaging.Topics.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs { }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public static readonly List<string> Topics = new List<string>();

        public static Task Subscribe(string topic)
        {
            if (!Topics.Contains(topic)) Topics.Add(topic);
            return Task.CompletedTask;
        }
    }
}
