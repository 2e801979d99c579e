/*
 * Chooses which configured level slot a Level_5 or Level_10 tournament uses and, for some choices,
 * a shuffled order of level numbers. Slot groups come from a TournamentLevelsManager asset; each
 * group covers a band of player progress and lists slot details per tournament type.
 * GetNewLevelSlotId matches the player's last unlocked level to a group, rotates through that
 * group's slots using records in PlayerPrefs, hands the chosen details to SetHardLevelData and
 * returns a "seq_slot" string. The remaining methods report which level tournament is active and
 * what its rewards are.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

[CreateAssetMenuAttribute(menuName = "GPScriptables/TournamentLevelsManager", fileName = "TournamentLevelsManager", order = 2)]

public class TournamentLevelsManager : ScriptableObject
{
    [HeaderAttribute("All Level Slots")]
    [SerializeField]
    public List<TournamentLevelSlots> lstAllSlots = new List<TournamentLevelSlots>();
}
/// <summary>
/// One progress band: a player whose last unlocked level lies between userProgress_Min and
/// userProgress_Max, inclusive, gets slots from this group, which seqId identifies.
/// </summary>
[Serializable]
public class TournamentLevelSlots
{
    public int seqId;
    public int userProgress_Min;
    public int userProgress_Max;
    public List<LevelSlotsDetails> lstSlotDetails = new List<LevelSlotsDetails>();


    public TournamentLevelSlots()
    {
    }

    public TournamentLevelSlots(int _seqId, string _slotName, int _userProgress_Min, int _userProgress_Max, List<LevelSlotsDetails> _lstSlotDetails)
    {
        seqId = _seqId;
        userProgress_Min = _userProgress_Min;
        userProgress_Max = _userProgress_Max;
        lstSlotDetails = _lstSlotDetails;
    }
}
[Serializable]
public class LevelSlotsDetails
{
    /// <summary>
    /// slotId is joined with the group's seqId to form the "seq_slot" strings stored in
    /// PlayerPrefs, and it is matched back against them when a slot is reused.
    /// </summary>
    public int slotId;
    public string slotName;
    public TournamentTypes tournamentType;
    public int totalLevels;
    /// <summary>
    /// Each entry's Levels is a comma-separated list of level numbers that share one difficulty; it
    /// is read when a shuffled level order is built.
    /// </summary>
    public List<LevelDifficultiesData> lstLevelDifficulties = new List<LevelDifficultiesData>();
    public List<LoadingTipDetails> lstLoadingHintDetails = new List<LoadingTipDetails>();


    public LevelSlotsDetails()
    {
    }

    public LevelSlotsDetails(int _slotId, string _slotName, TournamentTypes _tournamentType, int _totalLevels, List<LevelDifficultiesData> _lstLevelDifficulties, List<LoadingTipDetails> _lstLoadingHintDetails)
    {
        slotId = _slotId;
        slotName = _slotName;
        tournamentType = _tournamentType;
        totalLevels = _totalLevels;
        lstLevelDifficulties = _lstLevelDifficulties;
        lstLoadingHintDetails = _lstLoadingHintDetails;
    }
}
[Serializable]
public class LoadingTipDetails
{
    public string Levels;
    public int TipId;

    public LoadingTipDetails()
    {
    }

    public LoadingTipDetails(string _Levels, int _Tipid)
    {
        Levels = _Levels;
        TipId = _Tipid;


    }
}

public class TournamentManager : Singleton<TournamentManager> {

    public List<TournamentTypes> CurrentActiveTournaments = new List<TournamentTypes>();
    public TournamentLevelsManager TournamentLevelSlotDetails;
    public string RunningTournamentName = string.Empty;


    public bool IsTournamentLevelRunning, IsRepeatTournamentModeRunnig;
    /// <summary>
    /// Maps a 1-based position in the tournament to the level number shuffled into it. It is
    /// cleared at the start of each level tournament pick and filled only on the path that builds a
    /// shuffled order.
    /// </summary>
    public Dictionary<int, int> RandomlevelDetails = new Dictionary<int, int>();


    public string GetNewLevelSlotId(TournamentTypes currentType)
    {
        if (TournamentLevelSlotDetails == null) TournamentLevelSlotDetails = Resources.Load<TournamentLevelsManager>("TournamentLevelsManager");
        if (TournamentLevelSlotDetails != null)
        {
            // The group with the highest seqId has its upper bound raised to the total level
            // count, so a player beyond every configured band still matches it. Max throws on an
            // empty slot list, and this change edits the loaded asset in memory.
            int maxSeqId = TournamentLevelSlotDetails.lstAllSlots.Max(o => o.seqId);
            TournamentLevelSlotDetails.lstAllSlots.Find(o => o.seqId == maxSeqId).userProgress_Max = UserProfile.TotalLevels;
        }
        // Returned unchanged for any tournament type other than Level_5 and Level_10.
        string slotId = "1_1";
        if (currentType == TournamentTypes.Level_5 || currentType == TournamentTypes.Level_10)
        {
            RandomlevelDetails.Clear();
            // Bands are tested in list order, so when they overlap the first listed band wins. If
            // no band matches, the group with the highest seqId is used.
            TournamentLevelSlots MatchedSlots = TournamentLevelSlotDetails.lstAllSlots.Find(o => UserProfile.LastUnlokedLevel >= o.userProgress_Min && UserProfile.LastUnlokedLevel <= o.userProgress_Max);
            if (MatchedSlots == null)
            {
                int seq = TournamentLevelSlotDetails.lstAllSlots.Max(o => o.seqId);
                MatchedSlots = TournamentLevelSlotDetails.lstAllSlots.Find(o => o.seqId == seq);
            }
            if (MatchedSlots != null)
            {
                string lasrPlayedKey = currentType.ToString();
                int lastPlayedSeqNo = 0;
                // A saved "lastplayed_<type>" value such as "2_3" means group 2, slot 3. Once a
                // nonzero group is saved, every later call takes this branch, and this method
                // never removes the key, so it keeps returning the same slot.
                if (PlayerPrefs.HasKey("lastplayed_" + lasrPlayedKey))
                    lastPlayedSeqNo = PlayerPrefs.GetString("lastplayed_" + lasrPlayedKey, "1_1").Split('_')[0].TryParseInt(0);

                if (lastPlayedSeqNo != 0)
                {
                    slotId = PlayerPrefs.GetString("lastplayed_" + lasrPlayedKey, "1_1");
                    LevelSlotsDetails data = null;
                    int PartId = PlayerPrefs.GetString("lastplayed_" + lasrPlayedKey, "1_1").Split('_')[1].TryParseInt(0);
                    if (PartId != 0)
                    {
                        // Falls back to the matched group when the saved group no longer exists.
                        // The detail passed on is null when no slot with that id and type is
                        // found.
                        TournamentLevelSlots savedSlots = TournamentLevelSlotDetails.lstAllSlots.Find(o => o.seqId == lastPlayedSeqNo) ?? MatchedSlots;
                        data = savedSlots.lstSlotDetails.Find(o => o.slotId == PartId && o.tournamentType == currentType);
                        SetHardLevelData.instance.AddThemeHardLevelData(data);
                    }

                }
                else
                {
                    List<LevelSlotsDetails> tempLevelDetails = MatchedSlots.lstSlotDetails.FindAll(o => o.tournamentType == currentType);
                    bool isRandom = true;

                    // The "Slot_<type>_<seq>" key holds colon-separated "seq_slot" entries for
                    // slots already handed out in this group, and the first-time key is set on the
                    // very first pick. Rotation needs both keys; otherwise the first-time or
                    // fallback path below runs.
                    if (PlayerPrefs.HasKey("Slot_" + lasrPlayedKey + "_" + MatchedSlots.seqId) && PlayerPrefs.HasKey("firstTimeUser_" + lasrPlayedKey))
                    {
                        // Example: "2_1:2_3" parses to used slot ids [1, 3].
                        List<int> usedSlots = PlayerPrefs.GetString("Slot_" + lasrPlayedKey + "_" + MatchedSlots.seqId, string.Empty).Split(':').ToList().Select(o => o.Split('_')[1].TryParseInt(-1)).ToList();

                        // While unused slots remain, the first unused one in configured order is
                        // taken and appended to the record, with no level shuffle. If none is
                        // found, isRandom stays true and the first slot is used below.
                        if (tempLevelDetails.Count > 1 && usedSlots.Count < tempLevelDetails.Count)
                        {
                            List<LevelSlotsDetails> temp = tempLevelDetails.FindAll(o => !usedSlots.Contains(o.slotId)).ToList();
                            if (temp.Count > 0)
                            {
                                isRandom = false;
                                slotId = MatchedSlots.seqId + "_" + temp[0].slotId.ToString();
                                string lastplayed = PlayerPrefs.GetString("Slot_" + lasrPlayedKey + "_" + MatchedSlots.seqId, string.Empty);
                                lastplayed = lastplayed + ":" + slotId;
                                PlayerPrefs.SetString("Slot_" + lasrPlayedKey + "_" + MatchedSlots.seqId, lastplayed);

                            }
                        }
                        else
                        {
                            // Reached once every slot has been used or the group has only one
                            // slot. A separate "usedSlots_<type>_<seq>" record rotates through the
                            // slots again in the same way and restarts from the first slot after
                            // all have been used. This path also builds a shuffled level order.
                            LevelSlotsDetails temp = null;
                            if (!PlayerPrefs.HasKey("usedSlots_" + lasrPlayedKey + "_" + MatchedSlots.seqId))
                            {
                                slotId = MatchedSlots.seqId + "_" + tempLevelDetails[0].slotId;
                                PlayerPrefs.SetString("usedSlots_" + lasrPlayedKey + "_" + MatchedSlots.seqId, slotId);
                                temp = tempLevelDetails[0];
                            }
                            else
                            {
                                List<int> usedRandomSlots = PlayerPrefs.GetString("usedSlots_" + lasrPlayedKey + "_" + MatchedSlots.seqId, string.Empty).Split(':').ToList().Select(o => o.Split('_')[1].TryParseInt(-1)).ToList();
                                List<LevelSlotsDetails> list = tempLevelDetails.FindAll(o => !usedRandomSlots.Contains(o.slotId)).ToList();

                                if (list.Count > 0)
                                {
                                    temp = list[0];
                                    string usedSlotKey = PlayerPrefs.GetString("usedSlots_" + lasrPlayedKey + "_" + MatchedSlots.seqId, string.Empty);
                                    usedSlotKey = usedSlotKey + ":" + MatchedSlots.seqId + "_" + temp.slotId;
                                    PlayerPrefs.SetString("usedSlots_" + lasrPlayedKey + "_" + MatchedSlots.seqId, usedSlotKey);
                                }
                                else
                                {
                                    slotId = MatchedSlots.seqId + "_" + tempLevelDetails[0].slotId;
                                    PlayerPrefs.SetString("usedSlots_" + lasrPlayedKey + "_" + MatchedSlots.seqId, slotId);
                                    temp = tempLevelDetails[0];
                                }
                            }
                            isRandom = false;
                            slotId = MatchedSlots.seqId + "_" + temp.slotId.ToString();
                            List<int> levelsData = new List<int>();
                            // Level numbers 1 to 5, or 1 to 10, are shuffled to give the play
                            // order.
                            for (int i = 1; i <= (currentType == TournamentTypes.Level_5 ? 5 : 10); i++)
                            {
                                levelsData.Add(i);
                            }
                            //Shuffling seed numbers
                            levelsData = ShuffleGenericList(levelsData);
                            List<int> TempKeyData = new List<int>();
                            Dictionary<int, LevelDifficulty> difficultiesdata = new Dictionary<int, LevelDifficulty>();
                            // Builds a map from level number to difficulty out of the slot's
                            // lists. Entries that are not numbers, or are 0, are dropped, and when
                            // a level appears in several lists the first one read keeps its
                            // difficulty.
                            foreach (LevelDifficultiesData difficultyData in temp.lstLevelDifficulties)
                            {
                                List<int> difficultyLevels = difficultyData.Levels.Split(',').Select(s => s.TryParseInt(0)).ToArray().ToList();
                                difficultyLevels=difficultyLevels.FindAll(o => o != 0).ToList();
                                foreach (int i in difficultyLevels)
                                {

                                    if (!difficultiesdata.ContainsKey(i))
                                    {
                                        TempKeyData.Add(i);
                                        difficultiesdata.Add(i, difficultyData.levelDifficulty);
                                    }


                                }



                            }
                            // Any level from 1 to 5 (or 1 to 10) that the slot's lists do not name
                            // is treated as Medium. Example: for Level_5 with lists naming 1, 2
                            // and 4, levels 3 and 5 become Medium.
                            if (currentType == TournamentTypes.Level_5)
                            {
                                List<int> TempLevels = new List<int>() { 1, 2, 3, 4, 5 };
                                TempKeyData.ForEach(o =>
                                {
                                    if(TempLevels.Contains(o))
                                    {
                                        TempLevels.Remove(o);
                                    }
                                });
                                if(TempLevels.Count>0)
                                {
                                    TempLevels.ForEach(o =>
                                    {
                                        if (!difficultiesdata.ContainsKey(o))
                                        {
                                            difficultiesdata.Add(o, LevelDifficulty.Medium);
                                        }
                                    });
                                }

                            }
                            else
                            {

                                List<int> TempLevels = new List<int>() { 1, 2, 3, 4,5,6,7,8,9,10 };
                                TempKeyData.ForEach(o =>
                                {
                                    if (TempLevels.Contains(o))
                                    {
                                        TempLevels.Remove(o);
                                    }
                                });
                                if (TempLevels.Count > 0)
                                {
                                    TempLevels.ForEach(o =>
                                    {
                                        if (!difficultiesdata.ContainsKey(o))
                                        {
                                            difficultiesdata.Add(o, LevelDifficulty.Medium);
                                        }
                                    });
                                }
                            }

                            // If the level shuffled into first place is not EasyMedium, it is
                            // swapped with a randomly picked EasyMedium level, so the order opens
                            // on an EasyMedium level whenever the slot defines one. Example: order
                            // [4,2,1,5,3] with EasyMedium levels {2} becomes [2,4,1,5,3].
                            if (difficultiesdata.ContainsKey(levelsData[0]))
                            {
                                LevelDifficulty difficulties = difficultiesdata[levelsData[0]];
                                if (difficulties != LevelDifficulty.EasyMedium)
                                {

                                    List<int> easyMediumLevels = difficultiesdata.Where(o => o.Value == LevelDifficulty.EasyMedium).Select(k => k.Key).ToList();
                                    if (easyMediumLevels.Count > 0)
                                    {
                                        int dataIndex = UnityEngine.Random.Range(0, easyMediumLevels.Count);
                                        int levelNo = easyMediumLevels[dataIndex];
                                        
                                        int index = levelsData.FindIndex(o => o == levelNo);
                                        int itemToMove = levelsData[0];
                                        levelsData[0] = levelNo;
                                        levelsData[index] = itemToMove;

                                    }
                                }
                            }

                            string RandomLevelString = string.Empty;
                            for (int i = 0; i < levelsData.Count; i++)
                            {

                                // Positions are 1-based; for the order [2,4,1,5,3] the saved
                                // string is "1_2 : 2_4 : 3_1 : 4_5 : 5_3".
                                RandomlevelDetails.Add(i + 1, levelsData[i]);
                                
                                if (i == levelsData.Count - 1)
                                    RandomLevelString = RandomLevelString + (i + 1).ToString() + "_" + levelsData[i];
                                else
                                    RandomLevelString = RandomLevelString + (i + 1).ToString() + "_" + levelsData[i] + " : ";

                            }

                            PlayerPrefs.SetString("levelTournament_randomlevels", RandomLevelString);

                        }
                    }
                    else if (!PlayerPrefs.HasKey("firstTimeUser_" + lasrPlayedKey))
                    {
                        PlayerPrefs.SetInt("firstTimeUser_" + lasrPlayedKey, 1);
                        slotId = 1 + "_" + 1;
                        PlayerPrefs.SetString("Slot_" + lasrPlayedKey + "_" + 1, slotId + string.Empty);
                        isRandom = false;
                    }
                    // Reached when rotation found no unused slot or when the group's Slot record
                    // is missing after the first pick. The group's first slot for this type then
                    // starts a fresh record.
                    if (isRandom)
                    {
                        slotId = MatchedSlots.seqId + "_" + tempLevelDetails[0].slotId;
                        PlayerPrefs.SetString("Slot_" + lasrPlayedKey + "_" + MatchedSlots.seqId, slotId + string.Empty);

                    }
                    LevelSlotsDetails data = null;
                    // The slot part of the id selects the detail from this group's candidates,
                    // falling back to the first candidate when none has that slot id.
                    int chosenSlotId = slotId.Split('_')[1].TryParseInt(0);
                    data = tempLevelDetails.Find(o => o.slotId == chosenSlotId) ?? tempLevelDetails[0];
                    SetHardLevelData.instance.AddThemeHardLevelData(data);


                    // Saving the pick makes later calls take the reuse branch above.
                    PlayerPrefs.SetString("lastplayed_" + lasrPlayedKey, slotId);
                }




            }
        }




        return slotId;

    }

    bool isLevelTournamentRunning()
    {
        if (CurrentActiveTournaments.Contains(TournamentTypes.Level_5)
            || CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Level_5 takes precedence when both level tournaments are active.
    /// </summary>
    TournamentTypes GetCurrentLevelTournament()
    {
        if (CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            return TournamentTypes.Level_5;
        }
        if (CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
        {
            return TournamentTypes.Level_10;
        }
        return TournamentTypes.None;
    }

    public string GetCurrentRunningLevelTournamentName()
    {
        if (CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            return TournamentTypes.Level_5.ToString();
        }
        if (CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
        {
            return TournamentTypes.Level_10.ToString();
        }
        return string.Empty;
    }



    /// <summary>
    /// Only an active Level_5 or Level_10 tournament has rewards here, taken from
    /// LevelTournamentManager's current details; every other case returns a new empty list.
    /// </summary>
    public List<RewardDetails> GetTournamentRewards(TournamentTypes type)
    {
        if (CurrentActiveTournaments.Contains(type))
        {
            if (type == TournamentTypes.Level_5 || type == TournamentTypes.Level_10)
                return Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.rewards;

        }
        return new List<RewardDetails>();


    }

    /// <summary>
    /// Shuffles the list in place and returns the same instance. Walking n from the end down to 0,
    /// it swaps position n with a random position from n to the end. A new System.Random is created
    /// on each call.
    /// </summary>
    public List<T> ShuffleGenericList<T>(List<T> list)
    {
        System.Random randomNumber = new System.Random();
        int n = list.Count;
        T value;
        while (n >= 1)
        {
            n--;
            int k = randomNumber.Next(n, list.Count);
            value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
        return list;


    }
}
