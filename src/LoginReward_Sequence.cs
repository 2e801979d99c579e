/*
 * Asset holding daily reward sequences: each RewardSequence has an ID and a list of per-day
 * entries, and each entry pairs a day number with RewardDetails amounts.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Dailyrewards_sequenceDetails", menuName = "GPScriptables/Dailyrewards_sequenceDetails")]
public class Dailyrewards_sequenceDetails : ScriptableObject
{
    public List<RewardSequence> dailyRewardData = new List<RewardSequence>();
}

[System.Serializable]
public class Dailyrewards_sequence
{
    public int day;
    public List<RewardDetails> rewards = new List<RewardDetails>();

    public Dailyrewards_sequence(int _day, List<RewardDetails> _rewards)
    {
        day = _day;
        // Keeps the caller's list reference instead of copying it.
        rewards = _rewards;
    }
}

[System.Serializable]
public class RewardSequence
{
    public int sequenceId;
    public List<Dailyrewards_sequence> DayRewardDetails = new List<Dailyrewards_sequence>();
}
