using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The game started for the shop and the store, and the screens as their scripts find them.
public static class Shop
{
    // The game started for a saved player (an adult: cloud sync on, as the age gate sets it) at a level. The store
    // is connected once InAppDataManager asks for it, 1.5 s after it starts.
    public static void Launch(int lastUnlockedLevel = 1)
    {
        UnityPurchaseManager.m_StoreController = null; // a new app process: not yet connected to the store
        Scene.Launch(before: profile => Unlock(lastUnlockedLevel));
        Assert.True(EngineLoop.RunUntil(() => Singleton<UnityPurchaseManager>.Instance.IsInitialized(), 5f));
    }

    // The coin shop "SilverCoinShop_2": six coin rows (StoreSKU on the row, the buy button inside),
    // the remove-ads row and the VIP panel.
    public static SilverCoinShopScreen2 CoinShop()
    {
        return Scene.Screen<SilverCoinShopScreen2>("SilverCoinShop_2", s =>
        {
            Transform rows = Node(s, "Main-Content/Purchasecontent/Bg-Contain");
            BuyRow(rows, "RemoveAds").GetComponent<StoreSKU>().sku = RemoveAds;
            for (int i = 1; i <= 6; i++)
            {
                Transform row = BuyRow(rows, "Coin-" + i);
                row.GetComponent<StoreSKU>().sku = "com.lannolin.bubble.pop.coins" + i;
                Part<Text>(row, "txt-NoOfCoins");
                Part<Text>(row, "vip/txt-NoOfCoins (1)");
            }
            BuyRow(Node(s, "Main-Content"), "RemoveAds").GetComponent<StoreSKU>().sku = RemoveAds;
            Part<DOTweenAnimation>(s, "Coins");
            Part<Text>(s, "SubscriptionShop/Main-Content/Center-Content/Bundle-Content1/reward1/Text");
            Part<Text>(s, "SubscriptionShop/Main-Content/Center-Content/Bundle-Content1/reward2/Text");
            Part<Text>(s, "txt-subscription");
        }, shop =>
        {
            Transform s = shop.transform;
            shop.lstShopTransforms.AddRange(Enumerable.Range(1, 6).Select(i => s.Find("Main-Content/Purchasecontent/Bg-Contain/Coin-" + i)));
            Set(shop, "SubscriptionShop", s.Find("SubscriptionShop"));
            Set(shop, "subscriptiontxt", s.Find("txt-subscription").GetComponent<Text>());
        });
    }

    static Transform BuyRow(Transform parent, string name)
    {
        Transform row = Node(parent, name);
        row.gameObject.AddComponent<StoreSKU>();
        Part<Animator>(row, "btn-BuyCoin");
        Part<ButtonUIState>(row, "btn-BuyCoin");
        Part<Button>(row, "btn-BuyCoin");
        Part<Text>(row, "btn-BuyCoin/txt-price");
        return row;
    }

    public static SilverCoinShopScreen2 OpenCoinShop()
    {
        SilverCoinShopScreen2 shop = CoinShop();
        GameController.instance.OpenShopScreen();
        EngineLoop.Run(1f);
        Assert.Equal("SilverCoinShop_2", Top);
        return shop;
    }

    // A tap on a row's buy button; then the game runs until the purchase is over.
    public static void Buy(SilverCoinShopScreen2 shop, string row, bool paid)
    {
        Button button = shop.transform.Find(row + "/btn-BuyCoin").GetComponent<Button>();
        StandInStore.Paid = paid;
        shop.OnPurchaseButtonPressed(button);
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
        SilverCoinShopScreen2 shop = Shop.OpenCoinShop();
        Transform row = shop.lstShopTransforms[2];
        Assert.Equal(Shop.Coins3, row.GetComponent<StoreSKU>().sku);
        Assert.Equal("110", row.Find("txt-NoOfCoins").GetComponent<Text>().text);
        Assert.Equal("$9.99", row.Find("btn-BuyCoin/txt-price").GetComponent<Text>().text);

        Shop.Buy(shop, "Main-Content/Purchasecontent/Bg-Contain/Coin-3", paid);

        Assert.Equal(coins, UserProfile.CoinBalance);
        Assert.Equal(paid ? 1 : 0, UserProfile.GetTotalInAppCount());
        Assert.Equal("CommonMessage", Top);
        Assert.Equal(failed, UserProfile.instance.purchaseFailed);
    }

