/*
 * Keeps the player's coins, powers, level retry counts and episode reward state, both in memory
 * and in the user, level and theme level XML documents, with some counters in PlayerPrefs. Coin
 * changes go through AddCoins, DeductCoin and ResetCoin. These update the static balance, raise
 * OnCoinUpdated, book the amount to the FreeCoin, SpentCoin or PurchasedCoin nodes and to the
 * level data, write the Coin node and commit the user XML, and sync to DataBaseManager when
 * Constants.AWSSync allows. Power counts live in _PowerDetails and the Power nodes, and
 * ProcessCoinReward hands out a bought SKU's rewards through AddCoins and SetPowerCount. Episode
 * reward and start-time state is flattened into ';'-joined strings and parsed back into
 * PlayerPrefs, while the flags isAddCoinInBoost and isDeductCoinInInApp change how a coin change
 * is booked.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine.UI;
using UnityEngine.Purchasing;

/// <summary>
/// Stores all the user related variables required by the game like coins, levels, powers, etc
/// and keeps them in the user and level XML data
/// </summary>
public partial class UserProfile : MonoBehaviour
{
    /// <summary>
    /// Counts a try at a level that has no score yet. The level node is looked up in the theme
    /// document when ThemeName is given, otherwise in the level document, and is created with
    /// defaults when absent. Its LevelRetry then rises by one only while LevelScore parses to 0:
    /// LevelRetry "2" with LevelScore "0" becomes "3" and the document is committed. Once a score
    /// is stored, the count stays as it is and nothing is written.
    /// </summary>
    public void UpdateRetryCount(int LevelNumber, string ThemeName = "")
    {
        if (ThemeName != string.Empty)
        {
            XElement Theme_currentLevelStats = Theme_xdoc_levelData.Root.Descendants("level").Where(o => o.Attribute("LevelNo").Value.TryParseInt() == LevelNumber && o.Attribute("Theme").Value == _currentTheme).FirstOrDefault();

            if (Theme_currentLevelStats == null)
            {
                // The node is created and then searched for again, because the increment below
                // needs the new element taken from the document.
                CreatenodeWithDefaultValue(LevelNumber, ThemeName);
                Theme_currentLevelStats = Theme_xdoc_levelData.Root.Descendants("level").Where(o => o.Attribute("LevelNo").Value.TryParseInt() == LevelNumber && o.Attribute("Theme").Value == ThemeName).FirstOrDefault();

                int HighScore = (Theme_currentLevelStats.Attribute("LevelScore").Value).TryParseInt();
                if (HighScore == 0)
                {
                    int retryCount = (Theme_currentLevelStats.Attribute("LevelRetry").Value).TryParseInt();
                    Theme_currentLevelStats.Attribute("LevelRetry").Value = (retryCount + 1) + "";
                    CommitThemeLevelDataXML();
                }

            }
            else
            {
                int HighScore = (Theme_currentLevelStats.Attribute("LevelScore").Value).TryParseInt();
                if (HighScore == 0)
                {
                    int retryCount = (Theme_currentLevelStats.Attribute("LevelRetry").Value).TryParseInt();
                    Theme_currentLevelStats.Attribute("LevelRetry").Value = (retryCount + 1) + "";
                    CommitThemeLevelDataXML();
                }

            }
        }
        else
        {
            // Without a theme, the match is by the parsed LevelNo alone, so the first level node
            // with that number is used.
            XElement currentLevelStats = xdoc_levelData.Root.Descendants("level").Where(o => o.Attribute("LevelNo").Value.TryParseInt() == LevelNumber).FirstOrDefault();

            if (currentLevelStats == null)
            {
                CreatenodeWithDefaultValue(LevelNumber, string.Empty);
                currentLevelStats = xdoc_levelData.Root.Descendants("level").Where(o => o.Attribute("LevelNo").Value.TryParseInt() == LevelNumber).FirstOrDefault();

                int HighScore = (currentLevelStats.Attribute("LevelScore").Value).TryParseInt();
                if (HighScore == 0)
                {
                    int retryCount = (currentLevelStats.Attribute("LevelRetry").Value).TryParseInt();
                    currentLevelStats.Attribute("LevelRetry").Value = (retryCount + 1) + "";
                    CommitLevelDataXML();
                }

            }

            else
            {
                int HighScore = (currentLevelStats.Attribute("LevelScore").Value).TryParseInt();
                if (HighScore == 0)
                {
                    int retryCount = (currentLevelStats.Attribute("LevelRetry").Value).TryParseInt();
                    currentLevelStats.Attribute("LevelRetry").Value = (retryCount + 1) + "";
                    CommitLevelDataXML();
                }

            }

        }

    }

    /// <summary>
    /// These static level values are kept in memory only; the setters change them but write nothing
    /// to XML or PlayerPrefs.
    /// </summary>
    public static int LastUnlokedLevel
    {
        get
        {
            return _lastUnlokedLevel;
        }
    }

    public static void SetLastUnlokedLevel(int levelNo)
    {
        _lastUnlokedLevel = levelNo;
    }

    public static int Theme_LastUnlokedLevel
    {
        get
        {
            return _Theme_lastUnlokedLevel;
        }
    }

    public static void SetThemeLastUnlokedLevel(int levelNo)
    {
        _Theme_lastUnlokedLevel = levelNo;
    }

    /// <summary>
    /// Returns the list itself, not a copy, so edits made through it skip the XML update and the
    /// usage counter that SetPowerCount performs.
    /// </summary>
    public List<PowerData> PowerDetails
    {
        get
        {
            return _PowerDetails;
        }
    }

    public void SetPowerCount(int PowerId, int PowerCount, bool isPowerUsed = false)
    {
        // An id that is not in _PowerDetails is ignored entirely: no count change, no XML change,
        // no counter change and no commit.
        int index = _PowerDetails.FindIndex(o => o._powerId == PowerId);
        if (index != -1)
        {
            _PowerDetails[index]._powerCount = PowerCount;
            // Every Power node with this id gets the new value, not just the first one found.
            var temp = xdoc_userData.Root.Descendants("Power").ToList();
            foreach (var item in temp)
            {
                if (item.Attribute("id").Value.TryParseInt() == PowerId)
                {
                    item.Attribute("value").Value = PowerCount + "";
                }
            }

            // TotalPower{id}Used goes up by one when the call is a use and down by one otherwise.
            // For example, a counter of 5 becomes 6 after SetPowerCount(3, 2, true), and goes back
            // to 5 after a grant made with SetPowerCount(3, 4).
            if (isPowerUsed)
            {
                int totalPowerUsed = PlayerPrefs.GetInt("TotalPower" + PowerId + "Used",0);
                totalPowerUsed++;
                PlayerPrefs.SetInt("TotalPower" + PowerId + "Used", totalPowerUsed);
            }
            else
            {
                int totalPowerUsed = PlayerPrefs.GetInt("TotalPower" + PowerId + "Used", 0);
                totalPowerUsed--;
                PlayerPrefs.SetInt("TotalPower" + PowerId + "Used", totalPowerUsed);
            }
            CommitUserDataXML();
        }
    }

    /// <summary>
    /// An unknown id gives 0, the same as a known power with none left.
    /// </summary>
    public int GetPowerCount(int PowerId)
    {
        int index = _PowerDetails.FindIndex(o => o._powerId == PowerId);
        if (index != -1)
        {
            return _PowerDetails[index]._powerCount;
        }
        return 0;
    }

    /// <summary>
    /// Raises only the usage counter, as a use through SetPowerCount does, without touching the
    /// count or the XML.
    /// </summary>
    public void UpdatePowerCount(int PowerId)
    {
        int totalPowerUsed = PlayerPrefs.GetInt("TotalPower" + PowerId.ToString() + "Used", 0);
        totalPowerUsed++;
        PlayerPrefs.SetInt("TotalPower" + PowerId.ToString() + "Used", totalPowerUsed);
    }

    /// <summary>
    /// Returns the live entry, or null when the id is unknown.
    /// </summary>
    public PowerData GetPowerDetails(int PowerId)
    {
        int index = _PowerDetails.FindIndex(o => o._powerId == PowerId);
        if (index != -1)
        {
            return _PowerDetails[index];
        }
        return null;
    }

    public static int CurrentLevel
    {
        get
        {
            return _CurrentLevel;
        }
    }

    public static void SetCurrentLevel(int levelNo)
    {
        _CurrentLevel = levelNo;
    }

    public static int TotalLevels
    {
        get
        {
            return _TotalLevels;
        }
    }

    public static void SetTotalLevel(int levelNo)
    {
        _TotalLevels = levelNo;
    }

    public static int TotalThemeLevles
    {
        get
        {
            return _TotalThemeLevles;
        }
    }

    public static int CoinBalance
    {
        get
        {
            return _CoinBalance;
        }
    }

    /// <summary>
    /// UserXml commits the user document and LevelXml the level document. UserAndLevelXml commits
    /// both, and AllXml (the default) commits those two plus the theme level document. Any other
    /// value commits nothing.
    /// </summary>
    public void SaveAllXML(XmlToSave obj = XmlToSave.AllXml)
    {
        switch (obj)
        {

            case XmlToSave.UserXml:
                CommitUserDataXML();

                break;
            case XmlToSave.LevelXml:
                CommitLevelDataXML();

                break;
            case XmlToSave.UserAndLevelXml:
                CommitUserDataXML();

                CommitLevelDataXML();

                break;
            case XmlToSave.AllXml:
                CommitUserDataXML();
                CommitLevelDataXML();
                CommitThemeLevelDataXML();
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Builds "episode_time" pairs joined by ';' for episodes 1 up to the episode of the last
    /// unlocked level, with "0" for an episode that has no stored start time. With two episodes and
    /// only the first stored as "637000", the result is "1_637000;2_0". When that episode number is
    /// below 1, the loop doesn't run and "NA" is returned.
    /// </summary>
    public string GetEpisodeStartTime()
    {
        string te_starttime = string.Empty;
        int MaxUnlockedEpisode = GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel);
        for (int modeNo = 1; modeNo <= MaxUnlockedEpisode; modeNo++)
        {
            string val = PlayerPrefs.GetString("Episode_" + modeNo + "_StartTime", "0");

            te_starttime += modeNo + "_" + val + ";";
        }
        if (string.IsNullOrEmpty(te_starttime))
        {
            return "NA";
        }
        else
        {
            // Drops the ';' that follows the last pair.
            te_starttime = te_starttime.Substring(0, te_starttime.Length - 1);
            return te_starttime;
        }
    }

    /// <summary>
    /// Reads a string shaped like GetEpisodeStartTime's output. The nth entry, counted from 1 by
    /// its position rather than by its own number, goes to Episode_n_StartTime, taking the text
    /// after its first '_'. So "1_637000;2_0" stores "637000" for episode 1 and "0" for episode 2.
    /// The value "0" leaves every key as it was.
    /// </summary>
    public void SetEpisodeStartTimePrefs(int lastunlocklevel, string episodestarttime)
    {
        if (episodestarttime != "0")
        {
            string[] episodestartarray = episodestarttime.Split(';');
            for (int episodestarttimeno = 1; episodestarttimeno <= episodestartarray.Length; episodestarttimeno++)
            {
                PlayerPrefs.SetString("Episode_" + episodestarttimeno + "_StartTime", episodestartarray[episodestarttimeno - 1].Split('_')[1]);
            }
        }
    }

    /// <summary>
    /// Builds "episode_status_type" triples joined by ';' from the EpisdoeCompleteReward_ keys,
    /// with -1 wherever a key is missing, but only once the last unlocked level is 40 or higher.
    /// Episode 1 with status 1 and type 2, and episode 2 unset, give "1_1_2;2_-1_-1". Below level
    /// 40, or with no episode, the result is "NA".
    /// </summary>
    public string GetEpisodeRewardStatus()
    {
        string te_val = string.Empty;
        int maxunlockedepisode = GetEpisodeNumberFromLevelNumber(LastUnlokedLevel);

        if (LastUnlokedLevel >= 40)
        {
            for (int val = 1; val <= maxunlockedepisode; val++)
            {
                int rewardstatus = PlayerPrefs.GetInt("EpisdoeCompleteReward_" + val, -1);
                int rewardtype = PlayerPrefs.GetInt("EpisdoeCompleteReward_" + val + "_RewardType", -1);
                te_val += val + "_" + rewardstatus + "_" + rewardtype + ";";
            }
        }

        if (string.IsNullOrEmpty(te_val))
        {
            return "NA";
        }
        else
        {
            te_val = te_val.Substring(0, te_val.Length - 1);
            return te_val;
        }
    }

    /// <summary>
    /// Reads a DateTime stored as its ToBinary long; an unparseable or zero string gives
    /// defaultValue instead.
    /// </summary>
    public DateTime ConvertBinaryToDateTime(string str_time, DateTime defaultValue)
    {
        long time;
        long.TryParse(str_time, out time);
        if (time != 0)
        {
            return DateTime.FromBinary(time);
        }
        return defaultValue;
    }

    /// <summary>
    /// Merges episode reward state into PlayerPrefs from two strings in GetEpisodeRewardStatus's
    /// form. Entries are matched by position, the status is the second '_' field and the reward
    /// type the third. int.Parse throws on any entry that lacks these fields or holds non-numbers.
    /// </summary>
    public void SetEpisodeRewardPrefs(int lastunlocklevel, string oldepisodestatus, string currentepisodestatus, bool isUserChanged, string episodeTime)
    {
        int maxunlockedepisode = GetEpisodeNumberFromLevelNumber(lastunlocklevel);
        // After a change of user, the old string is written as it is. When it is "NA", only the
        // current top episode's two keys are set to -1. The start times from episodeTime are
        // written in both cases.
        if (isUserChanged)
        {
            if (oldepisodestatus != "NA")
            {
                string[] oldepisodearray = oldepisodestatus.Split(';');
                for (int i = 1; i <= oldepisodearray.Length; i++)
                {
                    PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, int.Parse(oldepisodearray[i - 1].Split('_')[1]));
                    PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(oldepisodearray[i - 1].Split('_')[2]));
                }
            }
            else
            {
                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + maxunlockedepisode, -1);
                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + maxunlockedepisode + "_RewardType", -1);
            }
            SetEpisodeStartTimePrefs(lastunlocklevel, episodeTime);
        }
        else
        {
            // For the same user, when exactly one side is "NA", the other side is copied
            // unchanged.
            if (currentepisodestatus == "NA" && oldepisodestatus != "NA")
            {

                string[] oldepisodearray = oldepisodestatus.Split(';');
                {
                    for (int i = 1; i <= oldepisodearray.Length; i++)
                    {
                        PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, int.Parse(oldepisodearray[i - 1].Split('_')[1]));
                        PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(oldepisodearray[i - 1].Split('_')[2]));
                    }
                }
            }
            else
                if (currentepisodestatus != "NA" && oldepisodestatus == "NA")
            {
                string[] currentepisodearray = currentepisodestatus.Split(';');
                for (int i = 1; i <= currentepisodearray.Length; i++)
                {
                    PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, int.Parse(currentepisodearray[i - 1].Split('_')[1]));
                    PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(currentepisodearray[i - 1].Split('_')[2]));
                }
            }
            else
            {
                // With both sides present, each episode gets status 1 if either side has 1, else 0
                // if either has 0, else -1, and the reward type comes from the old string. Entries
                // that only one side has are copied from that side. Old "1_1_2;2_-1_-1" with
                // current "1_0_3" gives episode 1 status 1 and type 2, and episode 2 status -1 and
                // type -1, both taken from old.
                string[] oldepisodearray = oldepisodestatus.Split(';');
                string[] currentepisodearray = currentepisodestatus.Split(';');

                if (oldepisodearray.Length > currentepisodearray.Length)
                {
                    for (int i = 1; i <= oldepisodearray.Length; i++)
                    {
                        if (currentepisodearray.Length >= i)
                        {
                            if (int.Parse(oldepisodearray[i - 1].Split('_')[1]) == 1 || int.Parse(currentepisodearray[i - 1].Split('_')[1]) == 1)
                            {
                                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, 1);
                            }
                            else
                                if (int.Parse(oldepisodearray[i - 1].Split('_')[1]) == 0 || int.Parse(currentepisodearray[i - 1].Split('_')[1]) == 0)
                            {
                                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, 0);
                            }
                            else
                            {
                                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, -1);
                            }

                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(oldepisodearray[i - 1].Split('_')[2]));
                        }
                        else
                        {
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, int.Parse(oldepisodearray[i - 1].Split('_')[1]));
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(oldepisodearray[i - 1].Split('_')[2]));
                        }
                    }
                }
                else if (oldepisodearray.Length < currentepisodearray.Length)
                {
                    for (int i = 1; i <= currentepisodearray.Length; i++)
                    {
                        if (oldepisodearray.Length >= i)
                        {
                            if (int.Parse(oldepisodearray[i - 1].Split('_')[1]) == 1 || int.Parse(currentepisodearray[i - 1].Split('_')[1]) == 1)
                            {
                                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, 1);
                            }
                            else if (int.Parse(oldepisodearray[i - 1].Split('_')[1]) == 0 || int.Parse(currentepisodearray[i - 1].Split('_')[1]) == 0)
                            {
                                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, 0);
                            }
                            else
                            {
                                PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, -1);
                            }
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(oldepisodearray[i - 1].Split('_')[2]));
                        }
                        else
                        {
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, int.Parse(currentepisodearray[i - 1].Split('_')[1]));
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(currentepisodearray[i - 1].Split('_')[2]));
                        }
                    }
                }
                else
                {
                    // With equal lengths, the same status rule applies to every episode, and the
                    // reward type written last is always the one from the old string.
                    for (int i = 1; i <= currentepisodearray.Length; i++)
                    {
                        if (int.Parse(oldepisodearray[i - 1].Split('_')[1]) == 1 || int.Parse(currentepisodearray[i - 1].Split('_')[1]) == 1)
                        {
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, 1);
                        }
                        else if (int.Parse(oldepisodearray[i - 1].Split('_')[1]) == 0 || int.Parse(currentepisodearray[i - 1].Split('_')[1]) == 0)
                        {
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, 0);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i, -1);
                            PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", -1);
                        }
                        PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + "_RewardType", int.Parse(oldepisodearray[i - 1].Split('_')[2]));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deletes the reward status, reward type and start-time keys of episodes 1 up to the episode
    /// of the last unlocked level; keys of higher episodes are kept.
    /// </summary>
    public void ResetEpisodeRewardPrefs()
    {
        int maxunlockedEpisode = GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel);

        for (int episodeno = 1; episodeno <= maxunlockedEpisode; episodeno++)
        {
            PlayerPrefs.DeleteKey("EpisdoeCompleteReward_" + episodeno);
            PlayerPrefs.DeleteKey("EpisdoeCompleteReward_" + episodeno + "_RewardType");
            PlayerPrefs.DeleteKey("Episode_" + episodeno + "_StartTime");
        }
    }


    /// <summary>
    /// Reads the FreeCoin node; a value that doesn't parse gives 0.
    /// </summary>
    public static int GetFreeCoin()
    {
        int val = 0;
        int.TryParse(instance.xdoc_userData.Root.Element("FreeCoin").Attribute("value").Value, out val);

        return val;
    }

    /// <summary>
    /// Stores the new total rather than adding to it; AddCoins passes GetFreeCoin() plus the
    /// amount. With doSaveXML false, the change stays in memory until a later commit.
    /// </summary>
    public static void SetFreeCoin(int coinValue, bool doSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("FreeCoin").Attribute("value").SetValue(coinValue.ToString());
        if (doSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    /// <summary>
    /// Writes the same node, with the same commit rule, as SetFreeCoin.
    /// </summary>
    public static void ResetFreeCoin(int coinValue, bool doSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("FreeCoin").Attribute("value").SetValue(coinValue.ToString());
        if (doSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    /// <summary>
    /// Reads the SpentCoin node; a value that doesn't parse gives 0.
    /// </summary>
    public static int GetSpentCoin()
    {
        int val = 0;
        int.TryParse(instance.xdoc_userData.Root.Element("SpentCoin").Attribute("value").Value, out val);

        return val;
    }

    /// <summary>
    /// Stores the new spent total; DeductCoin raises it and AddCoins in boost mode lowers it.
    /// </summary>
    public static void SetSpentCoin(int coinValue, bool doSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("SpentCoin").Attribute("value").SetValue(coinValue.ToString());
        if (doSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    public static void ResetSpentCoin(int coinValue, bool doSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("SpentCoin").Attribute("value").SetValue(coinValue.ToString());
        if (doSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    /// <summary>
    /// Reads the PurchasedCoin node; a value that doesn't parse gives 0.
    /// </summary>
    public static int GetPurchasedCoin()
    {
        int val = 0;
        int.TryParse(instance.xdoc_userData.Root.Element("PurchasedCoin").Attribute("value").Value, out val);

        return val;
    }

    /// <summary>
    /// Stores the new purchased total; AddCoins raises it, and DeductCoin lowers it when
    /// isDeductCoinInInApp is set.
    /// </summary>
    public static void SetPurchasedCoin(int coinValue, bool doSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("PurchasedCoin").Attribute("value").SetValue(coinValue.ToString());
        if (doSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    public static void ResetPurchasedCoin(int coinValue, bool doSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("PurchasedCoin").Attribute("value").SetValue(coinValue.ToString());
        if (doSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    /// <summary>
    /// Adds coins to the balance and books them by goldType. For example, a balance of 100 with
    /// AddCoins(50, true, "Free") becomes 150, and FreeCoin and the last unlocked level's FreeCoins
    /// each rise by 50. The user XML is then committed and the server is updated.
    /// </summary>
    public static void AddCoins(int coinCount, bool shouldUpdateAWS = true, string goldType = "Purchased")
    {
        _CoinBalance += coinCount;
        if (OnCoinUpdated != null)
        {
            // Purchased coins raise OnCoinUpdated with 0.5 as the second argument, and any other
            // type with 0.
            if (goldType == "Purchased")
            {
                OnCoinUpdated(_CoinBalance, 0.5f);
            }
            else
            {
                OnCoinUpdated(_CoinBalance, 0f);
            }
        }

        // A goldType other than "Purchased" or "Free" changes only the balance and the Coin node.
        if (!instance.isAddCoinInBoost)
        {
            switch (goldType)
            {
                case "Purchased":
                    SetPurchasedCoin(GetPurchasedCoin() + coinCount);
                    break;
                case "Free":
                    SetFreeCoin(GetFreeCoin() + coinCount);
                    // Free coins are also booked to the level data of the last unlocked level and
                    // logged to analytics as earned virtual currency.
                    LevelData leveldata = instance.GetLevelData(LastUnlokedLevel,string.Empty);
                    leveldata.FreeCoins += coinCount;
                    instance.UpdateLevelData(leveldata);
                    FirebaseController.analytics.LogVirtualCurrencyEarn(VirtualCurrency.Coin, coinCount);
                    break;
            }
        }
        else
        {
            // With isAddCoinInBoost set, the coins are booked as spending taken back: SpentCoin
            // and the current level's TotalSpentCoin drop by the amount, whatever goldType is.
            SetSpentCoin(GetSpentCoin() - coinCount);
            LevelData leveldata = instance.GetLevelData(CurrentLevel,string.Empty);
            if (leveldata != null)
            {
                leveldata.TotalSpentCoin -= coinCount;
            }
            instance.UpdateLevelData(leveldata);
        }

        // The Coin node is written and the user XML committed only when that node exists.
        if (instance.xdoc_userData.Root.Element("Coin") != null)
        {
            instance.xdoc_userData.Root.Element("Coin").Attribute("value").SetValue(_CoinBalance.ToString());
            instance.CommitUserDataXML();
        }

        // The server sync runs only when both Constants.AWSSync and shouldUpdateAWS hold. On
        // success, UpdatePurchaseDetailsNode(1) follows; on any other status nothing more happens.
        if (Constants.AWSSync && shouldUpdateAWS)
        {
            DataBaseManager.Instance.UpdateUserProfileCoins(true, (obj) =>
            {
                if (obj == DataBaseManager.RequestStatus.Success)
                {
                     instance.UpdatePurchaseDetailsNode(1);

                }
                return;
            });

        }
    }

    /// <summary>
    /// Logs one analytics spend event per entry, with the entry's value as the amount.
    /// </summary>
    public void logPurchasedPowers(Dictionary<VirtualItem, int> powerPurchased)
    {
        foreach (KeyValuePair<VirtualItem, int> entry in powerPurchased)
        {
            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, entry.Key, entry.Value);
        }
    }

    /// <summary>
    /// Maps the power ids 1 to 10 to their analytics item names; any other id gives
    /// VirtualItem.None.
    /// </summary>
    public VirtualItem GetPowerNameForFirebase(int Powerid)
    {
        VirtualItem power = VirtualItem.None;

        switch (Powerid)
        {
            case 1:
                power = VirtualItem.OnFireFireBall;
                break;
            case 2:
                power = VirtualItem.OnFireBomb;
                break;
            case 3:
                power = VirtualItem.OnFireStripe;
                break;
            case 4:
                power = VirtualItem.GamePlayRainbow;
                break;
            case 5:
                power = VirtualItem.GamePlaySwap;
                break;
            case 6:
                power = VirtualItem.RainbowBubbleFusion;
                break;
            case 7:
                power = VirtualItem.GamePlayBigBomb;
                break;
            case 8:
                power = VirtualItem.OnfirePowerPumper;
                break;
            case 9:
                power = VirtualItem.SurpriseBubbleBlower;
                break;
            case 10:
                power = VirtualItem.BossRollingPin;
                break;
        }
        return power;
    }

    /// <summary>
    /// Takes coins only when the balance covers the cost. A balance of 30 and a cost of 50 return
    /// false and change nothing, while a balance of 80 and a cost of 50 leave 30 and return true.
    /// </summary>
    public static bool DeductCoin(int coinCount, bool shouldUpdateAWS = true)
    {
        if (_CoinBalance >= coinCount)
        {
            _CoinBalance -= coinCount;
            if (OnCoinUpdated != null)
            {
                OnCoinUpdated(_CoinBalance, 0f);
            }
            // Normally the cost is booked as spending: SpentCoin, the current level's
            // TotalSpentCoin and the session's spent total all rise. With isDeductCoinInInApp set,
            // PurchasedCoin drops instead and nothing is booked as spent.
            if (instance.xdoc_userData.Root.Element("Coin") != null && !instance.isDeductCoinInInApp)
            {
                SetSpentCoin(GetSpentCoin() + coinCount);
                LevelData leveldata = instance.GetLevelData(CurrentLevel,string.Empty);
                if (leveldata != null)
                {
                    leveldata.TotalSpentCoin += coinCount;
                }
                instance.UpdateLevelData(leveldata);
                SessionManager.Instance.UpdateTotalSpentCoins(coinCount);
            }

            if (instance.xdoc_userData.Root.Element("Coin") != null && instance.isDeductCoinInInApp)
            {
                SetPurchasedCoin(GetPurchasedCoin() - coinCount);

            }


            instance.xdoc_userData.Root.Element("Coin").Attribute("value").SetValue(_CoinBalance.ToString());
            instance.CommitUserDataXML();

            // isDeductCoinInInApp is cleared here, so it covers a single successful deduction.
            instance.isDeductCoinInInApp = false;

            if (Constants.AWSSync && shouldUpdateAWS)
            {
                // Unlike AddCoins, a deduction pushes the whole profile and waits for no result.
                DataBaseManager.Instance.UpdateUserProfileData();
            }
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Sets the balance to an absolute value without touching the free, spent or purchased counters
    /// or the server. The Coin node is updated only when present, and committed only with
    /// doSaveXML.
    /// </summary>
    public static void ResetCoin(int coinCount, bool doSaveXML = true)
    {
        _CoinBalance = coinCount;
        if (OnCoinUpdated != null)
        {
            OnCoinUpdated(_CoinBalance, 0f);
        }

        if (instance.xdoc_userData.Root.Element("Coin") != null)
        {
            instance.xdoc_userData.Root.Element("Coin").Attribute("value").SetValue(_CoinBalance.ToString());
            if (doSaveXML)
            {
                instance.CommitUserDataXML();
            }
        }
    }
    /// <summary>
    /// Raises OnCoinUpdated again with the unchanged balance, so that listeners can redraw it.
    /// </summary>
    public static void UpdateCoinBalance()
    {
        if (OnCoinUpdated != null)
        {
            OnCoinUpdated(_CoinBalance, 0f);
        }
    }

    /// <summary>
    /// Both values go into the user XML only, with no PlayerPrefs involved, and are committed when
    /// DoSaveXML is set.
    /// </summary>
    public static void UpdateActiveDaysPrefs(string date, int day, bool DoSaveXML = true)
    {
        instance.xdoc_userData.Root.Element("LastPlayedDate").Attribute("value").SetValue(date);
        instance.xdoc_userData.Root.Element("ActivePlayingDay").Attribute("value").SetValue(day.ToString());

        if (DoSaveXML)
        {
            instance.CommitUserDataXML();
        }

    }

    public static void SetSpentAmount()
    {
    }
    /// <summary>
    /// Replaces the stored total with amount rather than adding to it, both in PlayerPrefs
    /// "TotalSpentAmount" and in the XML node. The XML text comes from float.ToString, which
    /// follows the current culture.
    /// </summary>
    public static void UpdateSpentAmount(float amount, bool DoSaveXML = true)
    {
        PlayerPrefs.SetFloat("TotalSpentAmount", amount);
        instance.xdoc_userData.Root.Element("TotalSpentAmount").Attribute("value").SetValue(amount.ToString());

        if (DoSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    /// <summary>
    /// Stores the time under the Episode_n_StartTime key of the episode that holds
    /// lastunlockedlevel. It also goes into the single EpisodeStartTime node, which keeps only the
    /// latest value.
    /// </summary>
    public static void UpdateEpisodeTime(string time, int lastunlockedlevel, bool DoSaveXML = true)
    {
        PlayerPrefs.SetString("Episode_" + instance.GetEpisodeNumberFromLevelNumber(lastunlockedlevel) + "_StartTime", time);
        instance.xdoc_userData.Root.Element("EpisodeStartTime").Attribute("value").SetValue(time);

        if (DoSaveXML)
        {
            instance.CommitUserDataXML();
        }
    }

    public void SetLevelLikeStatus(int levelNumber, int levelLikeStatus)
    {
        LevelData data = GetLevelData(levelNumber);
        UpdateLevelData(data);
    }

    /// <summary>
    /// With Constants.withCreator this always answers true. Otherwise, reachability over a local
    /// network or carrier data counts, which shows that a network is reachable, not that a server
    /// answers.
    /// </summary>
    public bool isInternetAvailable()
    {
        if (Constants.withCreator)
        {
            return true;
        }
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Hands out each reward of a bought coin pack in list order; reward types not listed below are
    /// ignored.
    /// </summary>
    public static void ProcessCoinReward(CoinData skuData)
    {
        List<PurchaseRewards> rewardsList = skuData.purchaserewardsdata;
        foreach (var item in rewardsList)
        {
            string typeOFReward = item.rewardtype;
            int rewardValue = item.rewardvalue;
            switch (typeOFReward)
            {
                // Gold is added as Purchased coins, without a server sync of its own because
                // shouldUpdateAWS is false.
                case "gold":
                    AddCoins(rewardValue, false);
                    break;
                // Each power grant adds rewardValue to the current count through
                // SetPowerCount(..., false), which also lowers that power's usage counter by one.
                // Ids missing from the power list are skipped there.
                case "power-1":
                    instance.SetPowerCount(1, instance.GetPowerCount(1) + rewardValue, false);
                    break;
                case "power-2":
                    instance.SetPowerCount(2, instance.GetPowerCount(2) + rewardValue, false);
                    break;
                case "power-3":
                    instance.SetPowerCount(3, instance.GetPowerCount(3) + rewardValue, false);
                    break;
                case "power-4":
                    instance.SetPowerCount(4, instance.GetPowerCount(4) + rewardValue, false);
                    break;
                case "power-5":
                    instance.SetPowerCount(5, instance.GetPowerCount(5) + rewardValue, false);
                    break;
                case "power-6":
                    instance.SetPowerCount(6, instance.GetPowerCount(6) + rewardValue, false);
                    break;
                case "power-7":
                    instance.SetPowerCount(7, instance.GetPowerCount(7) + rewardValue, false);
                    break;
                case "power-8":
                    instance.SetPowerCount(8, instance.GetPowerCount(8) + rewardValue, false);
                    break;
                case "power-9":
                    instance.SetPowerCount(9, instance.GetPowerCount(9) + rewardValue, false);
                    break;
                case "power-10":
                    instance.SetPowerCount(10, instance.GetPowerCount(10) + rewardValue, false);
                    break;
                case "power-11":
                    instance.SetPowerCount(11, instance.GetPowerCount(11) + rewardValue, false);
                    break;
                case "power-12":
                    instance.SetPowerCount(12, instance.GetPowerCount(12) + rewardValue, false);
                    break;
                case "power-20": // For Infinite Lives
                    // The reward value is in hours, and the timer takes seconds: a value of 2
                    // starts 7200 seconds of infinite lives.
                    LifeController.Instance.StartInfiniteTimer(item.rewardvalue * 3600);
                    break;
            }
        }
    }

    /// <summary>
    /// Raises RemoveAdsSuccess(true), but only when something is subscribed to it.
    /// </summary>
    public void InvokeRemoveAdsInapp()
    {
        if (RemoveAdsSuccess != null)
        {
            RemoveAdsSuccess(true);
        }
    }
}
