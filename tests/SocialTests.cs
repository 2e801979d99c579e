using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The Facebook manager started as the start starts it, and the social screens from their shipped prefabs. The
// sign-in stand-ins answer as the services would with nobody signed in: the login is cancelled, graph calls,
// app requests and shares end in an error, a Twitter login fails; so no friend, request or life ever comes, and
// only the logged-out branches are played.
public static class Social
{
    public const string Panel = "EpisodeScreen/right-side-panel-main/";

    // The map's right side panel button (btn-inbox, btn-map-list, btn-settings-main) opens its screen beside the map.
    public static T OpenPanel<T>(string button, string screen) where T : Component
    {
        Tap(Panel + "right-side-panel/" + button);
        WaitFor(screen);
        return TopScreen<T>();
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

    // The settings' Facebook button opens the connection screen, which logs in a moment later. The login is
    // cancelled, the login handler reports false and the screen shows the failure message; OK goes back to the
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

    // The daily reward (offered from level 6, here reached on the player's other device) offers its shares once a
    // box is opened: the Twitter share (five coins) stops at the failed Twitter login, and the Facebook share of a
    // logged-out player opens the connection screen, whose login is cancelled. No reward is granted.
    [Fact]
    public void TheDailyRewardsSharesEndAtTheFailedSignInsAndGrantNoReward()
    {
        StartServer();
        CloudWorld.ReachedOnAnotherDevice(6);
        WaitFor("DailyRewards");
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
