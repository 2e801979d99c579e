/*
 * The interstitial shown when a level starts, built like AdMobController_BoostScreen but over an
 * AdMob InterstitialAd with its own ad unit ("adUnitId_interstitial"). AdMobController calls Init.
 * Boost asks isShowInterstitialInLevel at each level start that passes its level and age checks:
 * every such start is counted, and the answer is yes once the count since the last interstitial
 * reaches the remote-config interval (inter_ads_interval). RequestInterstitial loads an ad and
 * shows it as soon as it is loaded, unless the player bought remove-ads or has a subscription.
 * The count starts again when an interstitial opens; like AdMobController's shown-ad counts it
 * lives for the run of the app.
 */
using UnityEngine;
using System;
using GoogleMobileAds.Api;

public class AdMobController_Interstitial : Singleton<AdMobController_Interstitial>
{
    string adUnitId = "unexpected_platform";
    private InterstitialAd interstitial;
    int levelCount = 0;

    public void Init()
    {
        EnableAdMob();
    }

    void EnableAdMob()
    {
        if (Constants.isAdMobAdsEnable)
        {
            adUnitId = KeyManager.Instance.GetPlugInKey("AdMob", "adUnitId_interstitial", string.Empty);
        }
    }

    void OnDisable()
    {
        DestroyInterstitial();
    }

    /// <summary>
    /// Counts this level start and tells whether enough starts have passed since the last
    /// interstitial. With an interval of 3, the third counted start answers true.
    /// </summary>
    public bool isShowInterstitialInLevel()
    {
        levelCount++;
        return levelCount >= FirebaseController.remoteConfig.inter_ads_interval;
    }

    public void RequestInterstitial()
    {
        if (!Constants.isAdMobAdsEnable)
        {
            return;
        }
        if (PlayerPrefs.GetInt("RemoveAdsPref", 0) == 1 || Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
        {
            return;
        }
        DestroyInterstitial();

        interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded += HandleInterstitialLoaded;
        interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        interstitial.OnAdOpening += HandleInterstitialOpened;
        interstitial.OnAdClosed += HandleInterstitialClosed;
        interstitial.LoadAd(CreateAdRequest());
    }

    // Returns an ad request with custom ad targeting.
    AdRequest CreateAdRequest()
    {
        bool isChildDirected = false;
        return new AdRequest.Builder()
        .TagForChildDirectedTreatment(isChildDirected)
        .Build();
    }

    void DestroyInterstitial()
    {
        if (interstitial != null)
        {
            interstitial.OnAdLoaded -= HandleInterstitialLoaded;
            interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
            interstitial.OnAdOpening -= HandleInterstitialOpened;
            interstitial.OnAdClosed -= HandleInterstitialClosed;
            interstitial.Destroy();
            interstitial = null;
        }
    }

    //AdMob Events

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        Debug.Log(" AdMob :: _Interstitial :: Loaded event received");
        interstitial.Show();
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(" AdMob :: _Interstitial :: FailedToLoad event received with message: " + args.Message);
        DestroyInterstitial();
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        levelCount = 0;
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        DestroyInterstitial();
    }
}
