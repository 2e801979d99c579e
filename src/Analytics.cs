/*
 * Sends gameplay, tutorial, currency, subscription-screen and user-property events to Firebase
 * Analytics once FirebaseController reports that Firebase is ready. OnEnable subscribes to the
 * controller's static ready event, whose handler turns collection on, sets session timing and
 * records the main screen. Each logging method checks
 * FirebaseController.Instance.firebaseInitialized first, so calls made before initialization are
 * dropped, not queued. PlayerPrefs keys keep state across runs, so tutorial events are sent once
 * and level events only for a new highest level. A per-session ad count string in PlayerPrefs is
 * kept up to date and, once 14 days have passed since its stored start time, reduced to the
 * AdWatcher user property.
 */
using UnityEngine;
using Firebase.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;

public class Analytics : MonoBehaviour
{
    /// <summary>
    /// Passed to Firebase as the minimum session length (20 s) and the session timeout (60 s) when
    /// analytics is initialized.
    /// </summary>
    private TimeSpan minSessionDuration = new TimeSpan(0, 0, 20);
    private TimeSpan maxSessionDuration = new TimeSpan(0, 0, 60);
    void OnEnable()
    {
        // Readiness arrives through a static event, so the handler is removed again in OnDisable
        // to keep a disabled component from receiving it.
        FirebaseController.OnFirebaseInitializedEvent += OnFirebaseInitialized;
    }

    void OnDisable()
    {
        FirebaseController.OnFirebaseInitializedEvent -= OnFirebaseInitialized;
    }

    private void OnFirebaseInitialized()
    {
        InitializeFirebaseAnalytics();
    }

    private void InitializeFirebaseAnalytics()
    {
        Firebase.Analytics.FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        Firebase.Analytics.FirebaseAnalytics.SetMinimumSessionDuration(minSessionDuration);
        Firebase.Analytics.FirebaseAnalytics.SetSessionTimeoutDuration(maxSessionDuration);
        // Runs after FirebaseController has set firebaseInitialized to true, so the readiness
        // check inside LogScreenName passes here.
        FirebaseController.analytics.LogScreenName(ScreenName.main_screen.ToString());
    }

