using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The reward, out-of-lives and video screens on the episode map, as the game reaches them from the launch
// (EpisodeMap). Their prefabs have no files here: they are registered as templates with the parts their
// scripts find.
public static class Rewards
{
    // Starts the game for a player at the given level and lets the map come up with its popups.
    public static void Launch(int level)
    {
        ScreenTemplate("DailyRewards", DailyRewardsPrefab);
        ScreenTemplate("FreeGiftRewardPopup", FreeGiftPrefab);
        ScreenTemplate("NoLifeLeft", NoLifeLeftPrefab);
        ScreenTemplate("video_gift", root =>
        {
            Part<CanvasGroup>(root, "Image");
            Node(root, "PlusOne/plus_one_collect").gameObject.SetActive(false);
        });
        EpisodeMap.Launch(level);
    }

    // The map with today's daily reward taken and no lives left, once the video ads have loaded; the player
    // presses a level. The map has buttons up to level 12: a player past it has just won level 12 (the
    // level's result unlocks the next) when the map comes up.
    public static NoLifeLeft OutOfLives(int level)
    {
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected();
        Launch(Math.Min(level, EpisodeMap.Buttons));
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

    // "DailyRewards": nine boxes "Box-n", each a wrapper around the box button "Box-n" (closed "Image",
    // opened "box"), and "powerbg" holding one icon per reward kind, named after it, that the opened boxes take.
    public static void DailyRewardsPrefab(Transform root)
    {
        Node(root, "Main-Content/Top-Panel/btn-close");
        Part<DOTweenAnimation>(root, "Main-Content/Bottom-Panel");
        Node(root, "Main-Content/Bottom-Panel/btn-TW-share/container/img-coin");
        Node(root, "Main-Content/Bottom-Panel/btn-FB-share/container/img-coin");
        Node(root, "Main-Content/txt-TapGetReward");
        Part<Animator>(root, "Main-Content/img-strip");
        Node(root, "img-Black");
        Node(root, "Main-Content/Img-Vip").gameObject.SetActive(false);
        Transform boxes = Node(root, "Main-Content/Boxes");
        for (int i = 1; i <= 9; i++)
        {
            Transform box = Node(boxes, "Box-" + i + "/Box-" + i);
            box.gameObject.AddComponent<Button>();
            box.gameObject.AddComponent<Animator>();
            box.gameObject.AddComponent<Canvas>();
            Node(box, "box").gameObject.SetActive(false);
            Node(box, "Image");
            Node(box.parent, "glow").gameObject.SetActive(false);
            Node(box.parent, "shine").gameObject.SetActive(false);
        }
        Transform powerbg = Node(boxes, "powerbg");
        foreach (GameRewardType reward in Enum.GetValues(typeof(GameRewardType)))
        {
            if (reward >= GameRewardType.OnFireFireBall && reward <= GameRewardType.OnFireStripe)
                continue;
            Transform icon = Part<Canvas>(powerbg, reward + "/" + reward).transform;
            icon.parent.gameObject.SetActive(false);
            Part<Canvas>(icon, "img-power");
            Part<Text>(icon, "txt");
        }
        Node(powerbg, "daily_reward_rays").gameObject.SetActive(false);

        DailyRewards daily = root.gameObject.AddComponent<DailyRewards>();
        daily.BoxContainer = boxes;
        daily.handParent = Part<Animator>(root, "Main-Content/hand").gameObject;
        daily.TitleText = Node(root, "Main-Content/title").gameObject;
        daily.ClickButton = Part<Button>(root, "Main-Content/btn-Click");
    }

    // "FreeGiftRewardPopup": the gift, the coins that fly to the coin button, and the panel that shows the
    // coin or the unlocked power ("Power-n" by the milestone's place in the map's list).
    static void FreeGiftPrefab(Transform root)
    {
        Part<DOTweenAnimation>(root, "TotalCoin");
        Node(root, "btn-coins/img-BG/img-Coin");
        Node(root, "img-coin").gameObject.SetActive(false);
        Node(root, "PowerPanel/Coin").gameObject.SetActive(false);
        for (int i = 0; i < 5; i++)
            Node(root, "PowerPanel/Power-" + i).gameObject.SetActive(false);

        FreeGiftRewardPopup popup = root.gameObject.AddComponent<FreeGiftRewardPopup>();
        Set(popup, "btn_coins", root.Find("btn-coins"));
        Set(popup, "img_coin", root.Find("img-coin"));
        Set(popup, "spawnposition_coin", Node(root, "gift"));
        Set(popup, "giftanimator", Part<Animator>(root, "gift"));
        Set(popup, "txt_coins", Part<Text>(root, "TotalCoin/txt"));
        Set(popup, "Titletext", Part<Text>(root, "txt-title"));
        Set(popup, "Desctext", Part<Text>(root, "txt-desc"));
        popup.PowerPanel = root.Find("PowerPanel").gameObject;
    }

    // "NoLifeLeft": the refill, video and ask-friends buttons, the video one hidden until an ad is ready.
    static void NoLifeLeftPrefab(Transform root)
    {
        Transform buttons = Node(root, "Main-Content/Board/Button_Panel");
        buttons.gameObject.AddComponent<VerticalLayoutGroup>();
        Part<Button>(buttons, "btn-videowatch").gameObject.SetActive(false);
        Part<Button>(buttons, "btn-reload");
        Part<Text>(buttons, "btn-reload/CoinBG/txt");
        Part<Button>(buttons, "btn-askfriend");
        Part<DOTweenAnimation>(root, "TotalCoin");

        NoLifeLeft screen = root.gameObject.AddComponent<NoLifeLeft>();
        Set(screen, "txt_timer", Part<Text>(root, "Main-Content/txt-timer"));
        Set(screen, "txt_full", Part<Text>(root, "Main-Content/txt-full"));
    }

    public static Button ButtonAt(Component screen, string name)
    {
        return screen.transform.Find("Main-Content/Board/Button_Panel/" + name).GetComponent<Button>();
    }
}

public class RewardTests : GameTest
{
    [Fact]
    public void TheMapOffersTheDailyRewardOnceADayFromLevelSixAndItGrantsWhatThePickedBoxHolds()
    {
        Rewards.Launch(5);
        Assert.Equal("EpisodeScreen", Top);
        EngineLoop.Quit();

        Rewards.Launch(6);
        Assert.Equal("DailyRewards", Top);
        DailyRewards daily = TopScreen<DailyRewards>();
        daily.OnBoxpressed(daily.BoxContainer.Find("Box-3/Box-3"));
        EngineLoop.Run(5f);

        // The first daily reward of a player without VIP: unlimited lives for 30 minutes.
        Assert.NotNull(daily.BoxContainer.Find("Box-3/Box-3/InfiniteLife"));
        Assert.True(LifeController.Instance.isInfiniteTimer);
        Assert.InRange((LifeController.Instance.refillTimer - DateTime.Now).TotalSeconds, 1790, 1800);
        daily.OnClosePressed(daily.transform.Find("Main-Content/Top-Panel/btn-close"));
        EngineLoop.Run(1f);
        Assert.Equal("EpisodeScreen", Top);
        Assert.Empty(EngineLoop.Exceptions);
        EngineLoop.Quit();

        // Later the same day the map has no daily reward; a day later (the collection's day one back) it has.
        Rewards.Launch(6);
        Assert.Equal("EpisodeScreen", Top);
        PlayerPrefs.SetInt("LastDailyRewardCollectedDay", PlayerPrefs.GetInt("LastDailyRewardCollectedDay") - 1);
        EngineLoop.Quit();
        Rewards.Launch(6);
        Assert.Equal("DailyRewards", Top);
    }

