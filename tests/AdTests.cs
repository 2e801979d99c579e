using System.Linq;
using UnityEngine;
using Xunit;

// Rewarded video ads and the interstitial, on the map the game comes to (EpisodeMap.Launch in EpisodeTests.cs).
public class AdTests : GameTest
{
    // The remote-config default video_ads_cap_level is 12 (a fetch brings no values): videos are served
    // only past it, for lives as for boosters and the rescue.
    [Theory]
    [InlineData(12, false)]
    [InlineData(13, true)]
    public void RewardedVideosStayOffUpToTheRemoteConfigLevelCap(int level, bool offered)
    {
        EpisodeMap.Launch(12);
        Scene.Unlock(level);
        Rewards.WaitForVideo();
        Assert.Equal(12, FirebaseController.remoteConfig.video_ads_cap_level);

        foreach (AdMobController.AdPlacement placement in new[] { AdMobController.AdPlacement.LifeScreen, AdMobController.AdPlacement.BoostScreen, AdMobController.AdPlacement.Rescue })
            Assert.Equal(offered, AdMobController.Instance.IsAdAvailable(placement));
    }

    [Fact]
    public void TheLifeVideoIsOfferedAsOftenAsTheSessionAllows()
    {
        EpisodeMap.Launch(12);
        Scene.Unlock(13);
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

        ads.ResetAdsSessionCount();
        Assert.True(ads.IsAdAvailable(AdMobController.AdPlacement.LifeScreen));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AnInterstitialComesEveryThirdCountedLevelStartAndTheCountStartsAgainWhenItShows()
    {
        EpisodeMap.Launch(5);
        AdMobController_Interstitial interstitial = Singleton<AdMobController_Interstitial>.Instance;
        Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(i => interstitial.isShowInterstitialInLevel()));

        interstitial.RequestInterstitial();
        EngineLoop.Run(1f);
        Assert.False(interstitial.isShowInterstitialInLevel());
        Assert.Empty(EngineLoop.Exceptions);
    }
}
