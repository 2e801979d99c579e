using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Assets.SimpleAndroidNotifications;
using DG.Tweening;
using Firebase.Analytics;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The services around the game: the age gate, remote config and keys, analytics, notifications, rate us,
// feedback, the update prompt, the messages and cross-promotion. The game starts from the launch scene's
// objects (host/LaunchScene); the screens of this area have no prefabs here and are registered as templates
// with the parts their scripts use. The stand-in server, where a test starts it, answers the IP lookup with an
// address that is not an office one: the player is Live.
public class ServicesTests : GameTest
{
    // The cloud tables of the player's type: Live players' in us-west-2, the others' in ap-northeast-2.
    static InMemoryTable Table(string name)
    {
        bool live = IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live;
        return InMemoryTables.Table(live ? RegionEndpoint.USWest2 : RegionEndpoint.APNortheast2, name);
    }

    // A player who answered the age question on an earlier run starts the game and reaches the episode map.
    static void Launch(int age = 17)
    {
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Scene.Launch(age);
        EngineLoop.Run(0.5f);
    }

    // The player presses a button of the top screen once input is open, and the frames run on.
    static void Press(Action press, float seconds = 1.5f)
    {
        Ready();
        press();
        EngineLoop.Run(seconds);
    }

    // ---- Age and privacy gate ----

    // The first run asks the age once. The answer opens the cloud at once; Firebase starts from the next start on
    // (at the answer the player's type is not known yet: the IP lookup waits for the privacy answer).
    [Theory]
    [InlineData(17, true)]
    [InlineData(12, false)]
    public void TheAgeGivenOnTheFirstRunTurnsFirebaseAndTheCloudOnOrOff(int age, bool on)
    {
        StartServer();
        Constants.AWSSync = Constants.isAgeAbove13 = !on;
        LaunchScene.Build();
        WaitFor("PolicyPopupNew");
        Play("type PolicyPopupNew/Main-Content/input-age " + age, "tap PolicyPopupNew/Main-Content/btn-ok");
        Assert.True(EngineLoop.RunUntil(() => Top == "EpisodeScreen", 10f));
        Assert.Equal(on, Constants.AWSSync);
        Assert.Equal(on, Constants.isAgeAbove13);
        EngineLoop.Quit();

        Constants.AWSSync = Constants.isAgeAbove13 = false;
        List<string> spawned = new List<string>();
        GameController.GameplayScreenStatusUpdateEvent += (shown, name) => { if (shown) spawned.Add(name); };
        Launch(age);
        EngineLoop.Run(4.5f);
        Assert.DoesNotContain("PolicyPopupNew", spawned);
        Assert.Equal(on, Constants.AWSSync);
        Assert.Equal(on, FirebaseController.Instance.firebaseInitialized);
        Assert.Equal(on ? 1 : 0, Table("bubble_userprofile").Items.Count);
    }

    // ---- Remote config and keys ----

    [Fact]
    public void RemoteConfigGettersGiveTheirDefaultsUntilAFetchBringsValues()
    {
        StartServer();
        Launch();
        RemoteConfig config = FirebaseController.remoteConfig;
        Assert.True(EngineLoop.RunUntil(() => FirebaseController.Instance.firebaseInitialized, 10f));
        EngineLoop.Run(1f);
        // Firebase's start fetched; the server had nothing.
        Assert.Equal(LastFetchStatus.Failure, FirebaseRemoteConfig.Info.LastFetchStatus);
        Assert.Equal(48, config.GetLongValue("spin_timer", 48));
        Assert.Equal(48, config.spin_timer);
        Assert.Equal(15, Constants.StarTournament_MinLevel);

        FirebaseRemoteConfig.ServerValues["spin_timer"] = "24";
        FirebaseRemoteConfig.ServerValues["minlevel_star"] = "20";
        FirebaseRemoteConfig.ServerValues["fix_inter_ads_levels"] = "5,9,14";
        FirebaseRemoteConfig.ServerValues["sub_enable"] = "true";
        bool ready = false;
        Action onReady = () => ready = true;
        FirebaseController.OnFirebaseRemoteConfigServiceReady += onReady;
        Task fetch = config.FetchDataAsync();
        EngineLoop.Step();
        Assert.True(fetch.Wait(5000)); // its continuation runs on the thread pool, as with the SDK
        Assert.True(EngineLoop.RunUntil(() => ready, 5f));

        Assert.Equal(24, config.GetLongValue("spin_timer", 48));
        Assert.Equal(24, config.spin_timer);
        Assert.Equal(20, Constants.StarTournament_MinLevel);
        Assert.Equal(new[] { 5, 9, 14 }, config.inter_ads_fix_levels);
        Assert.True(config.sub_enable);
        // A key the server does not hold keeps its default.
        Assert.Equal(35, Constants.CrownTournament_MinLevel);
        Assert.Equal("red", config.GetStringValue("spotad_icon_popupcolor", "red"));
    }

