using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The Facebook manager started as the start starts it, and the social screens from their shipped prefabs. The
// sign-in stand-ins answer as the services would with nobody signed in: the login is cancelled, graph calls,
// app requests and shares end in an error, a Twitter login fails.
public static class Social
{
    public const string Panel = "EpisodeScreen/right-side-panel-main/";

    // The game started for a saved adult player who has no lives left; the start brings the Facebook SDK up.
    public static FacebookManager Launch()
    {
        PlayerPrefs.SetInt("StoredLivesCount", 0);
        PlayerPrefs.SetString("LastLifeRefillTime", DateTime.Now.ToBinary().ToString());
        Scene.Launch();
        FacebookManager fb = Singleton<FacebookManager>.Instance;
        Assert.True(EngineLoop.RunUntil(() => fb.isFBInitialized, 2f));
        return fb;
    }

    // The map's right side panel button (btn-inbox, btn-map-list) opens its screen beside the map.
    public static T OpenPanel<T>(string button, string screen) where T : Component
    {
        Tap(Panel + "right-side-panel/" + button);
        WaitFor(screen);
        return TopScreen<T>();
    }

    public static Transform[] Rows(FacebookInbox inbox)
    {
        return inbox.MessagesPanel.Cast<Transform>().Where(r => r.gameObject.activeSelf).ToArray();
    }
}

public class SocialTests : GameTest
{
    // The start: FB_Init after the age answer (an adult) brings the SDK up with nobody logged in;
    // the deferred campaign link is answered with an error, so the install counts as organic and
    // the link is not asked for again; the Google Play sign-in leaves the player signed out.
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

    // The map's offer to connect to Facebook (which it makes after some levels' wins); its connect button opens
    // the connection screen, which logs in a moment later. The login is cancelled, the login handler reports
    // false and the screen shows the failure message; OK goes back to the map, and the player is still the
    // logged-out guest with the same profile.
    [Fact]
    public void ACancelledFacebookLoginFromTheMapsOfferEndsInTheFailureMessageWithTheProfileUnchanged()
    {
        bool? loginReported = null;
        FacebookManager.OnLoginCompleted += ok => loginReported = ok;
        Scene.Launch();
        GameController.instance.SpawnUIScreen("ConnectToFacebook");
        WaitFor("ConnectToFacebook");
        int coins = UserProfile.CoinBalance;
        string uid = UserProfile.uniqueId;

        Tap("ConnectToFacebook/Main-Content/btn-connect");
        WaitFor("FacebookConnection", ready: false);
        LoginToFacebook login = TopScreen<LoginToFacebook>();
        Assert.True(login.ConnectionLoading.activeSelf);
        EngineLoop.Run(2f);
        Assert.False(loginReported.Value);
        Assert.True(login.ConnectionFail.activeSelf);
        Assert.False(login.ConnectionSuccess.activeSelf || login.ConnectionLoading.activeSelf);

        Tap("FacebookConnection/Main-Content/Buttons/btn-OK");
        WaitFor("EpisodeScreen");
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
        Social.Launch();
        FacebookInbox inbox = Social.OpenPanel<FacebookInbox>("btn-inbox", "Facebook-Inbox");
        Assert.True(inbox.LoginDialog.activeSelf);
        Assert.False(inbox.InboxDialog.activeSelf || inbox.SendLivesDialog.activeSelf);
        Assert.Empty(Social.Rows(inbox));

        Tap(Social.Panel + "Facebook-Inbox/LoginDialog/MainContent/btn-login");
        WaitFor("FacebookConnection", ready: false);
        EngineLoop.Run(2f);
        Assert.True(TopScreen<LoginToFacebook>().ConnectionFail.activeSelf);
        Assert.Null(Scene.Canvas.Find(Social.Panel + "Facebook-Inbox"));
    }

