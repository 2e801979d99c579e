using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Amazon;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Scene;

// The tournaments and events, each started by the cloud sync's tournament check from a row the test writes
// into the cloud tables (or a tournament on the stand-in REST server), or resumed from PlayerPrefs at start-up;
// on the map their screens come from the shipped prefabs and the player taps their controls.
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

    // The check enters the player, the map shows the start screen, and the map's button opens the board, which
    // lists the slot's players by score.
    [Fact]
    public void TheStarTournamentStartsOnTheMapAndItsBoardListsThePlayersByScore()
    {
        GameServer server = StartServer();
        int id = server.Tournaments.AddTournament(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(5));
        Player(server, "p1", "Ann", id, 20);
        Player(server, "p2", "Bob", id, 18);
        TournamentWorld.Live();
        TournamentWorld.Map(40);
        WaitFor("TournamentStartScreen");
        Tap("TournamentStartScreen/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        Tap("EpisodeScreen/left-side-panel/btn-tournament");
        WaitFor("Tournament");

        Assert.Equal(new[] { "Ann", "Bob", "Dana" }, TournamentWorld.Column("Tournament/Main-Content/Scroll/List", "txt-name"));
        Assert.Equal(new[] { "20", "18", "0" }, TournamentWorld.Column("Tournament/Main-Content/Scroll/List", "reward-panel/txt-reward"));
    }

    // The rank saved on the player's last look at the board lies past the rows the board has now: the board moves
    // the player's row from the last row up to its new rank, and scrolls again after.
    [Fact]
    public void TheStarTournamentsBoardMovesThePlayersRowUpFromARankPastItsRows()
    {
        GameServer server = StartServer();
        int id = server.Tournaments.AddTournament(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(5));
        for (int i = 1; i <= 6; i++)
            Player(server, "p" + i, "P" + i, id, 70 - 10 * i);
        Player(server, TournamentWorld.Uid, "Dana", id, 100);
        TournamentWorld.Live();
        TournamentWorld.Map(40);
        WaitFor("TournamentStartScreen");
        Tap("TournamentStartScreen/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
        PlayerPrefs.SetInt("StarTournamentUserRank", 9);

        Tap("EpisodeScreen/left-side-panel/btn-tournament");
        WaitFor("Tournament");
        EngineLoop.Run(5f);

        Assert.Equal(new[] { "Dana", "P1", "P2", "P3", "P4", "P5", "P6" }, TournamentWorld.Column("Tournament/Main-Content/Scroll/List", "txt-name"));
        Assert.True(Scene.Canvas.Find("Tournament/Main-Content/Scroll").GetComponent<ScrollRect>().enabled);
    }

    // The tournament ends while the player is on the map: the final board says so and, closed, gives way to the
    // winner's screen, which claims the rank's reward into the profile (first place: an hour of unlimited
    // lives and two of each booster); below the first ten, the closed screen comes instead and closes.
    [Theory]
    [InlineData(0)]
    [InlineData(10)]
    public void AtTheStarTournamentsEndTheWinnerClaimsTheRanksRewardAndTheOthersSeeItClosed(int playersAhead)
    {
        GameServer server = StartServer();
        int id = server.Tournaments.AddTournament(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddSeconds(15));
        for (int i = 0; i < playersAhead; i++)
            Player(server, "p" + i, "P" + i, id, 50 + i);
        TournamentWorld.Live();
        TournamentWorld.Map(40);
        WaitFor("TournamentStartScreen");
        Tap("TournamentStartScreen/Main-Content/btn-close");
        int[] powers = new[] { 6, 8, 9 }.Select(UserProfile.instance.GetPowerCount).ToArray();

        if (playersAhead == 0)
        {
            WaitFor("Tournament", 20f);
            Assert.True(Scene.Canvas.Find("Tournament/Main-Content/txt-over").gameObject.activeSelf);
            Tap("Tournament/Main-Content/btn-close");
            WaitFor("Tournament_Winner");
            Assert.Equal("1", Scene.Canvas.Find("Tournament_Winner/Main-Content/img-banner/badge/Text").GetComponent<Text>().text);
            Assert.Equal(powers.Select(n => n + 2), new[] { 6, 8, 9 }.Select(UserProfile.instance.GetPowerCount));
            Assert.True(LifeController.Instance.isInfiniteTimer);
            Assert.True(server.Tournaments.Find(TournamentWorld.Uid, id).Claimed);
        }
        else
        {
            WaitFor("TournamentClosedScreen", 20f);
            Tap("TournamentClosedScreen/Main-Content/btn-close");
            WaitFor("EpisodeScreen");
            Assert.Equal(powers, new[] { 6, 8, 9 }.Select(UserProfile.instance.GetPowerCount));
        }
        Assert.Equal(0, PlayerPrefs.GetInt("TournamentId"));
    }

    // A claim the server does not answer ends the winner screen's wait and says so.
    [Fact]
    public void AStarTournamentClaimLostOnTheNetworkSaysSo()
    {
        GameServer server = StartServer();
        server.Tournaments.AddTournament(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddSeconds(15));
        TournamentWorld.Live();
        TournamentWorld.Map(40);
        WaitFor("TournamentStartScreen");
        Tap("TournamentStartScreen/Main-Content/btn-close");
        WaitFor("Tournament", 20f);

        server.Stop();
        Tap("Tournament/Main-Content/btn-close");
        WaitFor("NoInternetAvailable");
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

    // The check puts the player in the running tournament's slot, the map shows the start screen, and the map's
    // button opens the board: the slot's players by score with their ranks.
    [Fact]
    public void TheOnFireTournamentStartsOnTheMapAndItsBoardListsTheSlotByScore()
    {
        StartServer();
        TournamentWorld.Live();
        string start = TournamentWorld.Time(-1);
        TournamentWorld.Row("bubble_onfire_tournament", "Tournament_Id", ("Tournament_Id", "3"), ("StartDate", start), ("EndDate", TournamentWorld.Time(5)),
            ("UserCount", 2), ("UserLimit", 100), ("SlotLimit", 50));
        SlotPlayer("bubble_onfire_slot", "3", "p1", 4, start);
        SlotPlayer("bubble_onfire_slot", "3", "p2", 2, start);
        TournamentWorld.Map(40);
        WaitFor("OnFireTournamentStartScreen");
        Tap("OnFireTournamentStartScreen/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        Tap("EpisodeScreen/left-side-panel/btn-onfire-tournament");
        WaitFor("OnFireTournamentLeaderBoard");

        Assert.Equal(new[] { "p1", "p2", "Dana" }, TournamentWorld.Column("OnFireTournamentLeaderBoard/Main-Content/List", "txt-name"));
        Assert.Equal(new[] { "1", "2", "3" }, TournamentWorld.Column("OnFireTournamentLeaderBoard/Main-Content/List", "txt-rank"));
    }

    // The player's on-fire slot ends seconds after the start: the timer closes the tournament on the map. In the
    // first ten, the final board (over) gives way to the winner's screen, which marks the slot claimed and puts
    // the rank's reward into the profile (first place: two of each booster); below them the closed screen lists
    // the slot and, closed, clears the tournament as claimed.
    [Theory]
    [InlineData(0)]
    [InlineData(10)]
    public void AtTheOnFireTournamentsEndTheWinnerClaimsTheRanksRewardAndTheOthersSeeItClosed(int playersAhead)
    {
        StartServer();
        TournamentWorld.Live();
        string start = TournamentWorld.Time(-1);
        TournamentWorld.Row("bubble_onfire_slot", "Unique_Id/Tournament_Id", ("Unique_Id", TournamentWorld.Uid), ("Tournament_Id", "3"), ("SlotNo", 1), ("StartTime", start),
            ("EndTime", TournamentWorld.Time(15.0 / 3600)), ("Score", 6), ("UserName", "Dana"), ("isClaim", 0));
        for (int i = 0; i < playersAhead; i++)
            SlotPlayer("bubble_onfire_slot", "3", "p" + i, 50 + i, start);
        PlayerPrefs.SetString("OnFireTournamentId", "3");
        TournamentWorld.Map(40);
        int[] powers = new[] { 6, 8, 9 }.Select(UserProfile.instance.GetPowerCount).ToArray();
        Dictionary<string, AttributeValue> key = new Dictionary<string, AttributeValue> { { "Unique_Id", new AttributeValue { S = TournamentWorld.Uid } }, { "Tournament_Id", new AttributeValue { S = "3" } } };

        if (playersAhead == 0)
        {
            WaitFor("OnFireTournamentLeaderBoard", 20f);
            Assert.True(Scene.Canvas.Find("OnFireTournamentLeaderBoard/Main-Content/txt-over").gameObject.activeSelf);
            Tap("OnFireTournamentLeaderBoard/Main-Content/btn-close");
            WaitFor("OnFireTournament_Winner");
            Assert.Equal("1", Scene.Canvas.Find("OnFireTournament_Winner/Main-Content/txt-rank").GetComponent<Text>().text);
            Assert.Equal(powers.Select(n => n + 2), new[] { 6, 8, 9 }.Select(UserProfile.instance.GetPowerCount));
            Tap("OnFireTournament_Winner/Main-Content/btn-close");
        }
        else
        {
            WaitFor("OnFireTournamentCloseScreen", 20f);
            Assert.Equal("Dana", TournamentWorld.Column("OnFireTournamentCloseScreen/Main-Content/List", "txt-name")[10]);
            Tap("OnFireTournamentCloseScreen/Main-Content/btn-close");
            Assert.Equal(powers, new[] { 6, 8, 9 }.Select(UserProfile.instance.GetPowerCount));
        }
        WaitFor("EpisodeScreen");
        Assert.Equal("1", TournamentWorld.Table("bubble_onfire_slot").Get(key)["isClaim"].N);
        Assert.False(PlayerPrefs.HasKey("OnFireTournamentId"));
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

    // A season tournament that already holds its limit of players takes no more: the check enters the player nowhere.
    [Fact]
    public void AFullValentineTournamentTakesNoMorePlayers()
    {
        TournamentWorld.Build(40);
        TournamentWorld.Row("bubble_seasontournaments", "Tournament_Id", ("Tournament_Id", "9"), ("StartDate", TournamentWorld.Time(-1)), ("EndDate", TournamentWorld.Time(5)),
            ("UserCount", 2), ("UserLimit", 2), ("SlotLimit", 50));

        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);

        Assert.False(ValentineTournamentController.Instance.IsValentineTournamentRunning);
        Assert.False(PlayerPrefs.HasKey("Valent_TournamentId"));
        Assert.Equal("2", TournamentWorld.Table("bubble_seasontournaments").Get(new Dictionary<string, AttributeValue> { { "Tournament_Id", new AttributeValue { S = "9" } } })["UserCount"].N);
    }

    static void Season(string end)
    {
        TournamentWorld.Row("bubble_seasontournaments", "Tournament_Id", ("Tournament_Id", "9"), ("StartDate", TournamentWorld.Time(-1)), ("EndDate", end),
            ("UserCount", 2), ("UserLimit", 100), ("SlotLimit", 50), ("Reward1", "Coin_100"), ("Reward2", "Coin_50"), ("Reward3", "Coin_20"), ("Reward4", "Coin_10"), ("Reward5", "Coin_5"));
    }

    // As the on-fire one: the start screen (shown once), then the map's button opens the slot's board.
    [Fact]
    public void TheValentineTournamentStartsOnTheMapAndItsBoardListsTheSlotByScore()
    {
        StartServer();
        TournamentWorld.Live();
        string start = TournamentWorld.Time(-1);
        Season(TournamentWorld.Time(5));
        SlotPlayer("bubble_seasontournament_slots", "9", "p1", 9, start);
        SlotPlayer("bubble_seasontournament_slots", "9", "p2", 7, start);
        TournamentWorld.Map(40);
        WaitFor("ValentineTournamentStartScreen");
        Tap("ValentineTournamentStartScreen/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
        Assert.False(ValentineTournamentController.Instance.DoShowStartScreen);

        Tap("EpisodeScreen/left-side-panel/btn-valentine-tournament");
        WaitFor("ValentineTournamentLeaderBoard");

        Assert.Equal(new[] { "p1", "p2", "Dana" }, TournamentWorld.Column("ValentineTournamentLeaderBoard/Main-Content/Scroll/List", "txt-name"));
    }

    // The player's season slot ends seconds after the start: in the first ten the final board gives way to the
    // winner's screen, which claims the rank's reward (first place: 100 coins) and marks the slot claimed; below
    // them the closed screen lists the slot.
    [Theory]
    [InlineData(0)]
    [InlineData(10)]
    public void AtTheValentineTournamentsEndTheWinnerClaimsTheRanksRewardAndTheOthersSeeItClosed(int playersAhead)
    {
        StartServer();
        TournamentWorld.Live();
        string start = TournamentWorld.Time(-1);
        Season(TournamentWorld.Time(5));
        TournamentWorld.Row("bubble_seasontournament_slots", "Unique_Id/Tournament_Id", ("Unique_Id", TournamentWorld.Uid), ("Tournament_Id", "9"), ("SlotNo", 1),
            ("StartTime", start), ("EndTime", TournamentWorld.Time(15.0 / 3600)), ("Score", 6), ("UserName", "Dana"), ("isClaim", 0));
        for (int i = 0; i < playersAhead; i++)
            SlotPlayer("bubble_seasontournament_slots", "9", "p" + i, 50 + i, start);
        PlayerPrefs.SetString("Valent_TournamentId", "9"); // the player joined it
        PlayerPrefs.SetString("Valent_TournamentStartTime", start);
        PlayerPrefs.SetString("Valent_TournamentReward1", "Coin_100");
        TournamentWorld.Map(40);
        int coins = UserProfile.CoinBalance;

        if (playersAhead == 0)
        {
            WaitFor("ValentineTournamentLeaderBoard", 20f);
            Tap("ValentineTournamentLeaderBoard/Main-Content/btn-close");
            WaitFor("ValentineTournament_Winner");
            Assert.Equal(coins + 100, UserProfile.CoinBalance);
            Dictionary<string, AttributeValue> key = new Dictionary<string, AttributeValue> { { "Unique_Id", new AttributeValue { S = TournamentWorld.Uid } }, { "Tournament_Id", new AttributeValue { S = "9" } } };
            Assert.Equal("1", TournamentWorld.Table("bubble_seasontournament_slots").Get(key)["isClaim"].N);
            Tap("ValentineTournament_Winner/Main-Content/btn-close");
        }
        else
        {
            WaitFor("ValentineTournamentCloseScreen", 20f);
            Assert.Equal("Dana", TournamentWorld.Column("ValentineTournamentCloseScreen/Main-Content/Scroll/List", "txt-name")[10]);
            Tap("ValentineTournamentCloseScreen/Main-Content/btn-close");
            Assert.Equal(coins, UserProfile.CoinBalance);
        }
        WaitFor("EpisodeScreen");
        Assert.False(PlayerPrefs.HasKey("Valent_TournamentId"));
    }

    // The sync's check fetches the players just ahead (unlocked up to the level slot beyond the player) with
    // their scores on the player's next levels and keeps them per level, each player once however many syncs
    // fetch them; a finished level's board ranks the player among them, and the kept scores come back on the
    // next start.
    [Fact]
    public void ThePerLevelLeaderboardKeepsTheScoresOfThePlayersAheadAndRanksAFinishedLevel()
    {
        TournamentWorld.Build(40);
        LeaderBoardManager_LC.LeaderBoardDetails.Clear();
        TournamentWorld.LeaderBoardConstants();
        Constants.isAgeAbove13 = true;
        DataBaseManager.Instance.CallOnSessionUpdate(); // a test player's new session reads the cloud constants
        EngineLoop.Run(1f);
        foreach ((string uid, int level) in new[] { ("u1", 43), ("u2", 45), ("u3", 47) })
            TournamentWorld.Row("bubble_userprofile", "Unique_Id", ("Unique_Id", uid), ("UserName", uid.ToUpperInvariant()), ("LastUnlockedLevel", level), ("AvatarId", 3));
        foreach ((string uid, int level, int score) in new[] { ("u1", 41, 2500), ("u1", 42, 1800), ("u2", 41, 3100), ("u2", 40, 900), ("u3", 41, 4000) })
            TournamentWorld.Row("bubble_leveldata", "Unique_Id/LevelNo", ("Unique_Id", uid), ("LevelNo", level), ("LevelScore", score));
        DataBaseManager.Instance.CheckForTournaments();
        Assert.True(EngineLoop.RunUntil(() => PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched") == 42, 5f));
        NetworkReachability reachability = Application.internetReachability;
        Application.internetReachability = NetworkReachability.NotReachable;
        DataBaseManager.Instance.CheckForTournaments(); // offline the refresh does not start, nor stop the next one
        Application.internetReachability = reachability;
        Assert.False(DataBaseManager.Instance.isFetchingDataOnLaunch);
        DataBaseManager.Instance.CheckForTournaments(); // the next sync's check fetches the players ahead again
        EngineLoop.Run(3f);
        Constants.isAgeAbove13 = false;
        List<string> kept = LeaderBoardManager_LC.LeaderBoardDetails.Select(d => d.uId).ToList();
        Assert.Equal(kept.Distinct(), kept);

        List<LevelScoreDetails> board = LeaderBoardManager_LC.Instance.GetLevelDetailsOnLevelComplete(41, 2800);
        Assert.Equal(new[] { "u2", TournamentWorld.Uid, "u1" }, board.Select(b => b.uID));
        Assert.Equal(new[] { 3100, 2800, 2500 }, board.Select(b => b.score));

        EngineLoop.Quit();
        LeaderBoardManager_LC.LeaderBoardDetails.Clear();
        TournamentWorld.Build(40);
        LeaderBoardManager_LC.Instance.GetLevelDetailsOnlevelStart(42);
        Assert.Equal(new[] { ("U1", 1800) }, LeaderBoardManager_LC.Instance.CurrentLevelScoreDetails[42].Select(d => (d.userName, d.score)));
    }

    // Without the cloud constants (live players do not read them) the level slot is 0: the fetch of the players
    // ahead reads the player's own level and ends, rather than querying level after level without end.
    [Fact]
    public void WithoutALevelSlotTheFetchOfThePlayersAheadEndsAtTheFirstLevel()
    {
        TournamentWorld.Build(40);
        Constants.isAgeAbove13 = true;
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(3f);

        Assert.False(DataBaseManager.Instance.isFetchingDataOnLaunch);
    }

    // A won level's complete screen lists the level's board: the players ahead that the sync fetched (up to the
    // level slot of the cloud constants beyond the player; a test player reads them as a new session starts, after
    // the app was away longer than the session length) with their scores on the level, and the player's own row with
    // the score just made (level 36's one shot: 800), all ranked by score.
    [Fact]
    public void TheLevelCompleteScreenRanksThePlayerAmongThePlayersAheadOnTheLevel()
    {
        StartServer();
        AtTheOffice();
        TournamentWorld.Live();
        TournamentWorld.LeaderBoardConstants();
        foreach ((string uid, int level, int score) in new[] { ("u1", 39, 2500), ("u2", 40, 3100), ("u3", 41, 400) })
        {
            TournamentWorld.Row("bubble_userprofile", "Unique_Id", ("Unique_Id", uid), ("UserName", uid.ToUpperInvariant()), ("LastUnlockedLevel", level), ("AvatarId", 3));
            TournamentWorld.Row("bubble_leveldata", "Unique_Id/LevelNo", ("Unique_Id", uid), ("LevelNo", 36), ("LevelScore", score));
        }
        TournamentWorld.Map(36);
        Play("background 400", "wait 5", "tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-36");
        TournamentWorld.Win("Boost");
        WaitFor("LevelCompleteFinish", 10f);

        const string board = "LevelCompleteFinish/Main-Content/LeaderBoard/List";
        Assert.Equal(new[] { "U2", "U1", "Dana", "U3" }, TournamentWorld.Column(board, "txt-name"));
        Assert.Equal(new[] { "3100", "2500", "800", "400" }, TournamentWorld.Column(board, "txt-score"));
        Assert.Equal(new[] { "1", "2", "3", "4" }, TournamentWorld.Column(board, "txt-rank"));
    }

    // A live player at level 40 joins the running level tournament of five on its start screen.
    void JoinTheLevelTournamentOfFive()
    {
        StartServer();
        TournamentWorld.Live();
        SeedLevelTournament("Level_5");
        TournamentWorld.Map(40);
        WaitFor("LevelTournament_5_Start");
        Tap("LevelTournament_5_Start/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
    }

    static void SeedLevelTournament(string type, string rewards = "Coin_50,InfiniteLife_1")
    {
        // The player finished a level tournament of this kind before, so the next one shuffles its levels.
        PlayerPrefs.SetInt("firstTimeUser_" + type, 1);
        PlayerPrefs.SetString("Slot_" + type + "_1", "1_1");
        TournamentWorld.Row("bubble_level_tournament", "Id", ("Id", 7), ("EventType", type), ("StartDate", TournamentWorld.Time(-1)),
            ("EndDate", TournamentWorld.Time(20)), ("Rewards", rewards));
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
    }

    // Time the app spends in the background counts once against the tournament's end.
    [Fact]
    public void TheLevelTournamentsCountdownCountsATimeInTheBackgroundOnce()
    {
        TournamentWorld.Build(40);
        SeedLevelTournament("Level_5");
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);
        double before = LevelTournamentTimer.Instance.RemainingTime;

        Play("background 10");
        EngineLoop.Run(2f);

        Assert.InRange(before - LevelTournamentTimer.Instance.RemainingTime, 10, 13);
    }

    // The map shows the tournament's start screen; OK swaps the episode for the tournament's own levels, whose
    // first opens the tournament's booster screen, and Play starts the level the shuffle put first (each
    // tournament level file has its own moves, 24 + its number).
    [Theory]
    [InlineData(5)]
    [InlineData(10)]
    public void TheLevelTournamentStartsOnTheMapWithItsOwnLevelsAndTheirBoosterScreen(int levels)
    {
        StartServer();
        TournamentWorld.Live();
        SeedLevelTournament("Level_" + levels);
        TournamentWorld.Map(40);
        string screen = "LevelTournament_" + levels;
        WaitFor(screen + "_Start");
        Assert.Equal("50", Scene.Canvas.Find(screen + "_Start/Main-Content/Rewards/Coin/Image/Text").GetComponent<Text>().text);
        Tap(screen + "_Start/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
        Assert.NotNull(GameObject.Find("EpisodeScreen-Content-1-Level_" + levels));

        Play("tap EpisodeScreen-Content-1-Level_" + levels + "/EpisodeContainer/LevelContainer/Level-1");
        WaitFor(screen + "_Boost");
        Tap(screen + "_Boost/Main-Content/btn-play");

        Assert.True(EngineLoop.RunUntil(() => Top == "GamePlayParent", 3f));
        Assert.Equal("Level_" + levels, UserProfile.instance.GetCurrentRunningSpecialTheme());
        Assert.Equal(1, UserProfile.CurrentLevel);
        Assert.True(EngineLoop.RunUntil(() => GamePlay.isFire, 10f));
        Assert.Equal(24 + TournamentManager.Instance.RandomlevelDetails[1], TournamentWorld.MovesShown());
    }

    // The five levels won (as each level's result records it), the map back pays the tournament's rewards on its
    // complete screen; with time left the rematch comes after its wait, and the map's button shows its rewards
    // meanwhile. The reward button of the tournament's map shows the same rewards before.
    [Fact]
    public void ACompletedLevelTournamentPaysItsRewardsAndOffersTheRematch()
    {
        JoinTheLevelTournamentOfFive();
        Play("tap EpisodeScreen-Content-1-Level_5/EpisodeContainer/LevelContainer/RewardButton");
        WaitFor("LevelTournament_5_Reward");
        Tap("LevelTournament_5_Reward/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
        int coins = UserProfile.CoinBalance;
        Constants.RepeatTournamentStartTime = 1; // the rematch a minute after the completion

        Play("tap EpisodeScreen-Content-1-Level_5/EpisodeContainer/LevelContainer/Level-1");
        for (int level = 1; level <= 5; level++) // each won, the map opens the next one's booster screen
            TournamentWorld.Win("LevelTournament_5_Boost");
        WaitFor("LevelTournament_5_Complete", 15f);
        EngineLoop.Run(5f);

        Assert.Equal(coins + 50, UserProfile.CoinBalance);
        Assert.True(LifeController.Instance.isInfiniteTimer);
        Tap("LevelTournament_5_Complete/Main-Content/btn-ok");
        WaitFor("EpisodeScreen", 10f);
        Assert.False(LevelTournamentManager.Instance.IsTournamentActivated);
        Tap("EpisodeScreen/left-side-panel/btn-level5-tournament");
        WaitFor("LevelTournament_5_Rematch");
        Assert.Equal("50", Scene.Canvas.Find("LevelTournament_5_Rematch/Main-Content/Rewards/Coin/Image/Text").GetComponent<Text>().text);
        Tap("LevelTournament_5_Rematch/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        // The rematch starts on the map and plays the harder versions of the levels (each file's moves: 18 + its number).
        WaitFor("LevelTournament_5_Start", 70f);
        Assert.Equal(1, PlayerPrefs.GetInt("RepeatTournamentCount"));
        Tap("LevelTournament_5_Start/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
        Play("tap EpisodeScreen-Content-1-Level_5/EpisodeContainer/LevelContainer/Level-1");
        WaitFor("LevelTournament_5_Boost");
        Tap("LevelTournament_5_Boost/Main-Content/btn-play");
        Assert.True(EngineLoop.RunUntil(() => GamePlay.isFire, 10f));
        Assert.Equal(18 + TournamentManager.Instance.RandomlevelDetails[1], TournamentWorld.MovesShown());
    }

    // Offline the complete screen leaves out a coin reward, which needs the connection; with no other reward it
    // still hands the input back.
    [Fact]
    public void OfflineTheCompleteScreenOfALevelTournamentWithOnlyCoinsHandsTheInputBack()
    {
        TournamentWorld.Build(40);
        SeedLevelTournament("Level_5", "Coin_50");
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);

        Application.internetReachability = NetworkReachability.NotReachable;
        GameController.instance.SpawnUIScreen("LevelTournament_5_Complete");
        WaitFor("LevelTournament_5_Complete");
        Assert.False(Scene.Canvas.Find("LevelTournament_5_Complete/Main-Content/Rewards/Coin").gameObject.activeSelf);
    }

    // A level quit in its pause (home, then the quit warning) ends on the failed screen, and closed, the map takes
    // the tournament back to its first level and opens that level's booster screen: from there each win counts
    // once, the next level's booster screen coming with one level less left. The map's previous button goes back
    // to the episode's map.
    [Fact]
    public void AfterALevelTournamentLevelIsQuitTheTournamentStartsAgainAndEachWinCountsOnce()
    {
        JoinTheLevelTournamentOfFive();
        Play("tap EpisodeScreen-Content-1-Level_5/EpisodeContainer/LevelContainer/Level-1");
        TournamentWorld.Win("LevelTournament_5_Boost");
        WaitFor("LevelTournament_5_Boost", 15f);
        Tap("LevelTournament_5_Boost/Main-Content/btn-play");
        Assert.True(EngineLoop.RunUntil(() => Top == "GamePlayParent" && GamePlay.isFire, 10f));
        EngineLoop.Run(3f);
        Ready();
        InLevel.QuitFromPause();
        WaitFor("LevelTournament_5_QuitConfirm");
        Tap("LevelTournament_5_QuitConfirm/Main-Content/btn-quit");
        WaitFor("LevelTournament_5_LevelFailed");
        Tap("LevelTournament_5_LevelFailed/Main-Content/btn-close");

        foreach (int left in new[] { 5, 4, 3 })
        {
            WaitFor("LevelTournament_5_Boost", 15f);
            Assert.Equal(left + " levels left", Scene.Canvas.Find("LevelTournament_5_Boost/Main-Content/img-Header/txt-Title").GetComponent<Text>().text);
            Assert.Equal(6 - left, UserProfile.CurrentLevel);
            if (left > 3) TournamentWorld.Win("LevelTournament_5_Boost");
        }
        Tap("LevelTournament_5_Boost/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
        Play("tap EpisodeScreen-Content-1-Level_5/EpisodeContainer/LevelContainer/btn-previous", "wait 3");
        Assert.Equal(string.Empty, UserProfile.instance.GetCurrentRunningSpecialTheme());
        Assert.Null(GameObject.Find("EpisodeScreen-Content-1-Level_5"));
        Assert.NotNull(GameObject.Find("EpisodeScreen-Content-1"));
    }

    // A tournament joined before whose end comes while the player is on its map: the closed screen, and closed,
    // the episode's map again.
    [Fact]
    public void TheLevelTournamentsEndClosesItsMapWithTheClosedScreen()
    {
        StartServer();
        TournamentWorld.Live();
        string end = DateTime.UtcNow.AddSeconds(15).ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString("LevelTournamentStatus", end); // the player joined it
        PlayerPrefs.SetString("LevelTournamentDetails", "Level_5:5:1_1:start:end");
        PlayerPrefs.SetString("LevelTournamentRewardsDetails", "Coin_50");
        PlayerPrefs.SetString("LevelTournamentEndTime", end);
        PlayerPrefs.SetString("LevelEventCompleteUnbiased", end);
        PlayerPrefs.SetInt("LevelTournamentPopup", 1);
        TournamentWorld.Map(40);
        Tap("EpisodeScreen/left-side-panel/btn-level5-tournament");

        WaitFor("LevelTournament_Closed", 20f);
        Assert.True(Scene.Canvas.Find("LevelTournament_Closed/Main-Content/img-level5").gameObject.activeSelf);
        Tap("LevelTournament_Closed/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
        Assert.Equal(string.Empty, UserProfile.instance.GetCurrentRunningSpecialTheme());
        Assert.Null(GameObject.Find("EpisodeScreen-Content-1-Level_5"));
    }

    // A completed tournament comes back after the repeat wait (above) up to three times; the third is the last.
    [Fact]
    public void AfterItsThirdRepeatACompletedLevelTournamentDoesNotComeBack()
    {
        TournamentWorld.Build(40);
        SeedLevelTournament("Level_5");
        DataBaseManager.Instance.CheckForTournaments();
        EngineLoop.Run(1f);
        PlayerPrefs.SetInt("RepeatTournamentCount", 3);
        Constants.RepeatTournamentStartTime = 1;
        LevelTournamentManager.Instance.CheckForRepeatTournament(); // the completion popup
        EngineLoop.Run(62f);

        Assert.False(LevelTournamentManager.Instance.IsTournamentActivated);
    }

    // Each win of the last unlocked level, started from the booster screen, adds a crown stage, which the map's
    // status shows; a loss (the moves run out, the rescue and the fail screen closed) takes the streak back to nothing.
    [Fact]
    public void TheCrownStreakGrowsWithEachWinAndResetsOnALoss()
    {
        StartServer();
        TournamentWorld.Live();
        TournamentWorld.Crown(4, "RainbowBubbleFusion_1;OnfirePowerPumper_1;SurpriseBubbleBlower_1");
        TournamentWorld.Map(36);
        WaitFor("CrownTournamentStatus");
        Tap("CrownTournamentStatus/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-36");
        TournamentWorld.Win("Boost");
        WaitFor("LevelCompleteFinish", 10f);
        Tap("LevelCompleteFinish/Main-Content/btn-close");
        WaitFor("CrownTournamentStatus", 10f);
        Assert.Equal(1, PlayerPrefs.GetInt("CrownTournamentLevel"));
        EngineLoop.Run(3f);
        Assert.True(Scene.Canvas.Find("CrownTournamentStatus/CrownRewardClaim").gameObject.activeSelf); // the first crown's claim, the status shown before
        Tap("CrownTournamentStatus/Main-Content/btn-close");
        WaitFor("EpisodeScreen");

        Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-37");
        WaitFor("Boost");
        Tap("Boost/Main-Content/btn-play");
        Assert.True(EngineLoop.RunUntil(() => GamePlay.isFire, 10f));
        EngineLoop.Run(5f); // the level's intro and the crown's booster
        for (int shot = 0; shot < 12 && Top != "Rescue_New"; shot++) // away from the cake, until the moves run out
            Play("touch " + (700 + shot % 4 * 100) + " 1100", "wait 0.2", "release", "wait 3");
        WaitFor("Rescue_New");
        Tap("Rescue_New/Main-Content/btn-Close");
        WaitFor("LevelFail");
        Tap("LevelFail/Main-Content/btn-close");
        WaitFor("CrownTournamentStatus", 10f);
        Assert.Equal(0, PlayerPrefs.GetInt("CrownTournamentLevel"));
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

    static void GiftEvent()
    {
        TournamentWorld.Row("bubble_gift_tournament_details", "Id", ("Id", 5), ("StartDate", TournamentWorld.Time(-1)), ("EndDate", TournamentWorld.Time(30)),
            ("TotalUsers", 0), ("Level_CapLimit_1", "2_4"), ("Level_CapLimit_2", "7_10"), ("Level_CapLimit_3", "15_18"), ("Rewards", "Coin_10;Coin_20;Coin_30"));
    }

    // The map shows the start screen with the gift levels, then a box on each; a box tapped shows what it holds.
    // The player wins the levels up to the first gift level, and the map's winner screen claims its box into the
    // profile.
    [Fact]
    public void TheGiftEventStartsOnTheMapAndAWonGiftLevelsBoxIsClaimedIntoTheProfile()
    {
        StartServer();
        TournamentWorld.Live();
        GiftEvent();
        TournamentWorld.Map(36);
        WaitFor("LevelGiftEventStart");
        int gift = int.Parse(PlayerPrefs.GetString("GiftEventLevels").Split(',')[0]);
        Assert.Equal("Level " + (gift + 1), Scene.Canvas.Find("LevelGiftEventStart/Main-Content/Gift-1/txt-level").GetComponent<Text>().text);
        Tap("LevelGiftEventStart/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
        Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-" + (gift + 1) + "/LevelGiftBox_Wood-" + gift);
        WaitFor("LevelGiftEventScreen");
        Assert.Equal("10", Scene.Canvas.Find("LevelGiftEventScreen/Main-Content/Powers/Coin/Image/Text").GetComponent<Text>().text);
        Tap("LevelGiftEventScreen/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
        int coins = UserProfile.CoinBalance;

        for (int level = 36; level <= gift; level++)
        {
            Play("tap EpisodeScreen-Content-1/EpisodeContainer/LevelContainer/Level-" + level);
            TournamentWorld.Win("Boost");
            WaitFor("LevelCompleteFinish", 10f);
            Tap("LevelCompleteFinish/Main-Content/btn-close");
            Assert.True(EngineLoop.RunUntil(() => Top != "LevelCompleteFinish" && Top != "GamePlayParent", 10f));
            EngineLoop.Run(3f);
            Ready(); // the map has played the level's unlock
        }
        WaitFor("LevelGiftEventWinner");

        Assert.Equal(coins + 10, UserProfile.CoinBalance);
        Assert.Equal(1, PlayerPrefs.GetInt("CompletedGifts"));
        Tap("LevelGiftEventWinner/Main-Content/btn-close");
        WaitFor("EpisodeScreen");
    }

    // A gift event near its end at the next start closes on the map with the closed screen, its boxes unwon.
    [Fact]
    public void TheGiftEventsEndShowsItsClosedScreen()
    {
        StartServer();
        TournamentWorld.Live();
        GiftEvent();
        TournamentWorld.Map(30);
        WaitFor("LevelGiftEventStart");
        Tap("LevelGiftEventStart/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
        PlayerPrefs.SetString("GiftEventCompleteUnbiased", DateTime.UtcNow.AddSeconds(10).ToString(CultureInfo.InvariantCulture));
        string levels = PlayerPrefs.GetString("GiftEventLevels");

        EngineLoop.Quit();
        Scene.Launch();
        WaitFor("LevelGiftEventClose", 15f);

        Assert.Equal("Level " + (int.Parse(levels.Split(',')[2]) + 1), Scene.Canvas.Find("LevelGiftEventClose/Main-Content/Gift-3/Text-level").GetComponent<Text>().text);
        Tap("LevelGiftEventClose/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");
        Assert.Equal(string.Empty, PlayerPrefs.GetString("GiftEventLevels"));
    }

    // The crown run starts with its status on the map; the map's crown button shows it again, and OK there opens
    // the booster screen of the level whose win adds a crown stage.
    [Fact]
    public void TheCrownTournamentStartsOnTheMapWithItsStatus()
    {
        StartServer();
        TournamentWorld.Live();
        TournamentWorld.Crown(1, "RainbowBubbleFusion_1;OnfirePowerPumper_1;SurpriseBubbleBlower_1");
        TournamentWorld.Map(40);
        WaitFor("CrownTournamentStatus");
        Assert.True(Scene.Canvas.Find("CrownTournamentStatus/Main-Content/Parent-Object/PowerPanel/PowerPanel3/SurpriseBubbleBlower").gameObject.activeSelf);
        Tap("CrownTournamentStatus/Main-Content/btn-ok");
        WaitFor("EpisodeScreen");

        Tap("EpisodeScreen/left-side-panel/btn-crown");
        WaitFor("CrownTournamentStatus");
        Tap("CrownTournamentStatus/Main-Content/btn-ok");
        WaitFor("Boost");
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
// Build(level) leaves the player with that level unlocked; Live and Map start a live player up to the map.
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

    // From the level's booster screen the player starts the level and, once the cannon is loaded, plays the shot
    // that wins the shipped levels 36-39 and the tournament levels (it drops their cake).
    public static void Win(string boost)
    {
        WaitFor(boost, 10f);
        Tap(boost + "/Main-Content/btn-play");
        Assert.True(EngineLoop.RunUntil(() => Top == "GamePlayParent" && global::GamePlay.isFire, 10f));
        Ready();
        Play("touch 232 1572", "wait 0.2", "release");
    }

    // The moves the running level shows.
    public static int MovesShown()
    {
        return int.Parse(global::GamePlay.instance.transform.Find("BG/MiddlePanel/txtMoves").GetComponent<TextMesh>().text);
    }

    // The player, named Dana, plays live (the region of the rows the test writes next; the stand-in server
    // answers the address lookup), or as a test player if at the office, with the sync on and today's daily
    // reward taken.
    public static void Live()
    {
        Constants.AWSSync = true;
        PlayerPrefs.SetString("UserUniqueId", Uid);
        PlayerPrefs.SetInt("NonPersonalizedAds", 1);
        PlayerPrefs.SetString("GameUserName", "Dana");
        Singleton<DailyRewardManager>.Instance.DailyRewardCollected();
    }

    // The game started up to the map for the live player at the level; the sync's check then starts the events
    // whose rows the test wrote, and the map shows their screens.
    public static void Map(int level)
    {
        Scene.Launch(20, profile => CloudWorld.Played(profile, level, 3000));
    }

    // The text of each shown row of a board, in the board's order.
    public static string[] Column(string list, string text)
    {
        List<string> column = new List<string>();
        foreach (Transform row in Scene.Canvas.Find(list))
            if (row.gameObject.activeSelf) column.Add(row.Find(text).GetComponent<Text>().text);
        return column.ToArray();
    }

    public static string Time(double hoursFromNow)
    {
        return DateTime.UtcNow.AddHours(hoursFromNow).ToString("yyyy-MM-dd HH':'mm':'ss", CultureInfo.InvariantCulture);
    }

    public static InMemoryTable Table(string name)
    {
        bool live = PlayerPrefs.HasKey("NonPersonalizedAds") && Environment.GetEnvironmentVariable(GameServer.PlayerAddressSetting) == null;
        return InMemoryTables.Table(live ? RegionEndpoint.USWest2 : RegionEndpoint.APNortheast2, name);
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

    // The cloud constants of the per-level board, as in the sample: 3 levels beyond the player's, 20 players.
    public static void LeaderBoardConstants()
    {
        Row("bubble_constants", "ConstantName", ("ConstantName", "LCLeaderBoardLevelSlot"), ("ConstantValue", "3"));
        Row("bubble_constants", "ConstantName", ("ConstantName", "LCLeaderBoardUserCount"), ("ConstantValue", "20"));
    }

    public static void Crown(int id, string rewards)
    {
        Row("bubble_crown_tournament", "Id", ("Id", id), ("StartDate", Time(-1)), ("EndDate", Time(20)), ("Duration", 24), ("Rewards", rewards));
    }
}
