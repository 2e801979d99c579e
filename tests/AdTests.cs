using System.Linq;
using UnityEngine;
using Xunit;

// Rewarded video ads and the interstitial, for a player whose progress (reached on the other device) the start
// takes from the cloud.
public class AdTests : GameTest
{
    public AdTests()
    {
        StartServer();
    }

    // The remote-config default video_ads_cap_level is 12 (a fetch brings no values): videos are served
    // only past it, for lives as for boosters and the rescue.
    [Theory]
    [InlineData(12, false)]
    [InlineData(13, true)]
    public void RewardedVideosStayOffUpToTheRemoteConfigLevelCap(int level, bool offered)
    {
        CloudWorld.ReachedOnAnotherDevice(level);
        Rewards.WaitForVideo();
        Assert.Equal(12, FirebaseController.remoteConfig.video_ads_cap_level);

        foreach (AdMobController.AdPlacement placement in new[] { AdMobController.AdPlacement.LifeScreen, AdMobController.AdPlacement.BoostScreen, AdMobController.AdPlacement.Rescue })
            Assert.Equal(offered, AdMobController.Instance.IsAdAvailable(placement));
    }

    // A session offers the life video life_ads_per_session times; a new session (the app away longer than five
    // minutes) offers it again.
    [Fact]
    public void TheLifeVideoIsOfferedAsOftenAsTheSessionAllows()
    {
        CloudWorld.ReachedOnAnotherDevice(13);
        Rewards.WaitForVideo();
        AdMobController ads = AdMobController.Instance;
        for (int i = 0; i < FirebaseController.remoteConfig.life_ads_per_session; i++)
        {
            Assert.True(EngineLoop.RunUntil(() => ads.IsAdAvailable(AdMobController.AdPlacement.LifeScreen), 15f));
            Assert.True(ads.ShowRewardedVideo(AdMobController.AdPlacement.LifeScreen));
            EngineLoop.Run(1f);
        }
        EngineLoop.Run(15f);
        Assert.True(GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded());
        Assert.False(ads.IsAdAvailable(AdMobController.AdPlacement.LifeScreen));

        EngineLoop.Pause(true);
        EngineLoop.Run(301f);
        EngineLoop.Pause(false);
        Assert.True(EngineLoop.RunUntil(() => ads.IsAdAvailable(AdMobController.AdPlacement.LifeScreen), 15f));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnInterstitialComesEveryThirdCountedLevelStartAndTheCountStartsAgainWhenItShows()
    {
        CloudWorld.ReachedOnAnotherDevice(5);
        AdMobController_Interstitial interstitial = Singleton<AdMobController_Interstitial>.Instance;
        Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(i => interstitial.isShowInterstitialInLevel()));

        interstitial.RequestInterstitial();
        EngineLoop.Run(1f);
        Assert.False(interstitial.isShowInterstitialInLevel());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
