using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The episode map as the game reaches it from the launch: the launch scene's objects, then the shipped prefabs of the
// map ("EpisodeScreen" and its content "Prefabs/Episode/EpisodeScreen-Content-1" with the level buttons of the first two
// episodes), the booster screen ("Boost") and the level ("GamePlayParent" and "GamePlay"), and the shipped level data
// (level difficulties and their variants, the episodes' hard levels, the A/B level sequences).
public static class EpisodeMap
{
    public const int Buttons = 12;

    // Starts the game for a player who has reached level lastUnlocked (won the levels before with three stars, when won)
    // and lets it come to the map.
    public static void Launch(int lastUnlocked, bool won = false)
    {
        Scene.Launch(before: profile =>
        {
            if (won) CloudWorld.Played(profile, lastUnlocked, 3000); else Unlock(lastUnlocked);
            UserProfile.SetCurrentLevel(lastUnlocked);
        });
        EngineLoop.Run(2.5f);
    }

    public static Boost Boost { get { return TopScreen<Boost>(); } }

    public static Transform LevelButton(int level)
    {
        return EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-" + level);
    }

    // The player taps a level button on the map, once the day's daily reward that covers it (from level 6, at the
    // day's first start) is closed with the back key: a tap beneath a popup does not reach the map.
    public static void Press(int level)
    {
        CloseTheDailyReward();
        EngineLoop.RunUntil(() => LannoLin.Controllers.InputController.canInput, 5f);
        Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-" + level);
        EngineLoop.Run(1.5f);
    }

    public static void CloseTheDailyReward()
    {
        if (Top != "DailyRewards") return;
        Ready();
        Play("back");
        WaitFor("EpisodeScreen");
    }

    // Past level 12 the booster screen serves a video, which loads 5 s after the ads start; its help comes over the
    // screen the first time, and the player taps it away.
    public static void PressPastTheVideoHelp(int level)
    {
        EngineLoop.Run(3f);
        Press(level);
        Tap("Boost/Main-Content/PowerContainer/blackbg");
        EngineLoop.Run(1f);
    }

    public static void PlayOnBoost()
    {
        Ready();
        Tap("Boost/Main-Content/btn-play");
        Assert.True(EngineLoop.RunUntil(() => LevelInfo.instance != null && LevelInfo.instance.BlockData.Count > 0, 5f));
        EngineLoop.Run(1f);
    }

    // The map's, the booster screen's and the level loading's scripts threw nothing on the way.
    public static void AssertRanClean()
    {
        string[] scripts = { "EpisodeScreen", "EpisodeScreenManager", "EpisodeScrollManager", "EpisodeScreenFrameMove", "EpisodeStarAnim",
            "EpisodeFrameCurve", "FacebookEpisodeFriendsData", "Boost", "LevelInfo", "LevelRetryController", "LevelAverageRetryController",
            "LevelDifficultiesGetter", "LevelSymbolGetter", "SetHardLevelData" };
        Assert.DoesNotContain(EngineLoop.Exceptions, e => scripts.Contains(Regex.Match(e.StackTrace ?? "", @"at (\w+)[.+]").Groups[1].Value));
    }
}

public class EpisodeTests : GameTest
{
    static XElement LevelFile(string path)
    {
        return XDocument.Parse(Resources.Load(path).ToString()).Root.Element("Level-Main");
    }