    public void SetUserId(string UserId)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            ShowLogs("Log UserId : " + UserId);
            // Expects at least one ':' in the id; only the segment after the first colon and
            // before any second one is sent, e.g. "x:123" becomes "123".
            UserId = UserId.Split(':')[1];
            Firebase.Analytics.FirebaseAnalytics.SetUserId(UserId);
        }
    }

    public void BeginTutorial()
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            // The key only needs to exist, so once set, tutorial begin is never logged again on
            // this install.
            if (!PlayerPrefs.HasKey("fbase_begin_tut"))
            {
                ShowLogs("Log Tutorial Start ");
                PlayerPrefs.SetInt("fbase_begin_tut", 1);
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialBegin);
            }
        }
    }

    public void EndTutorial()
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            // Completion is logged once, and only after a begin was recorded; an end without a
            // begin is ignored.
            if (!PlayerPrefs.HasKey("fbase_end_tut") && PlayerPrefs.HasKey("fbase_begin_tut"))
            {
                ShowLogs("Log Tutorial End ");
                PlayerPrefs.SetInt("fbase_end_tut", 1);
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventTutorialComplete);
            }
        }
    }

    public void LogLevelStart(int level)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            // High-water mark: only a level above the highest one already logged is sent, e.g.
            // after level 5, starting level 3 or replaying 5 sends nothing. An unset key reads as
            // 0, so level 1 passes on first run.
            if (PlayerPrefs.GetInt("fbase_levelstart", 0) < level)
            {
                ShowLogs("Log level Start " + level);
                PlayerPrefs.SetInt("fbase_levelstart", level);
                // The current_level user property changes only together with a new highest level
                // start.
                SetUserProperty(UserProperty.current_level, level.ToString());
                Parameter[] parameters = {
                    new Parameter(FirebaseAnalytics.ParameterLevel, level),
                    new Parameter(FirebaseAnalytics.ParameterLevelName, "Level_"+level)
                };
                Firebase.Analytics.FirebaseAnalytics.LogEvent("level_start", parameters);
            }
        }
    }

    public void LogLevelEnd(int level)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            // Uses its own high-water key, independent of the one for level starts.
            if (PlayerPrefs.GetInt("fbase_levelend", 0) < level)
            {
                ShowLogs("Log level End " + level);
                PlayerPrefs.SetInt("fbase_levelend", level);
                Parameter[] parameters = {
                    new Parameter(FirebaseAnalytics.ParameterLevel, level),
                    new Parameter(FirebaseAnalytics.ParameterLevelName, "Level_" + level)
                };
                // The same parameters go out twice, as the custom level_end event and as
                // Firebase's standard level-up event.
                Firebase.Analytics.FirebaseAnalytics.LogEvent("level_end", parameters);
                Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLevelUp, parameters);
            }
        }
    }

    public void LogVirtualCurrencySpent(VirtualCurrency currency, VirtualItem item, int value)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            ShowLogs("Log Currancy Spent :" + currency + ":" + item + ":" + value);
            Parameter[] parameters = {
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName,currency.ToString()),
                new Parameter(FirebaseAnalytics.ParameterItemName,item.ToString()),
                new Parameter(FirebaseAnalytics.ParameterValue, value)
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency, parameters);
        }
    }

    public void LogSubScriptionFreeButtonClicked(SubscriptionEvents parameterNameToLog)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent("sub_freebutton_clicked", "screen", parameterNameToLog.ToString());
        }
    }

    public void LogSubScriptionPopupOpen(SubscriptionScreens screenName, SubscriptionScreenTypes screenType)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            // The screen type's name is used as the parameter name and the screen name as its
            // value.
            Firebase.Analytics.FirebaseAnalytics.LogEvent("sub_screens_open", screenType.ToString(),screenName.ToString());
        }
    }

    public void LogVirtualCurrencyEarn(VirtualCurrency currency, int value)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            ShowLogs("Log Currancy Earn :" + currency + ":" + value);

            Parameter[] parameters = {
              new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName,currency.ToString()),
              new Parameter(FirebaseAnalytics.ParameterValue,value)
            };
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency, parameters);
        }
    }

    public void LogEventWithMultipleParameters(string eventName, Parameter[] parameterList)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            Firebase.Analytics.FirebaseAnalytics.LogEvent(eventName, parameterList);
        }
    }
    public void LogEventWithSingleParameter(string eventName, string parameterName, string value)
    {
    }

    public void LogEventWithoutParameters(string eventName)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            FirebaseAnalytics.LogEvent(eventName);
        }
    }

    public void SetUserProperty(UserProperty property, string value)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            ShowLogs("Log Userproperty : " + property + ", value : " + value);
            FirebaseAnalytics.SetUserProperty(property.ToString(), value);
        }
    }

    public void LogScreenName(string ScreenName)
    {
        if (FirebaseController.Instance.firebaseInitialized)
        {
            ShowLogs("Log ScreenName : " + ScreenName);
            Firebase.Analytics.FirebaseAnalytics.SetCurrentScreen(ScreenName, null);
        }
    }

    private void ShowLogs(string msg)
    {
    }

    /// <summary>
    /// Keeps fbase_AdSessionCount as "session,count" pairs joined by ';', where -1 means no ad data
    /// for that session, and fbase_AdWatchers as the server time the current window began. Within
    /// 14 days it records the current session and optionally raises its count; after that it
    /// reduces recent sessions to the AdWatcher property and starts a new window. There is no
    /// firebaseInitialized check here, so the stored data keeps changing before Firebase is ready;
    /// only the property calls are gated.
    /// </summary>
    public void Firebase_SetuserAdwatchCount(bool DoIncreaseAdwatchValue=false)
    {
        int sessionNumber = Singleton<SessionManager>.Instance.SessionCount;

        ShowLogs("Firebase :: Firebase_SetuserAdwatchCount , sessionnumber "+ sessionNumber + " : ,DoIncreaseAdwatchValue:"+ DoIncreaseAdwatchValue);

        // First run or empty value: the window starts now with only the current session and no ad
        // data.
        if (PlayerPrefs.GetString("fbase_AdWatchers", string.Empty) == string.Empty)
        {
            PlayerPrefs.SetString("fbase_AdWatchers", Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString());
            PlayerPrefs.SetString("fbase_AdSessionCount", (sessionNumber)+ ",-1");
        }
        DateTime adWatchersDate;
        // If the stored text does not parse, adWatchersDate stays DateTime.MinValue, the span
        // becomes huge and the 14-day branch runs.
        DateTime.TryParse(PlayerPrefs.GetString("fbase_AdWatchers", Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString()), out adWatchersDate);
        DateTime currentDatetime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
        TimeSpan ts = currentDatetime.Subtract(adWatchersDate);

        ShowLogs("firebase :: Diff Days :: " + ts.TotalDays);

        Dictionary<int, int> sessionAdData = new Dictionary<int, int>();
        if (ts.TotalDays >= 14)
        {
            string filteredString = PlayerPrefs.GetString("fbase_AdSessionCount", (sessionNumber) + ",-1");
            // Each ';' segment needs a ','; unparsable numbers fall back to session 0 and count
            // -1, and a repeated session keeps its first entry.
            string[] filteredArray = filteredString.Split(';');
            foreach (string scoreString in filteredArray)
            {
                var rankScore = scoreString.Split(',');
                int sesn = ExtentionMethods.TryParseInt(rankScore[0], 0);
                int advrevieved = ExtentionMethods.TryParseInt(rankScore[1], -1);
                if (!sessionAdData.ContainsKey(sesn))
                    sessionAdData.Add(sesn, advrevieved);
            }
            // Newest sessions first, so the loop below looks at the most recent ones.
            sessionAdData = sessionAdData.OrderByDescending(o => o.Key).ToDictionary(t => t.Key, t => t.Value);

            int Adsum = 0;
            int adSessions = 0;
            int adDataSessions = 0;
            bool HasAdData = false;
            // Stops after 3 sessions once any session had data (a value of 0 or more), or after 5
            // if none did; data first seen in the 4th session ends the loop there. Example: {10:2,
            // 9:-1, 8:4} stops at 8 with sum 6 over 2 data sessions, average 3, giving ">2".
            foreach (KeyValuePair<int, int> key in sessionAdData)
            {
                adSessions++;
                if (key.Value > -1)
                {
                    HasAdData = true;
                    Adsum = Adsum + key.Value;
                    adDataSessions++;
                }
                if (HasAdData && adSessions >= 3)
                {
                    break;
                }
                else if (!HasAdData && adSessions >= 5)
                {
                    break;
                }
            }
            if (!HasAdData)
            {
                FirebaseController.analytics.SetUserProperty(UserProperty.AdWatcher, "0");
                
            }
            else
            {
                // adDataSessions is at least 1 here because HasAdData is set only together with an
                // increment; an average of exactly 2.0 falls in the ">2" branch.
                float adavgvalue = (float)Adsum / (float)adDataSessions;

                if (adavgvalue >= 2)
                {
                    FirebaseController.analytics.SetUserProperty(UserProperty.AdWatcher, ">2");
                }
                else
                {
                    FirebaseController.analytics.SetUserProperty(UserProperty.AdWatcher, "<2");
                }
            }
            // A new window starts from now, and the older sessions are discarded.
            PlayerPrefs.SetString("fbase_AdWatchers", Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString());
            PlayerPrefs.SetString("fbase_AdSessionCount", (sessionNumber) + ",-1");
            ShowLogs("Firebase Analytics Do Update Values  :: AddSession string " + sessionNumber + ",-1 :: " + PlayerPrefs.GetString("fbase_AdWatchers", string.Empty));
        }
        else
        {
            string filteredString = PlayerPrefs.GetString("fbase_AdSessionCount", (sessionNumber) + ",-1");
            string[] filteredArray = filteredString.Split(';');
            foreach (string scoreString in filteredArray)
            {
                var rankScore = scoreString.Split(',');
                int sesn = ExtentionMethods.TryParseInt(rankScore[0], 0);
                int advrevieved = ExtentionMethods.TryParseInt(rankScore[1], -1);
                if (!sessionAdData.ContainsKey(sesn))
                    sessionAdData.Add(sesn, advrevieved);
            }
            // Adds the current session if absent, so the lookup below always finds it.
            if (!sessionAdData.ContainsKey(sessionNumber))
                sessionAdData.Add(sessionNumber, -1);
            if (DoIncreaseAdwatchValue)
            {
                int sessionAdcount = sessionAdData[sessionNumber];
                // -1 (no data) becomes 1 on the first watched ad; 0 or more is incremented, e.g. 0
                // to 1, 2 to 3.
                if (sessionAdcount == -1)
                    sessionAdcount = 1;
                else
                    sessionAdcount++;
                sessionAdData[sessionNumber] = sessionAdcount;
            }

            // Sorted ascending by session number before being written back.
            sessionAdData = sessionAdData.OrderBy(o => o.Key).ToDictionary(t => t.Key, t => t.Value);

            filteredString = string.Empty;
            int i = 0;
            // Rebuilds the stored string with no leading ';', e.g. {3:-1, 4:2} becomes "3,-1;4,2".
            foreach (KeyValuePair<int, int> key in sessionAdData)
            {
                if (i == 0)
                {
                    filteredString = key.Key + "," + key.Value;
                }
                else
                {
                    filteredString = filteredString + ";" + key.Key + "," + key.Value;
                }
                i++;
            }
            PlayerPrefs.SetString("fbase_AdSessionCount", filteredString);
            ShowLogs("Firebase Analytics :: Do Update Values , "+ filteredString);
        }
    }

    /// <summary>
    /// Sets the current session to 0 when it is still -1, so it counts as a data session in the
    /// 14-day average without adding to the sum. It changes nothing if the current session is not
    /// yet listed, so Firebase_SetuserAdwatchCount must have added it earlier.
    /// </summary>
    public void Firebase_UpdateAdLoadedFlag()
    {
        int sessionNumber = Singleton<SessionManager>.Instance.SessionCount;
        ShowLogs("Firebase Analytics :Session Number: " + sessionNumber);
        Dictionary<int, int> sessionAdData = new Dictionary<int, int>();
        string filteredString = PlayerPrefs.GetString("fbase_AdSessionCount", (sessionNumber) + ",-1");
        string[] filteredArray = filteredString.Split(';');
        foreach (string scoreString in filteredArray)
        {
            var rankScore = scoreString.Split(',');
            int sesn = ExtentionMethods.TryParseInt(rankScore[0], 0);
            int advrevieved = ExtentionMethods.TryParseInt(rankScore[1], -1);
            if (!sessionAdData.ContainsKey(sesn))
                sessionAdData.Add(sesn, advrevieved);
        }
        if ((sessionAdData.ContainsKey(sessionNumber)) && (sessionAdData[sessionNumber] < 0))
        {
            sessionAdData[sessionNumber] = 0;
            filteredString = string.Empty;
            int i = 0;
            foreach (KeyValuePair<int, int> key in sessionAdData)
            {
                if (i == 0)
                {
                    filteredString = key.Key + "," + key.Value;
                }
                else
                {
                    filteredString = filteredString + ";" + key.Key + "," + key.Value;
                }
                i++;
            }
            PlayerPrefs.SetString("fbase_AdSessionCount", filteredString);
            ShowLogs("Firebase Analytics :: AddSession string " + filteredString);
        }
    }
}
