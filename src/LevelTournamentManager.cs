/*
 * Keeps one level tournament and its optional repeat in PlayerPrefs so the state survives
 * restarts. StartLevelTournament builds a tournament from event details and saves it as a
 * colon-joined details string, a comma-separated reward list and an end time. It then starts
 * LevelTournamentTimer. InitLevelTournament later parses those keys back, compares the stored end
 * with the current time, and either resumes the timer or clears progress. CheckForRepeatTournament
 * copies the live keys under "RepeatTournament_" names and starts RepeatLevelTournamentTimer
 * before StopTournament wipes the live keys. When that wait runs out, StartRepeatTournament turns
 * the copied keys back into a live tournament.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class LevelTournamentManager : Singleton<LevelTournamentManager>
{
    #region PRIVATE_VARIABLES
    #endregion

    #region PUBLIC_VARIABLES
    /// <summary>
    /// Set true when a tournament is started or resumed, and false only in StopTournament.
    /// </summary>
    [HideInInspector]
    public bool IsTournamentActivated;
    /// <summary>
    /// NonSerialized, so it starts at 1 on every load. StartTournamentLevels replaces it with the
    /// theme's last level, and StopTournament sets it to 0.
    /// </summary>
    [NonSerialized]
    [HideInInspector]
    public int CurrentLevelProgress = 1;
    /// <summary>
    /// Replaced on each start or resume, and set to null by StopTournament until the next one.
    /// </summary>
    [SerializeField]
    public LevelTournament CurrentTournamentDetails = new LevelTournament();

    #endregion

    #region UNITY_CALLBACKS
    #endregion

    #region PUBLIC_FUNCTIONS
    #endregion

    #region PRIVATE_FUNCTIONS
    #endregion

    #region COROUTINES

    /// <summary>
    /// The bool is true when a tournament starts or resumes, and false when
    /// InvokeTournamentCloseEvent reports the close.
    /// </summary>
    public static event Action<TournamentTypes,bool> OnTournamentStartEvent;

    /// <summary>
    /// Restores state at load time. The first branch resumes a saved live tournament. The second
    /// branch handles a pending repeat.
    /// </summary>
    public void InitLevelTournament()
    {
        // The else-if below runs whenever either condition fails. That includes a player below the
        // minimum level who still has repeat keys saved.
        if (UserProfile.LastUnlokedLevel > Constants.LevelTournament_MinLevel && PlayerPrefs.HasKey("LevelTournamentDetails"))
        {
            //Tournament
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString
                ("LevelTournamentStatus", string.Empty)))
            {
                string TournamentDetails = PlayerPrefs.GetString("LevelTournamentDetails", string.Empty);
                string RewardDetails = PlayerPrefs.GetString("LevelTournamentRewardsDetails", string.Empty);
                List<RewardDetails> rewardList = DataBaseManager.Instance.GetRewardsList(RewardDetails.Split(','));

                // Reads field 0 as the type, 1 as the level count, 2 as the slot, and passes 3 and
                // 4 as start and end. Enum.Parse throws if field 0 is not a TournamentTypes name.
                CurrentTournamentDetails = new LevelTournament((TournamentTypes)System.Enum.Parse(typeof(TournamentTypes), TournamentDetails.Split(':')[0]), TournamentDetails.Split(':')[1].TryParseInt(5), TournamentDetails.Split(':')[2]
                                                       , TournamentDetails.Split(':')[3],rewardList
                                                       ,TournamentDetails.Split(':')[4]);

                // If the end-time key is missing, the current server time is used in its place.
                // The result is then compared with GetCurrentTime below.
                DateTime dt = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("LevelTournamentEndTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()),"LevelEventCompleteUnbiased");
                DateTime curDate = UserProfile.instance.GetCurrentTime();
                if (PlayerPrefs.HasKey("levelTournament_randomlevels"))
                {
                    string randomLevels = PlayerPrefs.GetString("levelTournament_randomlevels", string.Empty);
                    // Each ':'-separated entry gives its part after '_' as a level number. The
                    // entry's position becomes a 1-based slot, so "a_7:b_12" adds slot 1 → 7 and
                    // slot 2 → 12.
                    List<int> levelslots = randomLevels.Split(':').Select(o => o.Split('_')[1].TryParseInt(1)).ToList();

                    for (int i = 0; i < levelslots.Count; i++)
                    {
                        TournamentManager.Instance.RandomlevelDetails.Add(i + 1, levelslots[i]);
                    }
                }

                TimeSpan ts = dt - curDate;
                // With local time in use, a remaining span over 72 hours is cut to 72. The new end
                // is now plus 72 hours, it is saved to the unbiased key, and the remainder is
                // measured again against UnbiasedTime in UTC. For example, 100 hours left becomes
                // about 72.
                if (ts.TotalHours > 72 && IpAddressManager.Instance.isLocalTimeUsed)
                {
                    curDate = curDate.AddHours(72);
                    PlayerPrefs.SetString("LevelEventCompleteUnbiased", curDate.ToString());
                    dt = curDate;
                    ts = dt - UnbiasedTime.Instance.Now().ToUniversalTime();
                }

                // Time left means resume. Otherwise the repeat keys and all tournament progress
                // are cleared, but the live detail keys are left as they are.
                if (ts.TotalSeconds > 0)
                {
                    IsTournamentActivated = true;

                    InvokeTournamentStartEvent(CurrentTournamentDetails.tournamentType);
                    // The check keeps a type from being listed twice in the active list.
                    if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(CurrentTournamentDetails.tournamentType))
                    {
                        TournamentManager.Instance.CurrentActiveTournaments.Add(CurrentTournamentDetails.tournamentType);
                    }
                    TournamentManager.Instance.RunningTournamentName = CurrentTournamentDetails.tournamentType.ToString();
                    LevelTournamentTimer.Instance.RemainingTime = ts.TotalSeconds;
                    LevelTournamentTimer.Instance.StartTimer();


                }
                else
                {
                    StopRepeatTournament();
                    UserProfile.instance.DeleteAllProgress_Tournament();
                }
            }
        }
        else if (PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails"))
        {
            // dt is the saved tournament end. dt2 is when the wait before the repeat ends.
            DateTime dt = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("RepeatTournament_LevelTournamentEndTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "LevelEventCompleteUnbiased");
            DateTime dt2 = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("RepeatTournament_ServerCompletionTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "RepeatTournament_UnbisedCompletionTime");
            DateTime curDate = UserProfile.instance.GetCurrentTime();

            TimeSpan tournament = dt - curDate;
            TimeSpan repeat = dt2 - curDate;
            // With more than 15 minutes of tournament left and the wait over, the repeat starts
            // now. If the wait is still running, both timers run instead. At exactly 0 seconds of
            // wait, the first branch wins.
            if (tournament.TotalMinutes > 15 && repeat.TotalSeconds <= 0)
            {
                LevelTournamentTimer.Instance.RemainingTime = tournament.TotalSeconds;
                LevelTournamentTimer.Instance.StartTimer();
                LevelTournamentManager.Instance.StartRepeatTournament();
            }
            else if (tournament.TotalMinutes > 15 && repeat.TotalSeconds >= 0)
            {
                LevelTournamentTimer.Instance.RemainingTime = tournament.TotalSeconds;
                LevelTournamentTimer.Instance.StartTimer();
                RepeatLevelTournamentTimer.Instance.RemainingTime = repeat.TotalSeconds;
                RepeatLevelTournamentTimer.Instance.StartTimer();
            }
            
            
            // A tournament that has already ended clears both the repeat and the live state. If 0
            // to 15 minutes are left, none of the branches above act.
            if(tournament.TotalSeconds<0)
            {
                StopRepeatTournament();
                LevelTournamentManager.Instance.StopTournament();
            }

        }
    }

    /// <summary>
    /// Does nothing when the player is at or below the minimum level or when no event details are
    /// given.
    /// </summary>
    public void StartLevelTournament(LevelTournamentDetails LevelTournamentEventDetails)
    {
        if (UserProfile.LastUnlokedLevel > Constants.LevelTournament_MinLevel)
        {
            LevelTournament leveltournament = new LevelTournament();
            if (LevelTournamentEventDetails != null)
            {
                if (LevelTournamentEventDetails.EventType == "Random")
                {
                    // Random.Range with int bounds returns 0 or 1, so 0 gives 5 levels and 1 gives
                    // 10, at even odds.
                    leveltournament.totalLevels = (UnityEngine.Random.Range(0, 2) < 1 ? 5 : 10);
                    leveltournament.tournamentType = (leveltournament.totalLevels == 5) ? TournamentTypes.Level_5 : TournamentTypes.Level_10;
                }
                else
                {
                    // Any parsed type other than Level_5 is treated as 10 levels.
                    leveltournament.tournamentType = (TournamentTypes)System.Enum.Parse(typeof(TournamentTypes), LevelTournamentEventDetails.EventType);
                    leveltournament.totalLevels = (leveltournament.tournamentType == TournamentTypes.Level_5) ? 5 : 10;
                }
             
                DateTime temp = IpAddressManager.Instance.GetCurrentServerTime();
                // If EndDate does not parse, TryParse sets temp to DateTime.MinValue. That
                // overwrites the server-time value, so ts is negative and status stays false.
                DateTime.TryParse(LevelTournamentEventDetails.EndDate, out temp);
               
               
                leveltournament.startTime = LevelTournamentEventDetails.StartDate;
                leveltournament.endTime = LevelTournamentEventDetails.EndDate;
                
                TimeSpan ts = temp - IpAddressManager.Instance.GetCurrentServerTime();

                bool status = false;
                // Local users need any time left. Other users need at least 2 hours. With 90
                // minutes left, only a local user gets the tournament.
                if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                {
                    status = ts.TotalSeconds > 0 ? true : false;
                }
                else
                {
                    status = ts.TotalSeconds > 0 && ts.TotalHours >= 2 ? true : false;
                }

                if (status)
                {
                    leveltournament.levelSlot = TournamentManager.Instance.GetNewLevelSlotId(leveltournament.tournamentType);
                    leveltournament.rewards = DataBaseManager.Instance.GetRewardsList(LevelTournamentEventDetails.Rewards.Split(','));
                    // Fields are joined with ':' in the order that InitLevelTournament and
                    // StartRepeatTournament read them back.
                    string TourDetails = leveltournament.tournamentType + ":" + leveltournament.totalLevels + ":" + leveltournament.levelSlot + ":" + leveltournament.startTime + ":" + leveltournament.endTime;

                    // The status key and the end-time key both get the end date.
                    // InitLevelTournament only needs the status to be non-empty.
                    PlayerPrefs.SetString("LevelTournamentStatus", temp + "");
                    PlayerPrefs.SetString("LevelTournamentDetails", TourDetails);
                    PlayerPrefs.SetString("LevelTournamentRewardsDetails", LevelTournamentEventDetails.Rewards);
                    PlayerPrefs.SetString("LevelTournamentEndTime", temp + "");

                    TournamentManager.Instance.RunningTournamentName = leveltournament.tournamentType.ToString();
                    LevelTournamentTimer.Instance.RemainingTime = ts.TotalSeconds;
                    LevelTournamentTimer.Instance.StartTimer();

                    CurrentTournamentDetails = leveltournament;
                    IsTournamentActivated = true;

                    // Increments a counter per tournament type and a counter per event id.
                    DataBaseManager.Instance.UpdateUserTournamentCount(leveltournament.tournamentType + "_Tournament");
                    DataBaseManager.Instance.UpdateLevelTournamentUserCount(LevelTournamentEventDetails.Id);
                   

                    if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(CurrentTournamentDetails.tournamentType))
                    {
                        TournamentManager.Instance.CurrentActiveTournaments.Add(CurrentTournamentDetails.tournamentType);
                    }
                   
                    InvokeTournamentStartEvent(CurrentTournamentDetails.tournamentType);

                    // The unbiased completion time is unbiased UTC now plus the hours left. It is
                    // stored for GetEventCompletionTime to read on later loads.
                    DateTime dt = UnbiasedTime.Instance.Now().ToUniversalTime();
                    dt = dt.AddHours(ts.TotalHours);
                    PlayerPrefs.SetString("LevelEventCompleteUnbiased", dt.ToString());
                }
            }
           
        }
    }

    /// <summary>
    /// Turns the keys saved by CheckForRepeatTournament back into the live tournament.
    /// RepeatTournament_LevelTournamentDetails must be present, because with an empty string
    /// Enum.Parse throws.
    /// </summary>
    public void StartRepeatTournament()
    {
        LevelTournamentDetails LevelTournamentEventDetails = new LevelTournamentDetails();
        if (UserProfile.LastUnlokedLevel > Constants.LevelTournament_MinLevel)
        {
            int count = PlayerPrefs.GetInt("RepeatTournamentCount", 0);

            // The counter rises on every call, even if status turns out false below.
            // CheckForRepeatTournament compares it with RepeatTournamentTotalCount.
            count++;
            PlayerPrefs.SetInt("RepeatTournamentCount", count);

            LevelTournament leveltournament = new LevelTournament();

            string TournamentDetails = PlayerPrefs.GetString("RepeatTournament_LevelTournamentDetails", string.Empty);
            string RewardDetails = PlayerPrefs.GetString("RepeatTournament_LevelTournamentRewardsDetails", string.Empty);
            List<RewardDetails> rewardList = DataBaseManager.Instance.GetRewardsList(RewardDetails.Split(','));

            CurrentTournamentDetails = new LevelTournament((TournamentTypes)System.Enum.Parse(typeof(TournamentTypes), TournamentDetails.Split(':')[0]), TournamentDetails.Split(':')[1].TryParseInt(5), TournamentDetails.Split(':')[2]
                                                    , TournamentDetails.Split(':')[3], rewardList
                                                    , TournamentDetails.Split(':')[4]);
           

            LevelTournamentEventDetails.EndDate = PlayerPrefs.GetString("RepeatTournament_LevelTournamentEndTime");
            LevelTournamentEventDetails.Rewards = RewardDetails;
            // The object was created just above, so this is always true. EventType is not assigned
            // here, so the Random branch depends only on its default value.
            if (LevelTournamentEventDetails != null)
            {
                if (LevelTournamentEventDetails.EventType == "Random")
                {
                    leveltournament.totalLevels = (UnityEngine.Random.Range(0, 2) < 1 ? 5 : 10);
                    leveltournament.tournamentType = (leveltournament.totalLevels == 5) ? TournamentTypes.Level_5 : TournamentTypes.Level_10;
                    
                }
                else
                {
                    // Keeps the type that was saved for the tournament being repeated.
                    leveltournament.tournamentType = CurrentTournamentDetails.tournamentType;
                    leveltournament.totalLevels = (leveltournament.tournamentType == TournamentTypes.Level_5) ? 5 : 10;
                }

                DateTime temp = IpAddressManager.Instance.GetCurrentServerTime();
                DateTime.TryParse(LevelTournamentEventDetails.EndDate, out temp);


                leveltournament.levelSlot = CurrentTournamentDetails.levelSlot;
                leveltournament.rewards = DataBaseManager.Instance.GetRewardsList(LevelTournamentEventDetails.Rewards.Split(','));
                leveltournament.startTime = CurrentTournamentDetails.startTime;
                leveltournament.endTime = LevelTournamentEventDetails.EndDate;

                // The saved details string is reused unchanged, so type, slot and dates match the
                // earlier tournament.
                string TourDetails = TournamentDetails;

                TimeSpan ts = temp - IpAddressManager.Instance.GetCurrentServerTime();

                bool status = false;
                // Non-local users need at least 15 minutes left here, against 2 hours in
                // StartLevelTournament.
                if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                {
                    status = ts.TotalSeconds > 0 ? true : false;
                }
                else
                {
                    status = ts.TotalSeconds > 0 && ts.TotalMinutes >= 15 ? true : false;
                }
                if (status)
                {
                    // LevelTournamentStatus is not written here. StopTournament does not delete it
                    // either, so InitLevelTournament's status check can still pass after a repeat.
                    PlayerPrefs.SetString("LevelTournamentDetails", TourDetails);
                    PlayerPrefs.SetString("LevelTournamentRewardsDetails", LevelTournamentEventDetails.Rewards);
                    PlayerPrefs.SetString("LevelTournamentEndTime", temp + "");

                    TournamentManager.Instance.RunningTournamentName = leveltournament.tournamentType.ToString();
                    LevelTournamentTimer.Instance.RemainingTime = ts.TotalSeconds;
                    LevelTournamentTimer.Instance.StartTimer();

                    IsTournamentActivated = true;

                    if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(CurrentTournamentDetails.tournamentType))
                    {
                        TournamentManager.Instance.CurrentActiveTournaments.Add(CurrentTournamentDetails.tournamentType);
                    }

                    

                    InvokeTournamentStartEvent(CurrentTournamentDetails.tournamentType);

                    DateTime dt = UnbiasedTime.Instance.Now().ToUniversalTime();
                    dt = dt.AddHours(ts.TotalHours);
                    PlayerPrefs.SetString("LevelEventCompleteUnbiased", dt.ToString());

                    //Remove repeat tournament keys
                    PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentDetails");
                    // Removing these keys stops InitLevelTournament from taking the repeat branch
                    // again. The count, type and wait-time keys stay, so the repeat limit still
                    // counts earlier repeats.
                    PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentRewardsDetails");
                    PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentEndTime");

                  
                }

            }


        }

    }
  
    /// <summary>
    /// Schedules a repeat when enough time remains and repeats are left. In both cases it ends the
    /// current tournament.
    /// </summary>
    public void CheckForRepeatTournament()
    {
        DateTime dt = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("LevelTournamentEndTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "LevelEventCompleteUnbiased");
        DateTime curDate = UserProfile.instance.GetCurrentTime();

        TimeSpan ts = dt - curDate;
        // Both constants are in minutes. With a 30-minute wait and a 15-minute minimum, more than
        // 45 minutes must remain.
        int totalTime = (Constants.RepeatTournamentStartTime+Constants.MinmumRemainTimeForRepeatTournamentStart);
        if (ts.TotalMinutes > totalTime && PlayerPrefs.GetInt("RepeatTournamentCount", 0) < Constants.RepeatTournamentTotalCount)
        {
            // The copies must be made here, because StopTournament at the end deletes the live
            // keys.
            PlayerPrefs.SetString("RepeatTournament_LevelTournamentDetails", PlayerPrefs.GetString("LevelTournamentDetails"));
            PlayerPrefs.SetString("RepeatTournament_LevelTournamentRewardsDetails", PlayerPrefs.GetString("LevelTournamentRewardsDetails"));
            PlayerPrefs.SetString("RepeatTournament_LevelTournamentEndTime", PlayerPrefs.GetString("LevelTournamentEndTime"));
            // Any active list that does not contain Level_5 is recorded as Level_10.
            if(TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                PlayerPrefs.SetString("RepeatTournamentType", "Level_5");
            }
            else
            {
                PlayerPrefs.SetString("RepeatTournamentType", "Level_10");
            }
            PlayerPrefs.SetString("RepeatTournament_ServerCompletionTime", IpAddressManager.Instance.GetCurrentServerTime() + "");


            // The unbiased wait end is UTC now plus the wait in minutes. InitLevelTournament reads
            // it back as dt2.
            DateTime dt2 = UnbiasedTime.Instance.Now().ToUniversalTime();
            dt2 = dt2.AddMinutes(Constants.RepeatTournamentStartTime);
            PlayerPrefs.SetString("RepeatTournament_UnbisedCompletionTime", dt2.ToString());

            


            // Converts the wait from minutes to seconds for the timer.
            RepeatLevelTournamentTimer.Instance.RemainingTime = Constants.RepeatTournamentStartTime*60;
            RepeatLevelTournamentTimer.Instance.StartTimer();

            TournamentManager.Instance.IsRepeatTournamentModeRunnig = true;
            
        }
       
        LevelTournamentManager.Instance.StopTournament();
       
    }

    /// <summary>
    /// Only fires when at least one listener is subscribed.
    /// </summary>
    private void InvokeTournamentStartEvent(TournamentTypes type)
    {
        if (OnTournamentStartEvent != null)
            OnTournamentStartEvent(type,true);
    }

    public void InvokeTournamentCloseEvent(TournamentTypes type)
    {
        if (OnTournamentStartEvent != null)
            OnTournamentStartEvent(type,false);
    }

    /// <summary>
    /// A completed level writes both keys with the same value. A started level writes only
    /// LevelStarted, so the two differ while a level is unfinished.
    /// </summary>
    public void SetLevelStatus(int currentProgress, bool IsCompleted)
    {
        if (IsCompleted)
        {
            PlayerPrefs.SetInt("Tournament_LevelStarted", currentProgress);
            PlayerPrefs.SetInt("Tournament_LevelCompleted", currentProgress);
        }
        else
        {
            PlayerPrefs.SetInt("Tournament_LevelStarted", currentProgress);
        }
    }

    public void StartTournamentLevels()
    {
        // Only for Level_5: a level that was started but not completed has its progress deleted
        // before the levels load.
        if (CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5 
            && PlayerPrefs.HasKey("Tournament_LevelStarted"))
        {
            int LevelStarted = PlayerPrefs.GetInt("Tournament_LevelStarted", 1);
            int LevelCompleted = PlayerPrefs.GetInt("Tournament_LevelCompleted", 1);
            if (LevelCompleted != LevelStarted)
            {
                UserProfile.instance.DeleteLevelProgress_Tournament(CurrentTournamentDetails.tournamentType, false);
            }
        }

        TournamentManager.Instance.IsTournamentLevelRunning = true;
        // The tournament type's name is used as the theme key. CurrentLevelProgress and the
        // theme's last unlocked level both come from that theme's last level.
        string currentTheme = CurrentTournamentDetails.tournamentType.ToString();
        UserProfile.instance.GetThemeLevelDetails(currentTheme);
        CurrentLevelProgress = UserProfile.instance.GetThemeLastLevel(currentTheme);
        UserProfile.SetThemeLastUnlokedLevel(UserProfile.instance.GetThemeLastLevel(currentTheme));
		EpisodeScreenManager.instance.Resetdata();
    }

    /// <summary>
    /// Clears the live keys but not the repeat keys or LevelTournamentStatus, then resets shared
    /// state. At most one type is removed from the active list, and Level_5 is checked first.
    /// </summary>
    public void StopTournament()
    {
        PlayerPrefs.DeleteKey("levelTournament_randomlevels");
        PlayerPrefs.DeleteKey("LevelTournamentDetails");
        PlayerPrefs.DeleteKey("LevelTournamentRewardsDetails");
        PlayerPrefs.DeleteKey("LevelTournamentEndTime");
        PlayerPrefs.DeleteKey("LevelTournamentPopup");
        IsTournamentActivated = false;
        CurrentLevelProgress = 0;
        if(TournamentManager.Instance.CurrentActiveTournaments!=null && TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            TournamentManager.Instance.CurrentActiveTournaments.Remove(TournamentTypes.Level_5);
        }
        else if (TournamentManager.Instance.CurrentActiveTournaments != null && TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
        {
            TournamentManager.Instance.CurrentActiveTournaments.Remove(TournamentTypes.Level_10);
        }

        TournamentManager.Instance.IsTournamentLevelRunning = false;
        TournamentManager.Instance.RunningTournamentName = string.Empty;
        CurrentTournamentDetails = null;

        UserProfile.instance.DeleteAllProgress_Tournament();
    }

    /// <summary>
    /// Also deletes RepeatTournamentCount, so the next live tournament gets the full repeat
    /// allowance again.
    /// </summary>
    public void StopRepeatTournament()
    {
        PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentDetails");
        PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentRewardsDetails");
        PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentEndTime");
        PlayerPrefs.DeleteKey("RepeatTournamentCount");
        PlayerPrefs.DeleteKey("RepeatTournamentType");
        PlayerPrefs.DeleteKey("RepeatTournament_ServerCompletionTime");
        PlayerPrefs.DeleteKey("RepeatTournament_UnbisedCompletionTime");
        

    }
    #endregion
}

/// <summary>
/// Plain data for one tournament, filled either field by field or through the constructor.
/// </summary>
[System.Serializable]
public class LevelTournament
{
    public TournamentTypes tournamentType ;
    public int totalLevels;
    public string levelSlot;
    public string startTime;
    public string endTime;
    public List<RewardDetails> rewards = new List<RewardDetails>();

    public LevelTournament(){}
    /// <summary>
    /// startTime comes before rewards and endTime comes last. Callers pass detail fields 3 and 4 in
    /// those places.
    /// </summary>
    public LevelTournament(TournamentTypes _tournamentType , int _totalLevels, string _levelSlot ,string _startTime
        , List<RewardDetails> _rewards ,string _endTime)
    {
        tournamentType = _tournamentType;
        totalLevels = _totalLevels;
        levelSlot = _levelSlot;
        startTime = _startTime;
       
        rewards = _rewards;
        endTime = _endTime;
    }
}
