using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Assets.SimpleAndroidNotifications;
using Firebase.Analytics;
using Firebase.Messaging;
using Firebase.RemoteConfig;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The services around the game: the age gate, remote config and keys, analytics, notifications, rate us,
// feedback and support, the update prompt, the messages and cross-promotion. The game starts from the launch
// scene's objects (host/LaunchScene) and the screens load from their shipped prefabs. The stand-in server,
// where a test starts it, answers the IP lookup with an address that is not an office one: the player is Live.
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

    // The player taps a control once input is open, and the frames run on.
    static void Press(string control, float seconds = 1.5f)
    {
        Ready();
        Tap(control);
        EngineLoop.Run(seconds);
    }

    // ---- Age and privacy gate ----

    // The first run asks the age once. The answer opens the cloud at once for players above the child age and keeps
    // it shut for the others; Firebase, with its analytics and messaging, starts from the next start on (at the
    // answer the player's type is not known yet: the IP lookup waits for the privacy answer), and only for them.
    [Theory]
    [InlineData(17, true)]
    [InlineData(12, false)]
    public void TheAgeGivenOnTheFirstRunTurnsFirebaseItsAnalyticsAndTheCloudOnOrOff(int age, bool on)
    {
        StartServer();
        LaunchScene.Build();
        WaitFor("PolicyPopupNew");
        Play("type PolicyPopupNew/Main-Content/input-age " + age, "tap PolicyPopupNew/Main-Content/btn-ok");
        Assert.True(EngineLoop.RunUntil(() => Top == "EpisodeScreen", 10f));
        Assert.Equal(on, Constants.AWSSync);
        Assert.Equal(on, Constants.isAgeAbove13);
        EngineLoop.Quit();

        // The next start, in a new process: the statics start over.
        Constants.AWSSync = Constants.isAgeAbove13 = false;
        List<string> spawned = new List<string>();
        GameController.GameplayScreenStatusUpdateEvent += (shown, name) => { if (shown) spawned.Add(name); };
        LaunchScene.Build();
        WaitFor("EpisodeScreen", 10f);
        EngineLoop.Run(4.5f);
        Assert.DoesNotContain("PolicyPopupNew", spawned);
        Assert.Equal(on, Constants.AWSSync);
        Assert.Equal(on, FirebaseController.Instance.firebaseInitialized);
        Assert.Equal(on ? 1 : 0, Table("bubble_userprofile").Items.Count);
        Assert.Equal(on, FirebaseMessaging.Topics.Contains("default"));

        Press("EpisodeScreen/right-side-panel-main/right-side-panel/btn-settings-main");
        Assert.Equal(on ? "settings" : null, FirebaseAnalytics.CurrentScreen);
    }

    // ---- Remote config and keys ----

    // Firebase's start fetches the remote config: while the server has nothing the fetch fails and every getter
    // gives its default; once the server holds values, the next start's fetch brings them.
    [Fact]
    public void RemoteConfigGivesItsDefaultsUntilTheStartsFetchBringsValues()
    {
        StartServer();
        Launch();
        RemoteConfig config = FirebaseController.remoteConfig;
        Assert.True(EngineLoop.RunUntil(() => FirebaseController.Instance.firebaseInitialized, 10f));
        EngineLoop.Run(1f);
        Assert.Equal(LastFetchStatus.Failure, FirebaseRemoteConfig.Info.LastFetchStatus);
        Assert.Equal(48, config.GetLongValue("spin_timer", 48));
        Assert.Equal(48, config.spin_timer);
        Assert.Equal(15, Constants.StarTournament_MinLevel);
        EngineLoop.Quit();

        FirebaseRemoteConfig.ServerValues["spin_timer"] = "24";
        FirebaseRemoteConfig.ServerValues["minlevel_star"] = "20";
        FirebaseRemoteConfig.ServerValues["fix_inter_ads_levels"] = "5,9,14";
        FirebaseRemoteConfig.ServerValues["sub_enable"] = "true";
        bool ready = false;
        FirebaseController.OnFirebaseRemoteConfigServiceReady += () => ready = true;
        Launch();
        config = FirebaseController.remoteConfig;
        Assert.True(EngineLoop.RunUntil(() => FirebaseRemoteConfig.Info.LastFetchStatus == LastFetchStatus.Success, 10f));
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

    // The host's remote config server keeps its values in the server folder, read at each fetch: the start on the
    // shipped sample turns the VIP offers on, and a value changed in the file since reaches the game.
    [Fact]
    public void TheStartsFetchBringsTheRemoteConfigKeptInTheServerFolder()
    {
        StandInServer.GameServer.KeepDataIn(DataPath);
        try
        {
            string file = Path.Combine(DataPath, "Server", "RemoteConfig.json");
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"spin_purchase_coin\": \"10\"", "\"spin_purchase_coin\": \"15\""));
            StartServer();
            Launch();
            Assert.True(EngineLoop.RunUntil(() => FirebaseRemoteConfig.Info.LastFetchStatus == LastFetchStatus.Success, 10f));
            Assert.True(EngineLoop.RunUntil(() => Singleton<SubscriptionController>.Instance.doShowRedSubscription, 5f));
            Assert.Equal(15, FirebaseController.remoteConfig.spin_purchase_coin);
        }
        finally { Environment.SetEnvironmentVariable(InMemoryTables.FolderSetting, null); }
    }

    // ---- Local notifications ----

    // The next moment at the given hour that is at least an hour away.
    static DateTime NextAt(int hour)
    {
        DateTime at = DateTime.Today.AddHours(hour);
        return at < DateTime.Now.AddHours(1) ? at.AddDays(1) : at;
    }

    // The app going to the background schedules the reminders (the week's and the fortnight's), each inside the
    // daytime window (9 to 20 h); coming back cancels them. A reminder the game sets for the night moves to nine.
    [Fact]
    public void NotificationsSetOnPauseFallInsideTheDaytimeWindowAndResumingCancelsThem()
    {
        Launch();
        EngineLoop.Run(10f);

        EngineLoop.Pause(true);
        Assert.Contains(NotificationManager.Scheduled, n => n.Params.CallbackData.StartsWith("Day7|"));
        Assert.All(NotificationManager.Scheduled, n => Assert.InRange(n.DueAt.Hour, 9, 20));
        EngineLoop.Pause(false);
        EngineLoop.Run(1f);
        Assert.Empty(NotificationManager.Scheduled);

        DateTime night = NextAt(2);
        Singleton<NotificationController>.Instance.setNotification((float)(night - DateTime.Now).TotalSeconds, "title", "message", "ENERGY", "1", "L-Life", "channel", "Default");
        ScheduledNotification life = Assert.Single(NotificationManager.Scheduled);
        Assert.Equal(night.Date.AddHours(9), new DateTime(life.DueAt.Year, life.DueAt.Month, life.DueAt.Day, life.DueAt.Hour, 0, 0));
    }

    // ---- Rate us ----

    // The map offers "rate us" to players above the child age when they go on from a won level of its list (23),
    // today's daily reward taken.
    static void RateUs()
    {
        EpisodeMap.Launch(23);
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected();
        LevelScene.Level(new[] { "1,1,1,1,1,1,1,1,1,1,1" }, level: 23);
        EpisodeMap.Press(23);
        EpisodeMap.PlayOnBoost();
        GamePlay.instance.StartCoroutine("LevelComplete");
        WaitFor("LevelCompleteFinish", 10f);
        Tap("LevelCompleteFinish/Main-Content/btn-next");
        WaitFor("RateUs", 10f);
    }

    [Fact]
    public void GreatOnRateUsOpensTheStorePageAndNeverAsksAgain()
    {
        RateUs();
        Press("RateUs/Main-Content/btn-GreatGame");

        Assert.Equal("EpisodeScreen", Top);
        Assert.Equal(1, PlayerPrefs.GetInt("RateUsDone", 0)); // the mark every "rate us" prompt checks first
        Assert.Equal(UserProfile.instance.RateUsURL, Assert.Single(Application.OpenedUrls));
    }

    // ---- Feedback and support, no internet ----

    const string Feedback = "Feedback/Main-Content/";

    // "Not fun" asks what was wrong in the feedback form.
    static void OpenFeedback()
    {
        RateUs();
        Press("RateUs/Main-Content/btn-NotFun");
        Assert.Equal("Feedback", Top);
        Assert.Equal(0, PlayerPrefs.GetInt("RateUsDone", 0));
    }

    [Fact]
    public void FeedbackWithAnEmptyTextIsRefusedAndWithTextIsStoredInItsTable()
    {
        OpenFeedback();
        InMemoryTable table = Table("bubble_feedbackdata");
        Button ok = Scene.Canvas.Find(Feedback + "btn-GiveFeedBack").GetComponent<Button>();

        // Typed, then wiped out: the form is empty again.
        Play("type " + Feedback + "InputField The boss levels are too hard", "type " + Feedback + "InputField");
        Assert.False(ok.interactable);
        Press(Feedback + "btn-GiveFeedBack", 3f);
        Assert.Equal("Feedback", Top);
        Assert.Empty(table.Items);

        Play("type " + Feedback + "InputField The boss levels are too hard");
        Assert.True(ok.interactable);
        Press(Feedback + "btn-GiveFeedBack", 3f);
        Assert.Equal("Boost", Top); // the map goes on to the next level
        Dictionary<string, AttributeValue> row = Assert.Single(table.Items);
        Assert.Equal("The boss levels are too hard", row["Comment"].S);
        Assert.Equal(UserProfile.uniqueId, row["Unique_Id"].S);
        Assert.Equal(UserProfile.instance.AppVersion, row["AppVersion"].S);
        Assert.Empty(Application.OpenedUrls);
    }

    [Fact]
    public void FeedbackWithoutInternetShowsTheNoInternetMessageWhichClosesBackToTheForm()
    {
        OpenFeedback();
        Play("type " + Feedback + "InputField Please add more levels");
        Application.internetReachability = NetworkReachability.NotReachable;
        Press(Feedback + "btn-GiveFeedBack");
        Assert.Equal("NoInternetAvailable", Top);

        Press("NoInternetAvailable/Main-Content/btn-close");
        Assert.Equal("Feedback", Top);
        Assert.Empty(Table("bubble_feedbackdata").Items);
    }

    // The support form the settings open: the message goes to the support table with the e-mail and the kind of query.
    [Fact]
    public void SupportFromTheSettingsStoresTheMessageWithTheEmailAndTheKindOfQuery()
    {
        const string form = "Support/Main-Content/";
        Launch();
        Tap("EpisodeScreen/right-side-panel-main/right-side-panel/btn-settings-main");
        WaitFor("Setting");
        Tap("EpisodeScreen/right-side-panel-main/Setting/Main-Content/btn-Support");
        WaitFor("Support");
        Assert.False(Scene.Canvas.Find(form + "btn-Send").GetComponent<Button>().interactable);

        Play("type " + form + "input-Email player@example.com", "pick " + form + "dropdown-QueryType 2",
            "type " + form + "input-Message My coins are gone");
        Press(form + "btn-Send", 3f);
        Assert.Equal("EpisodeScreen", Top);
        Dictionary<string, AttributeValue> row = Assert.Single(Table("bubble_supportdata").Items);
        Assert.Equal("My coins are gone", row["Comment"].S);
        Assert.Equal("player@example.com", row["Email"].S);
        Assert.Equal("Other", row["QueryType"].S);
    }

    // ---- Update prompt ----

    // The constants table names the version on the store. A test player (the IP lookup answers an office address)
    // reads it when a new session starts (the app away in the background longer than the session length), and the
    // map asks for a newer version than the game's at once.
    [Theory]
    [InlineData("1.1.4", true)]
    [InlineData("1.1.3", false)]
    public void TheUpdatePromptShowsWhenTheAvailableVersionIsNewer(string available, bool asked)
    {
        StartServer();
        InMemoryTable constants = InMemoryTables.Table(RegionEndpoint.APNortheast2, "bubble_constants");
        constants.DefineKeys("ConstantName");
        constants.Put(new Dictionary<string, AttributeValue>
        {
            { "ConstantName", new AttributeValue { S = "Google_Update_Version" } },
            { "ConstantValue", new AttributeValue { S = available } },
        });
        AtTheOffice();
        Launch();
        Assert.True(EngineLoop.RunUntil(() => DataBaseManager.Instance.isSyncBefore, 10f));
        Assert.False(UserProfile.instance.doShowUpdateScreen);
        Play("background 400", "wait 5");
        Assert.Equal(asked ? "UpdateAvailable" : "EpisodeScreen", Top);
        Assert.Equal(asked ? available : "", PlayerPrefs.GetString("AvailableAppVersion", ""));
        Assert.False(UserProfile.instance.doShowUpdateScreen);
        if (!asked) return;
        Press("UpdateAvailable/Main-Content/btn-Update");
        Assert.Equal("EpisodeScreen", Top);
        Assert.Equal(UserProfile.instance.RateUsURL, Assert.Single(Application.OpenedUrls));
        Assert.Equal("1.1.3", PlayerPrefs.GetString("Game_Version_Name"));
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

    const string SpotAd = "EpisodeScreen/SpotAdContainer/spot ad animation/tear_bg/Ad_sprite";

    // A player past level 3 (reached on the other device), to whom the map shows the spot ad.
    static Transform LaunchWithSpotAd()
    {
        CloudWorld.ReachedOnAnotherDevice(4);
        return SpotAdShown();
    }

    // The map shows the spot ad once the pictures have come.
    static Transform SpotAdShown()
    {
        Assert.True(EngineLoop.RunUntil(() => SpotAdsManager.Instance.IsBannerDownloaded, 10f), "the pictures did not come");
        Transform button = Scene.Canvas.Find(SpotAd);
        Assert.True(EngineLoop.RunUntil(() => button.gameObject.activeInHierarchy, 5f), "no spot ad on the map");
        return button;
    }

    [Fact]
    public void TheSpotAdShowsTheOtherGamesInTurnByTheirPriority()
    {
        StartServer();
        OtherGames("Jewels,Cakes,Farm", "Cakes", "Farm", "Jewels");
        Transform button = LaunchWithSpotAd();
        string[] order = { "Jewels", "Cakes", "Farm" };
        Assert.Equal(order, SpotAdsManager.Instance.lstSpotAdsDisplay.Select(g => g.ApplicationName));

        // Each start moves the turn on by the same step (the list is filled, the map shows the button): the games
        // come in turn.
        List<string> shown = new List<string>();
        for (int i = 0; i < 4; i++)
        {
            if (i > 0)
            {
                EngineLoop.Quit();
                CloudWorld.Launch();
                button = SpotAdShown();
            }
            EngineLoop.Run(1.5f);
            shown.Add(button.GetComponent<Image>().sprite.name);
        }
        int[] at = shown.Select(name => Array.FindIndex(order, game => name == "Icon_" + game + "_Enabled.png")).ToArray();
        Assert.DoesNotContain(-1, at);
        int step = (at[1] - at[0] + order.Length) % order.Length;
        Assert.NotEqual(0, step);
        for (int i = 1; i < at.Length; i++)
            Assert.Equal((at[i - 1] + step) % order.Length, at[i]);
    }

    [Fact]
    public void TryOtherGamesListsTheGamesByPriorityAndOpensTheOneChosenInTheStore()
    {
        StartServer();
        OtherGames("Farm,Cakes", "Cakes", "Farm");
        LaunchWithSpotAd();
        WaitFor("FreeGiftRewardPopup"); // level 4's gift and the spot ad's popup close first
        Press("FreeGiftRewardPopup/btn-ok");
        WaitFor("TryOtherGameScreenLC");
        Press("TryOtherGameScreenLC/Main-Content/btn-close");

        // The player has seen the popup before: the row of counts exists.
        InMemoryTables.Save(RegionEndpoint.USWest2, new SpotAdIndividualData { UniqueId = UserProfile.uniqueId });
        Press(SpotAd);
        Assert.Equal("TryOtherGameScreen", Top);
        Transform panel = Scene.Canvas.Find("TryOtherGameScreen/Main-Content/Scroll/GamePanel");
        Assert.Equal(new[] { "Farm", "Cakes" }, Enumerable.Range(0, panel.childCount).Select(i => panel.GetChild(i).name));
        Assert.Equal("Banner_Cakes_1.png", panel.Find("Cakes/Image").GetComponent<Image>().sprite.name);

        Press("TryOtherGameScreen/Main-Content/Scroll/GamePanel/Cakes/btn-download", 2f);
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.cakes", Assert.Single(Application.OpenedUrls));
        Assert.Null(Scene.Canvas.Find("TryOtherGameScreen"));
        EngineLoop.Run(1f);
        Dictionary<string, AttributeValue> counts = Table("bubble_spot_ad_individual_data").Items
            .Single(r => r["UniqueId"].S == UserProfile.uniqueId);
        Assert.Equal("1", counts["PopupViewedFromEpisode"].N);
        Assert.Equal("1", counts["Banner_Cakes_1.png"].N);
    }

    // Once the spot ad's pictures are there, the map offers the other games once a start, one at a time (no
    // congratulations before the last level): every five seconds the next one slides in, and the download button
    // opens the one shown. Back on the map it comes no more.
    [Fact]
    public void TheMapOffersTheOtherGamesOnceTheyTakeTurnsAndDownloadOpensTheOneShown()
    {
        StartServer();
        OtherGames("Farm,Cakes", "Cakes", "Farm");
        LaunchWithSpotAd();
        WaitFor("FreeGiftRewardPopup"); // level 4's gift comes first
        Press("FreeGiftRewardPopup/btn-ok");
        WaitFor("TryOtherGameScreenLC", ready: false);
        Assert.Equal(2, Scene.Canvas.Find("TryOtherGameScreenLC/Main-Content/Circles").childCount);
        Assert.Equal("", Scene.Canvas.Find("TryOtherGameScreenLC/Main-Content/Top-Panel/Image-Header/Text").GetComponent<Text>().text);

        EngineLoop.Run(6f);
        Press("TryOtherGameScreenLC/Main-Content/btn-download", 2f);
        Assert.Equal("https://play.google.com/store/apps/details?id=com.example.cakes", Assert.Single(Application.OpenedUrls));
        Assert.Null(Scene.Canvas.Find("TryOtherGameScreenLC"));
        EpisodeMap.Press(4);
        Press("Boost/Main-Content/btn-close", 5f);
        Assert.Equal("EpisodeScreen", Top);
    }

    // A closed popup is done with: once the spot ad's popup has closed, its carousel no longer takes the input away
    // every five seconds, and a level tapped later is taken the first time.
    [Fact]
    public void OnceTheSpotAdsPopupHasClosedTheInputIsNeverTakenAway()
    {
        StartServer();
        OtherGames("Farm,Cakes", "Cakes", "Farm");
        LaunchWithSpotAd();
        WaitFor("FreeGiftRewardPopup");
        Press("FreeGiftRewardPopup/btn-ok");
        WaitFor("TryOtherGameScreenLC");
        Press("TryOtherGameScreenLC/Main-Content/btn-close");
        Assert.Equal("EpisodeScreen", Top);
        Ready();

        Assert.False(EngineLoop.RunUntil(() => !LannoLin.Controllers.InputController.canInput, 11f));
        Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-4");
        EngineLoop.Run(1.5f);
        Assert.Equal("Boost", Top);
    }
}
