/*
 * Runs a three-gift level event. AssignLevelGiftEvent picks three target levels ahead of the
 * player's last unlocked level, starts the countdown in LevelGiftEventTimerController and saves
 * the levels, rewards and end time to PlayerPrefs. InitLevelGiftEvent rebuilds the same state from
 * PlayerPrefs on later runs. As levels are finished, CheckIfGiftLevelCompleted marks a gift as
 * pending, and ClaimLevelGift grants its rewards, removes the gift and writes "0" into its slot of
 * the saved level list. When the list empties or the event ends, CallOnGiftTimerComplete wipes the
 * saved and in-memory state, while static events and the doShow flags drive the event screens.
 */
using LannoLin;
using LannoLin.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelGiftEventController : Singleton<LevelGiftEventController>
{
    /// <summary>
    /// Raised by OnTimerStopped as soon as the countdown reaches zero, before its short delay.
    /// </summary>
    public static event Action OnLevelGiftTimerStopped;
    /// <summary>
    /// Raised only from AssignLevelGiftEvent, and only when a new event actually starts its timer.
    /// </summary>
    public static event Action OnLevelGiftEventStarted;
    /// <summary>
    /// Raised by OnTimerStopped after its 0.1 second wait, and only if some gift is still in
    /// lstLevelGiftDetails.
    /// </summary>
    public static event Action OnLevelGiftEventCompleted;
    /// <summary>
    /// Raised after each successful claim, with the claimed level as text.
    /// </summary>
    public static event Action<string> OnLevelGiftCollected;

    /// <summary>
    /// None is what GetNextGiftBoxType returns for a level that carries no gift.
    /// </summary>
    public enum GiftboxType
    {
        Wood,
        Silver,
        Gold,
        None,
        Bronze
    }
    /// <summary>
    /// True while the countdown runs; CheckIfGiftLevelCompleted ignores finished levels unless it
    /// is set.
    /// </summary>
    bool doCheckGiftEvent;

    [HideInInspector]
    public bool doShowRewardScreen, doShowCloseScreen, doShowStartScreen;

    [SerializeField]
    public List<LevelGiftEventRewards> lstLevelGiftDetails = new List<LevelGiftEventRewards>();

    #region Private Fields

    [HideInInspector]
    public string GiftEventCompletionTime = string.Empty;

    /// <summary>
    /// Holds three comma-separated level numbers for the Wood, Silver and Gold gifts. A slot
    /// holding "0" has been claimed, and an empty string means no event is active.
    /// </summary>
    public string GiftEventLevels = string.Empty;
    public string GiftEventRewards = string.Empty;
    /// <summary>
    /// The level, as text, whose gift is pending or being claimed; it is compared as a string
    /// against each entry's Level.
    /// </summary>
    private string rewardForLevel = "0";

    #endregion

    private void OnEnable()
    {
        GiftEventLevels = PlayerPrefs.GetString("GiftEventLevels", string.Empty);
        GiftEventCompletionTime = PlayerPrefs.GetString("GiftEventCompleteTime", string.Empty);
        // In the reward string, ';' splits the three gifts in Wood, Silver, Gold order, ',' splits
        // the rewards inside one gift, and '_' splits a GameRewardType name from its count. The
        // fallback applies only when the key was never saved, since PlayerPrefs returns a stored
        // empty string as it is.
        GiftEventRewards = PlayerPrefs.GetString("GiftEventRewards", "InfiniteLife_1;InfiniteLife_1,OnfirePowerPumper_1;SurpriseBubbleBlower_1,OnfirePowerPumper_1,InfiniteLife_2");
    }

    /// <summary>
    /// Starts a new event only for players past level 5 who have no event saved. Each cap argument
    /// is "min_max", an offset range added to LastUnlokedLevel; Random.Range on ints excludes max,
    /// so "2_4" with a last unlocked level of 10 gives a Wood level of 12 or 13. Duration is in
    /// hours and sets the saved unbiased end time.
    /// </summary>
    public void AssignLevelGiftEvent(string Level_CapLimit_1, string Level_CapLimit_2, string Level_CapLimit_3, int GiftEventId, double duration)
    {
        if (UserProfile.LastUnlokedLevel > 5 && string.IsNullOrEmpty(GiftEventLevels))
        {
            string[] rewardsSplit = GiftEventRewards.Split(';');

            lstLevelGiftDetails = null;
            lstLevelGiftDetails = new List<LevelGiftEventRewards>();
            int capLimit = Level_CapLimit_1.Split('_')[0].TryParseInt(2);
            int capLimitMax = Level_CapLimit_1.Split('_')[1].TryParseInt(4);
            int firstLevel = UserProfile.LastUnlokedLevel + UnityEngine.Random.Range(capLimit, capLimitMax);

            capLimit = Level_CapLimit_2.Split('_')[0].TryParseInt(7);
            capLimitMax = Level_CapLimit_2.Split('_')[1].TryParseInt(10);
            int secondLevel = UserProfile.LastUnlokedLevel + UnityEngine.Random.Range(capLimit, capLimitMax);

            capLimit = Level_CapLimit_3.Split('_')[0].TryParseInt(15);
            capLimitMax = Level_CapLimit_3.Split('_')[1].TryParseInt(18);
            int thirdLevel = UserProfile.LastUnlokedLevel + UnityEngine.Random.Range(capLimit, capLimitMax);
            
            // Assigns only when a level exists after the Gold level. With TotalLevels at 100, a
            // third level of 99 passes and 100 does not; in the second case nothing is assigned or
            // saved.
            if (IsLastGiftLevelInEpisode(thirdLevel))
            {
                lstLevelGiftDetails.Add(new LevelGiftEventRewards(firstLevel, GiftboxType.Wood, GetLevelRewards(rewardsSplit[0].Split(','))));
                lstLevelGiftDetails.Add(new LevelGiftEventRewards(secondLevel, GiftboxType.Silver, GetLevelRewards(rewardsSplit[1].Split(','))));
                lstLevelGiftDetails.Add(new LevelGiftEventRewards(thirdLevel, GiftboxType.Gold, GetLevelRewards(rewardsSplit[2].Split(','))));
                GiftEventLevels = firstLevel + "," + secondLevel + "," + thirdLevel;

                // This seeds currentTime, but TryParse always overwrites it. An empty or
                // unparsable completion time yields DateTime.MinValue, a negative difference and
                // no timer.
                DateTime currentTime = IpAddressManager.Instance.GetCurrentServerTime();
                DateTime.TryParse(GiftEventCompletionTime, out currentTime);

                TimeSpan difference = currentTime - IpAddressManager.Instance.GetCurrentServerTime();
                bool isTimerActive = false;
                // Local users start the event with any time left. Other users need at least two
                // hours remaining, so an event ending in 90 minutes is not started for them.
                if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                {
                    isTimerActive = difference.TotalSeconds > 0 ? true : false;
                }
                else
                {
                   isTimerActive = difference.TotalSeconds > 0 && difference.TotalHours >= 2 ? true : false;
                }

                if (isTimerActive)
                {
                    // The countdown uses the server-time difference. The unbiased end time saved
                    // below is what InitLevelGiftEvent reads on later runs.
                    LevelGiftEventTimerController.Instance.RemainingTime = difference.TotalSeconds;
                    LevelGiftEventTimerController.Instance.StartTimer();
                    doCheckGiftEvent = true;
                    DataBaseManager.Instance.UpdateUserTournamentCount("Gift_Tournament");
                    DataBaseManager.Instance.UpdateGiftEventUserCount(GiftEventId);
                    doShowStartScreen = true;
                    OnLevelGiftEventStarted?.Invoke();
                    PlayerPrefs.SetString("GiftEventLevels", GiftEventLevels);
                    PlayerPrefs.SetString("GiftEventCompleteTime", GiftEventCompletionTime);
                    PlayerPrefs.SetString("GiftEventRewards", GiftEventRewards);
                    // The end time saved for later sessions is the current UTC time plus duration
                    // hours, independent of the completion time string.
                    DateTime unbiasedCompletionTime = UnbiasedTime.Instance.Now().ToUniversalTime();
                    unbiasedCompletionTime = unbiasedCompletionTime.AddHours(duration);
                    PlayerPrefs.SetString("GiftEventCompleteUnbiased", unbiasedCompletionTime.ToString());
                }
                else if (!doShowRewardScreen)
                {
                    // With no time left and nothing waiting to be claimed, clears the freshly
                    // built list and any saved event state.
                    CallOnGiftTimerComplete();
                }
            }
        }
    }

    public GiftboxType GetNextGiftBoxType(int levelNo)
    {
        int rewardAssginedIndex = lstLevelGiftDetails.FindIndex(f => f.Level == levelNo);
        if (rewardAssginedIndex > -1)
            return lstLevelGiftDetails[rewardAssginedIndex].GiftType;
        else
            return GiftboxType.None;
    }

    /// <summary>
    /// Rebuilds the gift list from the saved level string; a slot below the last unlocked level
    /// counts as passed, and a passed, unclaimed gift becomes the pending reward. Example: a saved
    /// "12,18,25" with last unlocked level 20 ends with Silver 18 pending and Gold 25 open. The
    /// list then holds those two gifts, and "0,18,25" is saved.
    /// </summary>
    public void InitLevelGiftEvent()
    {
        if (!string.IsNullOrEmpty(GiftEventLevels))
        {
            string[] rewardsSplit = GiftEventRewards.Split(';');
            string[] levels = GiftEventLevels.Split(',');

            lstLevelGiftDetails = null;
            lstLevelGiftDetails = new List<LevelGiftEventRewards>();

            // A target at or above the last unlocked level is still to be played.
            if (levels[0].TryParseInt(0) >= UserProfile.LastUnlokedLevel)
            {
                lstLevelGiftDetails.Add(new LevelGiftEventRewards(levels[0].TryParseInt(0), GiftboxType.Wood, GetLevelRewards(rewardsSplit[0].Split(','))));
            }
            else
            {
                // "0" marks an already claimed gift, which is left out of the list.
                if (levels[0] != "0")
                {
                    doShowRewardScreen = true;
                    rewardForLevel = levels[0];
                    lstLevelGiftDetails.Add(new LevelGiftEventRewards(levels[0].TryParseInt(0), GiftboxType.Wood, GetLevelRewards(rewardsSplit[0].Split(','))));
                }
            }
            if (levels[1].TryParseInt(0) >= UserProfile.LastUnlokedLevel)
            {
                lstLevelGiftDetails.Add(new LevelGiftEventRewards(levels[1].TryParseInt(0), GiftboxType.Silver, GetLevelRewards(rewardsSplit[1].Split(','))));
            }
            else
            {
                if (levels[1] != "0")
                {
                    // An earlier passed gift gives way to this later one: its slot is zeroed and
                    // the list restarted.
                    if (doShowRewardScreen)
                    {
                        levels[0] = "0";
                        lstLevelGiftDetails = null;
                        lstLevelGiftDetails = new List<LevelGiftEventRewards>();
                    }
                    else
                        doShowRewardScreen = true;

                    rewardForLevel = levels[1];
                    lstLevelGiftDetails.Add(new LevelGiftEventRewards(levels[1].TryParseInt(0), GiftboxType.Silver, GetLevelRewards(rewardsSplit[1].Split(','))));
                }
            }
            if (levels[2].TryParseInt(0) >= UserProfile.LastUnlokedLevel)
            {
                lstLevelGiftDetails.Add(new LevelGiftEventRewards(levels[2].TryParseInt(0), GiftboxType.Gold, GetLevelRewards(rewardsSplit[2].Split(','))));
            }
            else
            {
                if (levels[2] != "0")
                {
                    // Same replacement for the Gold gift: the list restarts, so only Gold remains
                    // pending.
                    if (doShowRewardScreen)
                    {
                        lstLevelGiftDetails = null;
                        lstLevelGiftDetails = new List<LevelGiftEventRewards>();
                    }
                    else
                        doShowRewardScreen = true;

                    rewardForLevel = levels[2];
                    lstLevelGiftDetails.Add(new LevelGiftEventRewards(levels[2].TryParseInt(0), GiftboxType.Gold, GetLevelRewards(rewardsSplit[2].Split(','))));
                }
            }
            // Some gift is still open or pending, so the saved levels are rewritten, including any
            // zeroed slot, and the countdown is resumed.
            if (lstLevelGiftDetails.Count > 0)
            {
                PlayerPrefs.SetString("GiftEventLevels", levels[0] + "," + levels[1] + "," + levels[2]);
                GiftEventLevels = levels[0] + "," + levels[1] + "," + levels[2];
                // UserProfile supplies the end time, using the completion string and the key under
                // which AssignLevelGiftEvent saved the unbiased end.
                DateTime unbiasedCompletionTime = UserProfile.instance.GetEventCompletionTime(GiftEventCompletionTime, "GiftEventCompleteUnbiased");
                DateTime currentTime = UserProfile.instance.GetCurrentTime();
                TimeSpan remainingTime = unbiasedCompletionTime - currentTime;
                // When local time is in use, more than 72 hours left is capped to 72 hours from
                // the current time. The cap is saved, so later runs read it back.
                if (remainingTime.TotalHours > 72 && IpAddressManager.Instance.isLocalTimeUsed)
                {
                    currentTime = currentTime.AddHours(72);
                    PlayerPrefs.SetString("GiftEventCompleteUnbiased", currentTime.ToString());
                    unbiasedCompletionTime = currentTime;
                    remainingTime = unbiasedCompletionTime - UnbiasedTime.Instance.Now().ToUniversalTime();
                }
                // The timer restarts only if time is left; otherwise, with no reward pending, the
                // close screen is flagged instead.
                if (remainingTime.TotalSeconds > 0)
                {
                    LevelGiftEventTimerController.Instance.RemainingTime = remainingTime.TotalSeconds;
                    LevelGiftEventTimerController.Instance.StartTimer();
                    doCheckGiftEvent = true;
                }
                else if (!doShowRewardScreen)
                {
                    doShowCloseScreen = true;
                }
            }
            else
            {
                // No slot yielded a gift, so the event state is wiped unless a reward is still
                // flagged.
                if (!doShowRewardScreen)
                {
                    CallOnGiftTimerComplete();
                }
            }
        }
    }

    /// <summary>
    /// An empty levelNo means the pending gift in rewardForLevel. Returns null when that level has
    /// no entry, for example after its gift was claimed.
    /// </summary>
    public LevelGiftEventRewards GetCompletedLevelRewardDetails(string levelNo = "")
    {
        int rewardAssginedIndex = -1;
        if (string.IsNullOrEmpty(levelNo))
            rewardAssginedIndex = lstLevelGiftDetails.FindIndex(f => f.Level.ToString() == rewardForLevel);
        else
            rewardAssginedIndex = lstLevelGiftDetails.FindIndex(f => f.Level.ToString() == levelNo);
        if (rewardAssginedIndex > -1)
            return lstLevelGiftDetails[rewardAssginedIndex];
        else
            return null;
    }

    /// <summary>
    /// Turns "Type_count" items into RewardDetails; for example, "OnfirePowerPumper_1" becomes that
    /// GameRewardType with a count of 1. Enum.Parse throws on any name that is not a GameRewardType
    /// member.
    /// </summary>
    private List<RewardDetails> GetLevelRewards(string[] rewards)
    {
        List<RewardDetails> rewardDetails = new List<RewardDetails>();
        foreach (string item in rewards)
        {
            rewardDetails.Add(new RewardDetails((GameRewardType)Enum.Parse(typeof(GameRewardType), item.Split('_')[0]), item.Split('_')[1].TryParseInt(1)));
        }
        return rewardDetails;
    }

    /// <summary>
    /// True when a level after lastGiftLevel still exists, that is, when lastGiftLevel + 1 &lt;=
    /// TotalLevels.
    /// </summary>
    private bool IsLastGiftLevelInEpisode(int lastGiftLevel)
    {
        return (lastGiftLevel + 1 > UserProfile.TotalLevels) ? false : true;
    }

    /// <summary>
    /// Run as a coroutine by LevelGiftEventTimerController when the countdown hits zero. Input is
    /// blocked for half a second, and the completed event follows the stopped event after 0.1
    /// seconds.
    /// </summary>
    public IEnumerator OnTimerStopped()
    {
        OnLevelGiftTimerStopped?.Invoke();
        InputController.Instance.DisableInputForDelay(0.5f);
        yield return new WaitForSeconds(0.1f);

        if (lstLevelGiftDetails.Count > 0)
            OnLevelGiftEventCompleted?.Invoke();
    }

    /// <summary>
    /// Takes a finished level; while the countdown runs, a gift on that level becomes the pending
    /// reward for ClaimLevelGift.
    /// </summary>
    public void CheckIfGiftLevelCompleted(int levelNo)
    {
        if (doCheckGiftEvent)
        {
            int rewardAssginedIndex = lstLevelGiftDetails.FindIndex(f => f.Level == levelNo);
            if (rewardAssginedIndex > -1)
            {
                doShowRewardScreen = true;
                rewardForLevel = lstLevelGiftDetails[rewardAssginedIndex].Level.ToString();
            }
        }
    }

    /// <summary>
    /// Grants the pending gift's rewards. CompletedGifts is incremented before the loop, so
    /// InfiniteLife passes Value * 1800 on the first gift ever claimed and Value * 3600 after; a
    /// value of 2 on a second claim passes 7200.
    /// </summary>
    public void ClaimLevelGift()
    {
        int rewardAssginedIndex = lstLevelGiftDetails.FindIndex(f => f.Level == rewardForLevel.TryParseInt());
        if (rewardAssginedIndex > -1)
        {
            int giftCollectedCount = PlayerPrefs.GetInt("CompletedGifts", 0);
            giftCollectedCount++;
            PlayerPrefs.SetInt("CompletedGifts", giftCollectedCount);

            foreach (RewardDetails rewards in lstLevelGiftDetails[rewardAssginedIndex].Rewards)
            {
                // Each power reward adds its count to the matching Powers slot; reward types
                // without a case are ignored.
                switch (rewards.Id)
                {
                    case GameRewardType.OnFireFireBall:
                        UserProfile.instance.SetPowerCount(((int)Powers.OnfireFireball), (UserProfile.instance.GetPowerCount(((int)Powers.OnfireFireball)) + rewards.Value));
                        break;

                    case GameRewardType.OnFireBomb:
                        UserProfile.instance.SetPowerCount(((int)Powers.OnfireRainbow), (UserProfile.instance.GetPowerCount(((int)Powers.OnfireRainbow)) + rewards.Value));
                        break;

                    case GameRewardType.OnFireStripe:
                        UserProfile.instance.SetPowerCount(((int)Powers.OnfirePump), (UserProfile.instance.GetPowerCount(((int)Powers.OnfirePump)) + rewards.Value));
                        break;

                    case GameRewardType.GamePlayRainbow:
                        UserProfile.instance.SetPowerCount(((int)Powers.GameplayRainbow), (UserProfile.instance.GetPowerCount(((int)Powers.GameplayRainbow)) + rewards.Value));
                        break;

                    case GameRewardType.GamePlaySwap:
                        UserProfile.instance.SetPowerCount(((int)Powers.GameplaySwap), (UserProfile.instance.GetPowerCount(((int)Powers.GameplaySwap)) + rewards.Value));
                        break;

                    case GameRewardType.RainbowBubbleFusion:
                        UserProfile.instance.SetPowerCount(((int)Powers.Powerbundle_1), (UserProfile.instance.GetPowerCount(((int)Powers.Powerbundle_1)) + rewards.Value));
                        break;

                    case GameRewardType.GamePlayBigBomb:
                        UserProfile.instance.SetPowerCount(((int)Powers.GameplayBigbomb), (UserProfile.instance.GetPowerCount(((int)Powers.GameplayBigbomb)) + rewards.Value));
                        break;

                    case GameRewardType.OnfirePowerPumper:
                        UserProfile.instance.SetPowerCount(((int)Powers.Powerpower), (UserProfile.instance.GetPowerCount(((int)Powers.Powerpower)) + rewards.Value));
                        break;

                    case GameRewardType.SurpriseBubbleBlower:
                        UserProfile.instance.SetPowerCount(((int)Powers.Colorpower), (UserProfile.instance.GetPowerCount(((int)Powers.Colorpower)) + rewards.Value));
                        break;

                    case GameRewardType.BossRollingPin:
                        UserProfile.instance.SetPowerCount(((int)Powers.BossRollingPin), (UserProfile.instance.GetPowerCount(((int)Powers.BossRollingPin)) + rewards.Value));
                        break;

                    case GameRewardType.Coin:
                        UserProfile.AddCoins(rewards.Value, false,"Free");
                        break;

                    case GameRewardType.InfiniteLife:
                        if (giftCollectedCount == 1)
                        {
                            LifeController.Instance.StartInfiniteTimer(rewards.Value * 30 * 60);
                        }
                        else
                        {
                            LifeController.Instance.StartInfiniteTimer(rewards.Value * 60 * 60);
                        }
                        break;

                    default:
                        break;
                }
            }
            
            // Removing the last gift ends the event. Otherwise the gift's slot in the saved string
            // becomes "0", so claiming 18 from "12,18,25" saves "12,0,25".
            lstLevelGiftDetails.RemoveAt(rewardAssginedIndex);
            if (lstLevelGiftDetails.Count == 0)
            {
                CallOnGiftTimerComplete();
            }
            else
            {
                string[] levels = GiftEventLevels.Split(',');
                string updatedLevels = string.Empty;
                for (int i = 0; i < levels.Length; i++)
                {
                    if (levels[i] == rewardForLevel)
                        levels[i] = "0";
                    if (updatedLevels == string.Empty)
                        updatedLevels = levels[i];
                    else
                        updatedLevels += "," + levels[i];
                }
                GiftEventLevels = updatedLevels;

                PlayerPrefs.SetString("GiftEventLevels", GiftEventLevels);
            }

           // The event still carries the claimed level, because CallOnGiftTimerComplete does not
           // clear rewardForLevel.
           OnLevelGiftCollected?.Invoke(rewardForLevel);
        }
    }

    /// <summary>
    /// Ends the event by clearing the saved level and reward strings and all in-memory state, which
    /// lets AssignLevelGiftEvent start a new one. The completion report is sent only if
    /// CompletedGifts is above zero, using the saved GiftEventId.
    /// </summary>
    public void CallOnGiftTimerComplete()
    {
        PlayerPrefs.SetString("GiftEventLevels", string.Empty);
        PlayerPrefs.SetString("GiftEventRewards", string.Empty);

        lstLevelGiftDetails = null;
        lstLevelGiftDetails = new List<LevelGiftEventRewards>();
        GiftEventCompletionTime = string.Empty;
        GiftEventLevels = string.Empty;
        GiftEventRewards = string.Empty;
        doCheckGiftEvent = false;
        doShowCloseScreen = false;
        doShowRewardScreen = false;
        doShowStartScreen = false;
        int count = PlayerPrefs.GetInt("CompletedGifts", 0);

        if (count > 0)
            DataBaseManager.Instance.UpdateGiftEventCompleteUser(PlayerPrefs.GetString("GiftEventId", "0"), false);
    }

    /// <summary>
    /// True while the level still holds an unclaimed gift.
    /// </summary>
    public bool CheckIfGiftLevel(int levelNo)
    {
        int rewardAssginedIndex = lstLevelGiftDetails.FindIndex(f => f.Level == levelNo);
        if (rewardAssginedIndex > -1)
            return true;
        else
            return false;
    }
}
