/*
 * Keeps play-day and session statistics, shop and purchase counters, and loads saved level
 * progress into memory. Play-day values live in xdoc_userData elements. Counters live in
 * PlayerPrefs, and some are also added to the LevelData of the last unlocked level through
 * GetLevelData and UpdateLevelData. LoadLevelData rebuilds _levelDetails and _ThemelevelDetails
 * from xdoc_levelData and Theme_xdoc_levelData, sorts them by LevelNo and sets the last unlocked
 * level. GetShopOpenCount sums over _levelDetails, so it gives meaningful totals only after
 * LoadLevelData has filled that list. UnlockTemporaryLevels runs only in debug builds and writes
 * generated progress into the level XML.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using System;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;
using System.IO;

public partial class UserProfile : MonoBehaviour
{

    #region Sets Play days and play session
    /// <summary>
    /// Brings the ActivePlayingDay count up to date against the server clock, and may call
    /// UpdateActiveDaysPrefs more than once in a single call.
    /// </summary>
    public void SetPlayingDaysPrefs()
    {
        // The local names are crossed: playingDay is read from ActivePlayingDay and
        // activePlayingDay from PlayingDay. Either falls back to 1 when its text is not an
        // integer.
        int playingDay = xdoc_userData.Root.Element("ActivePlayingDay").Attribute("value").Value.TryParseInt(1);     // init count
        int activePlayingDay = xdoc_userData.Root.Element("PlayingDay").Attribute("value").Value.TryParseInt(1);     // init count
        // Runs at most once per instance, because the flag is set inside. Once the flag is set,
        // the same-day check in the else branch below is skipped for the rest of the object's
        // life.
        if (playingDay > activePlayingDay && !activeDayPrefsSetManually)
        {
            activeDayPrefsSetManually = true;
            UpdateActiveDaysPrefs(IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"), activePlayingDay, true);
        }

        // The check is against the exact text "0". A missing or non-numeric value does not take
        // this path.
        if (xdoc_userData.Root.Element("ActivePlayingDay").Attribute("value").Value == "0")
        {
            UpdateActiveDaysPrefs(IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"), 1, true);
        }
        else if (!activeDayPrefsSetManually)
        {
            // LastPlayedDate is expected to hold "yyyy-MM-dd HH:mm:ss", so the part before the
            // first space is the date. An empty value yields "", which never matches today, so the
            // count is advanced.
            string[] lastDay = xdoc_userData.Root.Element("LastPlayedDate").Attribute("value").Value.Split(' ');
            // A change of calendar day on the server bumps the count by one, no matter how many
            // days have passed. For example, 4 becomes 5 whether the last play was yesterday or a
            // month ago.
            if (lastDay[0] != IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"))
            {
                int activeDay = xdoc_userData.Root.Element("ActivePlayingDay").Attribute("value").Value.TryParseInt(1);     // init count
                activeDay++;
                UpdateActiveDaysPrefs(IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"), activeDay, true);

            }
        }


    }



    /// <summary>
    /// Stores the raw time text and keeps firstPlayingDay in step with it. When the text does not
    /// parse, the current server time is used instead, which makes today day one. The user XML is
    /// then saved.
    /// </summary>
    public void SetPlayingDay(string time)
    {
        xdoc_userData.Root.Element("PlayingDay").Attribute("value").SetValue(time);
        firstPlayingDay = time.TryParseDateTime(IpAddressManager.Instance.GetCurrentServerTime());
        CommitUserDataXML();
    }

    /// <summary>
    /// Returns the number of days since the first day played.
    /// </summary>
    /// <returns></returns>
    public int GetPlayingDay()
    {
        // Cutting the time to its date means the count is measured from midnight of the first day.
        string day = firstPlayingDay.ToString("yyyy-MM-dd");
        DateTime date = IpAddressManager.Instance.GetCurrentServerTime();
        // If parsing fails, TryParse overwrites date with its default value and does not keep the
        // server time set above.
        DateTime.TryParse(day, out date);
        TimeSpan difference = IpAddressManager.Instance.GetCurrentServerTime() - date;
        difference = TimeSpan.FromDays(difference.TotalDays);
        // Partial days round up. Ten hours after the first midnight gives 0.42, which becomes 1;
        // 1.5 days later gives 2; exactly at that midnight gives 0.
        return Mathf.CeilToInt((float)difference.TotalDays);
    }

    /// <summary>
    /// returns the day played.
    /// </summary>
    /// <returns></returns>
    public int GetActivePlayingDay()
    {
        // Unlike SetPlayingDaysPrefs, this falls back to 0 when the stored value is not an
        // integer.
        int activeDay = xdoc_userData.Root.Element("ActivePlayingDay").Attribute("value").Value.TryParseInt(0);     // init count
        return activeDay;
    }

    /// <summary>
    /// Gets the max session count per day.
    /// </summary>
    /// <returns></returns>
    public int GetMaxSessionPerDay()
    {
        // Finds the longest run of consecutive SessionDetails entries that share a start date, in
        // list order. Days A,A,B,B,B,A give runs 2, 3 and 1, so the result is 3. A day split by
        // another day counts as separate runs. An empty list gives 0.
        int totalSessions = 0;
        int totalSessionPerDay = 0;

        // The first run is compared against the first playing day's date, so sessions from other
        // days open a new run straight away.
        string todayStr = firstPlayingDay.ToString("yyyy-MM-dd");
        foreach (SessionData session in SessionDetails)
        {
            // This is a substring match, so StartTime only has to contain the "yyyy-MM-dd" text
            // somewhere.
            if (session.StartTime.Contains(todayStr))
            {
                totalSessionPerDay++;
            }
            else
            {
                // A StartTime that does not parse maps to firstPlayingDay's date.
                todayStr = session.StartTime.TryParseDateTime(firstPlayingDay).ToString("yyyy-MM-dd");
                if (totalSessionPerDay > totalSessions)
                {
                    totalSessions = totalSessionPerDay;
                }
                // The session that changed the day is the first of the new run, so the run starts
                // at 1, not 0.
                totalSessionPerDay = 1;
            }
        }
        // The last run never meets a day change inside the loop, so it is compared here.
        if (totalSessionPerDay > totalSessions)
        {
            totalSessions = totalSessionPerDay;
        }
        return totalSessions;
    }


    #endregion


    #region Shop and In app count
    public void UpdateShopOpenCount()
    {
        // Adds to the all-time PlayerPrefs total, the per-level count on the last unlocked level,
        // and the since-purchase count, in that order.
        int shopOpenTotal = PlayerPrefs.GetInt("ShopOpenCount", 0);
        shopOpenTotal = shopOpenTotal + 1;
        PlayerPrefs.SetInt("ShopOpenCount", shopOpenTotal);

        // The result of GetLevelData is used here without a null check.
        LevelData ld = GetLevelData(LastUnlokedLevel);
        ld.ShopOpenCount = ld.ShopOpenCount + 1;
        UpdateLevelData(ld);
        UpdatePurchaseShopOpen();
    }

    public static int GetShopOpenCount()
    {
        // Sums the per-level counts held in memory. This figure is kept apart from the
        // ShopOpenCount PlayerPrefs key, so the two can differ.
        return _levelDetails.Sum(o => o.ShopOpenCount);
    }

    /// <summary>
    /// Counts shop opens since the last purchase. ResetShopCountOnPurchase sets it back to zero.
    /// </summary>
    public void UpdatePurchaseShopOpen()
    {
        int shopOpenTotal = PlayerPrefs.GetInt("ShopCountBeforePurchase", 0);
        shopOpenTotal = shopOpenTotal + 1;
        PlayerPrefs.SetInt("ShopCountBeforePurchase", shopOpenTotal);
    }

    public int GetShopCountBeforePurchase()
    {
        return PlayerPrefs.GetInt("ShopCountBeforePurchase", 0);
    }
    public void ResetShopCountOnPurchase()
    {
        PlayerPrefs.SetInt("ShopCountBeforePurchase", 0);
    }

    public void UpdateTotalInAppCount()
    {
        int inAppTotal = PlayerPrefs.GetInt("TotalInAppCount", 0);
        inAppTotal = inAppTotal + 1;
        PlayerPrefs.SetInt("TotalInAppCount", inAppTotal);
        // The check runs after the increment. The per-level PurchaseCount of the last unlocked
        // level is raised only when that level's data exists.
        if (UserProfile.GetTotalInAppCount() > 0)
        {
            LevelData data = GetLevelData(LastUnlokedLevel);
            if (data != null)
            {
                data.PurchaseCount = data.PurchaseCount + 1;
                UpdateLevelData(data);
            }
        }
    }


    /// <summary>
    /// Clears the LevelPurchaseCount PlayerPrefs key. Nothing in this part reads that key.
    /// </summary>
    public void ResetLevelPurchaseCount()
    {
        PlayerPrefs.SetInt("LevelPurchaseCount", 0);
    }

    public static int GetTotalInAppCount()
    {
        return PlayerPrefs.GetInt("TotalInAppCount", 0);
    }

    public static int GetTotalGoldCount()
    {
        return PlayerPrefs.GetInt("TotalGoldCount", 0);
    }
    #endregion

    #region
    /// <summary>
    /// Keeps a high-water mark: the stored value only ever rises, and a lower or equal session
    /// number leaves it unchanged.
    /// </summary>
    public void CheckMaxSessionCount(int currentSession)
    {
        int maxSessionCount = PlayerPrefs.GetInt("MaxSessionCount", 0);
        if (currentSession > maxSessionCount)
        {
            PlayerPrefs.SetInt("MaxSessionCount", currentSession);
        }
    }
    #endregion
    public void ReleaseAllMemeory()
    {
        // The collection runs first so that objects it frees no longer hold their assets before
        // the unused assets are unloaded.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// When the total level count grows, this moves a player who finished the old last level on to
    /// the next one. Example: the old total is 40 (also the default) and TotalLevels is now 60. A
    /// player at level 40 with a score above 0 gets level 41 unlocked, with a node created for it
    /// if none exists.
    /// </summary>
    public void UpdateLevelIfCompelteAll()
    {
        // The per-total flag key, such as "NewVersionWith60Levels", makes this run once for each
        // TotalLevels value.
        if (LastUnlokedLevel == PlayerPrefs.GetInt("TotalLevelBeforeUpdate", 40)
            && PlayerPrefs.GetInt("NewVersionWith" + UserProfile.TotalLevels + "Levels", 0) == 0)
        {
            LevelData ld = GetLevelData(LastUnlokedLevel);
            // A score above zero marks the old last level as played through. Without one, the
            // player stays where they are.
            if (ld != null && ld.LevelScore > 0)
            {
                int levelNo = PlayerPrefs.GetInt("TotalLevelBeforeUpdate", 40);
                levelNo++;
                if (GetLevelData(levelNo) == null)
                {
                    CreatenodeWithDefaultValue(levelNo);
                }
                SetLastUnlokedLevel(levelNo);
            }
        }
        // These keys are written on every call, whether or not a level was unlocked, so the check
        // above cannot fire again for this total.
        PlayerPrefs.SetInt("TotalLevelBeforeUpdate", TotalLevels);
        PlayerPrefs.SetInt("NewVersionWith" + UserProfile.TotalLevels + "Levels", 1);
    }

    public static bool FileExists(string path)
    {
        // The path is relative to Application.persistentDataPath.
        return File.Exists(Application.persistentDataPath + "/" + path) ? true : false;
    }



    /// <summary>
    /// Only in debug builds, this fills the level XML with generated progress up to
    /// UnlockTemporaryLevelCount. The target is 0 unless Constants.isVideoCapture is set, and 0
    /// means nothing is written. The method always returns 0.
    /// </summary>
    private int UnlockTemporaryLevels()
    {
        if (Debug.isDebugBuild)
        {
            UnlockTemporaryLevelCount = 0;

            if (Constants.isVideoCapture)
            {
                UnlockTemporaryLevelCount = 100;
            }
            List<XElement> allLevels = xdoc_levelData.Root.Descendants("level").ToList();
            // The starting point is the number of level nodes whose Status is 1, not the highest
            // LevelNo.
            int lastLevel = allLevels.Where(o => o.Attribute("Status").Value.TryParseInt(0) == 1).Count();
            lastLevel = lastLevel >= UserProfile.TotalLevels ? UserProfile.TotalLevels : lastLevel;
            UnlockTemporaryLevelCount = UnlockTemporaryLevelCount >= UserProfile.TotalLevels ? UserProfile.TotalLevels : UnlockTemporaryLevelCount;
            if (UnlockTemporaryLevelCount != 0 && lastLevel < UnlockTemporaryLevelCount)
            {
                // The upper bound is inclusive. With 12 cleared levels and a target of 100, the
                // loop writes levels 12 through 100.
                for (int i = lastLevel; i <= UnlockTemporaryLevelCount; i++)
                {
                    if (i != 0)
                    {
                        // Random.Range with int arguments excludes the upper bound, so the
                        // generated stars are 1 to 3.
                        LevelData levelData = new LevelData()
                        {
                            EpisodeNumber = GetEpisodeNumberFromLevelNumber(i),
                            Unique_Id = uniqueId,
                            FB_Id = FacebookManager.Instance.MeId,
                            LevelNo = i,
                            TotalCoins = UserProfile.CoinBalance,
                            LevelStar = UnityEngine.Random.Range(1, 4)
                        };
                        // The target level gets no score and no stars, so it is left as the
                        // current, unplayed level.
                        if (i == UnlockTemporaryLevelCount)
                        {
                            levelData.LevelScore = 0;
                            levelData.LevelStar = 0;
                        }
                        // Level 1 is expected to exist already. Its node gets 3 stars and the XML
                        // is saved directly, instead of a new entry being added.
                        if (i == 1)
                        {
                            XElement level = allLevels.Find(o => o.Attribute("LevelNo").Value.TryParseInt(0) == 1);
                            level.Attribute("LevelStar").Value = "3";
                            XMLParser.SaveXML(xdoc_levelData, level_XML_Name);
                        }
                        else
                        {
                            AddNewDataToXML(levelData);
                        }
                        if (DataBaseManager.Instance != null)
                        {
                            // Each generated level number is queued for upload, but only when a
                            // DataBaseManager instance exists.
                            DataBaseManager.Instance.UploadLevelListFromPref.Add(i);
                        }
                    }
                }
                SetLastUnlokedLevel(UnlockTemporaryLevelCount);
            }
        }
        return 0;
    }


    #region Level Details

    /// <summary>
    /// Load all the values of the levels.
    /// </summary>
    public int LoadLevelData()
    {
        #region XML_LevelDetailsForAllLevels

        // Rebuilds both lists from scratch. Every attribute read below must be present on every
        // level node, because .Value is read straight from Attribute(...).
        _levelDetails = null;
        _levelDetails = new List<LevelData>();
        List<XElement> allLevels = xdoc_levelData.Root.Descendants("level").ToList();
        foreach (XElement e in allLevels)
        {
            int LevelNo = e.Attribute("LevelNo").Value.TryParseInt(0);
            // Nodes whose LevelNo is 0 or not an integer are skipped.
            if (LevelNo != 0)
            {
                LevelData levelData = new LevelData()
                {
                    EpisodeNumber = GetEpisodeNumberFromLevelNumber(LevelNo),
                    Unique_Id = e.Attribute("Unique_Id").Value,
                    FB_Id = e.Attribute("FB_Id").Value,
                    LevelNo = LevelNo,
                    LevelStar = e.Attribute("LevelStar").Value.TryParseInt(0),
                    status = e.Attribute("Status").Value.TryParseInt(0),
                    LevelScore = e.Attribute("LevelScore").Value.TryParseInt(0),
                    LevelType = e.Attribute("LevelType").Value,
                    RemainingMoves = e.Attribute("RemainingMoves").Value.TryParseInt(0),
                    StartTime = e.Attribute("StartTime").Value,
                    CompTime = e.Attribute("CompTime").Value,
                    RemainingObjectives = e.Attribute("RemainingObjectives").Value,
                    StartSession = e.Attribute("StartSession").Value.TryParseInt(0),
                    EndSession = e.Attribute("EndSession").Value.TryParseInt(0),
                    TotalSpentCoin = e.Attribute("TotalSpentCoin").Value.TryParseInt(0),
                    BoostPowerUsed = e.Attribute("BoostPowerUsed").Value.TryParseInt(0),
                    InGamePowerUsed = e.Attribute("InGamePowerUsed").Value.TryParseInt(0),
                    TotalRescueCount = e.Attribute("TotalRescueCount").Value.TryParseInt(0),
                    TotalMultiRescueCount = e.Attribute("TotalMultiRescueCount").Value.TryParseInt(0),
                    MaxRescueCount = e.Attribute("MaxRescueCount").Value.TryParseInt(0),
                    TotalLevelRetry = e.Attribute("TotalLevelRetry").Value.TryParseInt(0),
                    ObjectiveType = e.Attribute("ObjectiveType").Value,
                    OnfireFireBall = e.Attribute("OnfireFireBall").Value,
                    OnfireBomb = e.Attribute("OnfireBomb").Value,
                    OnfireStripe = e.Attribute("OnfireStripe").Value,
                    RainbowPower = e.Attribute("RainbowPower").Value,
                    SwapPower = e.Attribute("SwapPower").Value,
                    BigBombPower = e.Attribute("BigBombPower").Value,
                    RainbowBubbleFusion = e.Attribute("RainbowBubbleFusion").Value,
                    OnfirePowerPumper = e.Attribute("OnfirePowerPumper").Value,
                    SurpriseBubbleBlower = e.Attribute("SurpriseBubbleBlower").Value,
                    BossRollingPin = e.Attribute("BossRollingPin").Value,
                    LifeRefillCoins = e.Attribute("LifeRefillCoins").Value.TryParseInt(0),
                    LevelSequence = e.Attribute("LevelSequence").Value.TryParseInt(0),
                    TotalCoins = e.Attribute("TotalCoins").Value.TryParseInt(0),
                    UserType = e.Attribute("UserType").Value,
                    PurchaseCount = e.Attribute("PurchaseCount").Value.TryParseInt(0),
                    ShopOpenCount = e.Attribute("ShopOpenCount").Value.TryParseInt(0),
                    DifficultyBy = e.Attribute("DifficultyBy").Value.TryParseInt(0),
                    FreeCoins = e.Attribute("FreeCoins").Value.TryParseInt(0),
                    FreeRescue = e.Attribute("FreeRescue").Value.TryParseInt(0),
                    TotalAdSeen = e.Attribute("TotalAdSeen").Value.TryParseInt(0),
                    FreePowers = e.Attribute("FreePowers").Value.TryParseInt(0),
                    CrownEnabled = e.Attribute("CrownEnabled").Value.TryParseInt(0),
                    CrownStatus = e.Attribute("CrownStatus").Value.TryParseInt(0)
                };
                _levelDetails.Add(levelData);
            }
        }
        // Entries are sorted by LevelNo whatever their order in the XML.
        _levelDetails = _levelDetails.OrderBy(o => o.LevelNo).ToList();
        // Max throws on an empty list, so at least one node with a nonzero LevelNo is needed. The
        // highest level is then capped at TotalLevels before it is stored.
        int lastLevel = _levelDetails.Max(o => o.LevelNo);
        lastLevel = lastLevel >= UserProfile.TotalLevels ? UserProfile.TotalLevels : lastLevel;
        SetLastUnlokedLevel(lastLevel);
        #endregion

        // Marks story steps as done for players who are already past them. More than 3 levels
        // marks step 1, more than 8 marks step 6, and more than 502 marks step 7. Each flag is
        // only ever raised to 1.
        if (lastLevel > 3)
        {
            if (PlayerPrefs.GetInt("StoryStep1Completed", 0) == 0)
            {
                PlayerPrefs.SetInt("StoryStep1Completed", 1);
            }
            if (lastLevel > 8)
            {
                if (PlayerPrefs.GetInt("StoryStep6Completed", 0) == 0)
                {
                    PlayerPrefs.SetInt("StoryStep6Completed", 1);
                }
            }

            if (lastLevel > 502)
            {
                if (PlayerPrefs.GetInt("StoryStep7Completed", 0) == 0)
                {
                    PlayerPrefs.SetInt("StoryStep7Completed", 1);
                }
            }
        }


        #region ThemeLevel

        _ThemelevelDetails = null;
        _ThemelevelDetails = new List<LevelData>();

        List<XElement> allThemeLevels = new List<XElement>();
        // Only theme nodes whose Theme attribute equals _currentTheme are used, so progress in
        // other themes stays out of _ThemelevelDetails.
        if (Theme_xdoc_levelData.Root.Descendants("level").ToList().Count > 0)
        {
            allThemeLevels = Theme_xdoc_levelData.Root.Elements("level").Where(e => e.Attribute("Theme").Value == _currentTheme).ToList();
        }
        // With no saved nodes for the current theme, a default node for level 1 of that theme is
        // created.
        if (allThemeLevels != null && allThemeLevels.Count <= 0)
        {
            CreatenodeWithDefaultValue(1, _currentTheme);
        }

        foreach (XElement e in allThemeLevels)
        {
            int LevelNo = e.Attribute("LevelNo").Value.TryParseInt(0);
            // Nodes with a LevelNo of 0 or an unparseable one are skipped here too.
            if (LevelNo != 0)
            {
                LevelData levelData = new LevelData()
                {
                    EpisodeNumber = GetEpisodeNumberFromLevelNumber(LevelNo),
                    Unique_Id = e.Attribute("Unique_Id").Value,
                    FB_Id = e.Attribute("FB_Id").Value,
                    CompTime = e.Attribute("CompTime").Value,
                    EndSession = e.Attribute("EndSession").Value.TryParseInt(0),
                    LevelNo = LevelNo,
                    LevelScore = e.Attribute("LevelScore").Value.TryParseInt(0),
                    LevelStar = e.Attribute("LevelStar").Value.TryParseInt(0),
                    LevelType = e.Attribute("LevelType").Value,
                    RemainingMoves = e.Attribute("RemainingMoves").Value.TryParseInt(0),
                    RemainingObjectives = e.Attribute("RemainingObjectives").Value,
                    StartSession = e.Attribute("StartSession").Value.TryParseInt(0),
                    StartTime = e.Attribute("StartTime").Value,
                    status = e.Attribute("Status").Value.TryParseInt(0),
                    TotalSpentCoin = e.Attribute("TotalSpentCoin").Value.TryParseInt(0),
                    BoostPowerUsed = e.Attribute("BoostPowerUsed").Value.TryParseInt(0),
                    InGamePowerUsed = e.Attribute("InGamePowerUsed").Value.TryParseInt(0),
                    TotalRescueCount = e.Attribute("TotalRescueCount").Value.TryParseInt(0),
                    TotalMultiRescueCount = e.Attribute("TotalMultiRescueCount").Value.TryParseInt(0),
                    MaxRescueCount = e.Attribute("MaxRescueCount").Value.TryParseInt(0),
                    TotalLevelRetry = e.Attribute("TotalLevelRetry").Value.TryParseInt(0),
                    ObjectiveType = e.Attribute("ObjectiveType").Value,
                    OnfireFireBall = e.Attribute("OnfireFireBall").Value,
                    OnfireBomb = e.Attribute("OnfireBomb").Value,
                    OnfireStripe = e.Attribute("OnfireStripe").Value,
                    RainbowPower = e.Attribute("RainbowPower").Value,
                    SwapPower = e.Attribute("SwapPower").Value,
                    BigBombPower = e.Attribute("BigBombPower").Value,
                    RainbowBubbleFusion = e.Attribute("RainbowBubbleFusion").Value,
                    OnfirePowerPumper = e.Attribute("OnfirePowerPumper").Value,
                    SurpriseBubbleBlower = e.Attribute("SurpriseBubbleBlower").Value,
                    BossRollingPin = e.Attribute("BossRollingPin").Value,
                    LifeRefillCoins = e.Attribute("LifeRefillCoins").Value.TryParseInt(0),
                    LevelSequence = e.Attribute("LevelSequence").Value.TryParseInt(0),
                    TotalCoins = e.Attribute("TotalCoins").Value.TryParseInt(0),
                    UserType = e.Attribute("UserType").Value,
                    PurchaseCount = e.Attribute("PurchaseCount").Value.TryParseInt(0),
                    ShopOpenCount = e.Attribute("ShopOpenCount").Value.TryParseInt(0),
                    DifficultyBy = e.Attribute("DifficultyBy").Value.TryParseInt(0),
                    FreeCoins = e.Attribute("FreeCoins").Value.TryParseInt(0),
                    FreeRescue = e.Attribute("FreeRescue").Value.TryParseInt(0),
                    TotalAdSeen = e.Attribute("TotalAdSeen").Value.TryParseInt(0),
                    FreePowers = e.Attribute("FreePowers").Value.TryParseInt(0),
                    CrownEnabled = e.Attribute("CrownEnabled").Value.TryParseInt(0),
                    CrownStatus = e.Attribute("CrownStatus").Value.TryParseInt(0)
                };
                _ThemelevelDetails.Add(levelData);
            }
        }
        _ThemelevelDetails = _ThemelevelDetails.OrderBy(o => o.LevelNo).ToList();
        // As with the main levels, the highest theme level is capped, this time at
        // TotalThemeLevles, before it is stored through SetThemeLastUnlokedLevel.
        int LastThemelevel = _ThemelevelDetails.Max(o => o.LevelNo);
        LastThemelevel = LastThemelevel >= UserProfile.TotalThemeLevles ? UserProfile.TotalThemeLevles : LastThemelevel;
        SetThemeLastUnlokedLevel(LastThemelevel);
        #endregion

        // The method always returns 0.
        return 0;
    }

    #endregion
}
