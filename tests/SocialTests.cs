using System.IO;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Facebook.Unity;
using LannoLin.Controllers;
using StandInServer;
using TwitterKit.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The Facebook manager started as the start starts it, and the social screens from their shipped prefabs. The
// sign-in stand-ins answer from their records: with none (no server folder) the device has no account, so a
// login is cancelled and only the logged-out branches are played; on the shipped sample of the server's data
// the player signs in as the device's account, Sam Baker, whose friends Ann (level 4) and Bob (level 5) play,
// Dee doesn't, and who has a life sent by Ann and a life asked by Bob waiting.
public static class Social
{
    public const string Panel = "EpisodeScreen/right-side-panel-main/";
    public const string Me = "100000000000001", Ann = "100000000000002", Bob = "100000000000003";

    // The map's right side panel button (btn-inbox, btn-map-list, btn-settings-main) opens its screen beside the map.
    public static T OpenPanel<T>(string button, string screen) where T : Component
    {
        Tap(Panel + "right-side-panel/" + button);
        WaitFor(screen);
        return TopScreen<T>();
    }

    // The connection screen, opened by a social control, logs in and says so; its OK takes the player on once
    // the sync after the login has finished.
    public static void Connected(string opened = "FacebookConnection")
    {
        WaitFor(opened, ready: false);
        Assert.True(EngineLoop.RunUntil(() => TopScreen<LoginToFacebook>().ConnectionSuccess.activeSelf && InputController.canInput, 30f));
        Assert.True(FB.IsLoggedIn);
        Tap("FacebookConnection/Main-Content/Buttons/btn-OK");
    }

    // The player connects from the settings and closes them.
    public static void Connect()
    {
        OpenPanel<Settings_Screen>("btn-settings-main", "Setting");
        Tap(Panel + "Setting/Main-Content/btn-Facebook");
        Connected();
        WaitFor("Setting");
        Tap(Panel + "Setting/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
    }

    // The friends' frames on the map, by name (FBLevelFRImg_<friends>_<level>).
    public static string[] MapFrames()
    {
        return EpisodeScrollManager.Instance.levelContainer.transform.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("FBLevelFRImg")).ToArray();
    }

    // The requests the sign-in service holds for the account, as "<from> <data>".
    public static string[] RequestsTo(string id)
    {
        return FacebookData.Current.Requests.Where(r => r.To == id).Select(r => r.From + " " + r.Data).ToArray();
    }
}

