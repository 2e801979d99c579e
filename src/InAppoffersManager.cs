/*
 * Decides when to start a timed in-app offer for paying or non-paying players, and tracks that
 * offer through PlayerPrefs. A launch check runs CalculateSession, coming either from Start after
 * half a second or from the first focus gain, whichever arrives first; every later focus gain runs
 * it too. CalculateSession counts a new session when the app was away longer than sessionTimeOut,
 * and the launch call also schedules CheckOffers. CheckOffers classifies the player, expires or
 * reports a running offer through InAppOfferStatus, and starts an offer via StartOffer once the
 * session and retry thresholds are met. The keys offerFinishedFor, payingOfferStartTime,
 * nonPayingOfferStartTime and sessionCountForInappOffer are the shared state, and nothing runs
 * until NotEnoughConditionTriggerd is 1.
 */
using System;
using UnityEngine;

public class InAppoffersManager : Singleton<InAppoffersManager>
{
    /// <summary>
    /// Raised with whether the offer is running and which kind it is, 1 for non-paying and 2 for
    /// paying; subscribers receive both running and ended reports through the same event.
    /// </summary>
    public static event Action<bool, int> InAppOfferStatus;

    [HideInInspector]
    public bool SessionStarted, doOpenRescueScreen;

    [HideInInspector]
    public int SessionCount, currentRunningOffer;

    [HideInInspector]
    public long lastsessionTimestamp;

    /// <summary>
    /// Guards the launch path so that CalculateSession(true), and with it the one delayed
    /// CheckOffers, runs only once, whether Start's delayed call or the first focus gain arrives
    /// first.
    /// </summary>
    bool isApplaunchDone = false;

    /// <summary>
    /// Holds "paying", "nonpaying" or "none" as set by CheckForUserType; "none" makes CheckOffers
    /// stop before any offer handling.
    /// </summary>
    [HideInInspector]
    public string UserType = "none";

    [Header("Paying user")]
    public int payingSessionCountToCheck = 7;
    public int payingRetryCountToCheck = 5;

    [Header("NonPaying user")]
    public int NonpayingSessionCountToCheck = 5;
    public int NonpayingRetryCountToCheck = 5;

    /// <summary>
    /// A return to focus counts as a new session only if more than this many seconds passed since
    /// focus was last lost.
    /// </summary>
    public int sessionTimeOut = 120;//seconds
    /// <summary>
    /// Lifetime of an offer in seconds: 86400 * 2 = 172800, two days from its recorded start time.
    /// </summary>
    public int offerTimeout = 86400 * 2;

    public void Awake()
    {
        doOpenRescueScreen = false;
    }

    private void Start()
    {
        // The half-second delay lets other startup code run first; if OnApplicationFocus already
        // did the launch work, CallCalculateSession returns without repeating it.
        Invoke("CallCalculateSession", 0.5f);
    }

    void CallCalculateSession()
    {
        if (isApplaunchDone)
        {
            return;
        }
        CalculateSession(true);
        isApplaunchDone = true;
    }

    /// <summary>
    /// this function identifies user
    /// paying, nonpaying or default whihc wont be triggered
    /// </summary>
    public void CheckForUserType()
    {
        // IsOfferActive is read first, so a running offer keeps the type it started with even if
        // the purchase count has changed since.
        int InAppCount = UserProfile.GetTotalInAppCount();
        int runningOffer = IsOfferActive();
        if (runningOffer != 0)
        {
            if (runningOffer == 1)
            {
                UserType = "nonpaying";//1
            }
            else if (runningOffer == 2)
            {
                UserType = "paying";//2
            }
        }
        else
        {
            // Only exactly one purchase makes a player "paying"; two or more excludes them from
            // offers, and zero or a negative count falls to the non-paying branch. Example: 1
            // gives "paying", 3 gives "none", 0 gives "nonpaying".
            if (InAppCount > 0 && InAppCount < 2)
            {
                UserType = "paying";
            }
            else if (InAppCount >= 2)
            {
                UserType = "none";
            }
            else//no inapp
            {
                UserType = "nonpaying";
            }
        }
    }

