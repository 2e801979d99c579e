/*
 * Splits play into numbered sessions and records per-session analytics in UserProfile session
 * data. The recorded data covers duration, purchases, levels, retries, coins spent and an ordered
 * list of screens. A new session starts shortly after launch, and again on resume when the app was
 * away longer than SessionDuration. Starting one closes the previous record using the last-active
 * time saved at pause or quit. Screen flow is kept in memory and written into the current record
 * at intervals, at pause and at quit, sometimes also sending it on through DataBaseManager. Focus
 * and pause callbacks share a PauseCalled flag, so each switch away is handled once.
 */
using System;
using LannoLin;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

/// <summary>
/// Session manager.
/// </summary>
public class SessionManager : Singleton<SessionManager> {
    public static SessionManager instance { get { return Instance; } }
    [HideInInspector]
    public int SessionCount;
    [HideInInspector]
    public float SessionDuration = 120f;
    [HideInInspector]
    public string screenFlow = string.Empty;
    int screenLogCount = 0;
    /// <summary>
    /// Both times are whole seconds of Time.realtimeSinceStartup. Their difference is the time the
    /// app spent in the background.
    /// </summary>
    float pauseStartTime; //the time when the application was first paused
    float pauseEndTime; //the time when the application is resumed
    public static event Action<int> OnSessionCountUpdate;

    bool PauseCalled;
    bool isGameStart;

    void InvokeSessionCountUpdateEvent()
    {
        if(OnSessionCountUpdate != null)
            OnSessionCountUpdate( SessionCount );
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    public void Init (){
    }
    void Start () {
        // The stored setting is in minutes. With no stored value this gives 5 × 60 = 300 seconds.
        SessionDuration = PlayerPrefs.GetInt( "SessionDuration" , 5 ) * 60; // default: 5 mins

        Invoke ("StartSession",1.5f);
    }

    /// <summary>
    /// Starts the session.
    /// </summary>
    void StartSession () {
        isGameStart = true;
        screenFlow = string.Empty;
        screenLogCount = 0;
        SessionCount = PlayerPrefs.GetInt ("SessionCount", 0);
        // LastActiveTime is written on pause and quit. On first launch the current server time
        // stands in for it, so the gap to the new session is about zero.
        DateTime lastPauseTime = DateTime.Parse( PlayerPrefs.GetString( "LastActiveTime" , IpAddressManager.Instance.GetCurrentServerTime().ToString()) );
        if (SessionCount > 0) {
            // Before a new session is counted, the previous one is closed: its completion time
            // becomes the last active moment and its duration is measured from its recorded start.
            SessionData sData = UserProfile.instance.GetSessionData (SessionCount);
            if (sData != null) {
                sData.CompTime = lastPauseTime.ToString ("yyyy-MM-dd HH':'mm':'ss");
                DateTime startTime = DateTime.Parse (sData.StartTime);
                TimeSpan duration = lastPauseTime - startTime;
                duration = TimeSpan.FromSeconds (duration.TotalSeconds);
                // A duration of a day or more is written as DD:HH:MM:SS, otherwise as HH:MM:SS.
                // Example: 1 day 2 h 3 min 4 s gives "01:02:03:04".
                if (duration.Days > 0) {
                    sData.SessionDuration = duration.Days.ToString ("D2") + ":" + duration.Hours.ToString ("D2") + ":" + duration.Minutes.ToString ("D2") + ":" + duration.Seconds.ToString ("D2");
                } else {
                    sData.SessionDuration = duration.Hours.ToString ("D2") + ":" + duration.Minutes.ToString ("D2") + ":" + duration.Seconds.ToString ("D2");
                }

                // A negative duration, where the last active time is earlier than the start, is
                // marked with TimeChanged = 1.
                if (duration.TotalSeconds < 0) {
                    sData.TimeChanged = 1;
                }

                UserProfile.instance.SetSessionData (sData, true);
            }
        }

		if(SubscriptionController.Instance != null)
			SubscriptionController.Instance.ResetOnSession ();

        SessionCount += 1;

        // The new session record is created together with the time since the last active moment.
        UserProfile.instance.CreateSessionNode (SessionCount, TimeSpan.FromSeconds((IpAddressManager.Instance.GetCurrentServerTime() - lastPauseTime).TotalSeconds));

        PlayerPrefs.SetInt ("SessionCount", SessionCount);
        
        if(Constants.isAgeAbove13)
        GA_UserEngagementDetails();
		FirebaseController.analytics.Firebase_SetuserAdwatchCount(false);

    }

    /// <summary>
    /// Sets the session number and stores it, so the record helpers below and the next StartSession
    /// use it.
    /// </summary>
    public void SetCurrentSession(int newSession)
    {
        SessionCount = newSession;
        PlayerPrefs.SetInt ("SessionCount", newSession);
    }

    /// <summary>
    /// The update helpers below each change one counter on the current session's record and save it
    /// back. They do nothing if that record does not exist.
    /// </summary>
    public void UpdatePurchaseCount(){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.TotalPurchase +=1;
            UserProfile.instance.SetSessionData (sData, true);
        }
    }