    // A VIP player's pool at level 6 (no powers unlocked yet) holds only the coins: 7 the first time,
    // doubled for VIP.
    [Fact]
    public void AVipPlayerGetsTheDailyRewardTwice()
    {
        Rewards.Launch(6);
        Singleton<SubscriptionController>.Instance.isSubscriptionAvailable = true; // as a subscription sets it
        DailyRewards daily = TopScreen<DailyRewards>();
        int coins = UserProfile.CoinBalance;

        daily.OnBoxpressed(daily.BoxContainer.Find("Box-5/Box-5"));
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
        Rewards.Launch(12);
        DailyRewards daily = TopScreen<DailyRewards>();
        UserProfile profile = UserProfile.instance;
        int coins = UserProfile.CoinBalance;
        int[] powers = Enumerable.Range(1, 10).Select(profile.GetPowerCount).ToArray();

        daily.OnBoxpressed(daily.BoxContainer.Find("Box-1/Box-1"));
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
        Rewards.Launch(4);
        Assert.Equal("FreeGiftRewardPopup", Top);
        FreeGiftRewardPopup popup = TopScreen<FreeGiftRewardPopup>();
        EngineLoop.Run(5f);
        Assert.Equal(20, UserProfile.CoinBalance);
        Assert.True(popup.PowerPanel.transform.Find("Coin").gameObject.activeSelf);

        popup.OnOkPressed(popup.transform);
        EngineLoop.Run(1f);
        Assert.Equal("EpisodeScreen", Top);
        Assert.Empty(EngineLoop.Exceptions);
        EngineLoop.Quit();

        Rewards.Launch(4);
        Assert.Equal("EpisodeScreen", Top);
        Assert.Equal(20, UserProfile.CoinBalance);
    }

