/*
 * The on-fire ("blast") tournament. DataBaseManager finds the running tournament and the player's
 * slot in it (tables bubble_onfire_tournament and bubble_onfire_slot), keeps the slot in the
 * "OnFireTournament…" PlayerPrefs and the time left in OnfireTournamentTimerController, then calls
 * TournamentStart (slot just joined) or InitTournament (slot found). Each on-fire power used in a
 * newly completed level scores; the slot's players come back from DataBaseManager's query, which
 * ends in InvokeOnTournamentUserListFetched and TournamentWinnerFinalize. When the timer ends, the
 * tournament is completed, and the final list shows the win screen (ranks 1 to 10) or the close
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OnfireTournamentController : Singleton<OnfireTournamentController>
{
    [HideInInspector] public bool DoShowStartScreen;
    [HideInInspector] public bool IsOnFireTournamentRunning;
    [HideInInspector] public bool isOnFireTournamentCompleted;
    [HideInInspector] public string UserName = string.Empty;

    [HideInInspector] public bool doShowRewardScreen;
    [HideInInspector] public bool doShowCloseScreen;
    [HideInInspector] public bool isRewardpopupViewed = true;
    [HideInInspector] public bool isLeaderBoardDisplay;

    [HideInInspector] public string OnfireTournamentId = string.Empty;
    [HideInInspector] public int OnfireTournamentTotalScore;
    private string OnfireTournamentStartTime = string.Empty;
    private int OnfireTournamentSlotNo;
    [HideInInspector] public int UserRank = 1;

    [SerializeField] public List<OnFireTournamentPlayersDetails> TournamentPlayersDetails = new List<OnFireTournamentPlayersDetails>();

    public static event Action<OnFireTournamentScreen> OnFireTournamentScreenStatus;
    public static event Action<bool> OnFireTournamentDataFetched;
    public static event Action OnTournamentRankUpdate;
    public static event Action OnTournamentScoreUpdate;

    public enum OnFireTournamentScreen
    {
        Start, Close, Win
    };

    /// <summary>
    /// The player has just joined a slot: the start screen is due, and the tournament runs.
    /// </summary>
    public void TournamentStart()
    {
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("OnFireTournamentId", string.Empty)))
        {
            if (OnFireTournamentScreenStatus != null)
            {
                OnFireTournamentScreenStatus(OnFireTournamentScreen.Start);
            }
            DoShowStartScreen = true;
            InitTournament();
        }
    }

    /// <summary>
    /// Loads the joined slot from PlayerPrefs. With time left the tournament runs and its timer
    /// starts; otherwise it stays stopped (DataBaseManager has marked it completed). Either way
    /// the slot's players are fetched.
    /// </summary>
    public void InitTournament()
    {
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("OnFireTournamentId", string.Empty)))
        {
            UserName = UserProfile.instance.GetUserName();
            if (UserName == "Guest User" || (UserName == LocaleManager.Instance.GetTextFromID("txtYou")) || string.IsNullOrEmpty(UserName))
                UserName = UserProfile.instance.GetShortUniqueId();
            else
                UserName = UserProfile.instance.GetUserName();

            if (UserName != null && UserName.Length > 0)
            {
                OnfireTournamentId = PlayerPrefs.GetString("OnFireTournamentId", string.Empty);
                OnfireTournamentStartTime = PlayerPrefs.GetString("OnFireTournamentStartTime", string.Empty);
                OnfireTournamentTotalScore = PlayerPrefs.GetInt("OnFireTournamentScore", 0);
                OnfireTournamentSlotNo = PlayerPrefs.GetInt("OnFireTournamentSlotNo", 1);

                int index = TournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
                if (index == -1)
                {
                    TournamentPlayersDetails.Add(new OnFireTournamentPlayersDetails { Unique_Id = UserProfile.uniqueId, Tournament_Id = OnfireTournamentId.TryParseInt(0), SlotNo = OnfireTournamentSlotNo, Score = OnfireTournamentTotalScore, Name = UserName });
                }
                else
                {
                    TournamentPlayersDetails[index].Tournament_Id = OnfireTournamentId.TryParseInt(0);
                    TournamentPlayersDetails[index].SlotNo = OnfireTournamentSlotNo;
                    TournamentPlayersDetails[index].Score = OnfireTournamentTotalScore;
                    TournamentPlayersDetails[index].Name = UserName;
                }

                if (!isOnFireTournamentCompleted && OnfireTournamentTimerController.Instance.TournamentRemainingTime > 0)
                {
                    IsOnFireTournamentRunning = true;
                    OnfireTournamentTimerController.Instance.StartTimer();
                    isLeaderBoardDisplay = true;
                    if (OnFireTournamentDataFetched != null)
                    {
                        OnFireTournamentDataFetched(true);
                    }
                }
                else
                {
                    IsOnFireTournamentRunning = false;
                }
                getUsersList();
            }
        }
    }

    /// <summary>
    /// Asks DataBaseManager for the players of the player's slot; the answer fills
    /// TournamentPlayersDetails and comes back through InvokeOnTournamentUserListFetched.
    /// </summary>
    public void getUsersList()
    {
        if (!string.IsNullOrEmpty(OnfireTournamentId) && UserProfile.instance.isInternetAvailable())
        {
            DataBaseManager.Instance.GetOnFireTournamentList(OnfireTournamentSlotNo.ToString(), OnfireTournamentStartTime);
        }
    }

    public void InvokeOnTournamentUserListFetched()
    {
        SaveUserRank();
    }

    /// <summary>
    /// The points a level gives: one for each on-fire power shot in it (GamePlay's OnFireUseCount).
    /// </summary>
    public int GetLevelScore(int onFireUseCount)
    {
        return onFireUseCount;
    }

    /// <summary>
    /// Adds a newly completed level's points while the tournament runs, re-ranks, keeps the total
    /// in PlayerPrefs and writes it to the player's slot (which then refetches the list).
    /// </summary>
    public void OnFireScoreIncremental(int onFireUseCount)
    {
        if (IsOnFireTournamentRunning && OnfireTournamentTimerController.Instance.TournamentRemainingTime > 0 && onFireUseCount > 0)
        {
            OnfireTournamentTotalScore += GetLevelScore(onFireUseCount);
            PlayerPrefs.SetInt("OnFireTournamentScore", OnfireTournamentTotalScore);

            int index = TournamentPlayersDetails.FindIndex(f => f.Unique_Id == UserProfile.uniqueId);
            if (index > -1)
            {
                TournamentPlayersDetails[index].Score = OnfireTournamentTotalScore;
            }
            SaveUserRank();
            DataBaseManager.Instance.UpdateOnFireTournamentUserScore(OnfireTournamentTotalScore, OnfireTournamentId);
        }
    }

    /// <summary>
    /// The timer ran out: the tournament is completed and the final list is fetched, which ends in
    /// TournamentWinnerFinalize.
    /// </summary>
    public void CallAfterTimerStop()
    {
        if (IsOnFireTournamentRunning)
        {
            IsOnFireTournamentRunning = false;
            isOnFireTournamentCompleted = true;
            FirebaseController.analytics.SetUserProperty(UserProperty.EventPlayers, UserPropertyType.Blast.ToString());
            if (OnFireTournamentDataFetched != null)
            {
                OnFireTournamentDataFetched(false);
            }
            getUsersList();
        }
    }

    /// <summary>
    /// After a completed tournament's list arrives: ranks 1 to 10 get the win screen, a lower rank
    /// the close screen, and with nobody in the list the tournament is cleared.
    /// </summary>
    public void TournamentWinnerFinalize()
    {
        if (isOnFireTournamentCompleted)
        {
            int rank = GetUserRank();
            if (rank > 0 && rank < 11)
            {
                UserRank = rank;
                doShowRewardScreen = true;
                if (OnFireTournamentScreenStatus != null)
                {
                    OnFireTournamentScreenStatus(OnFireTournamentScreen.Win);
                }
            }
            else if (TournamentPlayersDetails.Count > 0)
            {
                doShowCloseScreen = true;
                if (OnFireTournamentScreenStatus != null)
                {
                    OnFireTournamentScreenStatus(OnFireTournamentScreen.Close);
                }
            }
            else
            {
                ResetTournamentData();
            }
        }
    }

    public void ResetTournamentData()
    {
        PlayerPrefs.DeleteKey("OnFireTournamentId");
        PlayerPrefs.DeleteKey("OnFireTournamentStartTime");
        PlayerPrefs.DeleteKey("OnFireTournamentEndTime");
        PlayerPrefs.DeleteKey("OnFireTournamentScore");
        PlayerPrefs.DeleteKey("OnFireTournamentSlotNo");
        PlayerPrefs.DeleteKey("OnFireTournamentClaimStatus");
        OnfireTournamentId = string.Empty;
        OnfireTournamentStartTime = string.Empty;
        OnfireTournamentTotalScore = 0;
        OnfireTournamentSlotNo = 1;
        TournamentPlayersDetails.Clear();
        IsOnFireTournamentRunning = false;
        isOnFireTournamentCompleted = false;
        OnfireTournamentTimerController.Instance.TournamentRemainingTime = 0;
        DoShowStartScreen = false;
        doShowCloseScreen = false;
        doShowRewardScreen = false;
        UserRank = -1;
        if (OnFireTournamentDataFetched != null)
        {
            OnFireTournamentDataFetched(false);
        }
    }

    /// <summary>
    /// Sorts the list by score and takes the player's rank from it, then tells the rank and score
    /// labels.
    /// </summary>
    private void SaveUserRank()
    {
        TournamentPlayersDetails = TournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
        int rank = GetUserRank();
        if (rank > 0)
        {
            UserRank = rank;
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
    /// The player's place in the list sorted by score, where equal scores share a rank and the next
    /// score's rank counts everyone above it: scores 50, 40, 40, 30 rank 1, 2, 2, 4. 0 when the
    /// player is not in the list.
    /// </summary>
    private int GetUserRank()
    {
        List<OnFireTournamentPlayersDetails> sorted = TournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
        int rank = 1;
        for (int i = 0; i < sorted.Count; i++)
        {
            if (i > 0 && sorted[i].Score != sorted[i - 1].Score)
            {
                rank = i + 1;
            }
            if (sorted[i].Unique_Id == UserProfile.uniqueId)
            {
                return rank;
            }
        }
        return 0;
    }
}