    [Fact]
    public void KeyManagerAnswersTheKeysTheCodeAsksFor()
    {
        KeyManager keys = KeyManager.Instance;
        foreach (string unit in new[] { "adUnitId_admobcontroller", "adUnitId_boost", "adUnitId_rescue", "adUnitId_interstitial" })
            Assert.NotEqual("", keys.GetPlugInKey("AdMob", unit, ""));
        Assert.NotEqual("", keys.GetPlugInKey("InApp", "androidKey", ""));
        Assert.Equal("fallback", keys.GetPlugInKey("AdMob", "adUnitId_nothing", "fallback"));
        Assert.Equal("1.1.3", keys.GetFieldValue_string("Version", "0"));
        Assert.StartsWith("market://details?id=", keys.GetFieldValue_string("RateUsURL_google", ""));
    }

    // ---- Analytics ----

    // Firebase starts only for players above the child age; its reports follow: a level's start once per new level.
    [Theory]
    [InlineData(17, true)]
    [InlineData(12, false)]
    public void AnalyticsReachFirebaseOnlyWhenItIsOnAndEachLevelStartIsReportedOnce(int age, bool on)
    {
        StartServer();
        Launch(age);
        EngineLoop.Run(5f);
        Assert.Equal(on, FirebaseController.Instance.firebaseInitialized);
        Analytics analytics = FirebaseController.analytics;
        analytics.LogLevelStart(3);
        analytics.LogLevelStart(3);
        analytics.LogLevelStart(2);
        if (!on)
        {
            Assert.Empty(FirebaseAnalytics.LoggedEvents);
            return;
        }
        Assert.Equal("main_screen", FirebaseAnalytics.CurrentScreen);
        Assert.Contains("default", FirebaseMessaging.Topics);
        LoggedEvent start = Assert.Single(FirebaseAnalytics.LoggedEvents, e => e.Name == "level_start");
        Assert.Equal(3L, start.Parameters[FirebaseAnalytics.ParameterLevel]);
        Assert.Equal("3", FirebaseAnalytics.UserProperties["current_level"]);
    }

    // ---- Local notifications ----

    // The next moment at the given hour that is at least an hour away.
    static DateTime NextAt(int hour)
    {
        DateTime at = DateTime.Today.AddHours(hour);
        return at < DateTime.Now.AddHours(1) ? at.AddDays(1) : at;
    }

