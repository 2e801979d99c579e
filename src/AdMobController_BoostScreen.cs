/*
 * Runs the boost-screen rewarded video, using the same cycle as AdMobController: load after 5
 * seconds, a 60-second watchdog that retries failures, and outcome detection when the app resumes
 * after Show. Outcomes go through AdMobController's callbacks, which update its counters and raise
 * its events. AdMobController calls Init, IsAdAvailable and ShowRewardedVideo for the BoostScreen
 * placement. The generic base lets a subclass be a singleton of its own type and override
 * adUnitKey to load a different ad unit.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

/// <summary>
/// Closes the generic over itself, so Singleton&lt;AdMobController_BoostScreen&gt; resolves to this
/// concrete type.
/// </summary>
public class AdMobController_BoostScreen : AdMobController_BoostScreen<AdMobController_BoostScreen> { }

public class AdMobController_BoostScreen<T> : Singleton<T> where T : Component
{
    /// <summary>
    /// The key is looked up under "AdMob" in KeyManager; a subclass can override it to load another
    /// ad unit.
    /// </summary>
    protected virtual string adUnitKey { get { return "adUnitId_boost"; } }
    string adUnitId = "unexpected_platform";
    private RewardBasedVideoAd rewardBasedVideo;
    bool PauseCalled=false;

    bool isAdClicked = false;
    bool isWatchSuccessfully = false;
    bool isWatchfailed = false;
    bool isVideoDownload=false;

    /// <summary>
    /// Init needs no guard, because EnableAdMob checks Constants.isAdMobAdsEnable itself.
    /// </summary>
    public void Init()
    {
            EnableAdMob();

    }


    void EnableAdMob()
    {
        if (Constants.isAdMobAdsEnable)
        {
            adUnitId = KeyManager.Instance.GetPlugInKey("AdMob", adUnitKey, string.Empty);

            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;

            Invoke("RequestVideo", 5);

        }
    }

    void OnDisable()
    {

        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
        }

    }






    //AdMob Events

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        if (isAdClicked)
        {
            isWatchSuccessfully = true;
        }
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        if (isAdClicked)
        {
            isWatchfailed = true;
        }
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        // Lets CallFromPause report the loaded flag and ends the watchdog's repeated checks.
        isVideoDownload = true;
        Debug.Log(" AdMob :: _Boost :: BasedVideoLoaded event received");
    }


    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        // CheckVideoFailed picks this up and retries the load 60 seconds later.
        isWatchfailed = true;
        Debug.Log(" AdMob :: _Boost :: VideoFailedToLoad event received with message: "
                             + args.Message);
    }




    void RequestVideo()
    {
        if (Constants.isAdMobAdsEnable)
        {
            // The flags are reset before LoadAd, so events from this request are not mixed with
            // earlier ones.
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


    // Returns an ad request with custom ad targeting.
    AdRequest CreateAdRequest()
    {
        bool isChildDirected = false;
        return new AdRequest.Builder()
        .TagForChildDirectedTreatment(isChildDirected)
        .Build();
    }




    public bool IsAdAvailable()
    {
        bool isLoaded = false;
        // Checks only whether a video is loaded; AdMobController.IsAdAvailable applies the session
        // cap and level gate before calling this.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            isLoaded = true;
        }
        return isLoaded;
    }

    //Request ad from AdMob
    public bool ShowRewardedVideo()
    {
        // Setting isAdClicked lets the reward and close handlers and the resume path treat this
        // show as this controller's own.
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            isAdClicked = true;
            rewardBasedVideo.Show();
            return true;
        }
        return false;

    }



    /// <summary>
    /// Check if Ad failed after 60 seconds
    /// </summary>
    void CheckVideoFailed()
    {
        // Cancelling first keeps a single pending check. A failure schedules a reload, and a load
        // still in progress schedules another check.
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


    void SuccessfullyAdDisplay()
    {
        Debug.Log(" AdMob :: _Boost :: SuccessfullyAdDisplay " + isWatchSuccessfully + " :: " + isWatchfailed);
        if (isWatchSuccessfully)
        {
            // The success counts against AdMobController's lastAdPlacement, which its
            // ShowRewardedVideo set to BoostScreen before delegating here.
            Singleton<AdMobController>.Instance.AdsSuccessfullyCallback();
            FirebaseController.analytics.Firebase_SetuserAdwatchCount(true);
        }
        else
        {

            Singleton<AdMobController>.Instance.AdsfailedCallback();
        }

        isAdClicked = false;
        isVideoDownload = false;
        isWatchfailed = false;
        CancelInvoke("CheckVideoFailed");
        isWatchSuccessfully = false;
        // A new video starts loading 10 seconds after each outcome, whether it succeeded or
        // failed.
        Invoke("RequestVideo", 10);

    }


    void CallFromPause(bool IsPaused)
    {
        if (!IsPaused && isAdClicked)
        {
            // Invoked with zero delay, unlike the 0.5 s AdMobController waits.
            Invoke("SuccessfullyAdDisplay", 0);
        }
        if (!IsPaused && isVideoDownload)
        {
            FirebaseController.analytics.Firebase_UpdateAdLoadedFlag();
        }
    }


    void OnApplicationFocus(bool focus)
    {

        // Paired with OnApplicationPause through PauseCalled, so one background and resume cycle
        // reaches CallFromPause once each way.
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



}
