using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The Facebook manager started as the start starts it, and the social screens as their scripts find
// them. The sign-in stand-ins answer as the services would with nobody signed in: the login is
// cancelled, graph calls, app requests and shares end in an error, a Twitter login fails.
public static class Social
{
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

    // "FacebookConnection": the loading, success and failure panels and the OK and close buttons.
    public static LoginToFacebook LoginScreen()
    {
        return Scene.Screen<LoginToFacebook>("FacebookConnection", null, l =>
        {
            l.ConnectionLoading = Node(l.transform, "Connecting").gameObject;
            l.ConnectionSuccess = Node(l.transform, "Connected").gameObject;
            l.ConnectionFail = Node(l.transform, "Failed").gameObject;
            l.btnOK = Part<Button>(l.transform, "Buttons/btn-OK");
            l.btnClose = Part<Button>(l.transform, "Buttons/btn-close");
        });
    }

    // "Facebook-Inbox": the login, inbox and send-lives dialogs, and the message row template (a
    // toggle, the message's picture and text, the sender's picture), ticked as the prefab has it.
    public static FacebookInbox InboxScreen()
    {
        return Scene.Screen<FacebookInbox>("Facebook-Inbox", s =>
        {
            foreach (string part in new[] { "Text-playwithfrined", "free-coins" })
                Node(s, "LoginDialog/MainContent/" + part);
            Part<Text>(s, "LoginDialog/MainContent/Text-coinsFree-other");
            Transform row = Inactive(s, "Message");
            row.gameObject.AddComponent<Toggle>().isOn = true;
            Part<Image>(row, "Image-message");
            Part<Text>(row, "Text-messgae");
            Part<Image>(row, "Friend-image/Image-Profilepic");
        }, i =>
        {
            i.LoginDialog = i.transform.Find("LoginDialog").gameObject;
            i.InboxDialog = Node(i.transform, "InboxDialog").gameObject;
            i.SendLivesDialog = Node(i.transform, "SendLivesDialog").gameObject;
            i.MessagesPanel = Node(i.transform, "InboxDialog/Messages");
            i.MessagesDataPanelTemplate = i.transform.Find("Message");
            i.ToggleSelectAll = Part<Toggle>(i.transform, "InboxDialog/toggle-all");
            i.BtnAccept = Part<Button>(i.transform, "InboxDialog/btn-accept");
            i.btnInvite = Node(i.transform, "SendLivesDialog/btn-invite").gameObject;
            i.btnSendLives = Node(i.transform, "SendLivesDialog/btn-sendlives").gameObject;
            i.image_life = new Sprite();
        });
    }

    public static Transform[] Rows(FacebookInbox inbox)
    {
        return inbox.MessagesPanel.Cast<Transform>().Where(r => r.gameObject.activeSelf).ToArray();
    }

