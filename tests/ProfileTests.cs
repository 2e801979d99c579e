/*
 * Checks that the player's profile and its encrypted save files are seeded for a new player,
 * survive a restart, and recover from a corrupt file. Profile.Launch starts the game from its
 * launch scene and hands back the loaded profile. Profile.SaveFile reads a save file the same way
 * the game does, so tests can check what was written. Each test changes the profile through its
 * public calls and then checks the static values and the stored XML.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

// The game started as the program starts it, with the save data loaded; no age is stored, so the start waits at
// the age gate.
public static class Profile
{
    /// <summary>
    /// Runs the engine loop for one second so the launch scene's start-up can load the save data
    /// before the profile instance is read.
    /// </summary>
    public static UserProfile Launch()
    {
        LaunchScene.Build();
        EngineLoop.Run(1f);
        return UserProfile.instance;
    }

    // A save file as the game reads it: decrypted from the data folder.
    public static XDocument SaveFile(string name)
    {
        return XMLParser.ParseXML(name, XMLParser.FileLocation.PersistantResource, true);
    }
}

public class ProfileTests : GameTest
{
    [Fact]
    public void ANewPlayerStartsFromTheSeedsAndARestartReadsTheSameProfileBack()
    {
        UserProfile profile = Profile.Launch();
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Equal(1, UserProfile.LastUnlokedLevel);
        // A new player's seeds: no coins, only level 1 open, and two of power 4.
        Assert.Equal(2, profile.GetPowerCount(4));

        profile.UpdateCollectedRewards(GameRewardType.Coin, 120);
        Assert.True(UserProfile.DeductCoin(20));
        profile.SetPowerCount(4, 5);
        LevelData level = profile.GetLevelData(1);
        level.LevelStar = 3;
        level.LevelScore = 5000;
        profile.UpdateLevelData(level);
        // Making the node for level 2 is what unlocks it, as the later LastUnlokedLevel of 2
        // shows.
        profile.CreatenodeWithDefaultValue(2);
        EngineLoop.Quit();

        // Another player on a fresh data folder starts from the seeds again.
        Application.persistentDataPath = Directory.CreateDirectory(Path.Combine(DataPath, "other")).FullName;
        // Launching on the empty folder gives the seeded values, so nothing from the first player
        // leaked through static state.
        Profile.Launch();
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Equal(1, UserProfile.LastUnlokedLevel);
        EngineLoop.Quit();

        Application.persistentDataPath = DataPath;
        profile = Profile.Launch();
        Assert.Equal(100, UserProfile.CoinBalance);
        // The balance is the difference of two stored totals: 120 coins earned minus 20 spent
        // gives the 100 checked above it.
        Assert.Equal(100, UserProfile.GetFreeCoin() - UserProfile.GetSpentCoin());
        Assert.Equal(5, profile.GetPowerCount(4));
        Assert.Equal(3, profile.GetLevelData(1).LevelStar);
        Assert.Equal(5000, profile.GetLevelData(1).LevelScore);
        Assert.Equal(2, UserProfile.LastUnlokedLevel);
        // Any exception raised during the three launches fails the test, even when every value
        // matched.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData("None")]
    [InlineData("Episodelevels")]
    public void ASaveFileWrittenEncryptedReadsBackTheSame(string folder)
    {
        XDocument level = new XDocument(new XElement("Resources", new XElement("level", new XAttribute("LevelNo", "7"))));
        // File names are encrypted like the contents. A subfolder name is encrypted too, as the
        // path built below shows.
        string name = DataEncryptor.GetEncryptedString("Level-7.xml");
        if (folder == "None")
            XMLParser.SaveXML(level, name);
        else
            XMLParser.SaveXMLToPath(level, name, folder);

        string stored = folder == "None"
            ? File.ReadAllText(Path.Combine(DataPath, name))
            : File.ReadAllText(Path.Combine(DataPath, DataEncryptor.GetEncryptedString(folder), name));
        // The stored text must not contain the element name, so the file on disk is not plain XML.
        Assert.DoesNotContain("level", stored);
        // The folder argument is passed so the file is read from the same subfolder it was written
        // to.
        XDocument read = XMLParser.ParseXML(name, XMLParser.FileLocation.PersistantResource, true, folder);
        Assert.Equal(level.ToString(), read.ToString());
    }

    [Fact]
    public void AnUnreadableSaveFileIsSeededAgainAndTheOthersAreKept()
    {
        UserProfile profile = Profile.Launch();
        UserProfile.AddCoins(300);
        profile.CreatenodeWithDefaultValue(2);
        EngineLoop.Quit();
        // Only UserData.xml is overwritten with text that is not a save file. The other save files
        // from the first launch stay on disk.
        File.WriteAllText(Path.Combine(DataPath, "UserData.xml"), "not a save file");

        Profile.Launch();
        // The corrupt user file comes back with its seed of 0 coins and is written again. The
        // unlocked level 2 stored elsewhere is kept.
        Assert.Equal(0, UserProfile.CoinBalance);
        Assert.Equal("0", Profile.SaveFile("UserData.xml").Root.Element("Coin").Attribute("value").Value);
        Assert.Equal(2, UserProfile.LastUnlokedLevel);
    }

    [Fact]
    public void ARewardAddsToItsPowerOrGivesUnlimitedLives()
    {
        UserProfile profile = Profile.Launch();
        profile.UpdateCollectedRewards(GameRewardType.GamePlaySwap, 3);
        // A swap reward of 3 adds to the seeded 2 of power 5, giving 5, and the new count is
        // written to UserData.xml at once.
        Assert.Equal(5, profile.GetPowerCount(5));
        XElement swap = Profile.SaveFile("UserData.xml").Root.Elements("Power").Single(p => p.Attribute("id").Value == "5");
        Assert.Equal("5", swap.Attribute("value").Value);

        profile.UpdateCollectedRewards(GameRewardType.InfiniteLife, 2);
        Assert.True(Singleton<LifeController>.Instance.isInfiniteTimer);
        System.TimeSpan left = Singleton<LifeController>.Instance.refillTimer - System.DateTime.Now;
        // An unlimited-lives reward of 2 sets a two-hour deadline. The small range allows for the
        // time passed since the reward.
        Assert.InRange(left.TotalHours, 1.99, 2.0);
    }

    [Fact]
    public void CoinsAreNotDeductedBeyondTheBalanceAndALevelKeepsItsBestResult()
    {
        UserProfile profile = Profile.Launch();
        UserProfile.AddCoins(30);
        // A deduction one coin beyond the balance fails and leaves all 30 coins in place.
        Assert.False(UserProfile.DeductCoin(31));
        Assert.Equal(30, UserProfile.CoinBalance);

        profile.UpdateLevelData(new LevelData { LevelNo = 1, LevelStar = 3, LevelScore = 9000 });
        // A worse later result for the same level leaves the best stars and score in place, both
        // in memory and in LevelData.xml.
        profile.UpdateLevelData(new LevelData { LevelNo = 1, LevelStar = 1, LevelScore = 2000 });
        Assert.Equal(3, profile.GetLevelData(1).LevelStar);
        Assert.Equal(9000, profile.GetLevelData(1).LevelScore);
        XElement saved = Profile.SaveFile("LevelData.xml").Root.Element("level");
        Assert.Equal("9000", saved.Attribute("LevelScore").Value);
    }
}
