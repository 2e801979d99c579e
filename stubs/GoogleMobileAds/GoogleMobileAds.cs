// Stand-in for the Google Mobile Ads Unity plugin (GoogleMobileAds.Api), an ad service, plain: an ad
// loads at once (OnAdLoaded on the next engine frame); shown, it opens, (a rewarded video) starts and
// rewards, and closes, each on a following frame. A shown ad is used up: IsLoaded is false until the
// next LoadAd. A rewarded video covers the app as it plays: the app is paused (OnApplicationPause)
// from its opening until it closes.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        AdRequest(bool? tagForChildDirectedTreatment) { TagForChildDirectedTreatment = tagForChildDirectedTreatment; }

        public bool? TagForChildDirectedTreatment { get; private set; }

        public class Builder
        {
            bool? childDirected;

            public Builder TagForChildDirectedTreatment(bool tagForChildDirectedTreatment)
            {
                childDirected = tagForChildDirectedTreatment;
                return this;
            }

            public AdRequest Build() { return new AdRequest(childDirected); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    // The rewarded-video ad: one shared instance, as in the plugin.
    public class RewardBasedVideoAd
    {
        static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

        bool loaded;

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return instance; } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            EngineLoop.Post(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            // The reward set for the ad unit on the ad server: one item.
            Reward reward = new Reward { Type = "Reward", Amount = 1 };
            EngineLoop.Post(() =>
            {
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                EngineLoop.Pause(true);
                EngineLoop.Post(() =>
                {
                    OnAdStarted?.Invoke(this, EventArgs.Empty);
                    EngineLoop.Post(() =>
                    {
                        OnAdRewarded?.Invoke(this, reward);
                        EngineLoop.Post(() => { OnAdClosed?.Invoke(this, EventArgs.Empty); EngineLoop.Pause(false); });
                    });
                });
            });
        }
    }

    public class InterstitialAd
    {
        bool loaded;
        bool destroyed;

        public InterstitialAd(string adUnitId) { }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            EngineLoop.Post(() =>
            {
                if (destroyed) return;
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded && !destroyed; }

        public void Show()
        {
            if (!IsLoaded()) return;
            loaded = false;
            EngineLoop.Post(() =>
            {
                if (destroyed) return;
                OnAdOpening?.Invoke(this, EventArgs.Empty);
                EngineLoop.Post(() =>
                {
                    if (!destroyed) OnAdClosed?.Invoke(this, EventArgs.Empty);
                });
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }
}
