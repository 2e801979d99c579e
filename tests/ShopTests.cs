using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Amazon;
using Amazon.DynamoDBv2;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The game started for the shop and the store, and the player's taps on the shipped screens.
public static class Shop
{
    public const string Rows = "SilverCoinShop_2/Main-Content/Purchasecontent/Bg-Contain/";

    // The game started for a saved player (an adult: cloud sync on, as the age gate sets it) at a level. The store
    // is connected once InAppDataManager asks for it, 1.5 s after it starts.
    public static void Launch(int lastUnlockedLevel = 1)
    {
        UnityPurchaseManager.m_StoreController = null; // a new app process: not yet connected to the store
        Scene.Launch(before: profile => Unlock(lastUnlockedLevel));
        Assert.True(EngineLoop.RunUntil(() => Singleton<UnityPurchaseManager>.Instance.IsInitialized(), 5f));
    }

    // The player taps the coin button on the map.
    public static void OpenCoinShop()
    {
        Tap("EpisodeScreen/Top-Panel/Panel/coin-button-panel/btn-coin");
        WaitFor("SilverCoinShop_2");
    }

    // A tap on a buy button; then the game runs until the purchase is over.
    public static void Buy(string button, bool paid)
    {
        StandInStore.Paid = paid;
        Tap(button);
        EngineLoop.Run(3f);
        StandInStore.Paid = false;
    }

    // What the store keeps of a purchase made on the player's account (Unity IAP's Google Play
    // receipt); a subscription has its billing period.
    public static string Receipt(string sku, DateTime purchased, string period = null)
    {
        Func<Dictionary<string, object>, string> json = d => JsonSerializer.Serialize(d);
        string developerPayload = json(new Dictionary<string, object> { { "developerPayload", "" }, { "is_free_trial", false }, { "has_introductory_price_trial", false } });
        string purchase = json(new Dictionary<string, object>
        {
            { "orderId", "GPA.1234-5678-9012-34567" }, { "productId", sku }, { "purchaseState", 0 },
            { "purchaseTime", new DateTimeOffset(purchased).ToUnixTimeMilliseconds() },
            { "developerPayload", developerPayload }, { "purchaseToken", "token" }, { "autoRenewing", false },
        });
        Dictionary<string, object> details = new Dictionary<string, object> { { "productId", sku }, { "type", period == null ? "inapp" : "subs" } };
        if (period != null) details["subscriptionPeriod"] = period;
        string payload = json(new Dictionary<string, object> { { "json", purchase }, { "signature", "signature" }, { "skuDetails", json(details) } });
        return json(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", "token" }, { "Payload", payload } });
    }

    public const string Coins3 = "com.lannolin.bubble.pop.coins3";
    public const string Vip = "com.lannolin.bubble.pop.subscription1";
    public const string RemoveAds = "com.lannolin.bubble.pop.removeads";
}

public class ShopTests : GameTest
{
    [Theory]
    [InlineData(true, 110, false)]
    [InlineData(false, 0, true)]
    public void ACoinPackBoughtInTheShopAddsItsCoinsOnlyWhenPaid(bool paid, int coins, bool failed)
    {
        Shop.Launch();
        Shop.OpenCoinShop();
        Transform row = Scene.Canvas.Find(Shop.Rows + "Coin-3");
        Assert.Equal(Shop.Coins3, row.GetComponent<StoreSKU>().sku);
        Assert.Equal("110", row.Find("txt-NoOfCoins").GetComponent<Text>().text);
        Assert.Equal("$9.99", row.Find("btn-BuyCoin/txt-price").GetComponent<Text>().text);

        Shop.Buy(Shop.Rows + "Coin-3/btn-BuyCoin", paid);

        Assert.Equal(coins, UserProfile.CoinBalance);
        Assert.Equal(paid ? 1 : 0, UserProfile.GetTotalInAppCount());
        Assert.Equal("CommonMessage", Top);
        Assert.Equal(failed, UserProfile.instance.purchaseFailed);
        // The message's OK closes the shop under it too after a success, and goes back to it after a failure.
        Assert.Equal(failed, Scene.Canvas.Find("CommonMessage/Main-Content/Img-Error").gameObject.activeSelf);
        Tap("CommonMessage/Main-Content/btn-Ok");
        EngineLoop.Run(2f);
        Assert.Equal(failed ? "SilverCoinShop_2" : "EpisodeScreen", Top);
        Assert.False(UserProfile.instance.purchaseFailed);
    }

