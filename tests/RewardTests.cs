using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The reward, out-of-lives and video screens on the episode map, as the game reaches them from the launch
// (EpisodeMap), from their shipped prefabs; the player taps their controls.
public static class Rewards
{
    // The map with today's daily reward taken and no lives left, once the video ads have loaded; the player
    // presses a level. The map has buttons up to level 12: a player past it has just won level 12 (the
    // level's result unlocks the next) when the map comes up.
    public static NoLifeLeft OutOfLives(int level)
    {
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected();
        EpisodeMap.Launch(Math.Min(level, EpisodeMap.Buttons));
        Unlock(level);
        LifeController.Instance.ReduceLife(LifeController.Instance.livesCount);
        WaitForVideo();
        EpisodeMap.Press(Math.Min(level, EpisodeMap.Buttons));
        Assert.Equal("NoLifeLeft", Top);
        return TopScreen<NoLifeLeft>();
    }

    // The ad controllers ask for their first video 5 s after the start (AdMobController.Init).
    public static void WaitForVideo()
    {
        EngineLoop.Run(6f);
        Assert.True(GoogleMobileAds.Api.RewardBasedVideoAd.Instance.IsLoaded());
    }

    public const string Buttons = "NoLifeLeft/Main-Content/Board/Button_Panel/";
}

public class RewardTests : GameTest
{
    [Fact]
    public void TheMapOffersTheDailyRewardOnceADayFromLevelSixAndItGrantsWhatThePickedBoxHolds()
    {
        EpisodeMap.Launch(5);
        Assert.Equal("EpisodeScreen", Top);
        EngineLoop.Quit();

        EpisodeMap.Launch(6);
        Assert.Equal("DailyRewards", Top);
        DailyRewards daily = TopScreen<DailyRewards>();
        Tap("DailyRewards/Main-Content/Boxes/Box-3/Box-3");
        EngineLoop.Run(5f);

        // The first daily reward of a player without VIP: unlimited lives for 30 minutes.
        Assert.NotNull(daily.BoxContainer.Find("Box-3/Box-3/InfiniteLife"));
        Assert.True(LifeController.Instance.isInfiniteTimer);
        Assert.InRange((LifeController.Instance.refillTimer - DateTime.Now).TotalSeconds, 1790, 1800);
        Tap("DailyRewards/Main-Content/Top-Panel/btn-close");
        EngineLoop.Run(1f);
        Assert.Equal("EpisodeScreen", Top);
        Assert.Empty(EngineLoop.Exceptions);
        EngineLoop.Quit();

        // Later the same day the map has no daily reward; a day later (the collection's day one back) it has.
        EpisodeMap.Launch(6);
        Assert.Equal("EpisodeScreen", Top);
        PlayerPrefs.SetInt("LastDailyRewardCollectedDay", PlayerPrefs.GetInt("LastDailyRewardCollectedDay") - 1);
        EngineLoop.Quit();
        EpisodeMap.Launch(6);
        Assert.Equal("DailyRewards", Top);
    }

