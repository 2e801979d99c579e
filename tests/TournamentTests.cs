using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using StandInServer;
using UnityEngine;
using Xunit;

// The tournaments and events, each started by the cloud sync's tournament check from a row the test writes
// into the cloud tables (or a tournament on the stand-in REST server), or resumed from PlayerPrefs at start-up.
public class TournamentTests : GameTest
{
    [Theory]
    [InlineData(36, 1, true)]
    [InlineData(35, 1, false)]
    [InlineData(36, 2, false)]
    public void TheCheckStartsTheOneActiveTournamentForAPlayerAboveItsMinimumLevel(int lastUnlockedLevel, int activeRows, bool started)
    {
        TournamentWorld.Build(lastUnlockedLevel);
        for (int id = 1; id <= activeRows; id++)
            TournamentWorld.Crown(id, "RainbowBubbleFusion_1;OnfirePowerPumper_1;SurpriseBubbleBlower_1");
        TournamentWorld.Row("bubble_crown_tournament", "Id", ("Id", 9), ("StartDate", TournamentWorld.Time(2)), ("EndDate", TournamentWorld.Time(9)));

        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);

        Assert.Equal(started, CrownTournamentManager.IsCrownTournamentRunning);
        Assert.Equal(started, PlayerPrefs.HasKey("CrownTournamentEndDate"));
    }

    // Two others play the running star tournament (20 and 18 points). The check enters the player; a finished
    // level adds stars x 5 plus a point for every 3 moves left (at most 5), sends the total to the server and
    // ranks the slot again, equal totals sharing a rank.
    [Theory]
    [InlineData(3, 10, 18, 2)]
    [InlineData(3, 30, 20, 1)]
    [InlineData(1, 2, 5, 3)]
    public void TheStarTournamentScoresAFinishedLevelAndRanksWithTies(int stars, int movesLeft, int score, int rank)
    {
        GameServer server = StartServer();
        int id = server.Tournaments.AddTournament(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(5));
        Player(server, "p1", "Ann", id, 20);
        Player(server, "p2", "Bob", id, 18);
        TournamentWorld.Build(40);

        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => TournamentController.Instance.lstTournamentPlayersDetails.Count == 3, 5f));
        Assert.True(TournamentController.Instance.isTournamentStarted);
        Assert.InRange(TournamentTimerController.Instance.TournamentRemainingTime, 17900, 18000);

        GameController.instance.totalRemainingMovesLevelComplete = movesLeft;
        TournamentController.Instance.IncreamentTournamentScore(stars);
        Assert.True(EngineLoop.RunUntil(() => server.Tournaments.Find(TournamentWorld.Uid, id).Score == score, 5f));
        EngineLoop.Run(0.5f);

        Assert.Equal(score, TournamentController.Instance.TournamentTotalScore);
        Assert.Equal(rank, TournamentController.Instance.UserRank);
    }

    // The tournament ends a few seconds after the player joined: the timer closes it, the final list is
    // fetched and the player's place decides the screen, the winner's for the first ten, the closed one after.
    [Theory]
    [InlineData(0, TournamentController.TournamentScreen.Win)]
    [InlineData(10, TournamentController.TournamentScreen.Close)]
    public void TheStarTournamentTimerClosesItAtItsEndAndShowsTheResult(int playersAhead, TournamentController.TournamentScreen screen)
    {
        GameServer server = StartServer();
        int id = server.Tournaments.AddTournament(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddSeconds(4));
        for (int i = 0; i < playersAhead; i++)
            Player(server, "p" + i, "P" + i, id, 50 + i);
        TournamentWorld.Build(40);
        List<TournamentController.TournamentScreen> shown = new List<TournamentController.TournamentScreen>();
        Action<TournamentController.TournamentScreen> onScreen = s => shown.Add(s);
        TournamentController.OnTournamentScreenStatus += onScreen;
        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => TournamentController.Instance.isTournamentStarted, 3f));
        Assert.True(EngineLoop.RunUntil(() => shown.Count == 2, 8f));

        Assert.Equal(new[] { TournamentController.TournamentScreen.Start, screen }, shown);
        Assert.False(TournamentController.Instance.isTournamentStarted);
        Assert.True(TournamentController.Instance.isTournamentCompleted);
        Assert.Equal(screen == TournamentController.TournamentScreen.Win, TournamentController.Instance.doShowRewardScreen);
        Assert.Equal(playersAhead + 1, TournamentController.Instance.UserRank);
    }

    // The host's start on the shipped sample of the server's data: a player past the events' minimum levels
    // finds the star, on-fire, season, crown, level and gift events running, with the sample's other players.
    [Fact]
    public void AStartOnTheServerSampleFindsItsRunningEventsAndTheirPlayers()
    {
        GameServer.KeepDataIn(DataPath);
        try
        {
            StartServer();
            CloudWorld.Launch(before: profile => CloudWorld.Played(profile, 40, 3000));
            CloudWorld.Synced();

            Assert.Equal(new[] { "Ann", "Bob" }, TournamentController.Instance.lstTournamentPlayersDetails.Take(2).Select(p => p.Name));
            Assert.Equal(new[] { 4, 2, 0 }, OnfireTournamentController.Instance.TournamentPlayersDetails.Select(p => p.Score));
            Assert.Equal(3, ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Count);
            Assert.True(CrownTournamentManager.IsCrownTournamentRunning);
            Assert.Equal("Level_5", TournamentManager.Instance.RunningTournamentName);
            Assert.True(LevelGiftEventController.Instance.doShowStartScreen);
        }
        finally { Environment.SetEnvironmentVariable(InMemoryTables.FolderSetting, null); }
    }

    // Another player of the star tournament on the stand-in REST server, with a score.
    static void Player(GameServer server, string uid, string name, int tournamentId, int score)
    {
        StarTournaments.Entry entry = server.Tournaments.Join(uid, name);
        server.Tournaments.SetScore(uid, tournamentId, entry.SlotNo, score, name);
    }

    static void SlotPlayer(string table, string tournamentId, string uid, int score, string startTime)
    {
        TournamentWorld.Row(table, "Unique_Id/Tournament_Id", ("Unique_Id", uid), ("Tournament_Id", tournamentId), ("SlotNo", 1), ("StartTime", startTime),
            ("EndTime", TournamentWorld.Time(5)), ("Score", score), ("UserName", uid), ("isClaim", 0));
    }

    // Two others play the on-fire tournament's first slot (4 and 2 points). The check puts the player in that
    // slot; a finished level scores one point for each on-fire power shot in it, writes the total to the
    // player's slot row and ranks the slot again, equal totals sharing a rank.
    [Theory]
    [InlineData(4, 4, 1)]
    [InlineData(3, 3, 2)]
    [InlineData(0, 0, 3)]
    public void TheOnFireTournamentScoresTheFirePowersOfAFinishedLevelAndRanksWithTies(int firePowers, int score, int rank)
    {
        TournamentWorld.Build(40);
        string start = TournamentWorld.Time(-1);
        TournamentWorld.Row("bubble_onfire_tournament", "Tournament_Id", ("Tournament_Id", "3"), ("StartDate", start), ("EndDate", TournamentWorld.Time(5)),
            ("UserCount", 2), ("UserLimit", 100), ("SlotLimit", 50));
        SlotPlayer("bubble_onfire_slot", "3", "p1", 4, start);
        SlotPlayer("bubble_onfire_slot", "3", "p2", 2, start);

        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => OnfireTournamentController.Instance.TournamentPlayersDetails.Count == 3, 3f));
        Assert.True(OnfireTournamentController.Instance.IsOnFireTournamentRunning);
        Assert.True(OnfireTournamentController.Instance.DoShowStartScreen);
        Dictionary<string, AttributeValue> key = new Dictionary<string, AttributeValue> { { "Unique_Id", new AttributeValue { S = TournamentWorld.Uid } }, { "Tournament_Id", new AttributeValue { S = "3" } } };
        Assert.Equal("1", TournamentWorld.Table("bubble_onfire_slot").Get(key)["SlotNo"].N);

        OnfireTournamentController.Instance.OnFireScoreIncremental(firePowers); // the level's result
        EngineLoop.Run(1f);

        Assert.Equal(score, OnfireTournamentController.Instance.OnfireTournamentTotalScore);
        Assert.Equal(score.ToString(), TournamentWorld.Table("bubble_onfire_slot").Get(key)["Score"].N);
        Assert.Equal(rank, OnfireTournamentController.Instance.UserRank);
    }

    // The player joined an on-fire tournament whose slot ends seconds from now: the check finds the slot, the
    // timer closes the tournament at its end and the final list shows the winner's leaderboard.
    [Fact]
    public void TheOnFireTournamentTimerClosesItAtItsEndAndShowsTheWinner()
    {
        TournamentWorld.Build(40);
        string start = TournamentWorld.Time(-1);
        TournamentWorld.Row("bubble_onfire_slot", "Unique_Id/Tournament_Id", ("Unique_Id", TournamentWorld.Uid), ("Tournament_Id", "3"), ("SlotNo", 1), ("StartTime", start),
            ("EndTime", DateTime.UtcNow.AddSeconds(4).ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture)), ("Score", 6), ("UserName", "Me"), ("isClaim", 0));
        SlotPlayer("bubble_onfire_slot", "3", "p1", 4, start);
        PlayerPrefs.SetString("OnFireTournamentId", "3");
        List<OnfireTournamentController.OnFireTournamentScreen> shown = new List<OnfireTournamentController.OnFireTournamentScreen>();
        Action<OnfireTournamentController.OnFireTournamentScreen> onScreen = s => shown.Add(s);
        OnfireTournamentController.OnFireTournamentScreenStatus += onScreen;
        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => OnfireTournamentController.Instance.IsOnFireTournamentRunning, 2f));
        Assert.True(EngineLoop.RunUntil(() => shown.Count == 1, 8f));

        Assert.Equal(OnfireTournamentController.OnFireTournamentScreen.Win, shown[0]);
        Assert.False(OnfireTournamentController.Instance.IsOnFireTournamentRunning);
        Assert.True(OnfireTournamentController.Instance.doShowRewardScreen);
        Assert.Equal(1, OnfireTournamentController.Instance.UserRank);
    }

    // The season tournament: the check puts the player in a slot; a finished level adds the season goal's
    // pieces collected in it plus a point for every 3 moves left (at most 5) and ranks the slot again, ties
    // sharing a rank.
    [Fact]
    public void TheValentineTournamentScoresTheCollectedGoalAndRanksWithTies()
    {
        TournamentWorld.Build(40);
        string start = TournamentWorld.Time(-1);
        TournamentWorld.Row("bubble_seasontournaments", "Tournament_Id", ("Tournament_Id", "9"), ("StartDate", start), ("EndDate", TournamentWorld.Time(5)),
            ("UserCount", 2), ("UserLimit", 100), ("SlotLimit", 50), ("Reward1", "Coin_100"), ("Reward2", "Coin_50"), ("Reward3", "Coin_20"), ("Reward4", "Coin_10"), ("Reward5", "Coin_5"));
        SlotPlayer("bubble_seasontournament_slots", "9", "p1", 9, start);
        SlotPlayer("bubble_seasontournament_slots", "9", "p2", 7, start);

        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Count == 3, 3f));
        Assert.True(ValentineTournamentController.Instance.IsValentineTournamentRunning);
        Assert.Equal(3, ValentineTournamentController.Instance.UserRank);

        UserProfile.SetCurrentLevel(UserProfile.LastUnlokedLevel);
        GameController.instance.totalRemainingMovesLevelComplete = 8;
        ValentineTournamentController.Instance.ValentineTournamentScoreUpdate(5); // the level's result
        EngineLoop.Run(1f);

        Assert.Equal(7, ValentineTournamentController.Instance.ValentineTournamentTotalScore);
        Dictionary<string, AttributeValue> key = new Dictionary<string, AttributeValue> { { "Unique_Id", new AttributeValue { S = TournamentWorld.Uid } }, { "Tournament_Id", new AttributeValue { S = "9" } } };
        Assert.Equal("7", TournamentWorld.Table("bubble_seasontournament_slots").Get(key)["Score"].N);
        Assert.Equal(2, ValentineTournamentController.Instance.UserRank);
    }

    // The sync's check fetches the players just ahead (unlocked up to the level slot beyond the player) with
    // their scores on the player's next levels and keeps them per level; a finished level's board ranks the
    // player among them, and the kept scores come back on the next start.
    [Fact]
    public void ThePerLevelLeaderboardKeepsTheScoresOfThePlayersAheadAndRanksAFinishedLevel()
    {
        TournamentWorld.Build(40);
        LeaderBoardManager_LC.LeaderBoardDetails.Clear();
        PlayerPrefs.SetInt("LeaderBoard_LevelSlot", 3); // the cloud constants
        PlayerPrefs.SetInt("LeaderBoard_UserCount", 20);
        foreach ((string uid, int level) in new[] { ("u1", 43), ("u2", 45), ("u3", 47) })
            TournamentWorld.Row("bubble_userprofile", "Unique_Id", ("Unique_Id", uid), ("UserName", uid.ToUpperInvariant()), ("LastUnlockedLevel", level), ("AvatarId", 3));
        foreach ((string uid, int level, int score) in new[] { ("u1", 41, 2500), ("u1", 42, 1800), ("u2", 41, 3100), ("u2", 40, 900), ("u3", 41, 4000) })
            TournamentWorld.Row("bubble_leveldata", "Unique_Id/LevelNo", ("Unique_Id", uid), ("LevelNo", level), ("LevelScore", score));
        Constants.isAgeAbove13 = true;
        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched") == 42, 5f));
        Constants.isAgeAbove13 = false;

        List<LevelScoreDetails> board = LeaderBoardManager_LC.Instance.GetLevelDetailsOnLevelComplete(41, 2800);
        Assert.Equal(new[] { "u2", TournamentWorld.Uid, "u1" }, board.Select(b => b.uID));
        Assert.Equal(new[] { 3100, 2800, 2500 }, board.Select(b => b.score));

        EngineLoop.Quit();
        LeaderBoardManager_LC.LeaderBoardDetails.Clear();
        TournamentWorld.Build(40);
        LeaderBoardManager_LC.Instance.GetLevelDetailsOnlevelStart(42);
        Assert.Equal(new[] { ("U1", 1800) }, LeaderBoardManager_LC.Instance.CurrentLevelScoreDetails[42].Select(d => (d.userName, d.score)));
    }

    static void SeedLevelTournament(string type)
    {
        // The player finished a level tournament of this kind before, so the next one shuffles its levels.
        PlayerPrefs.SetInt("firstTimeUser_" + type, 1);
        PlayerPrefs.SetString("Slot_" + type + "_1", "1_1");
        TournamentWorld.Row("bubble_level_tournament", "Id", ("Id", 7), ("EventType", type), ("StartDate", TournamentWorld.Time(-1)),
            ("EndDate", TournamentWorld.Time(20)), ("Rewards", "Coin_50,InfiniteLife_1"));
    }

    // The moves of the level the board reads for tournament level n (each tournament level file has its own).
    static int MovesOfTournamentLevel(int levelNo)
    {
        UserProfile.SetCurrentLevel(levelNo);
        LevelInfo info = TournamentWorld.Inactive<LevelInfo>("LevelInfo");
        info.GetLevelData();
        return info.MovesCount;
    }

    [Fact]
    public void TheLevelTournamentPlaysItsLevelsInTheShuffledOrderAndResumesAtStartUp()
    {
        TournamentWorld.Build(40);
        SeedLevelTournament("Level_5");

        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);

        Assert.True(LevelTournamentManager.Instance.IsTournamentActivated);
        Assert.Equal("Level_5", TournamentManager.Instance.RunningTournamentName);
        Assert.InRange(LevelTournamentTimer.Instance.RemainingTime, 71900, 72000);
        List<int> order = Enumerable.Range(1, 5).Select(n => TournamentManager.Instance.RandomlevelDetails[n]).ToList();
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, order.OrderBy(n => n));

        EngineLoop.Quit();
        TournamentWorld.Build(40);
        Assert.True(LevelTournamentManager.Instance.IsTournamentActivated);
        Assert.Equal(order, Enumerable.Range(1, 5).Select(n => TournamentManager.Instance.RandomlevelDetails[n]));
        TournamentManager.Instance.IsTournamentLevelRunning = true; // the player opened the tournament's map
        TournamentWorld.GamePlay();
        for (int n = 1; n <= 5; n++)
            Assert.Equal(24 + order[n - 1], MovesOfTournamentLevel(n));
    }

    // A completed tournament with enough time left comes back after the repeat wait, with the harder
    // versions of its levels; the third repeat is the last.
    [Theory]
    [InlineData(0, true)]
    [InlineData(3, false)]
    public void ACompletedLevelTournamentRepeatsAfterItsWait(int repeatsPlayed, bool repeats)
    {
        TournamentWorld.Build(40);
        SeedLevelTournament("Level_5");
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);
        PlayerPrefs.SetInt("RepeatTournamentCount", repeatsPlayed);
        Constants.RepeatTournamentStartTime = 1;
        LevelTournamentManager.Instance.CheckForRepeatTournament(); // the completion popup
        Assert.False(LevelTournamentManager.Instance.IsTournamentActivated);
        EngineLoop.Run(62f);

        Assert.Equal(repeats, LevelTournamentManager.Instance.IsTournamentActivated);
        if (repeats)
        {
            Assert.Equal(1, PlayerPrefs.GetInt("RepeatTournamentCount"));
            TournamentManager.Instance.IsTournamentLevelRunning = true;
            TournamentWorld.GamePlay();
            int levelFile = TournamentManager.Instance.RandomlevelDetails[2];
            Assert.Equal(18 + levelFile, MovesOfTournamentLevel(2));
        }
    }

    // Each win of the last unlocked level, started from the booster screen, adds a crown stage; a loss takes
    // the streak back to nothing.
    [Fact]
    public void TheCrownStreakGrowsWithEachWinAndResetsOnALoss()
    {
        TournamentWorld.Build(40);
        TournamentWorld.Crown(4, "RainbowBubbleFusion_1;OnfirePowerPumper_1;SurpriseBubbleBlower_1");
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);
        Assert.True(CrownTournamentManager.IsCrownTournamentRunning);
        GameController.instance.SpawnUIScreen("EpisodeScreen");

        List<int> streak = new List<int>();
        foreach (bool win in new[] { true, true, true, false, true })
        {
            int level = UserProfile.LastUnlokedLevel;
            UserProfile.SetCurrentLevel(level);
            Singleton<CrownTournamentManager>.Instance.SetLevelStatus(UserProfile.CurrentLevel); // the booster screen's play
            GameController.instance.SpawnUIScreen("GamePlayParent");
            EngineLoop.Run(0.5f);
            if (win) UserProfile.SetLastUnlokedLevel(level + 1);
            GameController.instance.DespawnUIScreen();
            EngineLoop.Run(2f);
            streak.Add(PlayerPrefs.GetInt("CrownTournamentLevel"));
            while (Scene.Top != "EpisodeScreen") { GameController.instance.DespawnUIScreen(); EngineLoop.Run(1f); } // the crown status the map showed
        }

        Assert.Equal(new[] { 1, 2, 3, 0, 1 }, streak);
    }

    // A crown run joined seconds before its end is resumed from PlayerPrefs at the next start: a level left
    // unfinished when the app closed counts as lost, the timer goes on and closes the run at its end.
    [Fact]
    public void TheCrownRunResumesAtStartUpAndItsTimerClosesItAtItsEnd()
    {
        TournamentWorld.Build(40);
        TournamentWorld.Row("bubble_crown_tournament", "Id", ("Id", 4), ("StartDate", TournamentWorld.Time(-1)), ("EndDate", TournamentWorld.Time(4.0 / 3600)),
            ("Duration", 24), ("Rewards", "RainbowBubbleFusion_1;OnfirePowerPumper_1;SurpriseBubbleBlower_1"));
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(0.5f);
        PlayerPrefs.SetInt("CrownTournamentLevel", 2);
        UserProfile.SetCurrentLevel(40);
        Singleton<CrownTournamentManager>.Instance.SetLevelStatus(40); // the booster screen's play, then the app closes

        EngineLoop.Quit();
        CrownTournamentManager.IsCrownTournamentRunning = false;
        TournamentWorld.Build(40);

        Assert.True(CrownTournamentManager.IsCrownTournamentRunning);
        Assert.Equal(0, PlayerPrefs.GetInt("CrownTournamentLevel"));
        Assert.Equal(3, CrownTournamentManager.Instance.RewardsList.Count);
        Assert.True(EngineLoop.RunUntil(() => !CrownTournamentManager.IsCrownTournamentRunning, 5f));
        Assert.False(PlayerPrefs.HasKey("CrownTournamentEndDate"));
        Assert.Empty(CrownTournamentManager.Instance.RewardsList);
    }

    [Fact]
    public void TheGiftEventPlacesItsGiftLevelsAndGrantsTheRewardOfACompletedOne()
    {
        TournamentWorld.Build(40);
        TournamentWorld.Row("bubble_gift_tournament_details", "Id", ("Id", 5), ("StartDate", TournamentWorld.Time(-1)), ("EndDate", TournamentWorld.Time(30)),
            ("TotalUsers", 0), ("Level_CapLimit_1", "2_4"), ("Level_CapLimit_2", "7_10"), ("Level_CapLimit_3", "15_18"), ("Rewards", "Coin_10;Coin_20;Coin_30"));

        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);

        List<int> levels = PlayerPrefs.GetString("GiftEventLevels").Split(',').Select(int.Parse).ToList();
        Assert.Equal(3, levels.Count);
        Assert.InRange(levels[0], 42, 43);
        Assert.InRange(levels[1], 47, 49);
        Assert.InRange(levels[2], 55, 57);
        Assert.True(LevelGiftEventController.Instance.doShowStartScreen);
        Assert.InRange(LevelGiftEventTimerController.Instance.RemainingTime, 107900, 108000);

        int coins = UserProfile.CoinBalance;
        LevelGiftEventController.Instance.CheckIfGiftLevelCompleted(levels[1]); // the level's result
        LevelGiftEventController.Instance.ClaimLevelGift(); // the winner screen

        Assert.Equal(coins + 20, UserProfile.CoinBalance);
        Assert.Equal(levels[0] + ",0," + levels[2], PlayerPrefs.GetString("GiftEventLevels"));
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedGifts"));
        Assert.False(LevelGiftEventController.Instance.CheckIfGiftLevel(levels[1]));
    }
}