    [Fact]
    public void ALivePlayersPaidPurchaseIsCheckedByTheServerWhichDoesNotVerifyItSoNoCoinsAreAdded()
    {
        StartServer();
        // After the privacy answer the IP lookup runs and finds an address outside the office's.
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Shop.Launch();
        Assert.Equal(IpAddressManager.GameUser.Live, Singleton<IpAddressManager>.Instance.gameUserType);
        Shop.OpenCoinShop();

        Shop.Buy(Shop.Rows + "Coin-3/btn-BuyCoin", true);

        Assert.False(Singleton<InAppDataManager>.Instance.isVerifiedInApp);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Equal(0, UserProfile.GetTotalInAppCount());
        Assert.Equal("CommonMessage", Top);
        Assert.True(UserProfile.instance.purchaseFailed);
    }

    // Out of lives, the coins shown open the gold shop, whose packs cost coins: once the cloud has the player's
    // balance, a player short of them is sent on to the coin shop.
    [Fact]
    public void TheShopFromTheOutOfLivesScreenSendsAPlayerShortOfCoinsToTheCoinShop()
    {
        StartServer();
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Rewards.OutOfLives(5);
        Ready();
        Tap("NoLifeLeft/TotalCoin");
        WaitFor("Shop_2");
        Transform pack = Scene.Canvas.Find("Shop_2/Main-Content/Bg-Contain/Gold-2");
        Assert.Equal("50", pack.Find("txt-NoOfCoins").GetComponent<Text>().text);
        Assert.Equal("50", pack.Find("btn-BuyCoin/txt-price").GetComponent<Text>().text);

        Tap("Shop_2/Main-Content/Bg-Contain/Gold-2/btn-BuyCoin");
        WaitFor("SilverCoinShop_2");
        Shop.Buy(Shop.Rows + "Coin-1/btn-BuyCoin", false);

        Assert.Equal("CommonMessage", Top);
        Assert.Equal(0, UserProfile.CoinBalance);
    }