    // A VIP player's pool at level 6 (no powers unlocked yet) holds only the coins: 7 the first time,
    // doubled for VIP.
    [Fact]
    public void AVipPlayerGetsTheDailyRewardTwice()
    {
        // A VIP subscriber who has taken this week's gift.
        StandInStore.Owned[Shop.Vip] = Shop.Receipt(Shop.Vip, DateTime.UtcNow.AddDays(-3), "P1M");
        PlayerPrefs.SetString("SubscriptionRewardTime", DateTime.UtcNow.AddDays(4).ToString());
        PlayerPrefs.SetString("SubscriptionRewardUnbiasedTime", DateTime.UtcNow.AddDays(4).ToString());
        EpisodeMap.Launch(6);
        Assert.True(Singleton<SubscriptionController>.Instance.isSubscriptionAvailable);
        DailyRewards daily = TopScreen<DailyRewards>();
        int coins = UserProfile.CoinBalance;

        Tap("DailyRewards/Main-Content/Boxes/Box-5/Box-5");
        EngineLoop.Run(5f);

        Assert.NotNull(daily.BoxContainer.Find("Box-5/Box-5/Coin"));
        Assert.Equal(coins + 14, UserProfile.CoinBalance);
        Assert.False(LifeController.Instance.isInfiniteTimer);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // After the first daily reward the pool holds unlimited lives, the coins and the powers the player's
    // level has unlocked. The pick is random, so the test reads which reward the picked box took and checks
    // that this one, and only this one, was granted; the other boxes show one reward each.
    [Fact]
    public void LaterDailyRewardsGrantTheUnlockedPowerCoinsOrLivesThatThePickedBoxHolds()
    {
        PlayerPrefs.SetInt("LastDailyRewardCollectedDay", 700000); // collected on some earlier day
        EpisodeMap.Launch(12);
        DailyRewards daily = TopScreen<DailyRewards>();
        UserProfile profile = UserProfile.instance;
        int coins = UserProfile.CoinBalance;
        int[] powers = Enumerable.Range(1, 10).Select(profile.GetPowerCount).ToArray();

        Tap("DailyRewards/Main-Content/Boxes/Box-1/Box-1");
        EngineLoop.Run(5f);

        // Level 12 has unlocked the rainbow (power 4), the pumper (8) and the rolling pin (10).
        var pool = new Dictionary<string, int> { { "InfiniteLife", 0 }, { "Coin", 0 }, { "GamePlayRainbow", 4 }, { "OnfirePowerPumper", 8 }, { "BossRollingPin", 10 } };
        string picked = pool.Keys.Single(r => daily.BoxContainer.Find("Box-1/Box-1/" + r) != null);
        Assert.Equal(coins + (picked == "Coin" ? 7 : 0), UserProfile.CoinBalance);
        Assert.Equal(picked == "InfiniteLife", LifeController.Instance.isInfiniteTimer);
        Assert.Equal(powers.Select((count, i) => i + 1 == pool[picked] ? count + 1 : count), Enumerable.Range(1, 10).Select(profile.GetPowerCount));
        for (int i = 2; i <= 9; i++)
            Assert.Single(daily.BoxContainer.Find("Box-" + i + "/Box-" + i).Cast<Transform>(), icon => Enum.IsDefined(typeof(GameRewardType), icon.name));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheFreeCoinsOfLevelFourAreGrantedOnce()
    {
        EpisodeMap.Launch(4);
        Assert.Equal("FreeGiftRewardPopup", Top);
        FreeGiftRewardPopup popup = TopScreen<FreeGiftRewardPopup>();
        EngineLoop.Run(5f);
        Assert.Equal(20, UserProfile.CoinBalance);
        Assert.Equal("20", InLevel.Shown("EpisodeScreen/Top-Panel/Panel/coin-button-panel/btn-coin/Text-coins"));
        Assert.True(popup.PowerPanel.transform.Find("Coin").gameObject.activeSelf);

        Tap("FreeGiftRewardPopup/btn-ok");
        EngineLoop.Run(1f);
        Assert.Equal("EpisodeScreen", Top);
        Assert.Empty(EngineLoop.Exceptions);
        EngineLoop.Quit();

        EpisodeMap.Launch(4);
        Assert.Equal("EpisodeScreen", Top);
        Assert.Equal(20, UserProfile.CoinBalance);
    }

    // The milestone levels after 4 (7, 13, 17, 22) each reveal a power once, by their place in the list.
    [Fact]
    public void AMilestoneLevelRevealsItsPowerOnceWithoutCoins()
    {
        EpisodeMap.Launch(7);
        Assert.Equal("FreeGiftRewardPopup", Top);
        FreeGiftRewardPopup popup = TopScreen<FreeGiftRewardPopup>();
        EngineLoop.Run(3f);

        Assert.True(popup.PowerPanel.transform.Find("Power-1").gameObject.activeSelf);
        Assert.False(popup.transform.Find("TotalCoin").gameObject.activeSelf);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Empty(EngineLoop.Exceptions);
        EngineLoop.Quit();

        EpisodeMap.Launch(7);
        Assert.NotEqual("FreeGiftRewardPopup", Top);
    }
}

public class OutOfLivesTests : GameTest
{
    [Theory]
    [InlineData(9, 5, 0, "EpisodeScreen")]
    [InlineData(8, 0, 8, "SilverCoinShop_2")]
    public void RefillingLivesForCoinsFillsThemOrWithTooFewOpensTheShopWhichGoesBack(int coins, int lives, int coinsLeft, string shown)
    {
        NoLifeLeft screen = Rewards.OutOfLives(5);
        UserProfile.AddCoins(coins);
        Assert.Equal("9", screen.transform.Find("Main-Content/Board/Button_Panel/btn-reload/CoinBG/txt").GetComponent<Text>().text);
        EngineLoop.Run(0.5f); // a purchase's coins show once their animation has played
        Assert.Equal(coins.ToString(), InLevel.Shown("NoLifeLeft/TotalCoin/Text"));

        Tap(Rewards.Buttons + "btn-reload");
        EngineLoop.Run(3f);

        Assert.Equal(lives, LifeController.Instance.livesCount);
        Assert.Equal(coinsLeft, UserProfile.CoinBalance);
        Assert.Equal(coinsLeft.ToString(), InLevel.Shown("EpisodeScreen/Top-Panel/Panel/coin-button-panel/btn-coin/Text-coins"));
        Assert.Equal(lives.ToString(), InLevel.Shown("EpisodeScreen/Top-Panel/Panel/life-button-panel/btn-life/Image-heart/Text-LivesCount"));
        Assert.Equal(shown, Top);
        Assert.Empty(EngineLoop.Exceptions);
        if (shown != "SilverCoinShop_2") return;
        Ready();
        Tap("SilverCoinShop_2/Main-Content/btn-close"); // the shop closed without a purchase goes back
        WaitFor("NoLifeLeft");
    }

    [Fact]
    public void AWatchedVideoGrantsOneLife()
    {
        Rewards.OutOfLives(14);
        Tap(Rewards.Buttons + "btn-videowatch");
        EngineLoop.Run(5f);

        Assert.Equal(1, LifeController.Instance.livesCount);
        Assert.Equal(1, AdMobController.Instance.GetTotalAdsShown());
        Assert.Equal("EpisodeScreen", Top);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void AskingFriendsForLivesWithoutFacebookOpensTheConnectScreen(bool online, bool connectionError)
    {
        Rewards.OutOfLives(5);
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        Tap(Rewards.Buttons + "btn-askfriend");
        EngineLoop.Run(1f);

        Assert.Equal("FacebookConnection", Top);
        Assert.Equal(connectionError, TopScreen<LoginToFacebook>().ConnectionFail.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The map's life button opens the screen for the lives left: none when full, more lives (the under-13
    // one without friends) when some are left; a child with none left and no video gets the refill-only screen.
    [Theory]
    [InlineData(0, 17, "EpisodeScreen")]
    [InlineData(3, 17, "GetMoreLives")]
    [InlineData(3, 10, "GetMoreLives-Age")]
    [InlineData(5, 10, "NoLifeLeft-Age")]
    public void TheMapsLifeButtonOpensTheScreenForTheLivesLeft(int spent, int age, string shown)
    {
        Launch(age, profile => Unlock(5));
        LifeController.Instance.ReduceLife(spent);
        Tap("EpisodeScreen/Top-Panel/Panel/life-button-panel/btn-life");
        EngineLoop.Run(1f);

        Assert.Equal(shown, Top);
        Assert.Equal(spent == 0, Scene.Canvas.Find("EpisodeScreen/Top-Panel/LivesFull").gameObject.activeSelf);
        if (shown.StartsWith("GetMoreLives"))
            Assert.Equal("2", Scene.Canvas.Find(shown + "/Main-Content/txt-lives").GetComponent<Text>().text);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
