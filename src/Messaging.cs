/*
 * Once FirebaseController reports Firebase ready, subscribes to the configured messaging topic and
 * attaches message and token handlers; both handlers are empty virtual methods that subclasses can
 * override.
 */
using UnityEngine;
using Firebase.Analytics;
using Firebase.Messaging;

public class Messaging : MonoBehaviour
{
    [SerializeField]
    private string topic = "default";

    void OnEnable()
    {
        FirebaseController.OnFirebaseInitializedEvent += OnFirebaseInitialized;
    }

    void OnDisable()
    {
        FirebaseController.OnFirebaseInitializedEvent -= OnFirebaseInitialized;
    }

    private void OnFirebaseInitialized()
    {
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.Subscribe(topic);
    }
    public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e) { }
    public virtual void OnTokenReceived(object sender, TokenReceivedEventArgs token) { }

    /// <summary>
    /// Detaches the handlers attached by the readiness callback.
    /// </summary>
    public void OnDestroy()
    {
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
        FirebaseMessaging.TokenReceived -= OnTokenReceived;

    }

}