    // "UserAvatarSelection": the avatar frame template (picture, button, badge), the scroll list,
    // the name field and the preview.
    public static SelectAvatar AvatarScreen(UserAvatar avatars)
    {
        return Scene.Screen<SelectAvatar>("UserAvatarSelection", s =>
        {
            Transform frame = Inactive(s, "frame");
            frame.gameObject.AddComponent<Image>();
            frame.gameObject.AddComponent<Button>();
            Inactive(frame, "badge");
        }, a =>
        {
            a.useravtarData = avatars;
            a.frameContainer = a.transform.Find("frame");
            a.ScrollRect = Node(a.transform, "Scroll");
            a.ScrollContent = Node(a.transform, "Scroll/Content");
            a.nameField = Part<InputField>(a.transform, "name");
            a.selectedAvatarSprite = Part<Image>(a.transform, "selected");
        });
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

    // The connect offer's button opens the connection screen, which logs in a moment later; the
    // login is cancelled, the login handler reports false, and the screen shows the failure. The
    // player stays a logged-out guest and the map's connect button stays.
    [Fact]
    public void ACancelledFacebookLoginLeavesThePlayerLoggedOutAndTheConnectionScreenShowsTheFailure()
    {
        FacebookManager fb = Social.Launch();
        GameObject connectButton = Node(Scene.Canvas, "EpisodeScreen/btn-fbconnect").gameObject;
        connectButton.AddComponent<UpdateFacebookButton>();
        bool? loginReported = null;
        Action<bool> listener = ok => loginReported = ok;
        FacebookManager.OnLoginCompleted += listener;
        ConnectToFacebook offer = Scene.Screen<ConnectToFacebook>("ConnectToFacebook", s => Node(s, "btn-connect"));
        LoginToFacebook login = Social.LoginScreen();
        GameController.instance.SpawnUIScreen("ConnectToFacebook");
        EngineLoop.Run(0.5f);

        offer.OnConnectButtonPressed(Node(offer.transform, "btn-connect"));
        EngineLoop.Run(0.5f);
        Assert.Equal("FacebookConnection", Top);
        Assert.True(login.ConnectionLoading.activeSelf);

        EngineLoop.Run(2f);
        Assert.False(loginReported.Value);
        Assert.True(login.ConnectionFail.activeSelf);
        Assert.False(login.ConnectionSuccess.activeSelf);
        Assert.False(login.ConnectionLoading.activeSelf);
        Assert.True(login.btnOK.gameObject.activeSelf);

        Assert.False(fb.isUserLoggedIn());
        Assert.Equal(0, PlayerPrefs.GetInt("isFacebookLoginDone", 0));
        Assert.Equal(0, PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0));
        Assert.Equal(fb.DefaultId, fb.MeId);
        Assert.Equal("Guest User", fb.MeName);
        Assert.True(connectButton.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The inbox lists the gift requests the manager holds (where GetAppRequestData keeps a graph
    // answer's requests; the stand-in's graph answers an error, so the test puts them there) once
    // the map asks for them. Accepting a sent life adds one life and removes the request; the ask for
    // a life is answered with a life sent back, which the app request's error answer fails, so that
    // request stays.
    [Fact]
    public void AcceptingALifeRequestAddsOneLifeAndRemovesItWhileAnAskWhoseReplyFailsStays()
    {
        FacebookManager fb = Social.Launch();
        fb.lstAppRequestsData.Add(new AppRequestsData("req-1", "friend-a", "send_life", "Anna", "send_life", "send_life"));
        fb.lstAppRequestsData.Add(new AppRequestsData("req-2", "friend-b", "ask_life", "Ben", "ask_life", "ask_life"));
        FacebookInbox inbox = Social.InboxScreen();
        GameController.instance.SpawnUIScreen("Facebook-Inbox");
        EngineLoop.Run(0.5f);
        fb.GetAppRequestData();
        EngineLoop.Run(0.5f);
        Assert.True(inbox.InboxDialog.activeSelf);
        Assert.Equal(new[] { "Message_0", "Message_1" }, Social.Rows(inbox).Select(r => r.name).ToArray());
        Assert.Equal(0, Singleton<LifeController>.Instance.livesCount);

        inbox.OnAcceptButtonPressed(inbox.BtnAccept);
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

    // The friends' progress map with nobody logged in: the episodes the level count needs are made
    // from the five section templates, each shows its stars, the path is filled up to the player's
    // level, and the player's own marker stands on the path at that level.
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
        FriendsProgress map = Scene.Screen<FriendsProgress>("FriendsProgress", s =>
        {
            for (int i = 1; i <= 5; i++)
            {
                Transform episode = Node(s, "Episodes/Episode_" + i);
                Part<Text>(episode, "img-BGCake/img-Bottombanner/txt-No");
                Part<Text>(episode, "text-Level");
                Part<BezierCurve>(episode, "Path").points = new[] { new Vector3(0, 0, 0), new Vector3(0, 400, 0), new Vector3(0, 800, 0) };
                Part<Image>(episode, "Path/Image");
                Node(episode, "Line");
                Inactive(episode, "Line (1)");
            }
            Transform marker = Inactive(s, "maplevel");
            foreach (string part in new[] { "fbFrame", "image", "frame", "Multi-frame/image" })
                Part<Image>(marker, part);
        }, m =>
        {
            Set(m, "EpisodeContainer", m.transform.Find("Episodes"));
            Set(m, "maplevel", m.transform.Find("maplevel"));
        });
        GameController.instance.SpawnUIScreen("FriendsProgress");
        EngineLoop.Run(1.5f);

        Transform episodes = map.transform.Find("Episodes");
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
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The avatar screen lists every avatar of the asset; a picked avatar and a new name are saved
    // (PlayerPrefs, the profile, the tournaments' names) and every picture widget shows them at once.
    [Fact]
    public void ChoosingAnAvatarAndANameSavesBothAndRefreshesThePictureWidgets()
    {
        Social.Launch();
        UserAvatar avatars = Resources.Load<UserAvatar>("UserAvatar");
        foreach (AvatarImages avatar in avatars.lst_avatarImages)
            avatar.avatarImage = new Sprite { name = "avatar-" + avatar.avatarId };
        UserProfile.instance.AvatarDetails = avatars;
        UserProfile.avatarId = 3;
        SetUserImage widget = Node(Scene.Canvas, "EpisodeScreen/btn-profile").gameObject.AddComponent<SetUserImage>();
        widget.imgUser = Part<Image>(widget.transform, "img-avatar");
        widget.txtUserName = Part<Text>(widget.transform, "txt-name");
        widget.gameObject.SetActive(false);
        widget.gameObject.SetActive(true);
        Assert.Equal("avatar-3", widget.imgUser.sprite.name);

        SelectAvatar screen = Social.AvatarScreen(avatars);
        GameController.instance.SpawnUIScreen("UserAvatarSelection");
        EngineLoop.Run(0.5f);
        Assert.Equal(32, screen.ScrollContent.childCount);
        Assert.True(screen.ScrollContent.Find("avatar_3/badge").gameObject.activeSelf);

        screen.ScrollContent.Find("avatar_7").GetComponent<Button>().onClick.Invoke();
        screen.nameField.text = "Al";
        screen.OnSaveButtonPressed(Part<Button>(screen.transform, "btn-save"));
        EngineLoop.Run(1f);

        Assert.True(screen.ScrollContent.Find("avatar_7/badge").gameObject.activeSelf);
        Assert.False(screen.ScrollContent.Find("avatar_3/badge").gameObject.activeSelf);
        Assert.Equal(7, UserProfile.avatarId);
        Assert.Equal(7, PlayerPrefs.GetInt("AvatarID"));
        Assert.Equal("Al", PlayerPrefs.GetString("GameUserName"));
        Assert.Equal("Al", Singleton<TournamentController>.Instance.UserName);
        Assert.Equal("avatar-7", widget.imgUser.sprite.name);
        Assert.Equal("Al", widget.txtUserName.text);
        Assert.False(screen.gameObject.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The display name's rules: the avatar screen keeps the old name when the new one is blank, and
    // the name entry's send button takes a name of at least two characters (spaces aside).
    [Theory]
    [InlineData("a", false)]
    [InlineData(" b ", false)]
    [InlineData("Al", true)]
    public void ANameNeedsTwoCharactersToBeSent(string name, bool sendable)
    {
        Social.Launch();
        TournamentSetName entry = Scene.Screen<TournamentSetName>("TournamentSetName", s => Part<Image>(s, "btn-send"), t =>
        {
            t.MessageText = Part<InputField>(t.transform, "input");
            t.SendButton = Part<Button>(t.transform, "btn-send");
        });
        GameController.instance.SpawnUIScreen("TournamentSetName");
        EngineLoop.Run(0.2f);
        Assert.False(entry.SendButton.interactable);

        entry.MessageText.text = name;
        entry.OnValueChange(name);

        Assert.Equal(sendable, entry.SendButton.interactable);
    }

    [Fact]
    public void ABlankNameOnTheAvatarScreenKeepsTheOldName()
    {
        Social.Launch();
        UserProfile.instance.SetUserName("Anna");
        SelectAvatar screen = Social.AvatarScreen(UserProfile.instance.AvatarDetails);
        GameController.instance.SpawnUIScreen("UserAvatarSelection");
        EngineLoop.Run(0.5f);
        Assert.Equal("Anna", screen.nameField.text);

        screen.nameField.text = "   ";
        screen.OnSaveButtonPressed(Part<Button>(screen.transform, "btn-save"));
        EngineLoop.Run(1f);

        Assert.Equal("Anna", PlayerPrefs.GetString("GameUserName"));
        Assert.Equal("Anna", UserProfile.instance.GetUserName());
    }

    // A share answered with an error reports false to the sharing screen, whose reward is granted
    // only on true; the daily reward's Twitter share (five coins) stops at the failed Twitter login.
    [Fact]
    public void AShareAnsweredWithAnErrorGrantsNoShareReward()
    {
        FacebookManager fb = Social.Launch();
        bool? shared = null;
        fb.ShareMessage("title", "message", fb.FBStoreLink, fb.FBBanner_Path + "banner_1.jpg", ok => shared = ok);
        EngineLoop.Run(0.2f);
        Assert.False(shared.Value);

        DailyRewards daily = GameController.instance.SpawnUIScreen("DailyRewards").GetComponent<DailyRewards>();
        EngineLoop.Run(0.5f);
        int coins = UserProfile.CoinBalance;
        GameObject twitter = daily.transform.Find("Main-Content/Bottom-Panel/btn-TW-share").gameObject;
        daily.OnTwShareClick(twitter);
        EngineLoop.Run(1f);

        Assert.Equal(coins, UserProfile.CoinBalance);
        Assert.Equal(0, PlayerPrefs.GetInt("isDailyRewardTwitterShare", 0));
        Assert.True(twitter.activeSelf);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