    [Fact]
    public void ALivePlayersPaidPurchaseIsCheckedByTheServerWhichDoesNotVerifyItSoNoCoinsAreAdded()
    {
        StartServer();
        // After the privacy answer the IP lookup runs and finds an address outside the office's.
        PlayerPrefs.SetInt("GetIpAddress", 1);
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Shop.Launch();
        Assert.Equal(IpAddressManager.GameUser.Live, Singleton<IpAddressManager>.Instance.gameUserType);
        SilverCoinShopScreen2 shop = Shop.OpenCoinShop();

        Shop.Buy(shop, "Main-Content/Purchasecontent/Bg-Contain/Coin-3", true);

        Assert.False(Singleton<InAppDataManager>.Instance.isVerifiedInApp);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Equal(0, UserProfile.GetTotalInAppCount());
        Assert.Equal("CommonMessage", Top);
        Assert.True(UserProfile.instance.purchaseFailed);
    }

    [Fact]
    public void RemoveAdsBoughtInTheShopTurnsTheAdsOff()
    {
        Shop.Launch();
        SilverCoinShopScreen2 shop = Shop.OpenCoinShop();
        Transform row = shop.transform.Find("Main-Content/RemoveAds");
        Assert.True(row.gameObject.activeSelf);
        Assert.Equal(Shop.RemoveAds, row.GetComponent<StoreSKU>().sku);
        bool removed = false;
        Action<bool> onRemoved = ok => removed = ok;
        UserProfile.RemoveAdsSuccess += onRemoved;
        Shop.Buy(shop, "Main-Content/RemoveAds", true);

        Assert.True(removed);
        Assert.Equal(1, PlayerPrefs.GetInt("RemoveAdsPref"));
        Assert.Equal("RemoveAdsSuccess", Top);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Contains(Shop.RemoveAds, StandInStore.Owned.Keys);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void RestoreAsTheSettingsAskForItRestoresOnlyWhatThePlayerOwns(bool ownsRemoveAds)
    {
        if (ownsRemoveAds) StandInStore.Owned[Shop.RemoveAds] = Shop.Receipt(Shop.RemoveAds, DateTime.UtcNow.AddDays(-3));
        Shop.Launch();
        Text title = null, message = null;
        Scene.Screen<CommonMessage1>("CommonMessage1", s =>
        {
            title = Part<Text>(s, "Main-Content/img-Header/txt-Title");
            message = Part<Text>(s, "Main-Content/txt-Bottom");
        });

        Singleton<UnityPurchaseManager>.Instance.RestorePurchases(true);
        EngineLoop.Run(3f);

        Assert.Equal("CommonMessage1", Top);
        Assert.Equal(ownsRemoveAds, title.text == "Congratulations!");
        Assert.Equal(LocaleManager.Instance.GetTextFromID(ownsRemoveAds ? "txt_restoreSucess" : "txt_noInappToRestore"), message.text);
        Assert.False(GameController.instance.IsRestoreInApp);
        Assert.Equal(ownsRemoveAds ? 1 : 0, PlayerPrefs.GetInt("RemoveAdsPref"));
        Assert.False(Singleton<SubscriptionController>.Instance.isSubscriptionAvailable);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.False(Singleton<InAppDataManager>.Instance.IsFromRestore);
        TopScreen<CommonMessage1>().OnOkButtonPressed(null);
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

    // The startup offer as the starter pack screen shows it: the coins pack (every third showing
    // from the first) or the bundle.
    static StartupScreen StarterPackScreen()
    {
        return Scene.Screen<StartupScreen>("StartupScreen", s =>
        {
            foreach (string pack in new[] { "Coins", "Bundle" })
            {
                Transform content = Node(s, pack + "/Content");
                content.gameObject.SetActive(false);
                Part<Text>(content, "Text");
                Part<StoreSKU>(content.parent, "btn-buy").sku = "com.lannolin.bubble.pop.startoffer" + (pack == "Coins" ? "coins1" : "bundle1");
                Part<Text>(content.parent, "btn-buy/Text");
                Inactive(content.parent.Find("btn-buy"), "previous-discount");
                Part<Text>(content.parent, "Sale-Container/Image-sale-tag/Text-offer");
            }
        }, screen =>
        {
            screen.CoinsContent = screen.transform.Find("Coins/Content");
            screen.BundleContent = screen.transform.Find("Bundle/Content");
        });
    }

    [Fact]
    public void ClosingTheShopShowsTheStartupOfferAndBuyingItEndsTheOffer()
    {
        Shop.Launch(30);
        StartupOfferController startup = Singleton<StartupOfferController>.Instance;
        EngineLoop.Run(1f);
        StartupScreen starter = StarterPackScreen();
        SilverCoinShopScreen2 shop = Shop.OpenCoinShop();

        shop.OnCloseButtonPressed(Part<Button>(shop.transform, "btn-close"));
        EngineLoop.Run(2f);

        Assert.Equal("StartupScreen", Top);
        Assert.Equal(1, startup.GetOfferShowCount());
        Assert.False(startup.doShowOnShopScreen);
        Transform buy = starter.transform.Find("Coins/btn-buy");
        Assert.Equal("40 Coins", starter.CoinsContent.Find("Text").GetComponent<Text>().text);
        Assert.Equal("$1.99", buy.Find("Text").GetComponent<Text>().text);
        Assert.Equal("50%", starter.transform.Find("Coins/Sale-Container/Image-sale-tag/Text-offer").GetComponent<Text>().text);

        StandInStore.Paid = true;
        starter.OnBuyButtonPressed(buy);
        EngineLoop.Run(3f);
        StandInStore.Paid = false;

        Assert.Equal(40, UserProfile.CoinBalance);
        Assert.False(starter.gameObject.activeSelf);
        Assert.Equal("CommonMessage", Top);
        Assert.False(startup.isStartupOfferAvailable);
        startup.CheckforStartupOffer();
        Assert.False(startup.isStartupOfferAvailable);
    }

    [Fact]
    public void TheOfferPreviewClosesWhenTheCountdownEndsAndTheOfferPopupWhenTheOfferEnds()
    {
        Shop.Launch();
        OfferController offers = Singleton<OfferController>.Instance;
        Assert.NotNull(Singleton<DataBaseManager>.Instance);
        List<string> shown = new List<string>();
        Action<string> onTimer = shown.Add;
        TimerController.OfferTimerUpdateEvent += onTimer;
        // The countdown as DataBaseManager starts it: three seconds to an offer of two.
        offers.OfferStartDate = DateTime.Now.ToString();
        offers.OfferHours = 2f / 3600f;
        TimerController countdown = new GameObject("OfferTimerController").AddComponent<TimerController>();
        countdown.OfferRemainingTime = 3;
        countdown.StartTimer();
        Scene.Screen<PreviousOfferScreen>("PreviousOfferScreen");
        OfferScreen popup = Scene.Screen<OfferScreen>("OfferScreen");
        offers.CallOfferCountDownStartedEvent();
        EngineLoop.Run(1.5f);
        Assert.Equal("PreviousOfferScreen", Top);

        // When the offer starts, the map shows its popup.
        Assert.True(EngineLoop.RunUntil(() => offers.isOfferAvailable, 3f));
        EngineLoop.Step();
        Assert.Equal("OfferScreen", Top);
        Assert.Equal(1, offers.CurrentOfferShowCount);

        Assert.True(EngineLoop.RunUntil(() => !offers.isOfferAvailable, 4f));
        EngineLoop.Step();
        Assert.Equal("EpisodeScreen", Top);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Contains("00:00:00", shown);
    }

    // A VIP offer screen with its buy button.
    static SubscriptionFreeScreen VipOffer(string name)
    {
        return Scene.Screen<SubscriptionFreeScreen>(name, s =>
        {
            Part<Text>(s, "Main-Content/txt-subscription");
            Part<StoreSKU>(s, "Main-Content/Center-Content/btn-buy").sku = Shop.Vip;
            Part<Text>(s, "Main-Content/Center-Content/btn-buy/Text");
        }, screen =>
        {
            Set(screen, "IsBlueScreen", true);
            Set(screen, "subscriptiontxt", screen.transform.Find("Main-Content/txt-subscription").GetComponent<Text>());
        });
    }

    static bool VipOn
    {
        get
        {
            SubscriptionController vip = Singleton<SubscriptionController>.Instance;
            return vip.isSubscriptionAvailable && vip.isMonthlyOfferSubscriptionAvailable;
        }
    }

    [Fact]
    public void APaidSubscriptionTurnsTheVipPerksOnAndTheStoreKeepsThemOnAfterARestart()
    {
        Shop.Launch();
        SubscriptionFreeScreen offer = VipOffer("SubscriptionBlue1");
        GameController.instance.SpawnUIScreen("SubscriptionBlue1");
        EngineLoop.Run(1f);
        Transform buy = offer.transform.Find("Main-Content/Center-Content/btn-buy");

        offer.OnBuyButtonPressed(buy);
        EngineLoop.Run(3f);
        Assert.False(VipOn);
        Assert.Equal("SubscriptionBlue1", Top);

        StandInStore.Paid = true;
        offer.OnBuyButtonPressed(buy);
        EngineLoop.Run(3f);
        StandInStore.Paid = false;

        Assert.True(VipOn);
        Assert.Equal("SubscriptionSuccess1", Top);
        DateTime end = DateTime.Parse(PlayerPrefs.GetString("SubscriptionEndTime"));
        Assert.InRange((end - DateTime.UtcNow).TotalDays, 27, 32);
        Assert.Equal(11, Singleton<InAppDataManager>.Instance.GetSkuDataForKey("com.lannolin.bubble.pop.coins1").purchaserewardsdata[0].rewardvalue);

        EngineLoop.Quit();
        Shop.Launch();
        Assert.True(VipOn);
        Assert.Equal(end.ToString(), PlayerPrefs.GetString("SubscriptionEndTime"));
    }

    [Fact]
    public void TheVipPerksEndWhenTheSubscriptionRunsOut()
    {
        // A subscription whose day ends in 30 seconds.
        StandInStore.Owned[Shop.Vip] = Shop.Receipt(Shop.Vip, DateTime.UtcNow.AddDays(-1).AddSeconds(30), "P1D");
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

    // The side panel of the episode map with its VIP button.
    static RightSide_Panel SidePanel()
    {
        Transform panel = Inactive(Scene.Canvas, "RightSidePanel");
        panel.gameObject.AddComponent<DOTweenAnimation>();
        foreach (string button in new[] { "btn-vip", "btn-inbox", "btn-map-list", "btn-settings-main" })
        {
            Part<Button>(panel, "right-side-panel/" + button);
            Node(panel, "right-side-panel/" + button + "/img-arrow");
        }
        Part<Image>(panel, "right-side-panel");
        RightSide_Panel side = panel.gameObject.AddComponent<RightSide_Panel>();
        side.go_Background = Node(panel, "Background").gameObject;
        panel.gameObject.SetActive(true);
        return side;
    }

    // The VIP gift pack that the side panel opens.
    static VIPGiftPack GiftPack()
    {
        return Scene.Screen<VIPGiftPack>("VipGiftPack", s =>
        {
            foreach (string part in new[] { "Giftpack_1/VipFeature", "Giftpack_1/VipFeature1", "Giftpack_2/VipFeature", "Giftpack_2/VipFeature1" })
                Node(s, "Main-Content/" + part);
            Part<Button>(s, "Main-Content/WeeklyRewards/btn-claim").gameObject.SetActive(false);
            Part<Text>(s, "Main-Content/WeeklyRewards/Image-timer-bg/txt-timer");
            Part<Text>(s, "Main-Content/Giftpack_1/RescueReward/txt-timer");
            Part<Image>(s, "Main-Content/Giftpack_1/checkmark");
            Part<Text>(s, "Main-Content/Giftpack_1/txt-coin");
            Part<Text>(s, "Main-Content/Giftpack_1/txt-power");
        }, pack =>
        {
            Transform t = pack.transform.Find("Main-Content");
            pack.txtTimer = t.Find("WeeklyRewards/Image-timer-bg/txt-timer").GetComponent<Text>();
            pack.RescueRewardTimer = t.Find("Giftpack_1/RescueReward/txt-timer").GetComponent<Text>();
            Set(pack, "img_checkMark", t.Find("Giftpack_1/checkmark").GetComponent<Image>());
            Set(pack, "txtCoin", t.Find("Giftpack_1/txt-coin").GetComponent<Text>());
            Set(pack, "TxtPower", t.Find("Giftpack_1/txt-power").GetComponent<Text>());
        });
    }

    // The weekly gift: three stacks of cards, one card turned in each.
    static SubscriptionRewardAnim GiftCards()
    {
        return Scene.Screen<SubscriptionRewardAnim>("SubscriptionRewardAnim1", s =>
        {
            for (int i = 1; i <= 3; i++)
            {
                Transform stack = Part<Animator>(s, "Main-Content/CardStack" + i).transform;
                foreach (string part in new[] { "reward_img", "reward_img2/reward_1", "reward_img2/reward_2" })
                {
                    Part<Image>(stack, "Card2/Image-inner/" + part);
                    Part<Text>(stack, "Card2/Image-inner/" + part + "/txt_header (1)");
                }
            }
            Node(s, "Main-Content/CardStack1/Image-2/handParent");
            Inactive(Node(s, "Main-Content/SubscriptionRewardAnim"), "btn-great");
        }, anim =>
        {
            anim.cardStack1 = anim.transform.Find("Main-Content/CardStack1");
            anim.cardStack2 = anim.transform.Find("Main-Content/CardStack2");
            anim.cardStack3 = anim.transform.Find("Main-Content/CardStack3");
        });
    }

    [Fact]
    public void TheWeeklyGiftCanBeClaimedOnceWhenItsDayComes()
    {
        // A VIP subscriber whose next weekly gift is due in eight seconds.
        StandInStore.Owned[Shop.Vip] = Shop.Receipt(Shop.Vip, DateTime.UtcNow.AddDays(-6), "P1M");
        PlayerPrefs.SetString("SubscriptionRewardTime", DateTime.UtcNow.AddSeconds(8).ToString());
        PlayerPrefs.SetString("SubscriptionRewardUnbiasedTime", DateTime.UtcNow.AddSeconds(8).ToString());
        Shop.Launch();
        Assert.True(VipOn);
        RightSide_Panel side = SidePanel();
        Button vipButton = side.transform.Find("right-side-panel/btn-vip").GetComponent<Button>();
        Assert.True(vipButton.gameObject.activeSelf);

        VIPGiftPack pack = GiftPack();
        side.SetPanelActive(vipButton);
        EngineLoop.Step();
        Assert.Equal("VipGiftPack", Top);
        Transform claim = pack.transform.Find("Main-Content/WeeklyRewards/btn-claim");
        Assert.False(claim.gameObject.activeSelf);

        EngineLoop.Run(4f);
        Assert.True(claim.gameObject.activeSelf);
        Assert.Equal("00:00:00", pack.txtTimer.text);

        SubscriptionRewardAnim cards = GiftCards();
        pack.OnClaimButtonPressed(claim);
        EngineLoop.Run(2f);
        Assert.Equal("SubscriptionRewardAnim1", Top);
        Assert.True(pack == null);
        int[] powers = new[] { 4, 6, 7 }.Select(UserProfile.instance.GetPowerCount).ToArray();
        foreach (Transform stack in new[] { cards.cardStack1, cards.cardStack2, cards.cardStack3 })
        {
            cards.onCardClick(stack.Find("Card2"));
            EngineLoop.Run(3f);
        }
        Transform great = cards.transform.Find("Main-Content/SubscriptionRewardAnim/btn-great");
        Assert.True(great.gameObject.activeSelf);
        cards.OnGreatButtonPressed(great);
        EngineLoop.Run(1.5f);

        Assert.False(cards.gameObject.activeSelf);
        Assert.Equal(5, UserProfile.CoinBalance);
        Assert.Equal(new[] { powers[0] + 2, powers[1] + 1, powers[2] + 2 }, new[] { 4, 6, 7 }.Select(UserProfile.instance.GetPowerCount));
        Assert.False(Singleton<SubscriptionController>.Instance.isRewardAvailable);
        Assert.InRange(Singleton<SubscriptionRewardTimer>.Instance.RemainingTime, 7 * 86400 - 60, 7 * 86400);

        pack = GiftPack();
        side.SetPanelActive(vipButton);
        EngineLoop.Run(1f);
        Assert.Equal("VipGiftPack", Top);
        Assert.False(pack.transform.Find("Main-Content/WeeklyRewards/btn-claim").gameObject.activeSelf);
    }
}