    [Fact]
    public void PressingALevelWithLivesOpensTheBoosterScreenAndPlayLoadsThatLevel()
    {
        EpisodeMap.Launch(5);

        EpisodeMap.Press(3);
        Assert.Equal("Boost", Top);
        Assert.Equal(3, UserProfile.CurrentLevel);

        EpisodeMap.PlayOnBoost();
        Assert.Equal("GamePlayParent", Top);
        Assert.Equal(int.Parse(LevelFile("Level-3").Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        EpisodeMap.AssertRanClean();
    }

    // The map's top panel shows the coins and the lives; a level takes a life as it starts, and back on the map
    // the heart shows one less with the next one's countdown.
    [Fact]
    public void TheMapShowsTheCoinsAndTheLivesWithTheCountdownOnceALevelTookOne()
    {
        const string panel = "EpisodeScreen/Top-Panel/Panel/";
        EpisodeMap.Launch(5);
        Assert.Equal("0", InLevel.Shown(panel + "coin-button-panel/btn-coin/Text-coins"));
        Assert.Equal("5", InLevel.Shown(panel + "life-button-panel/btn-life/Image-heart/Text-LivesCount"));
        Assert.Equal("FULL", InLevel.Shown(panel + "life-button-panel/btn-life/Text-LivesTimer"));

        EpisodeMap.Press(3);
        EpisodeMap.PlayOnBoost();
        InLevel.QuitFromPause();
        WaitFor("QuitLevel");
        Tap("QuitLevel/Main-Content/btn-Quit");
        WaitFor("LevelFail");
        Tap("LevelFail/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        Assert.Equal("4", InLevel.Shown(panel + "life-button-panel/btn-life/Image-heart/Text-LivesCount"));
        Assert.Matches("^(29:[45][0-9]|30:00)$", InLevel.Shown(panel + "life-button-panel/btn-life/Text-LivesTimer"));
    }

    // The map shows the levels the player has reached; a later one is locked and opens nothing.
    [Fact]
    public void ALevelPastTheLastOneReachedIsLockedOnTheMap()
    {
        EpisodeMap.Launch(3);

        EpisodeMap.Press(5);
        Assert.Equal("EpisodeScreen", Top);
        Assert.False(EpisodeMap.LevelButton(5).Find("Level-Content/enable").gameObject.activeSelf);

        EpisodeMap.Press(2);
        Assert.Equal("Boost", Top);
        Assert.Equal(2, UserProfile.CurrentLevel);
    }

    // Boosters picked from the stock go into the level and are taken from the stock (two of each to start;
    // the boosters open with the map's gifts: the rainbow fusion, power 6, at level 13).
    [Fact]
    public void BoostersPickedOnTheBoosterScreenGoIntoTheLevelAndAreTakenFromTheStock()
    {
        EpisodeMap.Launch(14);
        EpisodeMap.PressPastTheVideoHelp(3);

        Tap("Boost/Main-Content/PowerContainer/power-6");
        Tap("Boost/Main-Content/PowerContainer/power-8");
        EpisodeMap.PlayOnBoost();

        Assert.Equal(new[] { 1, 1, 0, 0 }, GameController.instance.boost_seq_list.Select(b => b.Count));
        Assert.Equal(BoostPowerFrom.IsFromDirectBoost, GameController.instance.boost_seq_list[1].boostpowerfrom);
        Assert.Equal(3, UserProfile.CurrentLevel);
        XElement[] powers = Profile.SaveFile("UserData.xml").Root.Descendants("Power").ToArray();
        Assert.Equal(new[] { "1", "1", "2" }, new[] { "6", "8", "9" }.Select(id => powers.Single(p => p.Attribute("id").Value == id).Attribute("value").Value));
        EpisodeMap.AssertRanClean();
    }

    // The booster screen's video (served past the remote config's level cap, 12): once it has played, the level
    // starts under the loading cover with a free booster.
    [Fact]
    public void WatchingTheVideoOnTheBoosterScreenStartsTheLevelWithAFreeBooster()
    {
        EpisodeMap.Launch(12);
        Unlock(13);
        EngineLoop.Run(3f); // the booster video loads 5 s after the ads start
        EpisodeMap.Press(3);
        Assert.True(EpisodeMap.Boost.btnVideo.activeSelf);

        Tap("Boost/Main-Content/btn-video");
        Assert.True(EngineLoop.RunUntil(() => LevelInfo.instance != null && LevelInfo.instance.BlockData.Count > 0, 10f));

        Assert.Equal("GamePlayParent", Top);
        Assert.Single(GameController.instance.boost_seq_list, b => b.Count == 1 && b.boostpowerfrom == BoostPowerFrom.IsFromWatchVideo);
        Assert.Equal(1, UserProfile.instance.GetLevelData(3).TotalAdSeen);
        EpisodeMap.AssertRanClean();
    }

    // A booster the player has none of is bought for its coins when it is picked (6 for the rainbow fusion); without
    // the coins the booster screen closes and the coin shop opens.
    [Theory]
    [InlineData(20, 14, "Boost")]
    [InlineData(0, 0, "SilverCoinShop_2")]
    public void ABoosterOutOfStockIsBoughtWithCoinsOrOpensTheShop(int coins, int coinsLeft, string top)
    {
        EpisodeMap.Launch(14);
        UserProfile.instance.SetPowerCount(6, 0);
        UserProfile.AddCoins(coins, false, "free");
        EpisodeMap.PressPastTheVideoHelp(3);

        Tap("Boost/Main-Content/PowerContainer/power-6");
        EngineLoop.Run(1f);

        Assert.Equal(top, Top);
        Assert.Equal(coinsLeft, UserProfile.CoinBalance);
        Assert.Equal(coins > 0 ? 1 : 0, UserProfile.instance.GetPowerCount(6));
    }

    // Every slot of the board holds the file's bubble: a colour id (1-6) or object id as it is, an empty slot (0)
    // empty, and a random-colour id (7-12) one of the level's colours, the same for the same id.
    [Theory]
    [InlineData(3)]
    [InlineData(10)]
    public void TheLevelsFileBecomesABoardWithItsRowsMovesAndColours(int level)
    {
        XElement file = LevelFile("Level-" + level);
        List<int> colours = file.Element("UsedIDs").Value.Split(',').Select(int.Parse).ToList();
        List<List<int>> rows = file.Element("Blocks").Elements("Row").Select(r => r.Value.Split(',').Select(int.Parse).ToList()).ToList();
        EpisodeMap.Launch(level);

        EpisodeMap.Press(level);
        EpisodeMap.PlayOnBoost();

        LevelInfo board = LevelInfo.instance;
        Assert.Equal(int.Parse(file.Element("MovesCount").Value), board.MovesCount);
        Assert.Equal(colours.OrderBy(c => c), board.usedIDs.OrderBy(c => c));
        Dictionary<int, int> randomColour = new Dictionary<int, int>();
        for (int r = 0; r < rows.Count; r++)
        {
            Assert.Equal(r % 2 == 0 ? 11 : 10, board._BubbleList[r].Count);
            for (int c = 0; c < rows[r].Count; c++)
            {
                int id = rows[r][c];
                BubbleManager slot = board._BubbleList[r][c];
                if (id == 0)
                    Assert.Null(slot._Bubble);
                else if (id >= 7 && id <= 12)
                {
                    Assert.Contains(slot._BubbleType, colours);
                    Assert.Equal(randomColour.TryGetValue(id, out int seen) ? seen : randomColour[id] = slot._BubbleType, slot._BubbleType);
                }
                else
                    Assert.Equal(id, slot._BubbleType);
            }
        }
        Assert.Equal(randomColour.Count, randomColour.Values.Distinct().Count());
        Assert.All(board._BubbleList.Skip(rows.Count), row => Assert.All(row, slot => Assert.Null(slot._Bubble)));
        EpisodeMap.AssertRanClean();
    }

    // LevelRetryController: a level retried as often as its range allows (2 up to level 20), or one of the
    // "Special" type, is played in its alternate version (_SPL); before that, the level as it is.
    [Theory]
    [InlineData(1, "M", "Level-2")]
    [InlineData(2, "M", "Xmls/Levels/Level-2_SPL")]
    [InlineData(0, "Special", "Xmls/Levels/Level-2_SPL")]
    public void APlayerWhoKeepsFailingALevelGetsTheVersionTheRetryControllerPicks(int retries, string type, string expected)
    {
        EpisodeMap.Launch(2);
        LevelData data = UserProfile.instance.GetLevelData(2);
        data.TotalLevelRetry = retries;
        data.LevelType = type;
        UserProfile.instance.UpdateLevelData(data);

        EpisodeMap.Press(2);
        EpisodeMap.PlayOnBoost();

        XElement file = LevelFile(expected);
        Assert.Equal(int.Parse(file.Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        Assert.Equal(file.Element("Blocks").Elements("Row").Count(), LevelInfo.instance.BlockData.Count);
        EpisodeMap.AssertRanClean();
    }

    // LevelAverageRetryController: past level 44, a player who needed few powers and rescues in the 4 levels before and
    // holds more than 15 coins gets the hard version (_H) of a level whose next one is not hard or medium-plus (47 is
    // medium), or its medium-plus one (_MP) when the level before took 5 retries; the next check waits 4 levels. With
    // too few coins, or after a power and a rescue in each of the 4 levels, the level comes as it is.
    [Theory]
    [InlineData(20, 0, 0, "Xmls/Levels/Level-46_H", 50)]
    [InlineData(20, 5, 0, "Xmls/Levels/Level-46_MP", 50)]
    [InlineData(10, 0, 0, "Level-46", 44)]
    [InlineData(20, 0, 1, "Level-46", 44)]
    public void APlayerWhoNeedsFewPowersGetsTheHardVersionOfTheLevel(int coins, int retriesBefore, int usedEachLevel, string expected, int nextCheck)
    {
        EpisodeMap.Launch(46);
        UserProfile.AddCoins(coins, false, "free");
        for (int level = 42; level <= 45; level++)
        {
            LevelData data = UserProfile.instance.GetLevelData(level);
            data.TotalLevelRetry = level == 45 ? retriesBefore : 0;
            data.RainbowPower = "0_" + usedEachLevel;
            data.TotalRescueCount = usedEachLevel;
            UserProfile.instance.UpdateLevelData(data);
        }

        EpisodeMap.Press(46);
        EpisodeMap.PlayOnBoost();

        Assert.Equal(int.Parse(LevelFile(expected).Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        Assert.Equal(nextCheck, PlayerPrefs.GetInt("LastCheckedLevelForDifficulty", 44));
    }

    // The rule, once it has found such a player, waits for the next level whose variant ships: level 45 has none and
    // comes as it is, its win's Next brings level 46 in its hard version.
    [Fact]
    public void TheHardVersionComesWithTheNextLevelWhoseVariantShips()
    {
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected(); // today's, which the map would offer on return
        EpisodeMap.Launch(45);
        UserProfile.AddCoins(20, false, "free");

        EpisodeMap.Press(45);
        EpisodeMap.PlayOnBoost();
        Assert.Equal(int.Parse(LevelFile("Level-45").Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        Play("touch 232 1572", "wait 0.2", "release");
        WaitFor("LevelCompleteFinish", 10f);
        Tap("LevelCompleteFinish/Main-Content/btn-next");
        WaitFor("Boost", 15f);
        EpisodeMap.PlayOnBoost();

        Assert.Equal(46, UserProfile.CurrentLevel);
        Assert.Equal(int.Parse(LevelFile("Xmls/Levels/Level-46_H").Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        EpisodeMap.AssertRanClean();
    }

    // Past level 40 the map goes on with the second episode's buttons: a player who has reached level 41 finds it open
    // (40 won, 42 locked) and plays it from its booster screen.
    [Fact]
    public void ThePlayerPastLevelFortyPlaysLevelFortyOneOnTheSecondEpisodesButtons()
    {
        EpisodeMap.Launch(41, won: true);

        Assert.Equal("41", EpisodeMap.LevelButton(41).Find("Level-Content/txt-level").GetComponent<Text>().text);
        Assert.True(EpisodeMap.LevelButton(41).Find("Level-Content/enable").gameObject.activeInHierarchy);
        Assert.True(EpisodeMap.LevelButton(40).Find("Level-Content/enable/star/star-3").gameObject.activeSelf);
        Assert.False(EpisodeMap.LevelButton(42).Find("Level-Content/enable").gameObject.activeSelf);
        EpisodeMap.Press(41);
        Assert.Equal("Level 41", EpisodeMap.Boost.levelTitle.text);
        EpisodeMap.PlayOnBoost();

        Assert.Equal(int.Parse(LevelFile("Level-41").Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        EpisodeMap.AssertRanClean();
    }

    // The levels past 12 ship: a player who has reached level 15 wins it with one shot, and the Next of its result
    // brings level 16, won the same way.
    [Fact]
    public void APlayerAtLevelFifteenWinsItAndTheNextLevel()
    {
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected(); // today's, which the map would offer on return
        EpisodeMap.Launch(15);
        EpisodeMap.Press(15);

        TournamentWorld.Win("Boost");
        WaitFor("LevelCompleteFinish", 10f);
        Tap("LevelCompleteFinish/Main-Content/btn-next");
        TournamentWorld.Win("Boost");
        WaitFor("LevelCompleteFinish", 10f);

        Assert.Equal(16, UserProfile.CurrentLevel);
        Assert.Equal(17, UserProfile.LastUnlokedLevel);
        EpisodeMap.AssertRanClean();
    }

    // Level 80 is the last level that ships (UserProfile's total): won, it stays the last unlocked level, Next
    // brings no next level, and the map shows the last level's end, at once and at the next start.
    [Fact]
    public void ThePlayerWinsTheLastLevelAndTheMapShowsItsEnd()
    {
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected();
        EpisodeMap.Launch(80, won: true);
        EpisodeMap.Press(80);

        TournamentWorld.Win("Boost");
        WaitFor("LevelCompleteFinish", 10f);
        Assert.True(LevelCompleteFinish.IsCalledCongartulations);
        Tap("LevelCompleteFinish/Main-Content/btn-next");
        WaitFor("EpisodeScreen", 10f);
        EngineLoop.Run(8f);

        Assert.Equal(80, UserProfile.LastUnlokedLevel);
        Assert.Equal(UserProfile.instance.GetLevelData(80).LevelStar, EpisodeMap.LevelButton(80).Find("Level-Content/enable/star").Cast<Transform>().Count(s => s.gameObject.activeSelf));
        EngineLoop.Quit();
        Scene.Launch();
        EngineLoop.Run(5f);
        Assert.Equal(80, UserProfile.LastUnlokedLevel);
        EpisodeMap.AssertRanClean();
    }

    // A gift level's booster screen (13 gives the rainbow fusion, power 6) points its help at the gifted booster: the
    // other boosters and Continue take no input until the player picks it, then Continue starts the level with it.
    [Fact]
    public void AGiftLevelsBoosterHelpStartsTheLevelWithTheGiftedBooster()
    {
        EpisodeMap.Launch(13);
        WaitFor("FreeGiftRewardPopup");
        Tap("FreeGiftRewardPopup/btn-ok");
        EpisodeMap.Press(13);
        EngineLoop.Run(1f);
        Assert.True(Scene.Canvas.Find("Boost/Main-Content/PowerContainer/blackbg/BoostHelpBox/HandAnimObj/HandAnim").gameObject.activeInHierarchy);

        Play("tap Boost/Main-Content/PowerContainer/power-8", "tap Boost/Main-Content/PowerContainer/blackbg/BoostHelpBox/Btn-Continue", "wait 1");
        Assert.Equal("Boost", Top);
        Play("tap Boost/Main-Content/PowerContainer/power-6", "wait 0.5", "tap Boost/Main-Content/PowerContainer/blackbg/BoostHelpBox/Btn-Continue");
        Assert.True(EngineLoop.RunUntil(() => LevelInfo.instance != null && LevelInfo.instance.BlockData.Count > 0, 5f));

        Assert.Equal("GamePlayParent", Top);
        Assert.Equal(new[] { 0, 1, 0, 0 }, GameController.instance.boost_seq_list.Select(b => b.Count));
        EpisodeMap.AssertRanClean();
    }

    // A/B level sequences: on a first start the server's counter (its first answer is 1) picks the sequence, 1 modulo
    // the two the profile holds, which is kept as "LevelSequence"; its level 3 comes from its own folder, on
    // the booster screen and on the board.
    [Fact]
    public void WithLevelSequencesOnTheServersCounterPicksTheSequenceWhoseLevelsArePlayed()
    {
        StartServer();
        Constants.isLevelSequenceEnable = true;
        EpisodeMap.Launch(5);
        Assert.Equal(2, PlayerPrefs.GetInt("LevelSequence"));

        EpisodeMap.Press(3);
        Assert.True(EpisodeMap.Boost.transform.Find("Main-Content/TargetBord/Content_2").gameObject.activeSelf);
        Assert.False(EpisodeMap.Boost.transform.Find("Main-Content/TargetBord/Content_1").gameObject.activeSelf);
        EpisodeMap.PlayOnBoost();

        Assert.Equal(int.Parse(LevelFile("Sequence2/Level-3").Element("MovesCount").Value), LevelInfo.instance.MovesCount);
        Assert.Equal(260, LevelInfo.instance._BubbleList[0][5]._BubbleType);
        EpisodeMap.AssertRanClean();
    }

    // The hard levels of the episode data are marked on the booster screen.
    [Theory]
    [InlineData(9, true)]
    [InlineData(8, false)]
    public void AHardLevelsBoosterScreenShowsItIsHard(int level, bool hard)
    {
        EpisodeMap.Launch(level);

        EpisodeMap.Press(level);

        Assert.Equal(hard, TopScreen<Transform>().Find("Main-Content/img-Header/Hard-level").gameObject.activeSelf);
    }

    // Back on the map after a won level: Next brings up the next level's booster screen, Close leaves the map as it is.
    // (Level 1 goes through the first launch's own path: SetReferencesForEpisodeOnFirstLaunch.)
    [Theory]
    [InlineData(1, true, "Boost")]
    [InlineData(1, false, "EpisodeScreen")]
    [InlineData(2, true, "Boost")]
    [InlineData(2, false, "EpisodeScreen")]
    public void AfterAWonLevelNextOpensTheNextLevelsBoosterScreenOnTheMap(int level, bool next, string top)
    {
        EpisodeMap.Launch(level);
        EpisodeMap.Press(level);
        EpisodeMap.PlayOnBoost();

        GamePlay.instance.StartCoroutine("LevelComplete");
        Assert.True(EngineLoop.RunUntil(() => Top == "LevelCompleteFinish", 10f));
        EngineLoop.Run(2f);
        Tap(next ? "LevelCompleteFinish/Main-Content/btn-next" : "LevelCompleteFinish/Main-Content/btn-close");
        Assert.True(EngineLoop.RunUntil(() => Top == "EpisodeScreen", 5f));
        EngineLoop.Run(8f);

        Assert.Equal(top, Top);
        Assert.Equal(level + 1, UserProfile.LastUnlokedLevel);
        Assert.Equal(next ? level + 1 : level, UserProfile.CurrentLevel);
        EpisodeMap.AssertRanClean();
    }
}