    // The gold shop opened a second time takes a pack's price once, as it does the first time.
    [Fact]
    public void AGoldPackFromTheShopOpenedAgainIsPaidOnce()
    {
        StartServer();
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Rewards.OutOfLives(5);
        UserProfile.AddCoins(100);
        Ready();
        Tap("NoLifeLeft/TotalCoin");
        WaitFor("Shop_2");
        Tap("Shop_2/Main-Content/btn-close");
        WaitFor("NoLifeLeft");
        Tap("NoLifeLeft/TotalCoin");
        WaitFor("Shop_2");

        Tap("Shop_2/Main-Content/Bg-Contain/Gold-2/btn-BuyCoin");
        EngineLoop.Run(3f);

        Assert.Equal(50, UserProfile.GetSpentCoin());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Remove ads from the shop's row or the map's button; its message closes the shop too.
    [Theory]
    [InlineData("SilverCoinShop_2/Main-Content/RemoveAds/btn-BuyCoin")]
    [InlineData("EpisodeScreen/left-side-panel/btn-removeads")]
    public void RemoveAdsBoughtTurnsTheAdsOff(string button)
    {
        Shop.Launch();
        if (button.StartsWith("SilverCoinShop_2"))
        {
            Shop.OpenCoinShop();
            Assert.Equal(Shop.RemoveAds, Scene.Canvas.Find("SilverCoinShop_2/Main-Content/RemoveAds").GetComponent<StoreSKU>().sku);
        }
        bool removed = false;
        Action<bool> onRemoved = ok => removed = ok;
        UserProfile.RemoveAdsSuccess += onRemoved;
        Shop.Buy(button, true);

        Assert.True(removed);
        Assert.Equal(1, PlayerPrefs.GetInt("RemoveAdsPref"));
        Assert.Equal("RemoveAdsSuccess", Top);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Contains(Shop.RemoveAds, StandInStore.Owned.Keys);
        Tap("RemoveAdsSuccess/Main-Content/btn-Ok");
        EngineLoop.Run(2f);
        Assert.Equal("EpisodeScreen", Top);
        Assert.False(Scene.Canvas.Find("EpisodeScreen/left-side-panel/btn-removeads").gameObject.activeSelf);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RestoreAsTheSettingsAskForItRestoresOnlyWhatThePlayerOwns(bool ownsRemoveAds)
    {
        if (ownsRemoveAds) StandInStore.Owned[Shop.RemoveAds] = Shop.Receipt(Shop.RemoveAds, DateTime.UtcNow.AddDays(-3));
        Shop.Launch();

        Tap("EpisodeScreen/right-side-panel-main/right-side-panel/btn-settings-main");
        WaitFor("Setting");
        Tap("EpisodeScreen/right-side-panel-main/Setting/Main-Content/btn-Restore");
        EngineLoop.Run(3f);

        Assert.Equal("CommonMessage1", Top);
        Transform message = Scene.Canvas.Find("CommonMessage1/Main-Content");
        Assert.Equal(ownsRemoveAds, message.Find("img-Header/txt-Title").GetComponent<Text>().text == "Congratulations!");
        Assert.Equal(LocaleManager.Instance.GetTextFromID(ownsRemoveAds ? "txt_restoreSucess" : "txt_noInappToRestore"), message.Find("txt-Bottom").GetComponent<Text>().text);
        Assert.False(GameController.instance.IsRestoreInApp);
        Assert.Equal(ownsRemoveAds ? 1 : 0, PlayerPrefs.GetInt("RemoveAdsPref"));
        Assert.False(Singleton<SubscriptionController>.Instance.isSubscriptionAvailable);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.False(Singleton<InAppDataManager>.Instance.IsFromRestore);
        Ready();
        Tap("CommonMessage1/Main-Content/btn-Ok");
        EngineLoop.Run(1.5f);
        Assert.Equal("EpisodeScreen", Top);
    }

    [Theory]
    [InlineData(9, 0, false)]
    [InlineData(10, 0, true)]
    [InlineData(60, 0, true)]
    [InlineData(61, 0, false)]
    [InlineData(80, 0, false)]
    [InlineData(81, 0, true)]
    [InlineData(120, 0, true)]
    [InlineData(121, 0, false)]
    [InlineData(161, 0, true)]
    [InlineData(201, 0, false)]
    [InlineData(30, 1, false)]
    public void TheStartupOfferIsForPlayersWithoutPurchasesInTheLevelBandsOfItsController(int level, int purchases, bool offered)
    {
        PlayerPrefs.SetInt("TotalInAppCount", purchases);
        Shop.Launch(level);
        StartupOfferController startup = Singleton<StartupOfferController>.Instance;
        EngineLoop.Run(1f);

        Assert.Equal(offered, startup.isStartupOfferAvailable);
        Assert.Equal(offered, startup.doShowOnShopScreen);
    }

    // The starter pack screen shows the coins pack every third showing from the first, else the bundle.
    [Fact]
    public void ClosingTheShopShowsTheStartupOfferAndBuyingItEndsTheOffer()
    {
        Shop.Launch(30);
        StartupOfferController startup = Singleton<StartupOfferController>.Instance;
        EngineLoop.Run(1f);
        EpisodeMap.CloseTheDailyReward();
        Shop.OpenCoinShop();

        Tap("SilverCoinShop_2/Main-Content/btn-close");
        WaitFor("StartupScreen");

        Assert.Equal(1, startup.GetOfferShowCount());
        Assert.False(startup.doShowOnShopScreen);
        Transform coins = Scene.Canvas.Find("StartupScreen/Coins");
        Assert.True(coins.gameObject.activeSelf);
        Assert.False(coins.parent.Find("Bundle").gameObject.activeSelf);
        Assert.Equal("40 Coins", coins.Find("Text").GetComponent<Text>().text);
        Assert.Equal("$1.99", coins.parent.Find("btn-buy/Text").GetComponent<Text>().text);
        Assert.Equal("50%", coins.parent.Find("Sale-Container/Image-sale-tag/Text-offer").GetComponent<Text>().text);

        Shop.Buy("StartupScreen/btn-buy", true);

        Assert.Equal(40, UserProfile.CoinBalance);
        Assert.False(coins.parent.gameObject.activeSelf);
        Assert.Equal("CommonMessage", Top);
        Assert.False(startup.isStartupOfferAvailable);
        startup.CheckforStartupOffer();
        Assert.False(startup.isStartupOfferAvailable);
    }

    // A player whose one purchase was $0.99, made on another device, gets the cloud's dynamic offer 13 at the next
    // start: its countdown (the preview on the map) and then the offer (its popup), each as long as its row says.
    void OfferOnTheNextStart(float seconds, float countdownSeconds)
    {
        StartServer();
        InMemoryTables.Save(RegionEndpoint.USWest2, new DynamicOfferDetails { OfferId = 13, Type = "Both", Sku = "com.lannolin.bubble.pop.spuserofferbundle1,com.lannolin.bubble.pop.spuseroffercoins1", Title = "Small Pack Sale", DynamoDBName = "SmallPackSale", Coins = 25, CoinDiscountValue = 50, BundleCoins = 10, GamePlayRainbow = 1, GamePlaySwap = 1, GamePlayBigBomb = 1, DiscountValue = 50, Hours = seconds / 3600f, CountdownHours = countdownSeconds / 3600f });
        CloudWorld.Launch();
        CloudWorld.Synced();
        UsersProfileData profile = InMemoryTables.Load<UsersProfileData>(RegionEndpoint.USWest2, UserProfile.uniqueId);
        profile.LastUnlockedLevel = 2;
        profile.TotalInAppCount = 1;
        InMemoryTables.Save(RegionEndpoint.USWest2, profile);
        InMemoryTables.Save(RegionEndpoint.USWest2, new UserPurchaseDetails { Order_Id = "GPA.1", Unique_Id = profile.Unique_Id, InAppType = "CoinsPack1", PurchaseDate = DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-dd HH':'mm':'ss") });
        EngineLoop.Quit();
        LaunchScene.Build();
        WaitFor("EpisodeScreen", 10f, ready: false);
        EngineLoop.Run(5f); // the map moves on to level 2
        Ready();
    }

    [Fact]
    public void TheOfferPreviewClosesWhenTheCountdownEndsAndTheOfferPopupWhenTheOfferEnds()
    {
        List<string> shown = new List<string>();
        Action<string> onTimer = shown.Add;
        TimerController.OfferTimerUpdateEvent += onTimer;
        OfferOnTheNextStart(3f, 20f);
        OfferController offers = Singleton<OfferController>.Instance;
        Assert.True(offers.isOfferCountDownStarted);
        Tap("EpisodeScreen/left-side-panel/offer-container");
        WaitFor("PreviousOfferScreen");

        // When the offer starts, the map shows its popup.
        Assert.True(EngineLoop.RunUntil(() => offers.isOfferAvailable, 15f));
        Assert.Null(Scene.Canvas.Find("PreviousOfferScreen"));
        EngineLoop.Step();
        Assert.Equal("OfferScreen", Top);
        Assert.Equal(1, offers.CurrentOfferShowCount);

        Assert.True(EngineLoop.RunUntil(() => !offers.isOfferAvailable, 4f));
        EngineLoop.Step();
        Assert.Equal("EpisodeScreen", Top);
        Assert.Null(Scene.Canvas.Find("OfferScreen"));
        Assert.Contains("00:00:00", shown);
    }

    // The offer popup's OK opens the offer's shop, whose cards sell the offer's discounted packs.
    [Fact]
    public void TheOffersOkOpensTheShopWithItsDiscountedPacks()
    {
        OfferOnTheNextStart(60f, 2f);
        WaitFor("OfferScreen", 5f);
        Tap("OfferScreen/Main-Content/btn-ok");
        WaitFor("SilverCoinShop_2_Offer");

        const string cards = "SilverCoinShop_2_Offer/Main-Content/ShopPanel/Panel/Shop-Content/";
        Assert.Equal("Small Pack Sale", InLevel.Shown("SilverCoinShop_2_Offer/Main-Content/OfferTitle/Text"));
        Assert.Equal("25 Coins", InLevel.Shown(cards + "Content-Coin/Left/Text"));
        Assert.Equal("com.lannolin.bubble.pop.spuseroffercoins1", Scene.Canvas.Find(cards + "Content-Coin/Right/btn-buy").GetComponent<StoreSKU>().sku);
        Assert.Equal("50%", InLevel.Shown(cards + "Content-Coin/Right/btn-buy/Image-offer/Text"));
        Assert.Equal("10", InLevel.Shown(cards + "Content-Bundle/Left/Powers-Content/Layout-1/coins/Text"));
        Assert.Equal("1", InLevel.Shown(cards + "Content-Bundle/Left/Powers-Content/Layout-2/power-7/Text"));
        Assert.Equal("$1.99", InLevel.Shown(cards + "Content-Bundle/Right/btn-buy/Text"));

        Shop.Buy(cards + "Content-Bundle/Right/btn-buy", false);
        Assert.Equal("CommonMessage", Top);
        Assert.True(UserProfile.instance.purchaseFailed);
        Assert.Equal(0, UserProfile.CoinBalance);
    }

    const string Vip = Shop.Vip;

    static bool VipOn
    {
        get
        {
            SubscriptionController vip = Singleton<SubscriptionController>.Instance;
            return vip.isSubscriptionAvailable && vip.isMonthlyOfferSubscriptionAvailable;
        }
    }

    // A live player (the IP lookup finds an address outside the office's, so Firebase starts) whose remote config
    // turns the VIP offers on.
    void LiveWithVipOffers()
    {
        StartServer();
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        FirebaseRemoteConfig.ServerValues["sub_enable"] = "true";
        Shop.Launch();
        Assert.True(EngineLoop.RunUntil(() => Singleton<SubscriptionController>.Instance.doShowBlueSubscription, 10f));
    }

    // The shop shows its VIP panel with the policy note, and closing the shop offers VIP, whose close asks first.
    [Fact]
    public void TheRemoteConfigTurnsTheVipOffersOnInTheShopAndAfterIt()
    {
        LiveWithVipOffers();
        Shop.OpenCoinShop();
        Transform vip = Scene.Canvas.Find("SilverCoinShop_2/SubscriptionShop/Main-Content");
        Assert.True(vip.gameObject.activeInHierarchy);
        Assert.Equal("Get Free Coins", vip.Find("txt-title").GetComponent<Text>().text);
        Tap("SilverCoinShop_2/SubscriptionShop/Main-Content/btn-policy");
        WaitFor("SubscriptionPolicyNote");
        Tap("SubscriptionPolicyNote/Main-Content/btn-close");
        WaitFor("SilverCoinShop_2");

        Tap("SilverCoinShop_2/Main-Content/btn-close");
        WaitFor("SubscriptionBlue1");
        Assert.Equal("50 Coins", Scene.Canvas.Find("SubscriptionBlue1/Main-Content/Center-Content/Bundle-Content1/reward1/Text").GetComponent<Text>().text);
        Tap("SubscriptionBlue1/Main-Content/Top-Panel/btn-close");
        WaitFor("SubscriptionQuit");
        Tap("SubscriptionQuit/Main-Content/btn-sure");
        EngineLoop.Run(1f);

        Assert.Equal("EpisodeScreen", Top);
        Assert.Null(Scene.Canvas.Find("SubscriptionBlue1"));
        Assert.False(VipOn);
    }

    // The offer after the shop follows the player's history: every other time the white one, and once the free
    // trial is taken, the win-back offers of a cheaper subscription in turn.
    [Theory]
    [InlineData("SubscriptionBlue4", Vip, "SubscriptionBlueSpawnCount")]
    [InlineData("SubscriptionRedWinback", "com.lannolin.bubble.pop.subscription3", "isMonthlyOfferFreeTaken")]
    [InlineData("SubscriptionRedWinback1", "com.lannolin.bubble.pop.subscription3", "isMonthlyOfferFreeTaken", "SubscriptionRedWinBackSpawnCount")]
    public void TheVipOfferAfterTheShopFollowsThePlayersHistory(string offer, string sku, params string[] history)
    {
        foreach (string key in history) PlayerPrefs.SetInt(key, 1);
        LiveWithVipOffers();
        Shop.OpenCoinShop();

        Tap("SilverCoinShop_2/Main-Content/btn-close");
        WaitFor(offer);

        Assert.Equal(sku, Scene.Canvas.Find(offer + "/Main-Content/Center-Content/btn-buy").GetComponent<StoreSKU>().sku);
        Transform close = Scene.Canvas.Find(offer + "/Main-Content/Top-Panel/btn-close");
        Assert.True(EngineLoop.RunUntil(() => close.gameObject.activeInHierarchy, 5f)); // the white offer shows its close a few seconds on
        Ready();
        Tap(offer + "/Main-Content/Top-Panel/btn-close");
        WaitFor("SubscriptionQuit");
    }

    [Fact]
    public void APaidSubscriptionTurnsTheVipPerksOnAndTheStoreKeepsThemOnAfterARestart()
    {
        Shop.Launch();
        GameController.instance.SpawnUIScreen("SubscriptionBlue1");
        WaitFor("SubscriptionBlue1");
        const string buy = "SubscriptionBlue1/Main-Content/Center-Content/btn-buy";

        Shop.Buy(buy, false);
        Assert.False(VipOn);
        Assert.Equal("SubscriptionBlue1", Top);

        Ready();
        Shop.Buy(buy, true);

        Assert.True(VipOn);
        Assert.Equal("SubscriptionSuccess1", Top);
        DateTime end = DateTime.Parse(PlayerPrefs.GetString("SubscriptionEndTime"));
        Assert.InRange((end - DateTime.UtcNow).TotalDays, 27, 32);
        Assert.Equal(11, Singleton<InAppDataManager>.Instance.GetSkuDataForKey("com.lannolin.bubble.pop.coins1").purchaserewardsdata[0].rewardvalue);
        // The welcome gift: the screen's coins and an hour of unlimited lives.
        EngineLoop.Run(5f);
        Ready();
        Assert.Equal(50, UserProfile.CoinBalance);
        Assert.True(LifeController.Instance.isInfiniteTimer);
        Tap("SubscriptionSuccess1/Main-Content/btn-great");
        EngineLoop.Run(1f);
        Assert.Equal("EpisodeScreen", Top);

        EngineLoop.Quit();
        Shop.Launch();
        Assert.True(VipOn);
        Assert.Equal(end.ToString(), PlayerPrefs.GetString("SubscriptionEndTime"));
    }

    [Fact]
    public void TheVipPerksEndWhenTheSubscriptionRunsOut()
    {
        // A subscription whose day ends in 30 seconds; this week's gift is taken.
        StandInStore.Owned[Shop.Vip] = Shop.Receipt(Shop.Vip, DateTime.UtcNow.AddDays(-1).AddSeconds(30), "P1D");
        PlayerPrefs.SetString("SubscriptionRewardTime", DateTime.UtcNow.AddDays(3).ToString());
        PlayerPrefs.SetString("SubscriptionRewardUnbiasedTime", DateTime.UtcNow.AddDays(3).ToString());
        Shop.Launch();
        Assert.True(VipOn);
        SkuData coins1 = Singleton<InAppDataManager>.Instance.GetSkuDataForKey("com.lannolin.bubble.pop.coins1");
        Assert.Equal(11, coins1.purchaserewardsdata[0].rewardvalue);

        EngineLoop.Run(20f);
        Assert.True(VipOn);
        // The real clock passes the end (the simulated one runs ahead of it).
        PlayerPrefs.SetString("SubscriptionEndTimeUnBias", DateTime.UtcNow.AddSeconds(-1).ToString());
        EngineLoop.Run(11f);

        Assert.False(VipOn);
        Assert.False(Singleton<SubscriptionController>.Instance.isSubscriptionAvailable);
        Assert.Equal(10, coins1.purchaserewardsdata[0].rewardvalue);
        Assert.True(Singleton<SubscriptionController>.Instance.isNeedToRestore);
    }

    // The map's VIP button opens the gift pack; the weekly gift is three stacks of cards, one card turned in each.
    [Fact]
    public void TheWeeklyGiftCanBeClaimedOnceWhenItsDayComes()
    {
        // A VIP subscriber whose next weekly gift is due in eight seconds.
        StandInStore.Owned[Shop.Vip] = Shop.Receipt(Shop.Vip, DateTime.UtcNow.AddDays(-6), "P1M");
        PlayerPrefs.SetString("SubscriptionRewardTime", DateTime.UtcNow.AddSeconds(8).ToString());
        PlayerPrefs.SetString("SubscriptionRewardUnbiasedTime", DateTime.UtcNow.AddSeconds(8).ToString());
        Shop.Launch();
        Assert.True(VipOn);
        const string vipButton = "EpisodeScreen/right-side-panel-main/right-side-panel/btn-vip";
        const string claim = "EpisodeScreen/right-side-panel-main/VipGiftPack/Main-Content/WeeklyRewards/btn-claim";

        Tap(vipButton);
        Assert.Equal("VipGiftPack", Top);
        Assert.False(Scene.Canvas.Find(claim).gameObject.activeSelf);
        EngineLoop.Run(4f);
        Assert.True(Scene.Canvas.Find(claim).gameObject.activeSelf);
        Assert.Equal("00:00:00", Scene.Canvas.Find("EpisodeScreen/right-side-panel-main/VipGiftPack/Main-Content/WeeklyRewards/Image-timer-bg/txt-timer").GetComponent<Text>().text);

        Tap(claim);
        EngineLoop.Run(2f);
        Assert.Equal("SubscriptionRewardAnim1", Top);
        Assert.Null(Scene.Canvas.Find("EpisodeScreen/right-side-panel-main/VipGiftPack"));
        int[] powers = new[] { 4, 6, 7 }.Select(UserProfile.instance.GetPowerCount).ToArray();
        for (int i = 1; i <= 3; i++)
        {
            Tap("SubscriptionRewardAnim1/Main-Content/CardStack" + i + "/Card2");
            EngineLoop.Run(3f);
        }
        Tap("SubscriptionRewardAnim1/Main-Content/SubscriptionRewardAnim/btn-great");
        EngineLoop.Run(1.5f);

        Assert.Null(Scene.Canvas.Find("SubscriptionRewardAnim1"));
        Assert.Equal(5, UserProfile.CoinBalance);
        Assert.Equal(new[] { powers[0] + 2, powers[1] + 1, powers[2] + 2 }, new[] { 4, 6, 7 }.Select(UserProfile.instance.GetPowerCount));
        Assert.False(Singleton<SubscriptionController>.Instance.isRewardAvailable);
        Assert.InRange(Singleton<SubscriptionRewardTimer>.Instance.RemainingTime, 7 * 86400 - 60, 7 * 86400);

        Ready();
        Tap(vipButton);
        EngineLoop.Run(1f);
        Assert.Equal("VipGiftPack", Top);
        Assert.False(Scene.Canvas.Find(claim).gameObject.activeSelf);
        Tap("EpisodeScreen/right-side-panel-main/VipGiftPack/Main-Content/btn-close");
        EngineLoop.Run(1f);
        Assert.Equal("EpisodeScreen", Top);
    }
}
