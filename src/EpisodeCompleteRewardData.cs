/*
 * Serializable reward tables keyed by episode, stored in an asset made from the Unity Create menu.
 * An EpisodeCompleteReward asset lists episode entries; each entry lists tiers with an hour count
 * and a treasureType, and each tier lists RewardDetails that pair a GameRewardType ID with an
 * integer amount. The parameterless constructors give Unity's serializer something to build; the
 * others set every field from their arguments.
 */
using System.Collections.Generic;
using UnityEngine;
using LannoLin.Controllers;

[CreateAssetMenu(fileName = "EpisodeCompleteReward", menuName = "GPScriptables/EpisodeCompleteRewards", order = 3)]
public class EpisodeCompleteReward : ScriptableObject
{
    public List<EpisodeCompleteRewardData> RewardData = new List<EpisodeCompleteRewardData>();
}

[System.Serializable]
public class EpisodeCompleteRewardData
{
    public int episodeID;
    public List<RewardTimerDetails> rewardDetails = new List<RewardTimerDetails>();

    public EpisodeCompleteRewardData(int EpisodeID, List<RewardTimerDetails> RewardDetails)
    {
        episodeID = EpisodeID;
        // Keeps the caller's list reference rather than a copy, and a null argument replaces the
        // default empty list with null.
        rewardDetails = RewardDetails;
    }
    public EpisodeCompleteRewardData(){}
}

[System.Serializable]
public class RewardTimerDetails
{
    public int hours;
    public treasureType rewardType;
    public List<RewardDetails> rewardData = new List<RewardDetails>();

    public RewardTimerDetails(int _hours, treasureType _rewardtype, List<RewardDetails> _rewardData)
    {
        hours = _hours;
        rewardType = _rewardtype;
        rewardData = _rewardData;
    }

    public RewardTimerDetails(){}
}

[System.Serializable]
public class RewardDetails
{
    public GameRewardType Id;
    public int Value;

    public RewardDetails()
    {

    }

    public RewardDetails(GameRewardType _Id, int _Value)
    {
        Id = _Id;
        Value = _Value;
    }
}

[System.Serializable]
public class CrownRewardDetails
{
    /// <summary>
    /// Same shape as RewardDetails but with an ID only and no amount.
    /// </summary>
    public GameRewardType Id;
    public CrownRewardDetails()
    {

    }

    public CrownRewardDetails(GameRewardType _Id)
    {
        Id = _Id;
    }
}
