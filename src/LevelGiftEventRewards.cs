/*
 * Serializable record of one gift, holding its target level, box type and reward list as built by
 * LevelGiftEventController.
 */
using System.Collections.Generic;
using System;
using LannoLin;

[System.Serializable]
public class LevelGiftEventRewards
{
    public int Level;
    public LevelGiftEventController.GiftboxType GiftType;
    public List<RewardDetails> Rewards = new List<RewardDetails>();

    public LevelGiftEventRewards(int _level, LevelGiftEventController.GiftboxType _type, List<RewardDetails> _rewards)
    {
        Level = _level;
        GiftType = _type;
        Rewards = _rewards;
    }
}
