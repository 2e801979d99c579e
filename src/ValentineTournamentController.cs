/*
 * Runs a timed leaderboard tournament whose id, times, score, slot, claim status and reward
 * strings are kept in PlayerPrefs and loaded into public fields. TournamentStart and
 * InitTournament load that state and start the countdown, then request the player list through
 * DataBaseManager. Each completed level adds points through ValentineTournamentScoreUpdate, which
 * updates the local entry, re-ranks and sends the new total. When the timer stops,
 * CallAfterTimerStop marks the tournament completed. ValentineTournamentWinnerFinalize then picks
 * the win or close screen, and CallValentineClaim clears everything once the server accepts the
 * claim.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Shared through Singleton, so other code reaches this state through Instance, and some methods
/// here also write through Instance.
/// </summary>
public class ValentineTournamentController : Singleton<ValentineTournamentController>
{
    [HideInInspector] public bool DoShowStartScreen;
    [HideInInspector] public bool IsValentineTournamentRunning;
    [HideInInspector] public bool isValentineTournamentCompleted;
    [HideInInspector] public string UserName = string.Empty;

    [HideInInspector] public bool doShowValentineRewardScreen;
    [HideInInspector] public bool doShowValentineCloseScreen;
    [HideInInspector] public bool isRewardpopupViewed = true;

    [HideInInspector] public string Valentine_TournamentId;
    [HideInInspector] public string Valentine_TournamentStartTime;
    [HideInInspector] public string Valentine_TournamentEndTime;
    [HideInInspector] public int Valentine_TournamentSlotNo;
    /// <summary>
    /// Only 0 lets CallValentineClaim send a claim request. ResetTournamentData puts it back to 0.
    /// </summary>
    [HideInInspector] public int Valentine_TournamentClaimStatus;
    [HideInInspector] public bool isLeaderBoardDisplay;
    [HideInInspector] public string Valentine_TournamentReward1;
    [HideInInspector] public string Valentine_TournamentReward2;
    [HideInInspector] public string Valentine_TournamentReward3;
    [HideInInspector] public string Valentine_TournamentReward4;
    [HideInInspector] public string Valentine_TournamentReward5;
    [HideInInspector] public int ValentineTournamentTotalScore;
    /// <summary>
    /// A 1-based rank with ties sharing a rank. ResetTournamentData sets it to -1 to mean no rank.
    /// </summary>
    [HideInInspector] public int UserRank = 1;
    /// <summary>
    /// Holds every entrant including the local player. SaveUserRank replaces it with a copy sorted
    /// by descending score.
    /// </summary>
    [SerializeField] public List<ValentineTournamentPlayersDetails> ValentineTournamentPlayersDetails = new List<ValentineTournamentPlayersDetails>();

    private bool shouldSaveRank;

    #region 

    /// <summary>
    /// These events are static, so subscribers stay attached across instances and must unsubscribe
    /// themselves. Each raise is null-checked because there may be no listeners.
    /// </summary>
    public static event Action<ValentineTournamentScreen> ValentineTournamentScreenStatus;
    /// <summary>
    /// Raised with true once a running tournament has loaded, and with false when it ends or is
    /// reset.
    /// </summary>
    public static event Action<bool> ValentineTournamentDataFetched;
    public static event Action ValentineTournamentUserListFetched;

    public static event Action OnTournamentRankUpdate;
    public static event Action OnTournamentScoreUpdate;

    #endregion 



    public enum ValentineTournamentScreen
    {
        Start, Close, Win
    };

    #region Basic Functionality

    /// <summary>
    /// Does nothing unless a tournament id is stored. The Start screen event is raised before
    /// InitTournament loads the rest of the state.
    /// </summary>
    public void TournamentStart()
    {
        Debug.LogError("TournamentStart...");
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("Valent_TournamentId", string.Empty)))
        {
            if (ValentineTournamentScreenStatus != null)
            {
                ValentineTournamentScreenStatus(ValentineTournamentScreen.Start);
            }
            DoShowStartScreen = true; 
            InitTournament();
        }
    }

    public void InitTournament()
    {
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("Valent_TournamentId", string.Empty)))
        {
            // A guest name, the localized "You" label or an empty name is swapped for the short
            // unique id, so the server always gets a non-empty, per-player name.
            UserName = UserProfile.instance.GetUserName();
            if (UserName == "Guest User" || (UserName == LocaleManager.Instance.GetTextFromID("txtYou")) || string.IsNullOrEmpty(UserName))
                UserName = UserProfile.instance.GetShortUniqueId();
            else
                UserName = UserProfile.instance.GetUserName();

            if (UserName != null && UserName.Length > 0)
            {
                IsValentineTournamentRunning = true;

                //Variable initialization
                Valentine_TournamentId = PlayerPrefs.GetString("Valent_TournamentId", string.Empty);
                Valentine_TournamentStartTime = PlayerPrefs.GetString("Valent_TournamentStartTime", string.Empty);
                Valentine_TournamentEndTime = PlayerPrefs.GetString("Valent_TournamentEndTime", string.Empty);
                ValentineTournamentTotalScore = PlayerPrefs.GetInt("Valent_TournamentScore", 0);
                Valentine_TournamentSlotNo = PlayerPrefs.GetInt("Valent_TournamentSlotNo", 1);
                Valentine_TournamentClaimStatus = PlayerPrefs.GetInt("Valent_TournamentClaimStatus", 0);
                // Each reward string is a comma-separated list of Name_Count tokens. These
                // defaults apply only when the key was never stored.
                Valentine_TournamentReward1 = PlayerPrefs.GetString("Valent_TournamentReward1", "UnlimitedLife_60,BubbleFusion_1,PowerPumper_1,BigBomb_1");
                Valentine_TournamentReward2 = PlayerPrefs.GetString("Valent_TournamentReward2", "UnlimitedLife_60,BubbleFusion_1,PowerPumper_1");
                Valentine_TournamentReward3 = PlayerPrefs.GetString("Valent_TournamentReward3", "UnlimitedLife_30,PowerPumper_1");
                Valentine_TournamentReward4 = PlayerPrefs.GetString("Valent_TournamentReward4", "UnlimitedLife_30,PowerPumper_1");
                Valentine_TournamentReward5 = PlayerPrefs.GetString("Valent_TournamentReward5", "PowerPumper_1");
                Debug.LogError("Reward String===" + Valentine_TournamentReward1 + " :: " + Valentine_TournamentReward2 + " :: " + Valentine_TournamentReward3 + " :: " + Valentine_TournamentStartTime);

                // DateTime.Parse throws if the stored end time is empty or malformed, so a
                // tournament id must always be saved together with a valid end time.
                DateTime DateOne = DateTime.Parse(Valentine_TournamentEndTime);
                // The remaining time is measured against server time rather than the device clock.
                // An end time already in the past gives a negative number of seconds.
                TimeSpan SubsTime = DateOne - IpAddressManager.Instance.GetCurrentServerTime();
                ValentineTournamentTimerController.Instance.TournamentRemainingTime = SubsTime.TotalSeconds;
                ValentineTournamentTimerController.Instance.StartTimer();
                isLeaderBoardDisplay = true;
                if (ValentineTournamentDataFetched != null)
                {
                    ValentineTournamentDataFetched(true);
                }
                GetValentineListForLeaderBoard();
            }
        }
    }

    /// <summary>
    /// Fetches the entrants for this slot and start time. The result comes back through
    /// DataBaseManager rather than as a return value.
    /// </summary>
    public void GetValentineListForLeaderBoard()
    {
        DataBaseManager.Instance.GetValentineTournamentList(Valentine_TournamentSlotNo, Valentine_TournamentStartTime);
    }
    /// <summary>
    /// Re-ranks the current list before listeners are told the user list changed, so UserRank is
    /// fresh when they read it.
    /// </summary>
    public void InvokeOnValentineTournamentUserListFetched()
    {
        SaveUserRank();
        if (shouldSaveRank)
        {
            shouldSaveRank = false;
            PlayerPrefs.SetInt("ValentineTournamentUserRank", UserRank);
        }
        if (ValentineTournamentUserListFetched != null)
        {
            ValentineTournamentUserListFetched();
        }
    }

    public void ValentineTournamentScoreUpdate(int Score)
    {
        Debug.LogError("Current Level ===" + UserProfile.CurrentLevel + " :: " + UserProfile.LastUnlokedLevel);
        // Points count only while the tournament runs, only on the newest unlocked level, so
        // replays earn nothing, and only for a positive score.
        if (IsValentineTournamentRunning == true && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && Score > 0)
        {
            float levelComplete = 0;
            Debug.LogError("total remianing====" + GameController.instance.totalRemainingMovesLevelComplete);
            if (GameController.instance != null && GameController.instance.totalRemainingMovesLevelComplete > 0 && Score > 0)
            {
                // The bonus is one point per three remaining moves, capped at 5. For example, 8
                // moves gives 2, and 20 moves gives 6, capped to 5.
                int extraMoves = GameController.instance.totalRemainingMovesLevelComplete / 3;
                extraMoves = extraMoves > 5 ? 5 : extraMoves;
                levelComplete += extraMoves;
                // Clearing the move count makes sure the same level's bonus cannot be added twice.
                GameController.instance.totalRemainingMovesLevelComplete = 0;
            }
            // For example, a score of 10 with 8 remaining moves adds 10 + 2 = 12. Both parts are
            // whole numbers, so the ceiling changes nothing.
            levelComplete += Score;            
            int x = (int)Math.Ceiling(levelComplete);
            ValentineTournamentTotalScore = ValentineTournamentTotalScore + x;

            // Only updates the local player's row if the fetched list already contains it. The
            // total is still sent to the server either way.
            int ScoreIndex = ValentineTournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
            if (ScoreIndex > -1)
            {
                ValentineTournamentPlayersDetails[ScoreIndex].Score = ValentineTournamentTotalScore;
                Debug.LogError("Total Scoere===" + ValentineTournamentTotalScore);
            }
            SaveUserRank();
            DataBaseManager.Instance.UpdateValentineTournamentScoreUpdate(Valentine_TournamentId, ValentineTournamentTotalScore, UserName);
        }
    }

    public void UpdateValentineUserName()
    {
        if (DataBaseManager.Instance != null)
        {
            DataBaseManager.Instance.UpdateValentineTournamentUserNameUpdate(Valentine_TournamentId, UserName);
        }
    }

    /// <summary>
    /// The running flag makes this run once. It fetches the final standings and tells listeners the
    /// tournament is no longer live.
    /// </summary>
    public void CallAfterTimerStop()
    {
        if (IsValentineTournamentRunning == true)
        {
            IsValentineTournamentRunning = false;
            isValentineTournamentCompleted = true;

            GetValentineListForLeaderBoard();
            if (ValentineTournamentDataFetched != null)
            {
                ValentineTournamentDataFetched(false);
            }
        }
    }

    /// <summary>
    /// Clears the stored tournament keys and all in-memory state. The reward strings and the saved
    /// rank key are not deleted, so the next InitTournament reads back the stored rewards rather
    /// than the defaults.
    /// </summary>
    public void ResetTournamentData()
    {
        Debug.LogError("Data restettt");
        PlayerPrefs.DeleteKey("Valent_TournamentId");
        PlayerPrefs.DeleteKey("Valent_TournamentStartTime");
        PlayerPrefs.DeleteKey("Valent_TournamentEndTime");
        PlayerPrefs.DeleteKey("Valent_TournamentScore");
        PlayerPrefs.DeleteKey("Valent_TournamentSlotNo");
        PlayerPrefs.DeleteKey("Valent_TournamentClaimStatus");
        Valentine_TournamentId = string.Empty;
        Valentine_TournamentStartTime = string.Empty;
        Valentine_TournamentEndTime = string.Empty;
        isValentineTournamentCompleted = false;
        ValentineTournamentTotalScore = 0;
        Valentine_TournamentSlotNo = 1;
        Valentine_TournamentClaimStatus = 0;
        ValentineTournamentPlayersDetails.Clear();
        IsValentineTournamentRunning = false;
        isValentineTournamentCompleted = false;
        ValentineTournamentTimerController.Instance.TournamentRemainingTime = 0;
        DoShowStartScreen = false;
        doShowValentineCloseScreen = false;
        doShowValentineRewardScreen = false;
        ValentineTournamentController.Instance.ValentineTournamentTotalScore = 0;
        UserRank = -1;
        if (ValentineTournamentDataFetched != null)
        {
            ValentineTournamentDataFetched(false);
        }
    }

    #endregion 

    /// <summary>
    /// Uses competition ranking: the rank becomes the position whenever the score drops, so ties
    /// share a rank and the next rank skips. For example, scores 50, 50, 30 give ranks 1, 1, 3.
    /// Both rank events are raised even when the list is empty.
    /// </summary>
    private void SaveUserRank()
    {
        int rank = 1;
        if (ValentineTournamentPlayersDetails.Count > 0)
        {
            // The distinct scores are sorted the same way as the player list, so scoreIndex moves
            // forward one step each time the score changes.
            List<int> ScoreList = ValentineTournamentPlayersDetails.Select(f => f.Score).Distinct().OrderByDescending(s => s).ToList<int>();
            ValentineTournamentController.Instance.ValentineTournamentPlayersDetails = ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
            int scoreIndex = 0;
            for (int i = 0; i < ValentineTournamentPlayersDetails.Count; i++)
            {
                if (ScoreList[scoreIndex] != ValentineTournamentPlayersDetails[i].Score)
                {
                    scoreIndex++;
                    rank = i + 1;
                }
                // The loop stops at the local player. If the player is not in the list, UserRank
                // keeps its old value.
                if (ValentineTournamentPlayersDetails[i].Unique_Id == UserProfile.uniqueId)
                {
                    UserRank = rank;
                    break;
                }
            }
        }
        if (OnTournamentRankUpdate != null)
        {
            OnTournamentRankUpdate();
        }
        if (OnTournamentScoreUpdate != null)
        {
            OnTournamentScoreUpdate();
        }
    }

    /// <summary>
    /// Acts only after CallAfterTimerStop has marked the tournament completed.
    /// </summary>
    public void ValentineTournamentWinnerFinalize()
    {
        if (isValentineTournamentCompleted)
        {
            Debug.LogError("ValentineTournamentWinnerFinalize===");
            // An empty list starts the rank at 0, which leads to the reset branch below.
            int rank = ValentineTournamentPlayersDetails.Count > 0 ? 1 : 0;
            if (ValentineTournamentPlayersDetails.Count > 0)
            {
                if (ValentineTournamentPlayersDetails.Count > 1)
                {
                    // The distinct scores keep their first-appearance order, so the tie logic
                    // below needs the list to already be in descending score order, as
                    // SaveUserRank leaves it.
                    List<int> ScoreList = ValentineTournamentPlayersDetails.Select(f => f.Score).ToList().Distinct().ToList<int>();
                    int scoreIndex = 0;
                    for (int i = 0; i < ValentineTournamentPlayersDetails.Count; i++)
                    {
                        if (ScoreList[scoreIndex] != ValentineTournamentPlayersDetails[i].Score)
                        {
                            scoreIndex++;
                            rank = i + 1;
                        }
                        if (ValentineTournamentPlayersDetails[i].Unique_Id == UserProfile.uniqueId)
                        {
                            UserRank = rank;
                            break;
                        }
                    }
                }
                else
                {
                    // With a single entrant, the rank is 1 if that entrant is the local player and
                    // 0 otherwise.
                    rank = ValentineTournamentPlayersDetails[0].Unique_Id == UserProfile.uniqueId ? 1 : 0;
                }
            }

            // Ranks 1 to 10 earn a reward, matching the rank bands handled by RewardList. Any
            // other rank with entrants shows the close screen.
            if (rank > 0 && rank < 11)
            {
                Debug.LogError("UserRank===" + rank);
                UserRank = rank;
                doShowValentineRewardScreen = true;
                if (ValentineTournamentScreenStatus != null)
                {
                    ValentineTournamentScreenStatus(ValentineTournamentScreen.Win);
                }
            }
            else if (ValentineTournamentPlayersDetails.Count > 0)
            {
                doShowValentineCloseScreen = true;
                if (ValentineTournamentScreenStatus != null)
                {
                    ValentineTournamentScreenStatus(ValentineTournamentScreen.Close);
                }
            }
            else
            {
                ResetTournamentData();
            }
        }
    }

    /// <summary>
    /// When the claim status is non-zero, nothing is requested and the callback is not called. On
    /// success, all tournament state is reset before the caller is told. Any other status is
    /// reported to the caller as Exception.
    /// </summary>
    public void CallValentineClaim(Action<DataBaseManager.RequestStatus> callback)
    {
        if (Valentine_TournamentClaimStatus == 0)
        {
            DataBaseManager.Instance.UpdateValentineTournamentUserClaimStatus(Valentine_TournamentId.ToString(), (obj) => 
            {
                if (obj == DataBaseManager.RequestStatus.Success)
                {
                    doShowValentineRewardScreen = false;
                    ResetTournamentData();
                    callback(DataBaseManager.RequestStatus.Success);
                }
                else
                {
                    callback(DataBaseManager.RequestStatus.Exception);
                }
            });
        }
    }

    /// <summary>
    /// Ranks 1, 2 and 3 each have their own string, 4–6 share reward 4, and 7–10 share reward 5.
    /// Any other rank leaves the string empty. That empty string splits into one empty token, which
    /// matches no case, so the result has the given Rank and an empty RewardList.
    /// </summary>
    public ValentineTournamentRewardDetails RewardList(int Rank)
    {
        string RewardString = string.Empty;
        if (Rank == 1)
        {
            RewardString = Valentine_TournamentReward1;
        }
        else if (Rank == 2)
        {
            RewardString = Valentine_TournamentReward2;
        }
        else if (Rank == 3)
        {
            RewardString = Valentine_TournamentReward3;
        }
        else if (Rank >= 4 && Rank <= 6)
        {
            RewardString = Valentine_TournamentReward4;
        }
        else if (Rank >= 7 && Rank <= 10)
        {
            RewardString = Valentine_TournamentReward5;
        }
        Debug.LogError("Reward Data===" + RewardString + "Rank ===" + Rank);
        var ArrayValue = RewardString.Split(',');
        ValentineTournamentRewardDetails RewardDetails = new ValentineTournamentRewardDetails();
        if (ArrayValue != null && ArrayValue.Length > 0)
        {
            RewardDetails.Rank = Rank;
            for (int i = 0; i < ArrayValue.Length; i++)
            {
                ValentineTournamentRewardDetails.Rewards rewards = new ValentineTournamentRewardDetails.Rewards();
                // Names are matched without regard to case through ToUpper. Unknown names are
                // skipped. For example, "UnlimitedLife_60" becomes PowerId 20 with Count 60.
                switch (ArrayValue[i].Split('_')[0].ToString().ToUpper())
                {
                    case "UNLIMITEDLIFE":
                        rewards.PowerId = 20;
                        // A token without an underscore part leaves Count at its default of 0.
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "COIN":
                        rewards.PowerId = 99;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "BUBBLEFUSION":
                        rewards.PowerId = 6;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "POWERPUMPER":
                        rewards.PowerId = 8;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "SURPRISEBUBBLEBLOWER":
                        rewards.PowerId = 9;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "RAINBOW":
                        rewards.PowerId = 4;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "BIGBOMB":
                        rewards.PowerId = 7;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                    case "SWAP":
                        rewards.PowerId = 5;
                        if (ArrayValue[i].Split('_').Length >= 2)
                            rewards.Count = ArrayValue[i].Split('_')[1].TryParseInt(1);
                        RewardDetails.RewardList.Add(rewards);
                        break;
                }
            }
        }
        return RewardDetails;
    }
}

#region Tournament Model Class

/// <summary>
/// One leaderboard row. Unique_Id is what ties a row to the local player in the ranking and score
/// code.
/// </summary>
[System.Serializable]
public class ValentineTournamentPlayersDetails
{
    public string Unique_Id;
    public int Tournament_Id;
    public int SlotNo;
    public int Score;
    public string Name ;

    public ValentineTournamentPlayersDetails()
    {

    }

    /// <summary>
    /// The name defaults to "Guest User" when the caller gives none.
    /// </summary>
    public ValentineTournamentPlayersDetails(string _uniqueId, int _tournamentId, int _slotId, int _score, string _name = "Guest User")
    {
        Unique_Id = _uniqueId;
        Tournament_Id = _tournamentId;
        SlotNo = _slotId;
        Score = _score;
        Name = _name;
    }
}

/// <summary>
/// The rewards for one rank, as built by RewardList from the configured reward strings.
/// </summary>
[System.Serializable]
public class ValentineTournamentRewardDetails
{
    public int Rank;
    [SerializeField] public List<Rewards> RewardList = new List<Rewards>();

    public ValentineTournamentRewardDetails()
    {

    }

    /// <summary>
    /// Keeps the caller's list itself rather than a copy.
    /// </summary>
    public ValentineTournamentRewardDetails(int _Rank, List<Rewards> _RewardList)
    {
        Rank = _Rank;
        RewardList = _RewardList;
    }

    /// <summary>
    /// One reward entry, pairing the PowerId that RewardList maps from the token name with the
    /// count parsed from it.
    /// </summary>
    [System.Serializable]
    public class Rewards
    {
        public int PowerId;
        public int Count;

        public Rewards()
        {

        }
    }
}

#endregion