    public void UpdatePayedLevelsCount(){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.PlayedTotalLevels +=1;
            UserProfile.instance.SetSessionData (sData, true);
        }
    }

public void UpdateSpentAmount(float price){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.SpentAmount +=price;
            UserProfile.instance.SetSessionData (sData, true);
        }
    }

    public void UpdateCompletedLevels(){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.CompletedLevels +=1;
            UserProfile.instance.SetSessionData (sData, true);
        }
    }

     public void UpdateTotalRetries(){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.TotalRetries +=1;
            UserProfile.instance.SetSessionData (sData, true);
        }
    }
     public void UpdateTotalSpentCoins(int spentcoin){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.TotalSpentCoins +=spentcoin;
            UserProfile.instance.SetSessionData (sData, true);
        }
    }

    /// <summary>
    /// Screen names are joined with commas. An empty flow, or one that is exactly "NA", simply gets
    /// the name appended.
    /// </summary>
    public void UpdateScreenFlow(string screenName){
        screenLogCount += 1; // we are not limiting the log size
        if(string.IsNullOrEmpty(screenFlow) || screenFlow == "NA"){
            screenFlow += screenName;
        }else{
            screenFlow = screenFlow + "," + screenName;
        }
        // The flow is written and sent every 4th screen, on every screen during the first session,
        // and on "_Move_" screens during the second session. Example: the 4th and 8th screens
        // trigger it in later sessions.
        if(screenLogCount % 4 == 0 || SessionCount == 1 || ( SessionCount < 3 && screenName.Contains( "_Move_" ) )) // caching every 4 screens
        UpdateScreenFlowToXML( true );
    }

    /// <summary>
    /// Updates the screen flow to XM.
    /// </summary>
    public void UpdateScreenFlowToXML( bool doUpdateAWS = false ){
        SessionData sData = UserProfile.instance.GetSessionData(SessionCount);
        if(sData != null){
            sData.ScreenFlow = screenFlow;
            UserProfile.instance.SetSessionData (sData, true);
            if ( doUpdateAWS )
                DataBaseManager.Instance.UpdateSessionData( sData );
        }
    }

    /// <summary>
    /// Raises the application focus event.
    /// </summary>
    /// <param name="focus">Focus.</param>
    void OnApplicationFocus(bool focus){
        if(isGameStart == true){
            if (focus == true) {           //game open
                if (PauseCalled == true) {
                    PauseCalled = false;
                    CallFromPause (!focus);
                }
            }else {
                if(PauseCalled == false) {
                    PauseCalled = true;
                    CallFromPause (!focus);
                }
            }
        }
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="ispaused">If set to <c>true</c> ispaused.</param>
    void OnApplicationPause(bool ispaused){
        if(isGameStart == true){
            if (!ispaused) {                //game open
                if (PauseCalled == true) {
                    PauseCalled = false;
                    CallFromPause (ispaused);
                }
            } else { //game close
                if(PauseCalled == false) {
                    PauseCalled = true;
                    CallFromPause (ispaused);
                }
            }
        }
    }

    void CallFromPause(bool IsPaused){

        // On pause the flow is saved locally without sending it on, and both the pause moment and
        // the server-time LastActiveTime are recorded.
        if (IsPaused) { //Paused
            UpdateScreenFlowToXML( false );
            pauseStartTime = Mathf.Ceil(Time.realtimeSinceStartup);
            PlayerPrefs.SetString( "LastActiveTime", IpAddressManager.Instance.GetCurrentServerTime().ToString( "yyyy-MM-dd HH':'mm':'ss" ) );

        } else { //Resume

            pauseEndTime = Mathf.Ceil(Time.realtimeSinceStartup);

            // Only an absence longer than SessionDuration starts a new session. Example: with the
            // 300 s default, a 301 s gap starts one and a 300 s gap does not. A new session also
            // resets the offer and ad counters, checks the startup offer and, when online, syncs
            // through DataBaseManager.
            if (pauseEndTime - pauseStartTime > SessionDuration ) {
                if (UserProfile.instance.isInternetAvailable ()) {
                    StartCoroutine (IpAddressManager.Instance.CheckForLocalUser (null));
                }
                StartSession();
                OfferController.Instance.ResetPopupShowCount();
                AdMobController.Instance.ResetAdsSessionCount();
                StartupOfferController.Instance.CheckforStartupOffer();
                UserProfile.instance.SetPlayingDaysPrefs();
                if ( Constants.AWSSync && UserProfile.instance.isInternetAvailable () ) {
                    DataBaseManager.Instance.CallOnSessionUpdate ();
                    DataBaseManager.Instance.GetUserProfileData( UserProfile.uniqueId );
                }
                InvokeSessionCountUpdateEvent();
            }
        }
    }

    void OnApplicationQuit () {
        UpdateScreenFlowToXML( false );
        PlayerPrefs.SetString( "LastActiveTime", IpAddressManager.Instance.GetCurrentServerTime().ToString( "yyyy-MM-dd HH':'mm':'ss" ) );
    }

    /// <summary>
    /// GA specific user engagement
    /// </summary>
    void GA_UserEngagementDetails(){
        
        if(PlayerPrefs.GetString("GAUserStartDate",string.Empty)==string.Empty){
            
            PlayerPrefs.SetString("GAUserStartDate", UnbiasedTime.Instance.Now().ToString());
        }
        
        DateTime date = DateTime.Parse ( PlayerPrefs.GetString("GAUserStartDate", UnbiasedTime.Instance.Now().ToString()) );
        TimeSpan duration = UnbiasedTime.Instance.Now() - date;
        int value = PlayerPrefs.GetInt("GAUserSessionCount",0);
            value ++;
        
        if(value > 13){
            // Highly engaged for users with more than 13 session count
            GameAnalyticsController.Instance.UserCustomDimension(2,"Highly_Engaged");
        }else if(value > 5){
            // moderatly engaged for users with session count of more than 5 but less than 13 
            GameAnalyticsController.Instance.UserCustomDimension(2,"Moderatly_Engaged");
        }else if(value > 0){
            // low engaged users for a new user having session count less than 5 
            GameAnalyticsController.Instance.UserCustomDimension(2,"Low_Engaged");
        }
        
        PlayerPrefs.SetInt("GAUserSessionCount",value);
        
        // Once more than 8 whole days have passed since the window began, the window restarts now
        // with a count of 0.
        if(duration.Days > 8){
            PlayerPrefs.SetString("GAUserStartDate", UnbiasedTime.Instance.Now().ToString());
            PlayerPrefs.SetInt("GAUserSessionCount",0);
        }
    }
}
