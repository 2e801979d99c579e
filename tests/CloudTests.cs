using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using UnityEngine;
using Xunit;
using static Scene;

// The game started as the program starts it, which runs the cloud sync. The IP lookup goes
// to the stand-in server, whose address is not on the game's list of office addresses, so the player is Live
// and the Live tables (us-west-2) are the ones synced. The buckets are folders under the test's data folder.
public static class CloudWorld
{
    public static InMemoryTable Table(string name)
    {
        return InMemoryTables.Table(RegionEndpoint.USWest2, name);
    }

    // A player who answered the age and privacy questions before; before runs once the save data is loaded.
    public static void Launch(int age = 20, Action<UserProfile> before = null)
    {
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        Scene.Launch(age, before);
    }

    // Runs the frames until the sync that the loader started has finished, and the one the sign-in service
    // starts a second after its init.
    public static void Synced()
    {
        Assert.True(EngineLoop.RunUntil(() => DataBaseManager.Instance.isSyncBefore, 10f), "the sync did not finish");
        EngineLoop.Run(3f);
    }

    // The player's tables: the Live players' in us-west-2, a test player's in ap-northeast-2.
    static RegionEndpoint Region { get { return IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live ? RegionEndpoint.USWest2 : RegionEndpoint.APNortheast2; } }

    // The player's other device has reached the level: the profile row the first start wrote on the server says so,
    // and the next start takes that progress from the server.
    public static void ReachedOnAnotherDevice(int level)
    {
        Launch();
        Synced();
        UsersProfileData row = InMemoryTables.Load<UsersProfileData>(Region, UserProfile.uniqueId);
        row.LastUnlockedLevel = level;
        InMemoryTables.Save(Region, row);
        EngineLoop.Quit();
        Launch();
        Synced();
    }

    // Levels 1 to last-1 played with the score given, the last one unlocked.
    public static void Played(UserProfile profile, int last, int score)
    {
        for (int i = 1; i < last; i++)
        {
            profile.CreatenodeWithDefaultValue(i);
            LevelData level = profile.GetLevelData(i);
            level.LevelStar = 3;
            level.LevelScore = score;
            profile.UpdateLevelData(level);
        }
        profile.CreatenodeWithDefaultValue(last);
        UserProfile.SetLastUnlokedLevel(last);
    }

    public static Dictionary<string, AttributeValue> Row(string table, string uniqueId, string rangeName = null, int range = 0)
    {
        return Table(table).Items.Find(r => (r.ContainsKey("Unique_Id") ? r["Unique_Id"].S : r["UniqueId"].S) == uniqueId
            && (rangeName == null || r[rangeName].N == range.ToString()));
    }

    // The player starts level 1 from the map (its story and its help first) and wins it with the four shots the README
    // gives (its cannon bubbles come in a fixed order); the next button goes on to level 2's booster screen.
    public static void WinLevelOne()
    {
        const string level = "GamePlayParent/GamePlay/Canvas/";
        Ready();
        Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-1");
        WaitFor("Boost");
        Tap("Boost/Main-Content/btn-play");
        foreach (string button in new[] { "Story1(Clone)/Button", "GamePlay_UI/Help_Gameplay/Content/Button" })
        {
            Assert.True(EngineLoop.RunUntil(() => Scene.Canvas.Find(level + button) != null && Scene.Canvas.Find(level + button).gameObject.activeInHierarchy, 10f), "no " + button);
            EngineLoop.Run(1f);
            Tap(level + button);
        }
        EngineLoop.Run(1f);
        foreach (string x in new[] { "232", "232", "712", "904" })
            Play("touch " + x + " 1572", "wait 0.2", "release", "wait 3");
        WaitFor("LevelCompleteFinish", 10f);
        Tap("LevelCompleteFinish/Main-Content/btn-next");
        WaitFor("Boost", 10f);
    }
}

public class CloudTests : GameTest
{
    public CloudTests()
    {
        StartServer();
    }

    static AttributeValue N(int n) { return new AttributeValue { N = n.ToString() }; }

    // A level file as the game reads it from its data folder.
    static void HasElement(System.Xml.Linq.XDocument level, string element)
    {
        Assert.NotNull(level);
        Assert.NotNull(level.Root.Element(element));
    }

