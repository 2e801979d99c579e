/*
 * Runs rewarded video ads. Init switches ads on unless Constants.withCreator is set, then
 * subscribes to the shared RewardBasedVideoAd instance and initializes the boost, rescue and
 * interstitial controllers. IsAdAvailable and ShowRewardedVideo route by placement: life-screen
 * videos play here, while rescue and boost are handed to their own controllers. The outcome is
 * found when the app resumes after Show: CallFromPause schedules SuccessfullyAdDisplay, which
 * raises OnAdVideoCompleted or OnAdVideoFailed depending on whether the reward event arrived, then
 * queues the next load. Per-session show counts are capped by remote config and zeroed by
 * ResetAdsSessionCount.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

      public class AdMobController : Singleton<AdMobController> {
    /// <summary>
    /// Holds this text until EnableAdMob reads the real unit id from KeyManager; RequestVideo
    /// passes it to LoadAd.
    /// </summary>
    string adUnitId = "unexpected_platform";
    private RewardBasedVideoAd rewardBasedVideo;
    public enum AdPlacement { Rescue = 1, LifeScreen = 2, BoostScreen = 3,  Other = 4 };

    public enum AdType { Banner = 1, Video = 2 };
    /// <summary>
    /// Set by ShowRewardedVideo and read by UpdateAdShownCount on success, so the counter that goes
    /// up belongs to the latest show request, even when the boost controller played the video.
    /// </summary>
    AdPlacement lastAdPlacement;
    /// <summary>
    /// Per-session show counts, compared with the remote-config caps in IsAdAvailable and zeroed by
    /// ResetAdsSessionCount.
    /// </summary>
    int powerAdShownCount = 0;
    int lifeAdShownCount = 0;
    int rescueAdShownCount = 0;
    /// <summary>
    /// Raised by AdsSuccessfullyCallback and AdsfailedCallback, which the boost controller also
    /// calls, so listeners get the outcome through one path.
    /// </summary>
    public static event Action OnAdVideoCompleted;
    public static event Action OnAdVideoFailed;

    /// <summary>
    /// Defaults that Start keeps when the PlayerPrefs keys are absent.
    /// </summary>
    private int MaxCoinsCount = 25;
    private int MinSessionCount = 4;

    /// <summary>
    /// Backgrounding can fire both focus loss and pause; this flag lets only the first of each pair
    /// reach CallFromPause.
    /// </summary>
    bool PauseCalled = false;

    /// <summary>
    /// Stays true from Show until SuccessfullyAdDisplay; it gates the reward and close handlers and
    /// the resume handling.
    /// </summary>
    bool isAdClicked = false;
    bool isVideoDownload = false;

    [HideInInspector]
    public bool IsAdvertEnabledFromServer = false;


    /// <summary>
    /// The reward event sets isWatchSuccessfully; a close or a load failure sets isWatchfailed,
    /// which drives the retry in CheckVideoFailed.
    /// </summary>
    bool isWatchSuccessfully = false;
    bool isWatchfailed = false;


    void Start()
    {
        // Set to true whatever its serialized value was.
        IsAdvertEnabledFromServer = true;
        MaxCoinsCount = PlayerPrefs.GetInt("AdCoinsCount", MaxCoinsCount);
        MinSessionCount = PlayerPrefs.GetInt("AdSessionCount", MinSessionCount);
    }


    void OnEnable()
    {

    }
    public void Init()
    {
        // Ads default to on and are switched off only for withCreator; when they are off, none of
        // the ad controllers is initialized.
        Constants.isAdMobAdsEnable = true;

        if (Constants.withCreator)
        {
            Constants.isAdMobAdsEnable = false;
        }

        if (Constants.isAdMobAdsEnable)
        {
            EnableAdMob();
            Singleton<AdMobController_BoostScreen>.Instance.Init();
            Singleton<AdMobController_RescueScreen>.Instance.Init();
            Singleton<AdMobController_Interstitial>.Instance.Init();
        }
    }


    void EnableAdMob()
    {
        if (Constants.isAdMobAdsEnable)
        {
            adUnitId = KeyManager.Instance.GetPlugInKey("AdMob", "adUnitId_admobcontroller", string.Empty);
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

            // The first load waits 5 seconds after setup.
            Invoke("RequestVideo", 5);
        }
    }



    void OnDisable()
    {

        // Removes the same four handlers so the shared ad instance stops calling into this
        // component once it is disabled.
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        }

    }


    public void ResetAdsSessionCount()
    {
        lifeAdShownCount = 0;
        powerAdShownCount = 0;
        rescueAdShownCount = 0;
    }

    public bool CheckIfAdsToBeServed()
    {
        bool isServeAds = false;
        // Ads are served only once the last unlocked level is above a threshold, taken from
        // PlayerPrefs AdLastUnlockedLevel if stored and otherwise from remote config
        // video_ads_cap_level. Example: with a threshold of 5, level 6 serves ads and level 5 does
        // not.
        if (Constants.isAdMobAdsEnable && UserProfile.LastUnlokedLevel > PlayerPrefs.GetInt("AdLastUnlockedLevel", FirebaseController.remoteConfig.video_ads_cap_level))
        {
            isServeAds = true;
        }
        return isServeAds;
    }

    public bool IsAdAvailable(AdPlacement adFrom, AdType type = AdType.Video)
    {
        bool isLoaded = false;
        // Only the Video type can be available, so Banner and the Other placement always give
        // false. Example: with boost_ads_per_session 3 and powerAdShownCount 3, the result is
        // false even if a boost video is loaded.
        if (Constants.isAdMobAdsEnable && UserProfile.instance.isInternetAvailable() && CheckIfAdsToBeServed() && type == AdType.Video)
        {
            if (adFrom == AdPlacement.BoostScreen)
            {
                if (powerAdShownCount < FirebaseController.remoteConfig.boost_ads_per_session)
                {
                    isLoaded = Singleton<AdMobController_BoostScreen>.Instance.IsAdAvailable();
                }
            }
            else if (adFrom == AdPlacement.Rescue)
            {
                if (rescueAdShownCount < FirebaseController.remoteConfig.rescue_ads_per_session)
                {
                    isLoaded = Singleton<AdMobController_RescueScreen>.Instance.IsAdAvailable();
                }
            }
            else if (adFrom == AdPlacement.LifeScreen)
            {
                if (lifeAdShownCount < FirebaseController.remoteConfig.life_ads_per_session && rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
                {
                    isLoaded = true;
                }
            }
        }
        return isLoaded;
    }

    void UpdateAdShownCount()
    {
        // Called only on success. Besides the session counter, it persists a running total across
        // sessions and stores the current session number under WatchVideoSession.
        if (lastAdPlacement == AdPlacement.LifeScreen)
        {
            lifeAdShownCount++;
        }
        else if (lastAdPlacement == AdPlacement.Rescue)
        {
            rescueAdShownCount++;
        }
        else if (lastAdPlacement == AdPlacement.BoostScreen)
        {
            powerAdShownCount++;
        }

        int totalAdsShown = PlayerPrefs.GetInt("TotalAdsShown", 0);
        totalAdsShown++;
        PlayerPrefs.SetInt("TotalAdsShown", totalAdsShown);

        PlayerPrefs.SetInt("WatchVideoSession", Singleton<SessionManager>.Instance.SessionCount);
    }

    public int GetTotalAdsShown()
    {
        return PlayerPrefs.GetInt("TotalAdsShown", 0);
    }

    public float GetAvgAdsPerSession()
    {
        // Example: 10 ads over 4 sessions gives 2.5. With SessionCount 0, the float division
        // returns Infinity, or NaN when no ads were shown, instead of throwing.
        return GetTotalAdsShown() / (float)Singleton<SessionManager>.Instance.SessionCount;
    }
    //Request ad from AdMob
    public bool ShowRewardedVideo(AdPlacement placement = AdPlacement.Other)
    {
        // The placement is recorded before the enabled check. The method returns true only when a
        // show was started, so a life-screen request with nothing loaded, or the Other placement,
        // returns false.
        lastAdPlacement = placement;

        if (Constants.isAdMobAdsEnable)
        {
            if (lastAdPlacement == AdPlacement.LifeScreen)
            {
                if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
                {
                    isAdClicked = true;
                    rewardBasedVideo.Show();
                    return true;
                }
            }
            else if (lastAdPlacement == AdPlacement.Rescue)
            {
                return Singleton<AdMobController_RescueScreen>.Instance.ShowRewardedVideo();
            }
            else if (lastAdPlacement == AdPlacement.BoostScreen)
            {
                return Singleton<AdMobController_BoostScreen>.Instance.ShowRewardedVideo();
            }
        }
        return false;

    }

    void RequestVideo()
    {
        if (Constants.isAdMobAdsEnable)
        {
            // Clears the outcome flags, restarts the 60-second watchdog and only then starts the
            // load, so a stale failure cannot trigger a retry of the new request.
            isVideoDownload = false;
            isWatchfailed = false;
            isWatchSuccessfully = false;
            if (IsInvoking("CheckVideoFailed"))
            {
                CancelInvoke("CheckVideoFailed");
            }
            Invoke("CheckVideoFailed", 60f);
            rewardBasedVideo.LoadAd(CreateAdRequest(), adUnitId);
        }
    }

    void CheckVideoFailed()
    {
        // Cancels any pending check first, so at most one is queued. After a failure, the load is
        // retried in 60 s. If nothing has loaded yet, the check runs again in 60 s. Once a video
        // is loaded, the checking stops.
        CancelInvoke("CheckVideoFailed");
        if (isWatchfailed)
        {
            isWatchfailed = false;
            Invoke("RequestVideo", 60);
        }
        else if (!isVideoDownload)
        {
            Invoke("CheckVideoFailed", 60);
        }

    }

    // Returns an ad request with custom ad targeting.
    AdRequest CreateAdRequest()
    {
        // The request tags the content as not child-directed and adds no other targeting.
        bool isChildDirected = false;
        return new AdRequest.Builder()
        .TagForChildDirectedTreatment(isChildDirected)
        .Build();
    }

    //AdMob Events

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        // Events from the shared instance reach every subscribed controller, so only the
        // controller that called Show records the outcome.
        if (isAdClicked)
        {
            isWatchSuccessfully = true;
        }
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        if (isAdClicked)
        {
            // SuccessfullyAdDisplay tests isWatchSuccessfully first, so a video that rewarded and
            // was then closed still counts as a success.
            isWatchfailed = true;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        isVideoDownload = true;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // Left for the watchdog, which retries the load within 60 seconds.
        isWatchfailed = true;
    }
    /// <summary>
    /// Reports the outcome once the app has come back from the ad, clears every flag and the
    /// watchdog, and queues a fresh load 10 seconds later.
    /// </summary>
    void SuccessfullyAdDisplay()
    {
        if (isWatchSuccessfully)
        {
            AdsSuccessfullyCallback();
            FirebaseController.analytics.Firebase_SetuserAdwatchCount(true);
        }
        else
        {

            AdsfailedCallback();
        }

        isAdClicked = false;
        isVideoDownload = false;
        isWatchfailed = false;
        CancelInvoke("CheckVideoFailed");
        isWatchSuccessfully = false;
        Invoke("RequestVideo", 10);

    }

    public void AdsSuccessfullyCallback()
    {
        UpdateAdShownCount();
        if (OnAdVideoCompleted != null)
            OnAdVideoCompleted();
    }

    public void AdsfailedCallback()
    {
        if (OnAdVideoFailed != null)
            OnAdVideoFailed();
    }


        /// <summary>
        /// Focus is true when the app comes back; passing !focus turns it into the paused argument
        /// that CallFromPause expects.
        /// </summary>
        void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (PauseCalled)
            {
                PauseCalled = false;
                CallFromPause(!focus);
            }

        }
        else
        {
            if (!PauseCalled)
            {
                PauseCalled = true;
                CallFromPause(!focus);
            }
        }
    }

    void OnApplicationPause(bool ispaused)
    {
        if (!ispaused)
        {
            if (PauseCalled)
            {
                PauseCalled = false;
                CallFromPause(ispaused);
            }
        }
        else
        {
            if (!PauseCalled)
            {
                PauseCalled = true;
                CallFromPause(ispaused);
            }
        }
    }

    /// <summary>
    /// Acts only on resume. The outcome is reported half a second later, so a reward event that
    /// arrives within that window still counts. A loaded video also updates the analytics flag.
    /// </summary>
    void CallFromPause(bool IsPaused)
    {
        if (!IsPaused && isAdClicked)
        {
            Invoke("SuccessfullyAdDisplay", 0.5f);
        }
        if (!IsPaused && isVideoDownload)
        {
            FirebaseController.analytics.Firebase_UpdateAdLoadedFlag();
        }
    }
}