    // The inbox lists the gift requests the manager holds (where GetAppRequestData keeps a graph answer's
    // requests; the stand-in's graph answers an error, so the test puts them there) once the map asks for them.
    // Accepting a sent life adds one life and removes the request; the ask for a life is answered with a life
    // sent back, which the app request's error answer fails, so that request stays.
    [Fact]
    public void AcceptingALifeRequestAddsOneLifeAndRemovesItWhileAnAskWhoseReplyFailsStays()
    {
        FacebookManager fb = Social.Launch();
        fb.lstAppRequestsData.Add(new AppRequestsData("req-1", "friend-a", "send_life", "Anna", "send_life", "send_life"));
        fb.lstAppRequestsData.Add(new AppRequestsData("req-2", "friend-b", "ask_life", "Ben", "ask_life", "ask_life"));
        FacebookInbox inbox = Social.OpenPanel<FacebookInbox>("btn-inbox", "Facebook-Inbox");
        fb.GetAppRequestData();
        EngineLoop.Run(0.5f);
        Assert.True(inbox.InboxDialog.activeSelf);
        Assert.Equal(new[] { "Message_0", "Message_1" }, Social.Rows(inbox).Select(r => r.name).ToArray());
        Assert.Equal(0, Singleton<LifeController>.Instance.livesCount);

        Tap(Social.Panel + "Facebook-Inbox/InboxDialog/btn-accept");
        EngineLoop.Run(1f);

        Assert.Equal(1, Singleton<LifeController>.Instance.livesCount);
        Assert.Equal(new[] { "req-2" }, fb.lstAppRequestsData.Select(r => r.request_id).ToArray());
        Assert.Single(Social.Rows(inbox));
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A life sent to a friend is kept in the player's FacebookData file with its time; a day later
    // the record goes and the friend can be sent a life again, before that the friend stays blocked.
    [Fact]
    public void AFriendSentALifeStaysBlockedForADayAsTheFacebookDataFileRecordsIt()
    {
        double now = (DateTime.Now - new DateTime(1970, 1, 1).ToLocalTime()).TotalSeconds;
        string file = Path.Combine(DataPath, "FacebookData.xml");
        File.WriteAllText(file, new XElement("Resources",
            new XElement("FBReqData", new XAttribute("MeId", "me-1"), new XAttribute("FbId", "friend-a"), new XAttribute("Data", "send_life"), new XAttribute("TimeStamp", (now - 86400 - 3600).ToString())),
            new XElement("FBReqData", new XAttribute("MeId", "me-1"), new XAttribute("FbId", "friend-b"), new XAttribute("Data", "send_life"), new XAttribute("TimeStamp", (now - 3600).ToString()))).ToString());
        PlayerPrefs.SetString("FacebookId", "me-1");
        FacebookManager fb = Social.Launch();
        Assert.Equal("me-1", fb.MeId);
        PlayingFriendsData anna = new PlayingFriendsData("friend-a", "Anna", "https://graph.facebook.com/friend-a/picture?type=large");
        PlayingFriendsData ben = new PlayingFriendsData("friend-b", "Ben", "https://graph.facebook.com/friend-b/picture?type=large");
        fb.lstPlayingFriendsData.Add(anna);
        fb.lstPlayingFriendsData.Add(ben);

        fb.UpdateRequest();

        Assert.True(anna.canSendLife);
        Assert.False(ben.canSendLife);
        Assert.Equal(new[] { "friend-b" }, XDocument.Load(file).Descendants("FBReqData").Select(n => n.Attribute("FbId").Value).ToArray());
    }

    // The friends' progress map with nobody logged in: the episodes the level count needs are made from the five
    // section templates, each shows its stars, the path is filled up to the player's level, and the player's
    // own marker stands on the path at that level. An episode's button closes the panel to move the map there.
    [Fact]
    public void TheFriendsProgressMapShowsThePlayerAloneAtTheirLevelWhenNotLoggedIn()
    {
        Social.Launch();
        Unlock(5);
        foreach (int level in new[] { 1, 2 })
        {
            LevelData data = UserProfile.instance.GetLevelData(level);
            data.LevelStar = 4 - level;
            UserProfile.instance.UpdateLevelData(data);
        }
        Social.OpenPanel<FriendsProgress>("btn-map-list", "FriendsProgress");
        EngineLoop.Run(1f);

        Transform episodes = Scene.Canvas.Find(Social.Panel + "FriendsProgress/Episodes");
        int count = UserProfile.TotalLevels / UserProfile.EpisodeTotalLevels;
        Assert.Equal(count, episodes.childCount);
        Assert.Equal("Episode_" + count, episodes.GetChild(0).name);
        Assert.Equal((count * 40).ToString(), episodes.GetChild(0).Find("text-Level").GetComponent<Text>().text);
        Assert.Equal("5/120", episodes.Find("Episode_1/img-BGCake/img-Bottombanner/txt-No").GetComponent<Text>().text);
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
        PlayerPrefs.SetInt("AvatarID", 3);
        CloudWorld.Launch();
        CloudWorld.Synced();
        SetUserImage map = Scene.Canvas.Find("EpisodeScreen/Top-Panel/img-user").GetComponent<SetUserImage>();
        Assert.Equal("avatar_3", map.imgUser.sprite.name);
        Tap("EpisodeScreen/right-side-panel-main/right-side-panel/btn-settings-main");
        WaitFor("Setting");
        Tap("EpisodeScreen/right-side-panel-main/Setting/Main-Content/Avatar");
        WaitFor("UserAvatarSelection");
        Transform avatars = Scene.Canvas.Find("UserAvatarSelection/Main-Content/Scroll/Content");
        Assert.Equal(32, avatars.childCount);
        Assert.True(avatars.Find("avatar_3/badge").gameObject.activeSelf);

        Tap("UserAvatarSelection/Main-Content/Scroll/Content/avatar_7");
        Play("type UserAvatarSelection/Main-Content/name Al");
        Tap("UserAvatarSelection/Main-Content/btn-save");
        Assert.True(avatars.Find("avatar_7/badge").gameObject.activeSelf);
        Assert.False(avatars.Find("avatar_3/badge").gameObject.activeSelf);
        WaitFor("EpisodeScreen");
        Assert.Equal("Al", Singleton<TournamentController>.Instance.UserName);
        UsersProfileData cloud = InMemoryTables.Load<UsersProfileData>(RegionEndpoint.USWest2, UserProfile.uniqueId);
        Assert.Equal(7, cloud.AvatarId);
        Assert.Equal("Al", cloud.UserName);
        Assert.Equal("avatar_7", map.imgUser.sprite.name);
        Assert.Equal("Al", map.txtUserName.text);
        EngineLoop.Quit();

        CloudWorld.Launch();
        map = Scene.Canvas.Find("EpisodeScreen/Top-Panel/img-user").GetComponent<SetUserImage>();
        Assert.Equal(7, UserProfile.avatarId);
        Assert.Equal("avatar_7", map.imgUser.sprite.name);
        Assert.Equal("Al", map.txtUserName.text);
        GameController.instance.SpawnUIScreen("UserAvatarSelection");
        WaitFor("UserAvatarSelection");
        Assert.Equal("Al", Scene.Canvas.Find("UserAvatarSelection/Main-Content/name").GetComponent<InputField>().text);
        Play("type UserAvatarSelection/Main-Content/name    ");
        Tap("UserAvatarSelection/Main-Content/btn-save");
        WaitFor("EpisodeScreen");
        Assert.Equal("Al", UserProfile.instance.GetUserName());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The settings' login screen: its login, sign-up and forgotten-password buttons each show their form in place
    // of the choices, and close takes the player back to the settings.
    [Fact]
    public void TheSettingsLoginScreenShowsTheChosenForm()
    {
        Social.Launch();
        Tap("EpisodeScreen/right-side-panel-main/right-side-panel/btn-settings-main");
        WaitFor("Setting");
        Tap("EpisodeScreen/right-side-panel-main/Setting/Main-Content/btn-Login");
        WaitFor("SettingLogin");
        Tap("SettingLogin/Main-Content/Options/btn-login");
        Assert.True(Scene.Canvas.Find("SettingLogin/Main-Content/Login").gameObject.activeSelf);
        Assert.False(Scene.Canvas.Find("SettingLogin/Main-Content/Options").gameObject.activeSelf);

        EngineLoop.Run(1f);
        Tap("SettingLogin/Main-Content/btn-close");
        WaitFor("Setting");
    }

    // A share answered with an error reports false to its screen, whose reward is granted only on true. The daily
    // reward offers its shares once a box is opened: the Twitter share (five coins) stops at the failed Twitter
    // login, and the Facebook share of a logged-out player opens the connection screen, whose login is cancelled.
    [Fact]
    public void TheDailyRewardsSharesEndAtTheFailedSignInsAndGrantNoReward()
    {
        EpisodeMap.Launch(6);
        FacebookManager fb = Singleton<FacebookManager>.Instance;
        bool? shared = null;
        fb.ShareMessage("title", "message", fb.FBStoreLink, fb.FBBanner_Path + "banner_1.jpg", ok => shared = ok);
        EngineLoop.Run(0.2f);
        Assert.False(shared.Value);

        Tap("DailyRewards/Main-Content/Boxes/Box-3/Box-3");
        EngineLoop.Run(5f);
        int coins = UserProfile.CoinBalance;
        Tap("DailyRewards/Main-Content/Bottom-Panel/btn-TW-share");
        EngineLoop.Run(1f);
        Assert.Equal(0, PlayerPrefs.GetInt("isDailyRewardTwitterShare", 0));
        Assert.True(Scene.Canvas.Find("DailyRewards/Main-Content/Bottom-Panel/btn-TW-share").gameObject.activeSelf);

        Tap("DailyRewards/Main-Content/Bottom-Panel/btn-FB-share");
        WaitFor("FacebookConnection", ready: false);
        EngineLoop.Run(2f);
        Assert.True(TopScreen<LoginToFacebook>().ConnectionFail.activeSelf);
        Assert.Equal(coins, UserProfile.CoinBalance);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