public class SocialTests : GameTest
{
    // The start: FB_Init after the age answer (an adult) brings the SDK up with nobody logged in;
    // the deferred campaign link comes back empty, so the install counts as organic and the link is
    // not asked for again; the Google Play sign-in leaves the player signed out.
    [Fact]
    public void TheStartBringsFacebookUpLoggedOutAsAGuestAndLeavesGooglePlaySignedOut()
    {
        FB.LoggedEvents.Clear();
        Scene.Launch();
        EngineLoop.Run(3f);

        FacebookManager fb = Singleton<FacebookManager>.Instance;
        Assert.True(fb.isFBInitialized);
        Assert.Contains(FB.LoggedEvents, e => e.Name == "fb_mobile_activate_app");
        Assert.False(fb.isUserLoggedIn());
        Assert.Equal("Guest User", PlayerPrefs.GetString("FacebookName"));
        Assert.Equal(fb.DefaultId, PlayerPrefs.GetString("FacebookId"));
        Assert.NotNull(fb.twitterInstance);
        Assert.Equal(2, PlayerPrefs.GetInt("FetchDeferredAppLinkData"));
        Assert.Equal("Organic", CampaignManager.Instance.CampaignSource);

        GameServices services = Singleton<GameServices>.Instance;
        Assert.False(services.IsuserSignedIn());
        Assert.NotEqual(1, PlayerPrefs.GetInt("isGPGSSucessfully", 0));
        Assert.Equal("EpisodeScreen", Top);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The settings' Facebook button opens the connection screen, which logs in a moment later. On a device with
    // no Facebook account the login is cancelled, the login handler reports false and the screen shows the failure message; OK goes back to the
    // settings, and the player is still the logged-out guest with the same profile.
    [Fact]
    public void ACancelledFacebookLoginFromTheSettingsEndsInTheFailureMessageWithTheProfileUnchanged()
    {
        bool? loginReported = null;
        FacebookManager.OnLoginCompleted += ok => loginReported = ok;
        Scene.Launch();
        Social.OpenPanel<Settings_Screen>("btn-settings-main", "Setting");
        int coins = UserProfile.CoinBalance;
        string uid = UserProfile.uniqueId;

        Tap(Social.Panel + "Setting/Main-Content/btn-Facebook");
        WaitFor("FacebookConnection", ready: false);
        LoginToFacebook login = TopScreen<LoginToFacebook>();
        Assert.True(login.ConnectionLoading.activeSelf);
        EngineLoop.Run(2f);
        Assert.False(loginReported.Value);
        Assert.True(login.ConnectionFail.activeSelf);
        Assert.False(login.ConnectionSuccess.activeSelf || login.ConnectionLoading.activeSelf);

        Tap("FacebookConnection/Main-Content/Buttons/btn-OK");
        WaitFor("Setting");
        FacebookManager fb = Singleton<FacebookManager>.Instance;
        Assert.False(fb.isUserLoggedIn());
        Assert.Equal(0, PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0));
        Assert.Equal(fb.DefaultId, PlayerPrefs.GetString("FacebookId"));
        Assert.Equal("Guest User", fb.MeName);
        Assert.Equal(coins, UserProfile.CoinBalance);
        Assert.Equal(uid, UserProfile.uniqueId);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The map's inbox with nobody logged in: no requests and no friends came (the graph calls need a login), so
    // it offers the login, whose button closes the panel and opens the connection screen, which fails as above.
    [Fact]
    public void TheInboxOffersTheLoginWhichOpensTheConnectionScreen()
    {
        Scene.Launch();
        FacebookInbox inbox = Social.OpenPanel<FacebookInbox>("btn-inbox", "Facebook-Inbox");
        Assert.True(inbox.LoginDialog.activeSelf);
        Assert.False(inbox.InboxDialog.activeSelf || inbox.SendLivesDialog.activeSelf);
        Assert.DoesNotContain(inbox.MessagesPanel.Cast<Transform>(), r => r.gameObject.activeSelf);

        Tap(Social.Panel + "Facebook-Inbox/LoginDialog/MainContent/btn-login");
        WaitFor("FacebookConnection", ready: false);
        EngineLoop.Run(2f);
        Assert.True(TopScreen<LoginToFacebook>().ConnectionFail.activeSelf);
        Assert.Null(Scene.Canvas.Find(Social.Panel + "Facebook-Inbox"));
    }

    // The friends' progress map with nobody logged in, for a player whose other device has reached level 5 (levels
    // 1-4 come with three stars each): the episodes the level count needs are made from the five section templates,
    // each shows its stars, the path is filled up to the player's level, and the player's own marker stands on the
    // path at that level. An episode's button closes the panel to move the map there.
    [Fact]
    public void TheFriendsProgressMapShowsThePlayerAloneAtTheirLevelWhenNotLoggedIn()
    {
        StartServer();
        CloudWorld.ReachedOnAnotherDevice(5);
        Social.OpenPanel<FriendsProgress>("btn-map-list", "FriendsProgress");
        EngineLoop.Run(1f);

        Transform episodes = Scene.Canvas.Find(Social.Panel + "FriendsProgress/Episodes");
        int count = UserProfile.TotalLevels / UserProfile.EpisodeTotalLevels;
        Assert.Equal(count, episodes.childCount);
        Assert.Equal("Episode_" + count, episodes.GetChild(0).name);
        Assert.Equal((count * 40).ToString(), episodes.GetChild(0).Find("text-Level").GetComponent<Text>().text);
        Assert.Equal("12/120", episodes.Find("Episode_1/img-BGCake/img-Bottombanner/txt-No").GetComponent<Text>().text);
        Assert.Equal("0/120", episodes.Find("Episode_2/img-BGCake/img-Bottombanner/txt-No").GetComponent<Text>().text);
        Assert.Equal(5f / 40f, episodes.Find("Episode_1/Path/Image").GetComponent<Image>().fillAmount, 3);
        Transform[] markers = episodes.Find("Episode_1").Cast<Transform>().Where(t => t.name.StartsWith("maplevel")).ToArray();
        Transform me = Assert.Single(markers);
        Assert.True(me.gameObject.activeSelf);
        Assert.Equal(episodes.Find("Episode_1/Path").GetComponent<BezierCurve>().GetPoint(5f / 40f), me.position);

        Tap(Social.Panel + "FriendsProgress/Episodes/Episode_2/btn-episode");
        WaitFor("EpisodeScreen");
        Assert.Null(Scene.Canvas.Find(Social.Panel + "FriendsProgress"));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The avatar screen, as the settings' avatar button and the tournaments' start screens open it, lists every
    // avatar of the asset. A picked avatar and a new name are saved (the profile, the tournaments' names, the
    // cloud's profile row) and the map's picture shows them at once and after a restart; a blank name keeps the
    // old one.
    [Fact]
    public void TheChosenAvatarAndNameAreSavedAndShowOnTheMapAfterARestart()
    {
        StartServer();
        CloudWorld.Launch();
        CloudWorld.Synced();
        int first = UserProfile.avatarId, chosen = first == 7 ? 8 : 7;
        SetUserImage map = Scene.Canvas.Find("EpisodeScreen/Top-Panel/img-user").GetComponent<SetUserImage>();
        Assert.Equal("avatar_" + first, map.imgUser.sprite.name);
        OpenAvatars();
        Transform avatars = Scene.Canvas.Find("UserAvatarSelection/Main-Content/Scroll/Content");
        Assert.Equal(32, avatars.childCount);
        Assert.True(avatars.Find("avatar_" + first + "/badge").gameObject.activeSelf);

        Tap("UserAvatarSelection/Main-Content/Scroll/Content/avatar_" + chosen);
        Play("type UserAvatarSelection/Main-Content/name Al");
        Tap("UserAvatarSelection/Main-Content/btn-save");
        Assert.True(avatars.Find("avatar_" + chosen + "/badge").gameObject.activeSelf);
        Assert.False(avatars.Find("avatar_" + first + "/badge").gameObject.activeSelf);
        WaitFor("EpisodeScreen");
        Assert.Equal("Al", Singleton<TournamentController>.Instance.UserName);
        UsersProfileData cloud = InMemoryTables.Load<UsersProfileData>(RegionEndpoint.USWest2, UserProfile.uniqueId);
        Assert.Equal(chosen, cloud.AvatarId);
        Assert.Equal("Al", cloud.UserName);
        Assert.Equal("avatar_" + chosen, map.imgUser.sprite.name);
        Assert.Equal("Al", map.txtUserName.text);
        EngineLoop.Quit();

        CloudWorld.Launch();
        map = Scene.Canvas.Find("EpisodeScreen/Top-Panel/img-user").GetComponent<SetUserImage>();
        Assert.Equal(chosen, UserProfile.avatarId);
        Assert.Equal("avatar_" + chosen, map.imgUser.sprite.name);
        Assert.Equal("Al", map.txtUserName.text);
        OpenAvatars();
        Assert.Equal("Al", Scene.Canvas.Find("UserAvatarSelection/Main-Content/name").GetComponent<InputField>().text);
        Play("type UserAvatarSelection/Main-Content/name    ");
        Tap("UserAvatarSelection/Main-Content/btn-save");
        WaitFor("EpisodeScreen");
        Assert.Equal("Al", UserProfile.instance.GetUserName());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The player on the map opens the settings and their avatar button.
    static void OpenAvatars()
    {
        Social.OpenPanel<Settings_Screen>("btn-settings-main", "Setting");
        Tap(Social.Panel + "Setting/Main-Content/Avatar");
        WaitFor("UserAvatarSelection");
    }

    // The settings' login screen: its login, sign-up and forgotten-password buttons each show their form in place
    // of the choices, and close takes the player back to the settings.
    [Fact]
    public void TheSettingsLoginScreenShowsTheChosenForm()
    {
        Scene.Launch();
        Social.OpenPanel<Settings_Screen>("btn-settings-main", "Setting");
        Tap("EpisodeScreen/right-side-panel-main/Setting/Main-Content/btn-Login");
        WaitFor("SettingLogin");
        Tap("SettingLogin/Main-Content/Options/btn-login");
        Assert.True(Scene.Canvas.Find("SettingLogin/Main-Content/Login").gameObject.activeSelf);
        Assert.False(Scene.Canvas.Find("SettingLogin/Main-Content/Options").gameObject.activeSelf);

        EngineLoop.Run(1f);
        Tap("SettingLogin/Main-Content/btn-close");
        WaitFor("Setting");
    }

    // The host's server folder, filled from the shipped sample, and the stand-in server.
    void Sample()
    {
        GameServer.KeepDataIn(DataPath);
        StartServer();
    }

    // Connecting from the settings signs in as the device's account: the connection screen says so, the first
    // login pays 10 coins and writes the account into the player's cloud row, and the map shows the friends who
    // play beside their levels (Ann's 4, Bob's 5).
    [Fact]
    public void ConnectingFromTheSettingsPaysTheFirstLoginsCoinsAndShowsTheFriendsOnTheMap()
    {
        Sample();
        CloudWorld.Launch();
        CloudWorld.Synced();
        int coins = UserProfile.CoinBalance;
        Assert.Empty(Social.MapFrames());

        Social.Connect();
        Assert.Equal(coins + 10, UserProfile.CoinBalance);
        Assert.Equal("Sam Baker", Singleton<FacebookManager>.Instance.MeName);
        Assert.Equal(Social.Me, InMemoryTables.Load<UsersProfileData>(RegionEndpoint.USWest2, UserProfile.uniqueId).FB_Id);
        Assert.Equal(new[] { "FBLevelFRImg_1_4", "FBLevelFRImg_1_5" }, Social.MapFrames());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Signed in, the booster screen's panel ranks the friends' scores of the level with the player's (Bob's 3100,
    // Ann's 2500, none yet), and the friends' progress marks the player's level and the friends'.
    [Fact]
    public void TheFriendsWhoPlayShowInTheBoosterScreensPanelAndTheFriendsProgress()
    {
        Sample();
        CloudWorld.Launch();
        CloudWorld.Synced();
        Social.Connect();

        EpisodeMap.Press(1);
        WaitFor("Boost");
        string list = "Boost/FaceBook-FriendList/FriendList-Panel/FriendsList/Scroll/Content";
        Assert.Equal(new[] { "Bob", "Ann", "Sam Ba..." }, TournamentWorld.Column(list, "Text-name"));
        Assert.Equal(new[] { "3100", "2500", "0" }, TournamentWorld.Column(list, "Text-score"));
        Tap("Boost/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        Social.OpenPanel<FriendsProgress>("btn-map-list", "FriendsProgress");
        EngineLoop.Run(1f);
        Transform episode = Scene.Canvas.Find(Social.Panel + "FriendsProgress/Episodes/Episode_1");
        Assert.Equal(new[] { "FBLevelFRImg_1_1", "FBLevelFRImg_1_4", "FBLevelFRImg_1_5" },
            episode.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.StartsWith("FBLevel")).Select(t => t.name));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Signed in, an avatar picked (the avatar screen as a tournament's start opens it) marks the player's level on
    // the friends' progress, the player alone there (level 1).
    [Fact]
    public void TheAvatarPickedWhileSignedInMarksThePlayersLevelOnTheFriendsProgress()
    {
        Sample();
        CloudWorld.Launch();
        CloudWorld.Synced();
        Social.Connect();
        GameController.instance.SpawnUIScreen("UserAvatarSelection", false, 1.75f);
        WaitFor("UserAvatarSelection");
        Tap("UserAvatarSelection/Main-Content/btn-save");
        WaitFor("EpisodeScreen");

        Social.OpenPanel<FriendsProgress>("btn-map-list", "FriendsProgress");
        EngineLoop.Run(1f);
        Transform me = Scene.Canvas.Find(Social.Panel + "FriendsProgress/Episodes/Episode_1/FBLevelFRImg_1_1/image");
        Assert.Equal("avatar_" + UserProfile.avatarId, me.GetComponent<Image>().sprite.name);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The login holds across starts (the map shows the friends again); the settings' button, which then says log
    // out, logs out: the friends leave the map, its picture is the avatar again, the player's marker has its plain
    // frame back, and the next start finds the guest.
    [Fact]
    public void TheLoginHoldsAcrossStartsUntilTheSettingsLogOut()
    {
        Sample();
        CloudWorld.Launch();
        CloudWorld.Synced();
        Social.Connect();
        EngineLoop.Quit();

        CloudWorld.Launch();
        CloudWorld.Synced();
        Assert.True(Singleton<FacebookManager>.Instance.isUserLoggedIn());
        Assert.Equal(2, Social.MapFrames().Length);
        SetUserImage map = Scene.Canvas.Find("EpisodeScreen/Top-Panel/img-user").GetComponent<SetUserImage>();
        Assert.NotEqual("avatar_" + UserProfile.avatarId, map.imgUser.sprite.name);
        GameObject marker = EpisodeScreenManager.instance._movingObject.transform.Find("Content/regular-frame").gameObject;
        Assert.False(marker.activeSelf);
        Social.OpenPanel<Settings_Screen>("btn-settings-main", "Setting");
        Text button = Scene.Canvas.Find(Social.Panel + "Setting/Main-Content/btn-Facebook/txt-ConnectTofb").GetComponent<Text>();
        Assert.Equal("Log Out", button.text);

        Tap(Social.Panel + "Setting/Main-Content/btn-Facebook");
        EngineLoop.Run(2f);
        Assert.False(Singleton<FacebookManager>.Instance.isUserLoggedIn());
        Assert.Equal("Connect", button.text);
        Assert.Empty(Social.MapFrames());
        Assert.Equal("avatar_" + UserProfile.avatarId, map.imgUser.sprite.name);
        Assert.True(marker.activeSelf);
        EngineLoop.Quit();

        CloudWorld.Launch();
        Assert.False(Singleton<FacebookManager>.Instance.isUserLoggedIn());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The inbox lists the requests waiting: Ann's life, which accepted adds a life, and Bob's ask, which answered
    // sends him one; both are done with at the service. Emptied, the inbox offers to send lives, which go to the
    // friends picked (all, at first).
    [Fact]
    public void TheInboxTakesTheLifeSentAnswersTheLifeAskedAndSendsLives()
    {
        Sample();
        CloudWorld.Launch();
        CloudWorld.Synced();
        Social.Connect();
        LifeController.Instance.ReduceLife(1);
        Social.OpenPanel<FacebookInbox>("btn-inbox", "Facebook-Inbox");
        Assert.Equal(new[] { "Ann Lee sent you a life", "Bob Ray asked you for a life" },
            TournamentWorld.Column(Social.Panel + "Facebook-Inbox/InboxDialog/Messages", "Text-messgae"));

        Assert.Equal(4, LifeController.Instance.livesCount);
        Tap(Social.Panel + "Facebook-Inbox/InboxDialog/btn-accept");
        EngineLoop.Run(2f);
        Assert.Equal(5, LifeController.Instance.livesCount);
        Assert.Empty(Social.RequestsTo(Social.Me));
        Assert.Equal(new[] { Social.Me + " send_life" }, Social.RequestsTo(Social.Bob));

        Tap(Social.Panel + "Facebook-Inbox/SendLivesDialog/btn-sendlives");
        WaitFor("Facebook-SendLives");
        Assert.Equal(new[] { "Ann Lee", "Bob Ray" }, TournamentWorld.Column("Facebook-SendLives/Main-Content/GameFriendPanel/Friends", "Text-name"));
        Tap("Facebook-SendLives/Main-Content/btn-send");
        EngineLoop.Run(2f);
        Assert.Equal(new[] { Social.Me + " send_life" }, Social.RequestsTo(Social.Ann));
        Assert.Equal(2, Social.RequestsTo(Social.Bob).Length);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Out of lives, asking friends connects the player first; asked again, it lists the friends who play, all
    // picked, and each gets a request for a life.
    [Fact]
    public void OutOfLivesThePlayerAsksTheFriendsWhoPlayForLives()
    {
        Sample();
        Rewards.OutOfLives(5);
        Tap(Rewards.Buttons + "btn-askfriend");
        Social.Connected();
        WaitFor("NoLifeLeft");

        Tap(Rewards.Buttons + "btn-askfriend");
        WaitFor("Facebook-Lives");
        Assert.Equal(new[] { "Ann Lee", "Bob Ray" }, TournamentWorld.Column("Facebook-Lives/Main-Content/GameFriendPanel/Friends", "Text-name"));
        Tap("Facebook-Lives/Main-Content/btn-send");
        EngineLoop.Run(2f);
        Assert.Equal(new[] { Social.Me + " ask_life" }, Social.RequestsTo(Social.Ann));
        Assert.Contains(Social.Me + " ask_life", Social.RequestsTo(Social.Bob));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The daily reward's shares, hidden until a box is opened: the Twitter share signs in as the device's account and
    // tweets, paying 5 coins; the Facebook share of a logged-out player connects first (the first login's 10
    // coins), and the connection screen closes itself and the reward posts.
    [Fact]
    public void TheDailyRewardsSharesTweetAndPostAndPayTheirCoins()
    {
        Sample();
        CloudWorld.ReachedOnAnotherDevice(6);
        WaitFor("DailyRewards");
        Assert.False(Scene.Canvas.Find("DailyRewards/Main-Content/Bottom-Panel").gameObject.activeSelf);
        Tap("DailyRewards/Main-Content/Boxes/Box-3/Box-3");
        EngineLoop.Run(5f);
        int coins = UserProfile.CoinBalance;

        Tap("DailyRewards/Main-Content/Bottom-Panel/btn-TW-share");
        EngineLoop.Run(1f);
        Assert.Equal(coins + 5, UserProfile.CoinBalance);
        Assert.StartsWith("I just collected my daily reward!", Assert.Single(TwitterData.Current.Tweets).Text);
        Assert.False(Scene.Canvas.Find("DailyRewards/Main-Content/Bottom-Panel/btn-TW-share").gameObject.activeSelf);

        Tap("DailyRewards/Main-Content/Bottom-Panel/btn-FB-share");
        WaitFor("FacebookConnection", ready: false);
        Assert.True(EngineLoop.RunUntil(() => FacebookData.Current.Posts.Count > 0, 30f));
        FacebookData.Post post = Assert.Single(FacebookData.Current.Posts);
        Assert.Equal(Social.Me, post.From);
        Assert.Equal("Daily Reward", post.Name);
        Assert.Equal(coins + 15, UserProfile.CoinBalance);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The star tournament's winner shares the win: the Facebook button connects a logged-out player and posts.
    [Fact]
    public void TheTournamentWinnersShareConnectsAndPosts()
    {
        string folder = Path.Combine(DataPath, "Server");
        Directory.CreateDirectory(folder);
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "Server", "Sample", "Server", "Facebook.json"), Path.Combine(folder, "Facebook.json"));
        System.Environment.SetEnvironmentVariable(InMemoryTables.FolderSetting, folder);
        GameServer server = StartServer();
        server.Tournaments.AddTournament(System.DateTime.UtcNow.AddHours(-1), System.DateTime.UtcNow.AddSeconds(15));
        TournamentWorld.Live();
        TournamentWorld.Map(40);
        WaitFor("TournamentStartScreen");
        Tap("TournamentStartScreen/Main-Content/btn-close");
        WaitFor("Tournament", 20f);
        Tap("Tournament/Main-Content/btn-close");
        WaitFor("Tournament_Winner");

        Tap("Tournament_Winner/Main-Content/Bottom-Panel/btn-share");
        Social.Connected();
        EngineLoop.Run(3f);
        Assert.Equal("Reward", Assert.Single(FacebookData.Current.Posts).Name);
        Assert.False(Scene.Canvas.Find("Tournament_Winner/Main-Content/Bottom-Panel/btn-share").gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