    [Fact]
    public void TheFirstSyncWritesTheDevicesProfileAndARecordFurtherAheadWinsProgressAndCoins()
    {
        // The first start on an empty table: the device's own profile is written.
        CloudWorld.Launch();
        CloudWorld.Synced();
        string uid = UserProfile.uniqueId;
        Assert.StartsWith("us-west-2:", uid);
        UsersProfileData written = InMemoryTables.Load<UsersProfileData>(RegionEndpoint.USWest2, uid);
        Assert.Equal(0, written.Coin);
        Assert.Equal(1, written.LastUnlockedLevel);

        // Another device of the same player has reached level 12 with other coins.
        written.LastUnlockedLevel = 12;
        written.Coin = 500;
        written.FreeCoin = 450;
        written.PurchasedCoin = 50;
        InMemoryTables.Save(RegionEndpoint.USWest2, written);
        for (int i = 1; i < 12; i++)
            CloudWorld.Table("bubble_leveldata").Put(new Dictionary<string, AttributeValue> {
                { "Unique_Id", new AttributeValue { S = uid } }, { "LevelNo", N(i) }, { "LevelScore", N(4000) }, { "LevelStar", N(2) } });
        EngineLoop.Quit();

        CloudWorld.Launch();
        CloudWorld.Synced();
        Assert.Equal(uid, UserProfile.uniqueId);
        Assert.Equal(12, UserProfile.LastUnlokedLevel);
        Assert.Equal(500, UserProfile.CoinBalance);
        Assert.Equal(450, UserProfile.GetFreeCoin());
        Assert.Equal(50, UserProfile.GetPurchasedCoin());
        Assert.Equal(4000, UserProfile.instance.GetLevelData(11).LevelScore);
        Assert.Equal(2, UserProfile.instance.GetLevelData(11).LevelStar);
        written = InMemoryTables.Load<UsersProfileData>(RegionEndpoint.USWest2, uid);
        Assert.Equal(12, written.LastUnlockedLevel);
    }

    // A level won without internet waits for its upload (its record could not be sent); the next start online
    // uploads it, and nothing is left waiting.
    [Fact]
    public void ALevelWonOfflineIsUploadedAtTheNextStart()
    {
        CloudWorld.Launch();
        CloudWorld.Synced();
        string uid = UserProfile.uniqueId;
        Application.internetReachability = NetworkReachability.NotReachable;
        CloudWorld.WinLevelOne();
        Assert.Null(CloudWorld.Row("bubble_leveldata", uid, "LevelNo", 1));
        EngineLoop.Pause(true);
        EngineLoop.Quit();

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        CloudWorld.Launch();
        CloudWorld.Synced();
        Assert.Equal("3", CloudWorld.Row("bubble_leveldata", uid, "LevelNo", 1)["LevelStar"].N);
        Assert.Empty(DataBaseManager.Instance.UploadLevelListFromPref);
    }

    [Fact]
    public void ALevelNewerThanTheLastVersionIsDownloadedAndTheVersionSavedOnceNothingIsLeft()
    {
        // The first start downloads version 1.
        string bucket = Path.Combine(DataPath, "S3", "bubble-shooter", "common-levels");
        Directory.CreateDirectory(Path.Combine(bucket, "Version-1"));
        File.WriteAllText(Path.Combine(bucket, "Version-1", "Level-20.xml"), "<Level><Old/></Level>");
        CloudWorld.Launch();
        CloudWorld.Synced();
        HasElement(UserProfile.instance.CheckIfLevelExists("Level-20", "CommonLevels"), "Old");
        Assert.Equal(1, PlayerPrefs.GetInt("LastXmlVersion"));
        EngineLoop.Quit();

        // Versions 2 and 3 come; version 3's file is broken, so it stays waiting.
        Directory.CreateDirectory(Path.Combine(bucket, "Version-2"));
        Directory.CreateDirectory(Path.Combine(bucket, "Version-3"));
        File.WriteAllText(Path.Combine(bucket, "Version-2", "Level-20.xml"), "<Level><New/></Level>");
        File.WriteAllText(Path.Combine(bucket, "Version-3", "Level-21.xml"), "<Level");
        CloudWorld.Launch();
        CloudWorld.Synced();
        HasElement(UserProfile.instance.CheckIfLevelExists("Level-20", "CommonLevels"), "New");
        Assert.Null(UserProfile.instance.CheckIfLevelExists("Level-21", "CommonLevels"));
        Assert.Equal(1, PlayerPrefs.GetInt("LastXmlVersion"));

        // The broken file is mended on the server; the next start downloads what is still newer than version 1.
        EngineLoop.Quit();
        File.WriteAllText(Path.Combine(bucket, "Version-3", "Level-21.xml"), "<Level><Fixed/></Level>");
        CloudWorld.Launch();
        CloudWorld.Synced();
        HasElement(UserProfile.instance.CheckIfLevelExists("Level-21", "CommonLevels"), "Fixed");
        Assert.Equal(3, PlayerPrefs.GetInt("LastXmlVersion"));
    }

    // A level file updated on the server is downloaded at the start and is the one the player then plays.
    [Fact]
    public void ALevelUpdatedOnTheServerIsTheOnePlayed()
    {
        string bucket = Path.Combine(DataPath, "S3", "bubble-shooter", "common-levels", "Version-1");
        Directory.CreateDirectory(bucket);
        System.Xml.Linq.XDocument level = System.Xml.Linq.XDocument.Parse(Resources.Load("Level-1").ToString());
        level.Root.Element("Level-Main").Element("MovesCount").Value = "7";
        File.WriteAllText(Path.Combine(bucket, "Level-1.xml"), level.ToString());
        CloudWorld.Launch();
        CloudWorld.Synced();

        EpisodeMap.Press(1);
        EpisodeMap.PlayOnBoost();
        Assert.Equal(7, LevelInfo.instance.MovesCount);
    }

