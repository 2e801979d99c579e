/*
 * The crown (trophy) tournament. DataBaseManager finds the running tournament row
 * (bubble_crown_tournament) and calls StartCrownTournament; from then until its end the player's
 * run lives in the "CrownTournament…" PlayerPrefs and CrownTournamentTimer counts it down.
 * "CrownTournamentLevel" is the crown streak, 0 to 5: each won level (the last unlocked level,
 * started from the booster screen through SetLevelStatus) adds one, up to 5, and a lost one sets
 * it back to 0. Levels 1-2 carry the bronze crown and the first stage's reward power into the next
 * level, 3-4 the silver crown and two powers, 5 the gold crown and three (Boost, Rescue,
 * CrownTournamentStatus). Each stage's rewards come from the row's Rewards string: stages split
 * by ';', the rewards of a stage by ',' ("RainbowBubbleFusion_1;OnfirePowerPumper_1;…").
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CrownTournamentManager : Singleton<CrownTournamentManager>
{
    public static bool IsCrownTournamentRunning;
    public static event Action<bool> OnCrownTournamentStartEvent;

    /// <summary>
    /// The rewards of each crown stage; RewardsList[i][0] is the power stage i+1 gives.
    /// </summary>
    public List<List<CrownRewardDetails>> RewardsList = new List<List<CrownRewardDetails>>();

    /// <summary>
    /// Highest crown streak.
    /// </summary>
    private const int MaxCrownLevel = 5;

    /// <summary>
    /// Set once the level recorded by SetLevelStatus is on screen, so that the episode screen
    /// showing again afterwards means the level is over.
    /// </summary>
    private bool isLevelEntered;

    /// <summary>
    /// Resumes a run kept in PlayerPrefs at start-up: a level left unfinished when the app closed
    /// is judged first, then the timer goes on with the time left, or the run is closed when its
    /// end has passed.
    /// </summary>
    public void InitCrownTournamnet()
    {
        if (UserProfile.LastUnlokedLevel > Constants.CrownTournament_MinLevel && PlayerPrefs.HasKey("CrownTournamentEndDate"))
        {
            SetRewardsList(PlayerPrefs.GetString("CrownTournamentRewards", string.Empty));

            DateTime endDate = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("CrownTournamentEndDate", string.Empty), "CrownTournamentCompleteUnbiased");
            TimeSpan ts = endDate - UserProfile.instance.GetCurrentTime();
            if (ts.TotalSeconds > 0)
            {
                IsCrownTournamentRunning = true;
                CheckLevelResult();
                CrownTournamentTimer.Instance.RemainingTime = ts.TotalSeconds;
                CrownTournamentTimer.Instance.StartTimer();
                InvokeTournamentStartEvent();
            }
            else
            {
                CloseTournamentProgress();
            }
        }
    }

    /// <summary>
    /// Starts a new run of the tournament row with the streak at 0. The run ends at the row's
    /// EndDate, or Duration hours from now when that comes first.
    /// </summary>
    public void StartCrownTournament(CrownTournamentDetails details)
    {
        if (UserProfile.LastUnlokedLevel > Constants.CrownTournament_MinLevel && details != null)
        {
            DateTime now = IpAddressManager.Instance.GetCurrentServerTime();
            DateTime endDate = now;
            DateTime.TryParse(details.EndDate, out endDate);
            if (details.Duration > 0 && now.AddHours(details.Duration) < endDate)
            {
                endDate = now.AddHours(details.Duration);
            }

            TimeSpan ts = endDate - now;
            if (ts.TotalSeconds > 0)
            {
                PlayerPrefs.SetString("CrownTournamentStartDate", details.StartDate);
                PlayerPrefs.SetString("CrownTournamentEndDate", endDate.ToString("yyyy-MM-dd HH':'mm':'ss"));
                PlayerPrefs.SetString("CrownTournamentRewards", details.Rewards);
                PlayerPrefs.SetInt("CrownTournamentDuration", details.Duration);
                PlayerPrefs.SetInt("CrownTournamentLevel", 0);
                PlayerPrefs.DeleteKey("CrownTournamentPlayingLevel");
                PlayerPrefs.DeleteKey("CrownTournamentPopup");

                DateTime unbiasedEnd = UnbiasedTime.Instance.Now().ToUniversalTime().AddSeconds(ts.TotalSeconds);
                PlayerPrefs.SetString("CrownTournamentCompleteUnbiased", unbiasedEnd.ToString());

                SetRewardsList(details.Rewards);
                IsCrownTournamentRunning = true;
                isLevelEntered = false;

                CrownTournamentTimer.Instance.RemainingTime = ts.TotalSeconds;
                CrownTournamentTimer.Instance.StartTimer();

                DataBaseManager.Instance.UpdateUserTournamentCount("Crown_Tournament");
                DataBaseManager.Instance.UpdateCrownTournamentUserCount(details.Id);

                InvokeTournamentStartEvent();
            }
        }
    }

    /// <summary>
    /// Called from the booster screen as the last unlocked level starts. A level still waiting
    /// for its result (played again straight from the fail screen) is judged first, then this one
    /// is recorded as the level in play.
    /// </summary>
    public void SetLevelStatus(int levelNo)
    {
        if (IsCrownTournamentRunning)
        {
            CheckLevelResult();
            PlayerPrefs.SetInt("CrownTournamentPlayingLevel", levelNo);
            isLevelEntered = false;
        }
    }

    /// <summary>
    /// True when the level being played carries the player's crown: a normal level that is the
    /// last unlocked one (and not the game's last level) with a streak of at least 1, so losing
    /// it loses the crown.
    /// </summary>
    public bool CheckForCrownSymbol()
    {
        return IsCrownTournamentRunning
            && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty
            && PlayerPrefs.GetInt("CrownTournamentLevel", 0) >= 1
            && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel
            && PlayerPrefs.GetInt("LastPlayedLevel") != UserProfile.TotalLevels;
    }

    /// <summary>
    /// Ends the player's run: the streak, rewards and dates are cleared and the timer set to run
    /// out.
    /// </summary>
    public void CloseTournamentProgress()
    {
        IsCrownTournamentRunning = false;
        isLevelEntered = false;
        PlayerPrefs.DeleteKey("CrownTournamentStartDate");
        PlayerPrefs.DeleteKey("CrownTournamentEndDate");
        PlayerPrefs.DeleteKey("CrownTournamentRewards");
        PlayerPrefs.DeleteKey("CrownTournamentDuration");
        PlayerPrefs.DeleteKey("CrownTournamentCompleteUnbiased");
        PlayerPrefs.DeleteKey("CrownTournamentLevel");
        PlayerPrefs.DeleteKey("CurrentProgressStatus");
        PlayerPrefs.DeleteKey("CrownTournamentPlayingLevel");
        RewardsList.Clear();
        CrownTournamentTimer.Instance.RemainingTime = 0;
    }

    private void InvokeTournamentStartEvent()
    {
        if (OnCrownTournamentStartEvent != null)
            OnCrownTournamentStartEvent(true);
    }

    public void InvokeTournamentCloseEvent()
    {
        if (OnCrownTournamentStartEvent != null)
            OnCrownTournamentStartEvent(false);
    }

    /// <summary>
    /// Watches the level recorded by SetLevelStatus: once the gameplay screen has been up and the
    /// episode screen is on top again, the level is over and is judged.
    /// </summary>
    void Update()
    {
        if (IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentPlayingLevel", 0) > 0
            && GameController.instance != null && GameController.instance.PeekScreen() != null)
        {
            string screenName = GameController.instance.PeekScreen().name;
            if (screenName == "GamePlayParent")
            {
                isLevelEntered = true;
            }
            else if (isLevelEntered && screenName == "EpisodeScreen")
            {
                CheckLevelResult();
            }
        }
    }

    /// <summary>
    /// Judges the level in play: won when a later level has been unlocked since it started, which
    /// adds a crown stage (up to 5); lost otherwise, which sets the streak back to 0. The episode
    /// screen is then told to show the crown status.
    /// </summary>
    private void CheckLevelResult()
    {
        int levelNo = PlayerPrefs.GetInt("CrownTournamentPlayingLevel", 0);
        if (levelNo > 0)
        {
            PlayerPrefs.DeleteKey("CrownTournamentPlayingLevel");
            isLevelEntered = false;

            int crownLevel = PlayerPrefs.GetInt("CrownTournamentLevel", 0);
            if (UserProfile.LastUnlokedLevel > levelNo)
            {
                crownLevel = Mathf.Min(crownLevel + 1, MaxCrownLevel);
            }
            else
            {
                crownLevel = 0;
            }
            PlayerPrefs.SetInt("CrownTournamentLevel", crownLevel);

            if (EpisodeScreenManager.instance != null)
            {
                EpisodeScreenManager.instance.IsCrownTournamentPopup = true;
            }
        }
    }

    private void SetRewardsList(string rewards)
    {
        RewardsList.Clear();
        if (!string.IsNullOrEmpty(rewards))
        {
            RewardsList = rewards.Split(';').Select(stage => DataBaseManager.Instance.GetCrownRewardsList(stage.Split(','))).ToList();
        }
    }
}
