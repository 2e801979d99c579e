/*
 * Asset holding daily reward entries, each pairing a day number with a list of
 * DailyRewardTypeDetails, a serializable class with no fields.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "DailyRewardsScriptable", menuName = "GPScriptables/DailyRewardsScriptable", order = 4)]
public class DailyRewardsScriptable : ScriptableObject
{
    public List<DailyRewardsList> dailyRewardData = new List<DailyRewardsList>();
}

[System.Serializable]
public class DailyRewardsList
{
    public int Day;
    public List<DailyRewardTypeDetails> rewardDetails = new List<DailyRewardTypeDetails>();

    public DailyRewardsList(int _day, List<DailyRewardTypeDetails> _rewardDetails)
    {
        Day = _day;
        // Keeps the caller's list reference; a null argument leaves the field null.
        rewardDetails = _rewardDetails;
    }
}

[System.Serializable]
public class DailyRewardTypeDetails
{

}
