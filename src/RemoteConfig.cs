/*
 * Holds the game's tunable settings, each starting at a built-in default, and overwrites them
 * either from Firebase Remote Config or from values saved in PlayerPrefs. On the remote path,
 * FirebaseController's initialized event starts a fetch. A successful fetch is activated, and a
 * coroutine then snapshots the key list, copies values into the fields and tells
 * FirebaseController the service is ready. The getters return remote values only for keys in that
 * snapshot, so until it is taken every getter returns its default. InitializeRemoteConfigFromAws
 * is a separate path that reads saved PlayerPrefs values and then sets IsRemoteconfigDataSync.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase;
using Firebase.Extensions;
using Firebase.RemoteConfig;
using UnityEngine;

public  class RemoteConfig : MonoBehaviour
{
    public bool isServiceReady;
    /// <summary>
    /// Passed to FetchAsync as the cache expiration, so a fetch within 12 hours of the last
    /// successful one is served from cache instead of the server.
    /// </summary>
    System.TimeSpan dataRefreshTimeSpan = new System.TimeSpan(12, 0, 0);
    public bool IsRemoteconfigDataSync = false;

    /// <summary>
    /// Snapshot of the active remote keys; it stays empty until FetchAllKeys runs, and until then
    /// it makes every getter fall back to its default.
    /// </summary>
    List<string> remoteConfigKeys = new List<string>();



    public int life_ads_per_session = 3;
    public int boost_ads_per_session = 2;
    public int rescue_ads_per_session = 3;
    public int video_ads_cap_level = 12;
    public int inter_ads_retry_count = 4;
    public int inter_ads_cap_level = 20;
    /// <summary>
    /// Comma-separated source for inter_ads_fix_levels; the two defaults must stay in step, since
    /// the list is only rebuilt from this string on the remote path.
    /// </summary>
    public string fix_inter_ads_levels = "8,13";
    public int inter_ads_interval = 3;
    public int minlevel_trophy = 35;
    public int minlevel_star = 15;
    public int minlevel_blast = 15;
    public int minlevel_gift = 23;
    public int minlevel_leveltournament = 25;
    public int minlevel_valentinetournament = 20;
    public bool leaderboard_lc = true;

    public List<int> inter_ads_fix_levels = new List<int> { 8, 13 };
    /// <summary>
    /// NonSerialized keeps Unity from saving these fields, so the inspector cannot override them
    /// and the initializers apply on every load.
    /// </summary>
    [System.NonSerialized]
    public int sub_offer_blue_mincoin;
    [System.NonSerialized]
    public string sub_offer_red_minlevel = "2,6";
    [System.NonSerialized]
    public string sub_offer_rescue_mincount = "3,15";

    public int spin_purchase_coin = 10;
    public int spin_timer = 48;

    public bool sub_enable;
    public bool special_onfirefill_function;

    [System.NonSerialized]
    public bool islevelsyncopt = true;
    [System.NonSerialized]
    public int gameupdate_coin;
    public string spotad_icon_popupcolor = "red";

    [System.NonSerialized]
    public int sub_offer_freq_ab_test = 0;
    [System.NonSerialized]
    public int limited_time_offer_repeat_day = 21;

    /// <summary>
    /// Comma-separated level lists; within this class only InitializeRemoteConfigFromAws overwrites
    /// them, and the Firebase path leaves these defaults in place.
    /// </summary>
    [System.NonSerialized]
    public string rate_popup_freq_lc = "23,56,92,145,205,248,290,332,379,430,471,541,625,692";
    [System.NonSerialized]
    public string fb_popup_freq_lc = "22,51,76,106,133,164,217,259,326,363,406,447";
    [System.NonSerialized]
    public string rate_btn_freq_lc = "18,38,72,116,178,228,269,306,348,392,417,463,502,580,657";



    #region Firebase Remote Config

    void OnEnable()
    {
        // Subscribed only while enabled; if the event fires while this component is disabled, no
        // fetch starts from here.
        FirebaseController.OnFirebaseInitializedEvent += OnFirebaseInitialized;
    }
    void OnDisable() { FirebaseController.OnFirebaseInitializedEvent -= OnFirebaseInitialized; }

    void OnFirebaseInitialized()
    {
        InitializeFirebaseRemoteConfig();
    }

    void InitializeFirebaseRemoteConfig()
    {
        FetchDataAsync();
    }

    /// <summary>
    /// Returns the continuation, so a caller that awaits it resumes after FetchComplete has run,
    /// whatever the fetch outcome.
    /// </summary>
    public System.Threading.Tasks.Task FetchDataAsync()
    {
        Task fetchTask = FirebaseRemoteConfig.FetchAsync(dataRefreshTimeSpan);
        return fetchTask.ContinueWithOnMainThread(FetchComplete);
    }

    /// <summary>
    /// Only Success moves on; Failure, including throttling, and Pending leave every field at its
    /// default, mark nothing ready and schedule no retry.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        ConfigInfo info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activation must come before Keys and GetValue are read, or they would still
                // report the previously active values.
                FirebaseRemoteConfig.ActivateFetched();
                StartCoroutine(StartFetchingRemoteConfigKeys());
                break;

            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        break;
                    case FetchFailureReason.Throttled:
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                break;
        }
    }

    IEnumerator StartFetchingRemoteConfigKeys()
    {
        // Because of the two one-second waits, the ready signal arrives about two seconds after a
        // successful fetch, with fields filled halfway through.
        yield return new WaitForSeconds(1.0f);
        FetchAllKeys();
        yield return new WaitForSeconds(1.0f);
        FirebaseController.Instance.SetRemoteConfigServiceReady();
    }

    /// <summary>
    /// All getters share one rule: the key must be in the snapshot. For example,
    /// GetLongValue("spin_timer", 48) returns 48 before FetchAllKeys runs or when the server has no
    /// such key.
    /// </summary>
    public string GetStringValue(string key, string defaultValue = "")
    {
        if (remoteConfigKeys.Contains(key))
        {
            return FirebaseRemoteConfig.GetValue(key).StringValue;
        }
        return defaultValue;
    }

    public bool GetBoolValue(string key, bool defaultValue = false)
    {
        if (remoteConfigKeys.Contains(key))
        {
            return FirebaseRemoteConfig.GetValue(key).BooleanValue;
        }
        return defaultValue;

    }

    public long GetLongValue(string key, long defaultValue = 0)
    {
        if (remoteConfigKeys.Contains(key))
        {
            return FirebaseRemoteConfig.GetValue(key).LongValue;
        }
        return defaultValue;

    }

    public double GetDoubleValue(string key, double defaultValue = 0)
    {
        if (remoteConfigKeys.Contains(key))
        {
            return FirebaseRemoteConfig.GetValue(key).DoubleValue;
        }
        return defaultValue;

    }

    /// <summary>
    /// Unlike the other getters, this one has no default and returns null for an unknown key.
    /// </summary>
    public IEnumerable GetByteArrayValue(string key)
    {
        if (remoteConfigKeys.Contains(key))
        {
            return FirebaseRemoteConfig.GetValue(key).ByteArrayValue;
        }
        return null;
    }

    public void FetchAllKeys()
    {

        // Replaces the whole snapshot; isServiceReady becomes true before the fields below are
        // filled.
        remoteConfigKeys = FirebaseRemoteConfig.Keys.ToList();

        isServiceReady = true;

        InitializeAdFrequency();

        foreach (string key in remoteConfigKeys)
        {
            Debug.LogError("Firebase  Keys::" + key + ":Value:" + FirebaseRemoteConfig.GetValue(key).StringValue);
        }


    }




    void InitializeAdFrequency()
    {

        // Values arrive as long and are narrowed to int; each call passes the same default as the
        // field initializer.
        life_ads_per_session = (int)FirebaseController.remoteConfig.GetLongValue("life_ads_per_session", 3);
        boost_ads_per_session = (int)FirebaseController.remoteConfig.GetLongValue("boost_ads_per_session", 2);
        rescue_ads_per_session = (int)FirebaseController.remoteConfig.GetLongValue("rescue_ads_per_session", 3);
        video_ads_cap_level = (int)FirebaseController.remoteConfig.GetLongValue("video_ads_cap_level", 12);

        inter_ads_cap_level = (int)FirebaseController.remoteConfig.GetLongValue("inter_ads_cap_level", 20);
        Debug.LogError("Inter_Ads_Cap===" + inter_ads_cap_level);
        fix_inter_ads_levels = FirebaseController.remoteConfig.GetStringValue("fix_inter_ads_levels", "8,13");

        inter_ads_interval = (int)FirebaseController.remoteConfig.GetLongValue("inter_ads_interval", 3);
        inter_ads_retry_count = (int)FirebaseController.remoteConfig.GetLongValue("inter_ads_retry_count", 4);
        // Splits on commas and parses each piece, so "8,13" becomes [8, 13]. A piece that is not
        // an integer throws FormatException, which ends the method and leaves every field after
        // this line at its previous value.
        inter_ads_fix_levels = fix_inter_ads_levels.Split(',').Select(int.Parse).ToList();
        leaderboard_lc = FirebaseController.remoteConfig.GetBoolValue("leaderboard_lc", true);
        limited_time_offer_repeat_day = (int)FirebaseController.remoteConfig.GetLongValue("limited_time_offer_repeat_day", 21);


        minlevel_star = (int)FirebaseController.remoteConfig.GetLongValue("minlevel_star", 15);

        minlevel_trophy = (int)FirebaseController.remoteConfig.GetLongValue("minlevel_trophy", 35);

        minlevel_blast = (int)FirebaseController.remoteConfig.GetLongValue("minlevel_blast", 15);

        minlevel_gift = (int)FirebaseController.remoteConfig.GetLongValue("minlevel_gift", 23);
        minlevel_leveltournament = (int)FirebaseController.remoteConfig.GetLongValue("minlevel_leveltournament", 25);
        minlevel_valentinetournament = (int)FirebaseController.remoteConfig.GetLongValue("minlevel_valentinetournament", 20);

        spin_purchase_coin = (int)FirebaseController.remoteConfig.GetLongValue("spin_purchase_coin", 10);
        spin_timer = (int)FirebaseController.remoteConfig.GetLongValue("spin_timer", 48);

        sub_offer_red_minlevel = FirebaseController.remoteConfig.GetStringValue("sub_offer_red_minlevel", "2,6");
        sub_offer_blue_mincoin = (int)FirebaseController.remoteConfig.GetLongValue("sub_offer_blue_mincoin", 0);
        sub_offer_rescue_mincount = FirebaseController.remoteConfig.GetStringValue("sub_offer_rescue_mincount", "3,15");
        sub_enable = FirebaseController.remoteConfig.GetBoolValue("sub_enable", false);
        special_onfirefill_function = FirebaseController.remoteConfig.GetBoolValue("special_onfirefill_function", false);
        islevelsyncopt = FirebaseController.remoteConfig.GetBoolValue("islevelsyncopt", true);
        gameupdate_coin = (int)FirebaseController.remoteConfig.GetLongValue("gameupdate_coin", 0);
        spotad_icon_popupcolor = FirebaseController.remoteConfig.GetStringValue("spotad_icon_popupcolor", "red");
        sub_offer_freq_ab_test = (int)FirebaseController.remoteConfig.GetLongValue("sub_offer_freq_ab_test", 0);
        Debug.LogError("Value:::::::::" + special_onfirefill_function);

    }

    /// <summary>
    /// Reads values saved under the same key names. It does not touch the inter-ad or video-ad
    /// fields or minlevel_valentinetournament, which keep their current values.
    /// </summary>
    public void InitializeRemoteConfigFromAws()
    {
        minlevel_trophy = PlayerPrefs.GetInt("minlevel_trophy", 35);
        minlevel_star = PlayerPrefs.GetInt("minlevel_star", 15);
        minlevel_blast = PlayerPrefs.GetInt("minlevel_blast", 15);
        minlevel_gift = PlayerPrefs.GetInt("minlevel_gift", 23);
        minlevel_leveltournament = PlayerPrefs.GetInt("minlevel_leveltournament", 25);
        sub_offer_blue_mincoin = PlayerPrefs.GetInt("sub_offer_blue_mincoin", 0);
        spin_purchase_coin = PlayerPrefs.GetInt("spin_purchase_coin", 10);
        spin_timer = PlayerPrefs.GetInt("spin_timer", 48);
        gameupdate_coin = PlayerPrefs.GetInt("gameupdate_coin", 0);
        // Booleans are stored as strings and must equal "True" exactly; a saved "true" or "1"
        // reads as false.
        leaderboard_lc = PlayerPrefs.GetString("leaderboard_lc", "True") == "True" ? true : false;
        islevelsyncopt = PlayerPrefs.GetString("islevelsyncopt", "True") == "True" ? true : false;
        sub_enable = PlayerPrefs.GetString("sub_enable", "False") == "True" ? true : false;
        special_onfirefill_function = PlayerPrefs.GetString("special_onfirefill_function", "False") == "True" ? true : false;
        sub_offer_red_minlevel = PlayerPrefs.GetString("sub_offer_red_minlevel", "2,6");
        sub_offer_rescue_mincount = PlayerPrefs.GetString("sub_offer_rescue_mincount", "3,15");
        spotad_icon_popupcolor = PlayerPrefs.GetString("spotad_icon_popupcolor", "red");
        // The current field value serves as the default, so a list that was never saved keeps
        // whatever the field already held.
        rate_popup_freq_lc = PlayerPrefs.GetString("rate_popup_freq_lc", rate_popup_freq_lc);
        fb_popup_freq_lc = PlayerPrefs.GetString("fb_popup_freq_lc", fb_popup_freq_lc);
        rate_btn_freq_lc = PlayerPrefs.GetString("rate_btn_freq_lc", rate_btn_freq_lc);
        // Set only after every read has finished, so a reader that sees true also sees the loaded
        // values.
        IsRemoteconfigDataSync = true;
    }
    #endregion

}