    // The milestone levels after 4 (7, 13, 17, 22) each reveal a power once, by their place in the list.
    [Fact]
    public void AMilestoneLevelRevealsItsPowerOnceWithoutCoins()
    {
        Rewards.Launch(7);
        Assert.Equal("FreeGiftRewardPopup", Top);
        FreeGiftRewardPopup popup = TopScreen<FreeGiftRewardPopup>();
        EngineLoop.Run(3f);

        Assert.True(popup.PowerPanel.transform.Find("Power-1").gameObject.activeSelf);
        Assert.False(popup.transform.Find("TotalCoin").gameObject.activeSelf);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Empty(EngineLoop.Exceptions);
        EngineLoop.Quit();

        Rewards.Launch(7);
        Assert.NotEqual("FreeGiftRewardPopup", Top);
    }
}

public class OutOfLivesTests : GameTest
{
    [Theory]
    [InlineData(9, 5, 0, "EpisodeScreen")]
    [InlineData(8, 0, 8, "SilverCoinShop_2")]
    public void RefillingLivesForCoinsFillsThemOrWithTooFewOpensTheShop(int coins, int lives, int coinsLeft, string shown)
    {
        NoLifeLeft screen = Rewards.OutOfLives(5);
        UserProfile.AddCoins(coins);
        Assert.Equal("9", screen.transform.Find("Main-Content/Board/Button_Panel/btn-reload/CoinBG/txt").GetComponent<Text>().text);

        screen.OnReloadForButtonPressed(Rewards.ButtonAt(screen, "btn-reload"));
        EngineLoop.Run(3f);

        Assert.Equal(lives, LifeController.Instance.livesCount);
        Assert.Equal(coinsLeft, UserProfile.CoinBalance);
        Assert.Equal(shown, Top);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AWatchedVideoGrantsOneLife()
    {
        NoLifeLeft screen = Rewards.OutOfLives(14);
        Button video = Rewards.ButtonAt(screen, "btn-videowatch");
        Assert.True(video.gameObject.activeSelf);

        screen.OnWatchAddButton(video);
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
        NoLifeLeft screen = Rewards.OutOfLives(5);
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        screen.OnAskFriendButton(Rewards.ButtonAt(screen, "btn-askfriend"));
        EngineLoop.Run(1f);

        Assert.Equal("FacebookConnection", Top);
        Assert.Equal(connectionError, TopScreen<LoginToFacebook>().ConnectionFail.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
