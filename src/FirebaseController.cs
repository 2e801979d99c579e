/*
 * Manages Firebase start-up: it exposes itself and its sibling RemoteConfig, Analytics and
 * Messaging components through static fields, decides from a stored age and consent key whether
 * Firebase may start, and, for live users only, checks Firebase dependencies before raising
 * OnFirebaseInitializedEvent. The ready flag is set just before that event fires, so handlers can
 * rely on it.
 */
using System;
using UnityEngine;
using Firebase.RemoteConfig;
using Firebase;
using Firebase.Extensions;
using Firebase.Analytics;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(RemoteConfig))]
[RequireComponent(typeof(Analytics))]
[RequireComponent(typeof(Messaging))]
public class FirebaseController : MonoBehaviour
{
    #region Variables
    public static FirebaseController Instance;
    public static RemoteConfig remoteConfig;
    public static Analytics analytics;
    public static Messaging messaging;
    [NonSerialized] public bool firebaseInitialized;
    Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

    public bool ageVerificationRequired = true;
    #endregion

    #region Event_Functions
    public static event Action OnFirebaseInitializedEvent, OnFirebaseRemoteConfigServiceReady;

    void Awake()
    {
        // Set in Awake so other components can reach these statics from their own Start.
        Instance = this;
        remoteConfig = GetComponent<RemoteConfig>();
        analytics = GetComponent<Analytics>();
        messaging = GetComponent<Messaging>();
    }

    // Use this for initialization
    void Start()
    {

        int userAge = PlayerPrefs.GetInt("userage", 0);
        // A stored age of 0 (unset) passes only when age verification is off; otherwise SetUserAge
        // can start Firebase later.
        if (CanInitializeFirebase(userAge) && (!firebaseInitialized))
        {
            Invoke("InitializeFirebase", 2.5f);
        }
    }
    #endregion

    void InitializeFirebase()
    {
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
            // The continuation runs on Unity's main thread; any status other than Available leaves
            // Firebase uninitialized.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWithOnMainThread(task =>
            {

                dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    InitFirebase();
                }
            });
        }

    }

    void InitFirebase()
    {
        // Waits a further 2 s before setting the ready flag and raising the event.
        Invoke("InvokeFirebaseInitializedEvent", 2);
    }

    void InvokeFirebaseInitializedEvent()
    {
        firebaseInitialized = true;
        if (OnFirebaseInitializedEvent != null)
        {
            OnFirebaseInitializedEvent();
        }
    }

    //Fist time from Age Capture handle
    public void SetUserAge(int userAge)
    {
        if (!firebaseInitialized)
        {
            if (CanInitializeFirebase(userAge))
            {
                InitializeFirebase();
            }
        }
    }

    private bool CanInitializeFirebase(int userAge)
    {

        bool canInitializeFirebase = false;
        if (ageVerificationRequired)
        {
            // Needs age 17 or above and the NonPersonalizedAds key present with any value; age 16
            // returns false.
            if ((userAge > 16) && (PlayerPrefs.HasKey("NonPersonalizedAds")))
            {
                canInitializeFirebase = true;
            }
        }
        else
        {
            canInitializeFirebase = true;
        }

        return canInitializeFirebase;
    }

    //call when remoteconfig service is initilalized
    public void SetRemoteConfigServiceReady()
    {
        if (OnFirebaseRemoteConfigServiceReady != null)
        {
            OnFirebaseRemoteConfigServiceReady();
        }
    }
}