    /// <summary>
    /// Focus loss stores the moment the app left, which the next CalculateSession compares against;
    /// focus gain counts the session, taking the launch path only if it arrives before Start's
    /// delayed call.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (isApplaunchDone)
            {
                CalculateSession();
            }
            else
            {
                CalculateSession(true);
                isApplaunchDone = true;
            }
        }
        else
        {
            PlayerPrefs.SetString("LastSessionTimeStamp", GetCurrentTimeStamp().ToString());
        }
    }

    /// <summary>
    /// Called when the offer purchase completes. Setting offerFinishedFor stops CalculateSession,
    /// CheckOffers and IsOfferActive from treating any offer as live, and the event tells listeners
    /// the offer is over.
    /// </summary>
    public void OnOfferinappDone()
    {
        // Every type other than "paying", including "none", records 1.
        if (UserType == "paying")
        {
            PlayerPrefs.SetInt("offerFinishedFor", 2);//paying user ;
        }
        else
        {
            PlayerPrefs.SetInt("offerFinishedFor", 1);//nonpaying
        }

        if (InAppOfferStatus != null)
        {
            InAppOfferStatus(false, 2);
        }
    }

    /// <summary>
    /// this function return the timestamp of current time
    /// used for implementing offer timer
    /// </summary>
    /// <returns></returns>
    public long GetCurrentTimeStamp()
    {
        // Whole seconds since the Unix epoch in UTC, truncated toward zero by the cast to long.
        long timestamp = (long)(System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
        return timestamp;
    }

    /// <summary>
    /// this function checks if any offer is active or not
    /// </summary>
    /// <returns></returns>
    public int IsOfferActive()
    {

        //0===no running offer
        //1====non paying offer in running
        //2====paying offer in running

        int offerPurchaseIntValue = PlayerPrefs.GetInt("offerFinishedFor", 0);
        // A finished offer of either kind means nothing is running. The paying start time is
        // checked first and the branches are exclusive, so when a paying start time is stored the
        // non-paying one is not looked at, even after the paying offer has expired.
        if (offerPurchaseIntValue == 0)
        {
            long currenttimeStamp = GetCurrentTimeStamp();
            if (PlayerPrefs.GetString("payingOfferStartTime", "0") != "0")
            {
                long payingofferStarttime;

                long.TryParse(PlayerPrefs.GetString("payingOfferStartTime", "0"), out payingofferStarttime);
                // Strictly less than offerTimeout counts as running: started at 1000 and now
                // 173799 gives 172799 and returns 2, while one second later it returns 0. An
                // unparsable value leaves 0 as the start, so the difference is huge and the offer
                // counts as expired.
                if ((currenttimeStamp - payingofferStarttime) < offerTimeout)
                {
                    currentRunningOffer = 2;
                    return 2;
                }
            }
            else if (PlayerPrefs.GetString("nonPayingOfferStartTime", "0") != "0")
            {
                long nonpayingofferStarttime;
                long.TryParse(PlayerPrefs.GetString("nonPayingOfferStartTime", "0"), out nonpayingofferStarttime);
                if ((currenttimeStamp - nonpayingofferStarttime) < offerTimeout)
                {
                    currentRunningOffer = 1;
                    return 1;
                }
            }
        }
        currentRunningOffer = 0;
        return 0;
    }

    /// <summary>
    /// this method count session
    /// every time app goes in focus
    /// </summary>
    /// <param name="FromAppLaunch"></param>
    void CalculateSession(bool FromAppLaunch = false)
    {

        bool offerIsInFront = false;
        if (!offerIsInFront)
        {
            // Sessions are counted only after NotEnoughConditionTriggerd has been set to 1
            // elsewhere, and only while no offer has finished.
            if (PlayerPrefs.GetInt("NotEnoughConditionTriggerd", 0) == 1)
            {
                if (PlayerPrefs.GetInt("offerFinishedFor", 0) == 0)
                {
                    long lasttimestampOfAppFocus = 0;
                    // A missing LastSessionTimeStamp parses to 0, so the gap is huge and the first
                    // focus counts as a session.
                    long.TryParse(PlayerPrefs.GetString("LastSessionTimeStamp", "0"), out lasttimestampOfAppFocus);
                    SessionCount = PlayerPrefs.GetInt("sessionCountForInappOffer", 0);
                    long currenttimestampOfAppFocus = GetCurrentTimeStamp();
                    long timeDifference = currenttimestampOfAppFocus - lasttimestampOfAppFocus;
                    // Example with sessionTimeOut 120: focus lost at 1000 and regained at 1150
                    // gives 150 and adds a session, while regaining it at 1100 gives 100 and the
                    // count stays.
                    if (timeDifference > sessionTimeOut)
                    {

                        SessionCount = SessionCount + 1;
                    }
                    // The count is written back even when it did not change.
                    PlayerPrefs.SetInt("sessionCountForInappOffer", SessionCount);

                    // Within this class, only the launch call schedules CheckOffers, 0.2 seconds
                    // later and after the count is saved; later focus gains only update the count.
                    if (FromAppLaunch)
                    {
                        Invoke("CheckOffers", 0.2f);
                    }
                }
            }
        }
    }


    /// <summary>
    /// this method checks if all rquired condition is met for offer or not
    /// including session limit and retries of the user
    /// </summary>
    public void CheckOffers()
    {
        bool offerIsInFront = false;
        if (!offerIsInFront)
        {
            if (PlayerPrefs.GetInt("NotEnoughConditionTriggerd", 0) == 1)
            {
                if (PlayerPrefs.GetInt("offerFinishedFor", 0) == 0)
                {
                    // Sets UserType, and through IsOfferActive also refreshes currentRunningOffer,
                    // before the branches below read it.
                    CheckForUserType();

                    if (UserType != "none")
                    {
                        long currenttimestampOfAppFocus = GetCurrentTimeStamp();
                        bool TargetCriteriaFuliflled = true;
                        if (PlayerPrefs.GetInt("offerFinishedFor", 0) > 0)//inapp done
                        {
                            if (PlayerPrefs.GetInt("offerFinishedFor", 0) == 2)//nonpaying -1 /paying - 2
                            {
                                TargetCriteriaFuliflled = false;
                            }
                        }
                        else
                        {
                            // An offer counts as started only through the start key that matches
                            // the current user type.
                            bool isPAyingOfferStarted = (UserType == "paying") && PlayerPrefs.GetString("payingOfferStartTime", "0") != "0";
                            bool isNonPayingOfferStarted = (UserType == "nonpaying") &&
                                                          PlayerPrefs.GetString("nonPayingOfferStartTime", "0") != "0";
                            if (isPAyingOfferStarted || isNonPayingOfferStarted)
                            {
                                currenttimestampOfAppFocus = GetCurrentTimeStamp();
                                long offerstartTimestamp;
                                if (UserType == "paying")
                                {
                                    long.TryParse(PlayerPrefs.GetString("payingOfferStartTime", "0"), out offerstartTimestamp);
                                    // Here the offer ends only when the elapsed time exceeds
                                    // offerTimeout. On expiry the finish is recorded as 2 so later
                                    // checks stop, the ended state is announced and no new offer
                                    // is considered. Otherwise listeners are told the paying offer
                                    // is still running, so each check re-announces a live offer.
                                    if ((currenttimestampOfAppFocus - offerstartTimestamp) > offerTimeout)
                                    {
                                        PlayerPrefs.SetInt("offerFinishedFor", 2);
                                        if (InAppOfferStatus != null)
                                        {
                                            InAppOfferStatus(false, 2);
                                        }
                                        TargetCriteriaFuliflled = false;
                                    }
                                    else
                                    {
                                        if (InAppOfferStatus != null)
                                        {
                                            InAppOfferStatus(true, 2);
                                        }
                                    }

                                }
                                else if (UserType == "nonpaying")
                                {
                                    long.TryParse(PlayerPrefs.GetString("nonPayingOfferStartTime", "0"), out offerstartTimestamp);

                                    // Same expiry handling for the non-paying offer, recorded and
                                    // reported as 1.
                                    if ((currenttimestampOfAppFocus - offerstartTimestamp) > offerTimeout)
                                    {
                                        PlayerPrefs.SetInt("offerFinishedFor", 1);
                                        if (InAppOfferStatus != null)
                                        {
                                            InAppOfferStatus(false, 1);
                                        }
                                        TargetCriteriaFuliflled = false;
                                    }
                                    else
                                    {
                                        if (InAppOfferStatus != null)
                                        {
                                            InAppOfferStatus(true, 1);
                                        }
                                    }

                                }
                            }
                        }

                        // Reached when no offer has started for this type or one is still running;
                        // in the running case StartOffer keeps the original start time, so the
                        // offer is not extended.
                        if (TargetCriteriaFuliflled)
                        {
                            // Retries are read from the last unlocked level, so only retries on
                            // the player's furthest unlocked level count toward the threshold.
                            int currentRetryCount = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel, string.Empty).TotalLevelRetry;
                            SessionCount = PlayerPrefs.GetInt("sessionCountForInappOffer", 0);
                            // By default paying players need 7 sessions and 5 retries and
                            // non-paying players need 5 and 5; any other type fails. Example: a
                            // non-paying player with 6 sessions and 5 retries qualifies, while one
                            // with 6 sessions and 4 retries does not.
                            if ((UserType == "paying") ?
                                (SessionCount >= payingSessionCountToCheck && currentRetryCount >= payingRetryCountToCheck) :
                                ((UserType == "nonpaying") ?
                                (SessionCount >= NonpayingSessionCountToCheck && currentRetryCount >= NonpayingRetryCountToCheck)
                                : false))
                            {
                                StartOffer();
                            }
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Records the start time only if none is stored, so repeated qualifying checks never reset the
    /// two-day timer; any type other than "paying" uses the non-paying key.
    /// </summary>
    void StartOffer()
    {
        long currenttimestampOfAppFocus = GetCurrentTimeStamp();
        if (UserType == "paying")
        {
            if (PlayerPrefs.GetString("payingOfferStartTime", "0") == "0")
            {
                PlayerPrefs.SetString("payingOfferStartTime", currenttimestampOfAppFocus.ToString());
            }
        }
        else
        {
            if (PlayerPrefs.GetString("nonPayingOfferStartTime", "0") == "0")
            {
                PlayerPrefs.SetString("nonPayingOfferStartTime", currenttimestampOfAppFocus.ToString());
            }
        }
    }
}
