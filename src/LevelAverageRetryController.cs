/*
 * Decides whether a level should load a harder variant, based on how many powers and rescues the
 * player used in recent levels. Thresholds live in PlayerPrefs with defaults of 4 levels, 4 powers
 * and 2 rescues, and the Update_ methods overwrite them. CheckForLevelDifficulty sums recent usage
 * and, when it is low and coins exceed 15, sets a pending flag and asks
 * CheckIfDifficultLevelExists for a Hard or MediumPlus level file; while the flag stays set, later
 * first attempts retry that lookup. A found variant clears the flag and moves the next check past
 * the current window.
 */
using LannoLin;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelAverageRetryController : Singleton<LevelAverageRetryController>
    {

    [SerializeField] public List<AverageLevelDataByObjective> lstObjectiveModes = new List<AverageLevelDataByObjective> ();

    public void Update_LevelsCount_Tocheck_Difficulty(int value)
    {
        PlayerPrefs.SetInt("Last_Number_Of_Levels_ToCheck_Difficulty", value);
    }

    int Get_LevelsCount_Tocheck_Difficulty()
    {
        return PlayerPrefs.GetInt("Last_Number_Of_Levels_ToCheck_Difficulty", 4);
    }

    public void Update_Min_Powers_Used_InLast_Few_Levels(int value)
    {
        PlayerPrefs.SetInt("Min_Powers_Used_InLast_Few_Levels", value);
    }

    int Get_Min_Powers_Used_InLast_Few_Levels()
    {
        return PlayerPrefs.GetInt("Min_Powers_Used_InLast_Few_Levels", 4);
    }

    public void Update_Min_Rescue_Used_InLast_Few_Levels(int value)
    {
        PlayerPrefs.SetInt("Min_Rescue_Used_InLast_Few_Levels", value);
    }

    int Get_Min_Rescue_Used_InLast_Few_Levels()
    {
        return PlayerPrefs.GetInt("Min_Rescue_Used_InLast_Few_Levels", 2);
    }

    private void Start()
    {
    }

    /// <summary>
    /// Returns NotDefined when the normal variant should be used.
    /// </summary>
    public LevelDifficulty CheckForLevelDifficulty(LevelData ld, LevelDifficulty currentLevelDifficulty)
    {
        // A pending upgrade is tried only on a first attempt, TotalLevelRetry 0; with retries the
        // else branch can re-evaluate usage instead.
        if (PlayerPrefs.GetInt("LoadHighererDifficultyLevel", 0) == 1 && ld.TotalLevelRetry == 0)
        {
            LevelDifficulty TemplevelDifficulty = CheckIfDifficultLevelExists(ld.LevelNo, currentLevelDifficulty);
            if (TemplevelDifficulty != LevelDifficulty.NotDefined)
            {
                return TemplevelDifficulty;
            }
        } 
        else if (ld.LevelNo > PlayerPrefs.GetInt("LastCheckedLevelForDifficulty", 44))
        {
            // Usage is evaluated only for levels above LastCheckedLevelForDifficulty, which
            // defaults to 44.
            int powerCounter = 0;
            int rescueCounter = 0;
            // The window is the N levels before this one: level 50 with N of 4 covers levels 46 to
            // 49.
            var tempLevelDetails = UserProfile.LevelDetails.FindAll(fd => (fd.LevelNo >= ld.LevelNo - Get_LevelsCount_Tocheck_Difficulty()) && (fd.LevelNo <= (ld.LevelNo - 1)));
            foreach (var tempLevel in tempLevelDetails)
            {
                if (tempLevel.TotalRescueCount > 0)
                    rescueCounter = rescueCounter + tempLevel.TotalRescueCount;
                // Each power field adds its second underscore-separated part, so a value of 3_2
                // adds 2; empty, 0 or underscore-free values add nothing.
                if (!string.IsNullOrEmpty(tempLevel.OnfireFireBall) && tempLevel.OnfireFireBall != "0" && tempLevel.OnfireFireBall.Contains("_"))
                    powerCounter = powerCounter + tempLevel.OnfireFireBall.Split('_')[1].TryParseInt();


                if (!string.IsNullOrEmpty(tempLevel.OnfireBomb) && tempLevel.OnfireBomb != "0" && tempLevel.OnfireBomb.Contains("_"))
                    powerCounter = powerCounter + tempLevel.OnfireBomb.Split('_')[1].TryParseInt();


                if (!string.IsNullOrEmpty(tempLevel.OnfireStripe) && tempLevel.OnfireStripe != "0" && tempLevel.OnfireStripe.Contains("_"))
                    powerCounter = powerCounter + tempLevel.OnfireStripe.Split('_')[1].TryParseInt();


                if (!string.IsNullOrEmpty(tempLevel.RainbowPower) && tempLevel.RainbowPower != "0" && tempLevel.RainbowPower.Contains("_"))
                    powerCounter = powerCounter + tempLevel.RainbowPower.Split('_')[1].TryParseInt();


                if (!string.IsNullOrEmpty(tempLevel.SwapPower) && tempLevel.SwapPower != "0" && tempLevel.SwapPower.Contains("_"))
                    powerCounter = powerCounter + tempLevel.SwapPower.Split('_')[1].TryParseInt();


                if (!string.IsNullOrEmpty(tempLevel.BigBombPower) && tempLevel.BigBombPower != "0" && tempLevel.BigBombPower.Contains("_"))
                    powerCounter = powerCounter + tempLevel.BigBombPower.Split('_')[1].TryParseInt();
            }

            // Low usage of either kind is enough, but the upgrade also needs a coin balance above
            // 15.
            if (powerCounter < Get_Min_Powers_Used_InLast_Few_Levels() || rescueCounter < Get_Min_Rescue_Used_InLast_Few_Levels())
            {
                if (UserProfile.CoinBalance > 15)
                {
                    // Set before the lookup, so a miss still leaves the upgrade pending for the
                    // level's next first attempt.
                    PlayerPrefs.SetInt("LoadHighererDifficultyLevel", 1);
                    LevelDifficulty TemplevelDifficulty = CheckIfDifficultLevelExists(ld.LevelNo, currentLevelDifficulty);
                    if (TemplevelDifficulty != LevelDifficulty.NotDefined)
                    {
                        return TemplevelDifficulty;
                    }
                }
            }
            
        }
        return LevelDifficulty.NotDefined;
    }
    private LevelDifficulty CheckIfDifficultLevelExists(int levelNo, LevelDifficulty currentLevelDifficulty)
    {
        // Reads the following level's difficulty and the previous level's data; no upgrade is
        // given when this level is already Hard or the next one is Hard or MediumPlus.
        LevelDifficulty NextLevelDifficluty = LevelDifficultiesGetter.instance.GetLevelDifficulty(levelNo+1);
        LevelData level = UserProfile.instance.GetLevelData(levelNo - 1);

        if (currentLevelDifficulty == LevelDifficulty.Hard || NextLevelDifficluty == LevelDifficulty.Hard || NextLevelDifficluty == LevelDifficulty.MediumPlus)
        {
            return LevelDifficulty.NotDefined;
        }

        // Hard needs the previous level's data with fewer than 5 retries and a _H level file under
        // Resources; failing that, a _MP file yields MediumPlus.
        if (level != null && level.TotalLevelRetry < 5 && UnityEngine.Resources.Load("Xmls/Levels/Level-" + levelNo + "_H") != null)
        {
            PlayerPrefs.SetInt("LoadHighererDifficultyLevel", 0);
            // Moves the next check to levelNo plus N, so upgrading level 50 with N of 4 skips
            // checks until level 55.
            PlayerPrefs.SetInt("LastCheckedLevelForDifficulty", levelNo + Get_LevelsCount_Tocheck_Difficulty());
            return LevelDifficulty.Hard;
        }

        if (UnityEngine.Resources.Load("Xmls/Levels/Level-" + levelNo + "_MP") != null)
        {
            PlayerPrefs.SetInt("LoadHighererDifficultyLevel", 0);
            PlayerPrefs.SetInt("LastCheckedLevelForDifficulty", levelNo + Get_LevelsCount_Tocheck_Difficulty());
            return LevelDifficulty.MediumPlus;
        }
        return LevelDifficulty.NotDefined;
    }
    public bool CheckForAlternateOnRetry(LevelData ld, LevelDifficulty difficulty)
    {
        return false;
    }

    private int GetLevelTotalRetry(LevelDifficulty difficulty, LevelData ld)
    {
        int total = 0;
        return total;
    }

    private int GetPercentageOfRetry(float percentage, int retryCount)
    {
        // Rounds up: 30 percent of 7 retries is 2.1, giving 3.
        int retry = Mathf.CeilToInt(retryCount * (percentage / 100));
        return retry;
    }
}

[Serializable]
public class AverageLevelDataByObjective
{
}
