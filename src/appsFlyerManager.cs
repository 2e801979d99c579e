/*
 * Keeps one object alive across scene loads that forwards game analytics to the AppsFlyer SDK. A
 * switch stored in PlayerPrefs gates every call. initAppsflyer turns that switch off in debug
 * builds, then sets the key and app id and registers the purchase-validation listener. Push tokens
 * from Firebase Messaging are passed on as uninstall tokens while the object lives. Each Track
 * method also skips test devices, as reported by DataBaseManager, before it builds a string
 * dictionary of values and sends it.
 */
using System.Collections.Generic;
using Firebase.Messaging;
using UnityEngine;

public class appsFlyerManager : MonoBehaviour
{
    public static appsFlyerManager instance;
    private string AppsFlyerUID = string.Empty;
    
    /// <summary>
    /// Backed by the PlayerPrefs key and on when that key has never been written; only a stored 1
    /// reads as enabled.
    /// </summary>
    public bool EnableAppsflyer
    {
        get
        {
            if (PlayerPrefs.GetInt("EnableAppsflyer", 1) == 1)
                return true;                
            else
                return false;            
        }
        set
        {
            if (value)
                PlayerPrefs.SetInt("EnableAppsflyer", 1);
            else
                PlayerPrefs.SetInt("EnableAppsflyer", 0);
        }
    }

    void Awake()
    {
        // The first instance becomes the singleton. Later copies, such as one from reloading the
        // scene that holds it, destroy themselves and return before DontDestroyOnLoad.
        if (instance == null)
            instance = this;
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }
    void Start()
    {
        // Subscribed here and removed in OnDestroy, so the static Firebase event keeps no handler
        // pointing at a destroyed object.
        FirebaseMessaging.TokenReceived += OnTokenReceived;
    }
    void OnDestroy()
    {
        FirebaseMessaging.TokenReceived -= OnTokenReceived;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Unlike the Track methods, this forwards the token without checking for a test device.
        if (EnableAppsflyer)
        {
            AppsFlyer.updateServerUninstallToken(token.Token);
        }
    }

    public void initAppsflyer()
    {
        // The setter writes to PlayerPrefs, so a debug build leaves the switch off on that device
        // in later runs too.
        if (Debug.isDebugBuild)
        {
            EnableAppsflyer = false;
        }

        if (EnableAppsflyer)
        {
            AppsFlyer.setAppsFlyerKey ("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.setAppID ("YOUR_APP_ID");
            // AppsFlyerTrackerCallbacks is named as the callback receiver here and again for the
            // billing validation listener.
            AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerTrackerCallbacks");           
            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
            AppsFlyerUID = AppsFlyer.getAppsFlyerId();
        }
    }

    public void TrackInAppPurchaseEvent(string af_currency, string af_revenue,  string af_quantity, string af_order_id, string af_content_type, string af_content_id, string af_content)
   {
        if (EnableAppsflyer)
        {
            if (!DataBaseManager.Instance.isTestDevice())
            {
                // Every value goes in as a string under its af_ key, so revenue and quantity are
                // passed as text.
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_currency", af_currency);
                eventValues.Add("af_revenue", af_revenue);
                eventValues.Add("af_quantity", af_quantity);
                eventValues.Add("af_order_id", af_order_id);
                eventValues.Add("af_content_type", af_content_type);

                eventValues.Add("af_content_id", af_content_id);
                eventValues.Add("af_content", af_content);

                AppsFlyer.trackRichEvent("af_purchase", eventValues);
            }
        }
    }
    
    public void TrackInAppPurchaseValidateEvent(string purchasedataresponce = null, string signature = null,
        string price = null, string curruncy = null, string productIdentifier = null,string transectionId = null)
    {
        if (EnableAppsflyer)
        {
            if (!DataBaseManager.Instance.isTestDevice())
            {
                // Sends the purchase data, signature, price and currency for validation, along
                // with the Android key from UnityPurchaseManager and an empty dictionary of extra
                // parameters.
                AppsFlyer.validateReceipt(UnityPurchaseManager.Instance.androidKey,purchasedataresponce,signature,
                    price,curruncy,new Dictionary<string, string>());
            }
        }
    }
    
	 public void TrackTutorialCompleteEvent(string af_content_id, string af_content, string af_success)
    {
        if (EnableAppsflyer)
        {
            if (!DataBaseManager.Instance.isTestDevice())
            {
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_content_id", af_content_id);
                eventValues.Add("af_content", af_content);
                eventValues.Add("af_success", af_success);
                AppsFlyer.trackRichEvent("af_tutorial_completion", eventValues);
            }
        }
    }

    public void TrackAdViewEvent(string af_adrev_ad_type)
    {
        if (EnableAppsflyer)
        {
            if (!DataBaseManager.Instance.isTestDevice())
            {
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                eventValues.Add("af_adrev_ad_type", af_adrev_ad_type);
                // The single value sent under af_ad_view is the ad type.
                AppsFlyer.trackRichEvent("af_ad_view", eventValues);
            }
        }
    }
    public void TrackCustomEvent(string eventName, string eventValue)
    {
        if (EnableAppsflyer)
        {
            if (!DataBaseManager.Instance.isTestDevice())
            {
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                // A null or empty eventValue sends the event with an empty dictionary. Otherwise
                // the one pair reuses eventName as its key.
                if (!string.IsNullOrEmpty(eventValue))
                    eventValues.Add(eventName, eventValue);
                AppsFlyer.trackRichEvent(eventName, eventValues);
            }
        }
    }

}