// The game started (Profile.Launch) with the sync on for a player known to the cloud, whose tables start empty.
// Build(level) leaves the player with that level unlocked.
static class TournamentWorld
{
    public const string Uid = "us-east-1:0a1b2c3d-4e5f-6a7b-8c9d";

    public static void Build(int lastUnlockedLevel)
    {
        Constants.AWSSync = true;
        PlayerPrefs.SetString("UserUniqueId", Uid);
        Profile.Launch();
        UserProfile.instance.CreatenodeWithDefaultValue(lastUnlockedLevel);
        UserProfile.SetLastUnlokedLevel(lastUnlockedLevel);
    }

    public static T Inactive<T>(string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    // The gameplay screen's objects that GamePlay finds when it wakes.
    public static void GamePlay()
    {
        GamePlay play = Inactive<GamePlay>("GamePlay");
        new GameObject("Board").transform.SetParent(play.transform);
        GameObject moves = new GameObject("txtMoves");
        moves.AddComponent<TextMesh>();
        moves.transform.SetParent(new GameObject("MiddlePanel").transform);
        moves.transform.parent.SetParent(new GameObject("BG").transform);
        moves.transform.parent.parent.SetParent(play.transform);
        play.gameObject.SetActive(true);
        play.gameObject.SetActive(false);
    }

    public static string Time(double hoursFromNow)
    {
        return DateTime.UtcNow.AddHours(hoursFromNow).ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
    }

    public static InMemoryTable Table(string name)
    {
        return InMemoryTables.Table(RegionEndpoint.APNortheast2, name);
    }

    // A row of the non-live players' table keyed on "hash" or "hash/range", strings as S and numbers as N.
    public static void Row(string table, string keys, params (string, object)[] attributes)
    {
        string[] key = keys.Split('/');
        Table(table).DefineKeys(key[0], key.Length > 1 ? key[1] : null);
        Dictionary<string, AttributeValue> row = new Dictionary<string, AttributeValue>();
        foreach ((string name, object value) in attributes)
            row[name] = value is string s ? new AttributeValue { S = s } : new AttributeValue { N = Convert.ToString(value, CultureInfo.InvariantCulture) };
        Table(table).Put(row);
    }

    public static void Crown(int id, string rewards)
    {
        Row("bubble_crown_tournament", "Id", ("Id", id), ("StartDate", Time(-1)), ("EndDate", Time(20)), ("Duration", 24), ("Rewards", rewards));
    }
}