    [Fact]
    public void NotificationsSetOnPauseFallInsideTheDaytimeWindowAndResumingCancelsThem()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 4);
        Launch();
        // The next life is due at 2 at night.
        DateTime night = NextAt(2);
        Singleton<LifeController>.Instance.refillTimer = night;
        EngineLoop.Run(10f);

        EngineLoop.Pause(true);
        ScheduledNotification life = Assert.Single(NotificationManager.Scheduled, n => n.Params.CallbackData.StartsWith("ENERGY|"));
        Assert.Equal(night.Date.AddHours(9), new DateTime(life.DueAt.Year, life.DueAt.Month, life.DueAt.Day, life.DueAt.Hour, 0, 0));
        Assert.All(NotificationManager.Scheduled, n => Assert.InRange(n.DueAt.Hour, 9, 20));

        EngineLoop.Pause(false);
        EngineLoop.Run(1f);
        Assert.Empty(NotificationManager.Scheduled);
    }

    // ---- Rate us ----

    static void RateUsScreen()
    {
        ScreenTemplate("RateUs", t => t.gameObject.AddComponent<RateUs>());
        ScreenTemplate("Feedback", FeedbackScreen);
    }

    [Fact]
    public void GreatOnRateUsOpensTheStorePageAndNeverAsksAgain()
    {
        RateUsScreen();
        Launch();
        GameController.instance.SpawnUIScreen("RateUs");
        Press(() => TopScreen<RateUs>().OnGreatGameButtonPressed(null));

        Assert.Equal("EpisodeScreen", Top);
        Assert.Equal(1, PlayerPrefs.GetInt("RateUsDone", 0)); // the mark every "rate us" prompt checks first
        Assert.Equal(UserProfile.instance.RateUsURL, Assert.Single(Application.OpenedUrls));
    }

    // "Not fun" asks what was wrong: the feedback form for players above the child age, nothing for the others.
    [Theory]
    [InlineData(17, "Feedback")]
    [InlineData(12, "EpisodeScreen")]
    public void NotFunOnRateUsOpensTheFeedbackForm(int age, string next)
    {
        RateUsScreen();
        Launch(age);
        GameController.instance.SpawnUIScreen("RateUs");
        Press(() => TopScreen<RateUs>().OnNotFunButtonPressed(null));

        Assert.Equal(next, Top);
        Assert.Equal(0, PlayerPrefs.GetInt("RateUsDone", 0));
        Assert.Empty(Application.OpenedUrls);
    }

    // ---- Feedback, no internet ----

    static void FeedbackScreen(Transform root)
    {
        FeedBack feedback = root.gameObject.AddComponent<FeedBack>();
        feedback.SubmissionText = Part<InputField>(root, "Main-Content/InputField");
        feedback.OkButton = Part<Button>(root, "Main-Content/btn-GiveFeedBack");
        feedback.OkButton.gameObject.AddComponent<Image>();
        Part<Outline>(feedback.OkButton.transform, "txt-GiveFeedBack");
    }

    static FeedBack OpenFeedback()
    {
        ScreenTemplate("Feedback", FeedbackScreen);
        ScreenTemplate("NoInternetAvailable", t => t.gameObject.AddComponent<NoInternetAvailable>());
        Launch();
        GameController.instance.SpawnUIScreen("Feedback");
        return TopScreen<FeedBack>();
    }

    static void Type(FeedBack feedback, string text)
    {
        feedback.SubmissionText.text = text;
        feedback.OnValueChange(text);
    }

    [Fact]
    public void FeedbackWithAnEmptyTextIsRefusedAndWithTextIsStoredInItsTable()
    {
        FeedBack feedback = OpenFeedback();
        InMemoryTable table = Table("bubble_feedbackdata");

        Type(feedback, "   ");
        Assert.False(feedback.OkButton.interactable);
        Press(() => feedback.OnGiveFeedBackPressed(feedback.OkButton), 3f);
        Assert.Equal("Feedback", Top);
        Assert.Empty(table.Items);

        Type(feedback, "The boss levels are too hard");
        Assert.True(feedback.OkButton.interactable);
        Press(() => feedback.OnGiveFeedBackPressed(feedback.OkButton), 3f);
        Assert.Equal("EpisodeScreen", Top);
        Dictionary<string, AttributeValue> row = Assert.Single(table.Items);
        Assert.Equal("The boss levels are too hard", row["Comment"].S);
        Assert.Equal(UserProfile.uniqueId, row["Unique_Id"].S);
        Assert.Equal(UserProfile.instance.AppVersion, row["AppVersion"].S);
    }

    [Fact]
    public void FeedbackWithoutInternetShowsTheNoInternetMessageWhichClosesBackToTheForm()
    {
        FeedBack feedback = OpenFeedback();
        Type(feedback, "Please add more levels");
        Application.internetReachability = NetworkReachability.NotReachable;
        Press(() => feedback.OnGiveFeedBackPressed(feedback.OkButton));
        Assert.Equal("NoInternetAvailable", Top);

        Press(() => TopScreen<NoInternetAvailable>().OnCloseButtonPressed(null));
        Assert.Equal("Feedback", Top);
        Assert.Empty(Table("bubble_feedbackdata").Items);
    }

    // ---- Update prompt ----

    static void UpdateScreen(Transform root)
    {
        UpdateAvailableScreen screen = root.gameObject.AddComponent<UpdateAvailableScreen>();
        Transform button = Node(root, "Main-Content/btn-Update");
        Node(button, "Img_Coin");
        Part<Text>(button, "txt-Update");
        Set(screen, "BtnUpdate", button);
        Set(screen, "TxtReward", Part<Text>(button, "txt-Reward"));
        Set(screen, "DescText", Part<Text>(root, "Main-Content/txt-Desc"));
    }

    // The constants table names the version on the store; a newer one than the game's asks for the update.
    [Theory]
    [InlineData("1.1.4", true)]
    [InlineData("1.1.3", false)]
    [InlineData("1.0.9", false)]
    public void TheUpdatePromptShowsWhenTheAvailableVersionIsNewer(string available, bool asked)
    {
        ScreenTemplate("UpdateAvailable", UpdateScreen);
        Launch();
        InMemoryTable constants = Table("bubble_constants");
        constants.DefineKeys("ConstantName");
        constants.Put(new Dictionary<string, AttributeValue>
        {
            { "ConstantName", new AttributeValue { S = "Google_Update_Version" } },
            { "ConstantValue", new AttributeValue { S = available } },
        });
        Singleton<DataBaseManager>.Instance.GetAllConstantsValues();
        EngineLoop.Run(1f);

        Assert.Equal("1.1.3", UserProfile.instance.AppVersion);
        Assert.Equal(asked, UserProfile.instance.doShowUpdateScreen);
        Assert.Equal(asked ? available : "", PlayerPrefs.GetString("AvailableAppVersion", ""));
        if (!asked) return;

        GameController.instance.SpawnUIScreen("UpdateAvailable");
        Assert.False(UserProfile.instance.doShowUpdateScreen);
        Press(() => TopScreen<UpdateAvailableScreen>().OnUpdatePressed(null));
        Assert.Equal("EpisodeScreen", Top);
        Assert.Equal(UserProfile.instance.RateUsURL, Assert.Single(Application.OpenedUrls));
        Assert.Equal("1.1.3", PlayerPrefs.GetString("Game_Version_Name"));
    }

    // ---- Common messages ----

    static void PurchaseMessageScreen(Transform root)
    {
        CommonMessage message = root.gameObject.AddComponent<CommonMessage>();
        message.msg = Part<Text>(root, "Main-Content/txt-Message");
        message.msgTitle = Part<Text>(root, "Main-Content/img-Header/txt-Title");
        foreach (Text text in new[] { message.msg, message.msgTitle, Part<Text>(root, "Main-Content/btn-Ok/txt-Ok") })
            text.gameObject.AddComponent<LocaleText_uGUI>();
        Node(root, "Main-Content/Img-Error").gameObject.SetActive(false);
        Part<DOTweenAnimation>(root, "Coins");
        GameObject reward = Node(root, "RewardAnimation").gameObject;
        reward.AddComponent<Animator>();
        reward.SetActive(false);
        Set(message, "Rewardanimation", reward);
    }

    // The message after a purchase in the shop: a success closes the shop under it too, a failure goes back to it.
    [Theory]
    [InlineData(false, "txt_inapp_success", "EpisodeScreen")]
    [InlineData(true, "txtPurchaseFailed", "SilverCoinShop_2")]
    public void ThePurchaseMessageClosesTheShopOnlyAfterASuccess(bool failed, string text, string back)
    {
        ScreenTemplate("CommonMessage", PurchaseMessageScreen);
        Launch();
        GameController.instance.OpenShopScreen();
        Assert.True(EngineLoop.RunUntil(() => Top == "SilverCoinShop_2", 3f));
        UserProfile.instance.purchaseFailed = failed;
        GameObject message = GameController.instance.SpawnUIScreen("CommonMessage", false, 1.75f);
        Assert.Equal(text, message.GetComponent<CommonMessage>().msg.GetComponent<LocaleText_uGUI>().txtID);
        Assert.Equal(failed, message.transform.Find("Main-Content/Img-Error").gameObject.activeSelf);

        Press(() => message.GetComponent<CommonMessage>().OnCloseButtonPressed(null), 2f);
        Assert.Equal(back, Top);
        Assert.False(UserProfile.instance.purchaseFailed);
    }

    // ---- Cross-promotion ----

    // A picture file as S3 serves it: a PNG header is all the engine stand-in reads.
    static byte[] Png()
    {
        byte[] png = new byte[24];
        new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 64, 0, 0, 0, 64 }.CopyTo(png, 0);
        return png;
    }

    // The other games in the banner table, with this game's own row giving their priority, and their pictures
    // in the Live buckets.
    void OtherGames(string priority, params string[] games)
    {
        InMemoryTable table = InMemoryTables.Table(RegionEndpoint.USWest2, "other_game_bannernew");
        table.Put(new Dictionary<string, AttributeValue>
        {
            { "GameName", new AttributeValue { S = Constants.ShortGameName } },
            { "OtherGamePriority", new AttributeValue { S = priority } },
        });
        string s3 = Path.Combine(DataPath, "S3", "spotadbanner");
        Directory.CreateDirectory(Path.Combine(s3, "banners&iconsnew"));
        Directory.CreateDirectory(Path.Combine(s3, "banners&icons"));
        foreach (string game in games)
        {
            string icons = "Icon_" + game + "_Enabled.png,Icon_" + game + "_Disabled.png";
            string banners = "Banner_" + game + "_1.png";
            table.Put(new Dictionary<string, AttributeValue>
            {
                { "GameName", new AttributeValue { S = game } },
                { "PackageName", new AttributeValue { S = "com.example." + game.ToLower() } },
                { "IosAppId", new AttributeValue { S = "0" } },
                { "IconName", new AttributeValue { S = icons } },
                { "BannerName", new AttributeValue { S = banners } },
                { "OtherGamePriority", new AttributeValue { S = "" } },
            });
            foreach (string icon in icons.Split(','))
                File.WriteAllBytes(Path.Combine(s3, "banners&iconsnew", icon), Png());
            File.WriteAllBytes(Path.Combine(s3, "banners&icons", banners), Png());
        }
    }

    static SpotAdButton SpotAdButton()
    {
        GameObject go = new GameObject("btn-spotad");
        go.SetActive(false);
        go.AddComponent<Image>();
        go.AddComponent<Animator>();
        SpotAdButton button = go.AddComponent<SpotAdButton>();
        Set(button, "GameName", Node(go.transform, "GameName"));
        Set(button, "ButtonShine", Node(go.transform, "Shine").gameObject);
        return button;
    }

    [Fact]
    public void TheSpotAdShowsTheOtherGamesInTurnByTheirPriority()
    {
        StartServer();
        OtherGames("Jewels,Cakes,Farm", "Cakes", "Farm", "Jewels");
        Launch();
        Assert.True(EngineLoop.RunUntil(() => SpotAdsManager.Instance.IsBannerDownloaded, 10f), "the pictures did not come");
        string[] order = { "Jewels", "Cakes", "Farm" };
        Assert.Equal(order, SpotAdsManager.Instance.lstSpotAdsDisplay.Select(g => g.ApplicationName));

        // Each time the map shows the spot-ad button, it shows the next game.
        SpotAdButton button = SpotAdButton();
        List<string> shown = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            button.gameObject.SetActive(true);
            EngineLoop.Run(1.5f);
            shown.Add(button.GetComponent<Image>().sprite.name);
            button.gameObject.SetActive(false);
        }
        int[] at = shown.Select(name => Array.FindIndex(order, game => name == "Icon_" + game + "_Enabled.png")).ToArray();
        Assert.DoesNotContain(-1, at);
        for (int i = 1; i < at.Length; i++)
            Assert.Equal((at[i - 1] + 1) % order.Length, at[i]);
    }

    [Fact]
    public void TryOtherGamesListsTheGamesByPriorityAndOpensTheOneChosenInTheStore()
    {
        StartServer();
        OtherGames("Farm,Cakes", "Cakes", "Farm");
        GameObject banner = null;
        Template("Prefabs/TryOtherGame/GameBanner", b =>
        {
            banner = b.gameObject;
            banner.AddComponent<Image>();
            banner.AddComponent<Button>();
            Part<Image>(b, "Image");
            Part<Button>(b, "btn-download");
            Part<Text>(b, "btn-download/Text");
        });
        ScreenTemplate("TryOtherGameScreen", root =>
        {
            TryOtherGameScreen screen = root.gameObject.AddComponent<TryOtherGameScreen>();
            Part<Image>(root, "Main-Content");
            screen.gamePanel = Part<GridLayoutGroup>(root, "Main-Content/Scroll/GamePanel").gameObject;
            screen.scrollRect = Part<ScrollRect>(root, "Main-Content/Scroll");
            screen.circlePanel = Node(root, "Main-Content/Circles").gameObject;
            screen.GameBanner = banner;
        });
        Launch();
        Assert.True(EngineLoop.RunUntil(() => SpotAdsManager.Instance.IsBannerDownloaded, 10f), "the pictures did not come");

        // The player has seen the popup before: the row of counts exists.
        InMemoryTables.Save(RegionEndpoint.USWest2, new SpotAdIndividualData { UniqueId = UserProfile.uniqueId });
        GameObject popup = GameController.instance.SpawnUIScreen("TryOtherGameScreen");
        Transform panel = popup.GetComponent<TryOtherGameScreen>().gamePanel.transform;
        Assert.Equal(new[] { "Farm", "Cakes" }, Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i).name));
        Assert.Equal("Banner_Cakes_1.png", panel.Find("Cakes/Image").GetComponent<Image>().sprite.name);

        Press(() => panel.Find("Cakes/btn-download").GetComponent<Button>().onClick.Invoke(), 2f);
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.cakes", Assert.Single(Application.OpenedUrls));
        Assert.Equal("EpisodeScreen", Top);
        EngineLoop.Run(1f);
        Dictionary<string, AttributeValue> counts = Table("bubble_spot_ad_individual_data").Items
            .Single(r => r["UniqueId"].S == UserProfile.uniqueId);
        Assert.Equal("1", counts["PopupViewedFromEpisode"].N);
        Assert.Equal("1", counts["Banner_Cakes_1.png"].N);
    }
}