    [Fact]
    public void ASessionMissingOnTheServerIsUploadedWithItsScreensAndLevels()
    {
        // The first start records session 1 on the device, with level 1 won and level 2 started; the server has lost
        // it by the next start.
        CloudWorld.Launch();
        CloudWorld.Synced();
        string uid = UserProfile.uniqueId;
        CloudWorld.WinLevelOne();
        EpisodeMap.PlayOnBoost();
        EngineLoop.Quit();
        CloudWorld.Table("bubble_session_data").Items.Clear();

        CloudWorld.Launch();
        CloudWorld.Synced();
        Dictionary<string, AttributeValue> row = CloudWorld.Row("bubble_session_data", uid, "SessionId", 1);
        Assert.Equal("EpisodeScreen,Boost,GamePlayParent,LevelCompleteFinish,EpisodeScreen,Boost,GamePlayParent", row["ScreenFlow"].S);
        Assert.Equal(new[] { "2", "1" }, new[] { row["PlayedTotalLevels"].N, row["CompletedLevels"].N });
    }

    // A test player (office address) who has won the last level that ships comes back after a while, once the episode
    // table of this version names 120 levels: the session update downloads episode 3's files (the sample's, on the
    // test bucket), the map builds its buttons, and level 81 opens and plays from its downloaded file.
    [Fact]
    public void ANewEpisodeIsDownloadedAndItsFirstLevelPlayedWhenATestPlayerAtTheLastLevelComesBack()
    {
        StandInServer.GameServer.KeepDataIn(DataPath);
        AtTheOffice();
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected();
        CloudWorld.Launch(before: profile =>
        {
            CloudWorld.Played(profile, 80, 3000);
            LevelData last = profile.GetLevelData(80);
            last.LevelScore = 3000;
            profile.UpdateLevelData(last);
        });
        CloudWorld.Synced();
        InMemoryTables.Save(RegionEndpoint.APNortheast2, new EpisodeUpdateData
            { AppVersion = UserProfile.instance.AppVersion, Platform = UserProfile.instance.PlatForm, TotalLevels = 120 });
        Play("background 401", "wait 5");

        Assert.Equal(120, UserProfile.TotalLevels);
        Assert.Equal(81, UserProfile.LastUnlokedLevel);
        Assert.True(EpisodeMap.LevelButton(81).Find("Level-Content/enable").gameObject.activeInHierarchy);
        EpisodeMap.Press(81);
        Assert.Equal("Level 81", EpisodeMap.Boost.levelTitle.text);
        EpisodeMap.PlayOnBoost();
        Assert.Equal(new[] { 1, 1, 1 }, LevelInfo.instance._BubbleList[0].Take(3).Select(b => b._BubbleType));
        EpisodeMap.AssertRanClean();
    }

    // The IP lookup decides who plays Live: an address on the game's office list is a Local (test) player,
    // whose profile goes to the test tables (ap-northeast-2) under an identity of the test pool; anyone else
    // (here the stand-in server answering the caller's own address) is Live, on the Live tables and pool.
    [Theory]
    [InlineData(false, "us-west-2", "us-west-2:")]
    [InlineData(true, "ap-northeast-2", "us-east-1:")]
    public void TheUserTypeFromTheIpLookupPicksTheRegion(bool atTheOffice, string region, string identityPool)
    {
        if (atTheOffice) AtTheOffice();
        CloudWorld.Launch();
        CloudWorld.Synced();

        Assert.StartsWith(identityPool, UserProfile.uniqueId);
        foreach (RegionEndpoint r in new[] { RegionEndpoint.USWest2, RegionEndpoint.APNortheast2 })
            Assert.Equal(r.SystemName == region ? 1 : 0, InMemoryTables.Table(r, "bubble_userprofile").Items.Count);
    }

    // A profile the SDK cannot read fails the load: the failure is logged and nothing else happens, neither
    // on the device nor on the server.
    [Fact]
    public void AFailedLoadIsOnlyLogged()
    {
        CloudWorld.Launch();
        CloudWorld.Synced();
        string uid = UserProfile.uniqueId;
        EngineLoop.Quit();
        CloudWorld.Row("bubble_userprofile", uid)["LastUnlockedLevel"] = new AttributeValue { S = "twelve" };
        CloudWorld.Row("bubble_userprofile", uid)["Coin"] = N(900);
        CloudWorld.Table("bubble_leveldata").Items.Clear();

        CloudWorld.Launch();
        EngineLoop.Run(5f);
        Assert.False(DataBaseManager.Instance.isSyncBefore);
        Assert.Equal(1, UserProfile.LastUnlokedLevel);
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Equal("twelve", CloudWorld.Row("bubble_userprofile", uid)["LastUnlockedLevel"].S);
        Assert.Empty(CloudWorld.Table("bubble_leveldata").Items);
        Assert.DoesNotContain(EngineLoop.Exceptions, e => e.StackTrace.Contains("DataBaseManager"));
    }
}
