/*
 * Decides whether a level should be swapped for an alternate version, using the level's type and
 * how often it has been retried against a tiered threshold read from PlayerPrefs.
 */
using UnityEngine;

public class LevelRetryController : Singleton<LevelRetryController>
{
    public void SetLevelRetryCount()
    {
    }

    /// <summary>
    /// Returns true for any level whose type contains "Special", or when TotalLevelRetry has
    /// reached the tier threshold; missing level data or a threshold of 0 or less returns false.
    /// Example: level 25 falls in the up-to-30 tier with a default of 3, so 3 retries return true
    /// and 2 return false.
    /// </summary>
    public bool LoadAlternateLevel(int levelNo)
    {
        LevelData mLevelData = UserProfile.instance.GetLevelData(levelNo, string.Empty);

        if(mLevelData!=null)
        {
            if(mLevelData.LevelType.Contains("Special"))
            {
                return true;
            }
            else
            {
                int preDefinedRetryVal = GetPreDefinedLevelRetry(levelNo);
                if(preDefinedRetryVal>0)
                {
                    if(mLevelData.TotalLevelRetry >=preDefinedRetryVal)
                    {
                        return true;
                    }
                }
            }
    
        }
        return false;
    }

    /// <summary>
    /// Tiers are checked in ascending order, so each level uses the first bound it does not exceed,
    /// and each value can be overridden through its PlayerPrefs key. Zero or negative level numbers
    /// land in the first tier, and every level above 180, including those above 200, uses the
    /// Level_Retry_Upto_200 value (15 by default).
    /// </summary>
    int GetPreDefinedLevelRetry(int levelNo)
    {
        int retryCount = 0;
        if (levelNo <= 20)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_20", 2);
        }
        else if (levelNo <= 30)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_30", 3);
        }
        else if (levelNo <= 40)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_40", 4);
        }
        else if (levelNo <= 60)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_60", 5);
        }
        else if (levelNo <= 80)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_80", 5);
        }
        else if (levelNo <= 100)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_100", 7);
        }
        else if (levelNo <= 120)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_120", 7);
        }
        else if (levelNo <= 140)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_140", 10);
        }
        else if (levelNo <= 160)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_160", 10);
        }
        else if (levelNo <= 180)
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_180", 13);
        }
        else
        {
            retryCount = PlayerPrefs.GetInt("Level_Retry_Upto_200", 15);
        }

        return retryCount;
    }
}
