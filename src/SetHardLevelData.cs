/*
 * Maintains the hard level numbers the game uses. Start seeds UserProfile's HardLevelDataFromList
 * from the episodehardlevelinfo asset when that list is empty, and reloads HardThemeLevelList from
 * PlayerPrefs. AddThemeHardLevelData appends a slot's MediumPlus and Hard levels and saves them.
 * GetHardLevelData picks hard levels for one episode from its difficulty data when none are
 * recorded in that episode's range, then saves the sorted result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SetHardLevelData : MonoBehaviour {
    /// <summary>
    /// Static access point; Awake sets it only for the first instance, and later instances leave it
    /// unchanged.
    /// </summary>
    public static SetHardLevelData instance;
    public EpidoseHardLevel episodehardlevelinfo;
    /// <summary>
    /// Theme hard levels, filled from PlayerPrefs in Start and extended by AddThemeHardLevelData;
    /// duplicates are not filtered.
    /// </summary>
    public List<int> HardThemeLevelList;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
            return;
        }
    }

    void Start () {
        // Seeding runs only outside creator mode, with a profile present and no hard levels yet.
        // Each hardLevel string is a comma-separated list parsed with int.Parse, so a non-numeric
        // item throws.
        if (!Constants.withCreator && UserProfile.instance!=null && UserProfile.instance.HardLevelDataFromList.Count < 1)
        {
            foreach (EpidoseHardLevelData item in episodehardlevelinfo.episodeHardLevelData) {
                List<int> hardLevelDataList = item.hardLevel.Split(',').Select(int.Parse).ToArray().ToList();

                for (int index = 0; index < hardLevelDataList.Count; index++)
                {
                    UserProfile.instance.HardLevelDataFromList.Add(hardLevelDataList[index]);
                }
            }
        }

        // The stored string is written by AddThemeHardLevelData with a leading comma, such as
        // ",12,15"; zero results are dropped after parsing.
        if (PlayerPrefs.GetString("ThemeHardLevelData") != "0")
        {
            string themeHardLevelData = PlayerPrefs.GetString("ThemeHardLevelData");
            List<int> hardLevelData = themeHardLevelData.Split(',').Select(s => s.TryParseInt(0)).ToArray().ToList();
            hardLevelData = hardLevelData.FindAll(o => o != 0);
            foreach (var item in hardLevelData)
            {
                HardThemeLevelList.Add(item);
            }
        }
	}

    public void AddThemeHardLevelData(LevelSlotsDetails currentSlotDetails1)
    {
        // Each pack's Levels is a comma-separated list; only MediumPlus and Hard packs contribute.
        string hardLevesStr = string.Empty;
        foreach (LevelDifficultiesData packData in currentSlotDetails1.lstLevelDifficulties)
        {
            List<int> packElements = packData.Levels.Split(',').Select(s => s.TryParseInt(0)).ToArray().ToList();
            packElements = packElements.FindAll(o => o != 0);
            foreach (var item in packElements)
            {
                if (packData.levelDifficulty == LevelDifficulty.MediumPlus || packData.levelDifficulty == LevelDifficulty.Hard)
                {
                    HardThemeLevelList.Add(item);
                    hardLevesStr = hardLevesStr + "," + item;
                }
            }
        }
        // The pref is overwritten with this call's levels only, while HardThemeLevelList keeps
        // what was already in memory.
        PlayerPrefs.SetString("ThemeHardLevelData", hardLevesStr);
    }

    void GetHardLevelData(int Current_EpidoseNo) {
        bool isValueChanged = false;
        // Episode n covers levels (n-1)*T+1 to n*T, with T = UserProfile.EpisodeTotalLevels; with
        // T = 20, episode 3 covers 41 to 60.
        int StartLevel = ((Current_EpidoseNo - 1) * UserProfile.EpisodeTotalLevels) + 1;
        int EndLevel = (Current_EpidoseNo * UserProfile.EpisodeTotalLevels);

        List<int> hardLevelDatalist1 = UserProfile.instance.HardLevelDataFromList.FindAll(f => f >= StartLevel && f <= EndLevel);
        // Hard levels are generated only when none already fall in the episode's range.
        if (hardLevelDatalist1.Count < 1)
        {
            List<LevelDifficultiesData> easyLevelDataList = LevelDifficultiesGetter.instance.GetEpisodeDifficulty(Current_EpidoseNo);
            // Sorting by int.Parse(Levels) requires each entry here to hold a single level number.
            easyLevelDataList = easyLevelDataList.OrderBy(d => int.Parse(d.Levels)).ToList();
            // Spacing is measured from the last recorded hard level. It falls back to 40 when
            // there is none or when that level lies beyond the episode's first level.
            int previousHardLevel = 40;
            if (UserProfile.instance.HardLevelDataFromList.Count > 0)
                previousHardLevel = UserProfile.instance.HardLevelDataFromList[UserProfile.instance.HardLevelDataFromList.Count - 1];
            if (previousHardLevel > StartLevel)
                previousHardLevel = 40;

            // Spacing limit for the look-ahead: 10 for episodes 1 and 2, 7 after that.
            int difference = 7;
            if (Current_EpidoseNo < 3)
                difference = 10;
            if (easyLevelDataList.Count > 0)
            {
                for (int i = 0; i < easyLevelDataList.Count; i++)
                {
                    // In episode 1 every Hard entry is taken as is.
                    if (Current_EpidoseNo == 1)
                    {
                        if (easyLevelDataList[i].levelDifficulty == LevelDifficulty.Hard)
                        {
                            previousHardLevel = int.Parse(easyLevelDataList[i].Levels);
                            isValueChanged = true;
                            UserProfile.instance.HardLevelDataFromList.Add(int.Parse(easyLevelDataList[i].Levels));
                        }
                    }
                    else
                    {
                        // Only entries more than 3 levels past the previous hard level qualify. If
                        // such an entry is closer than the limit and not Hard, the next one or two
                        // entries are checked for a Hard level also within the limit, and that
                        // level is taken instead; otherwise the entry itself is taken. For
                        // example, in episode 3 with previous 40 and entries 44 Easy, 46 Hard, 52
                        // Easy: 44 defers to 46, and 52 is taken, giving 46 and 52.
                        int diff = int.Parse(easyLevelDataList[i].Levels) - previousHardLevel;
                        if (diff > 3)
                        {
                            bool isHardLevelSet = false;

                            if (diff < difference && easyLevelDataList[i].levelDifficulty != LevelDifficulty.Hard && easyLevelDataList.Count > (i + 1))
                            {
                                int diff1 = int.Parse(easyLevelDataList[i + 1].Levels) - previousHardLevel;
                                if (diff1 < difference)
                                {

                                    if (easyLevelDataList[i + 1].levelDifficulty == LevelDifficulty.Hard)
                                    {

                                        isHardLevelSet = true;
                                        previousHardLevel = int.Parse(easyLevelDataList[i + 1].Levels);
                                        isValueChanged = true;
                                        UserProfile.instance.HardLevelDataFromList.Add(int.Parse(easyLevelDataList[i + 1].Levels));
                                    }
                                    else if (easyLevelDataList.Count > (i + 2))
                                    {
                                        diff1 = int.Parse(easyLevelDataList[i + 2].Levels) - previousHardLevel;
                                        if (diff1 < difference && easyLevelDataList[i + 2].levelDifficulty == LevelDifficulty.Hard)
                                        {
                                            isHardLevelSet = true;
                                            previousHardLevel = int.Parse(easyLevelDataList[i + 2].Levels);
                                            isValueChanged = true;
                                            UserProfile.instance.HardLevelDataFromList.Add(int.Parse(easyLevelDataList[i + 2].Levels));
                                        }
                                    }
                                }
                            }

                            if (!isHardLevelSet)
                            {
                                previousHardLevel = int.Parse(easyLevelDataList[i].Levels);
                                isValueChanged = true;
                                UserProfile.instance.HardLevelDataFromList.Add(int.Parse(easyLevelDataList[i].Levels));
                            }
                        }
                    }
                }
            }
        }
        // The list is sorted on every call. It is saved as a semicolon-separated string such as
        // "46;52" only when something was added.
        UserProfile.instance.HardLevelDataFromList = UserProfile.instance.HardLevelDataFromList.OrderBy(f=> f).ToList();
        if (isValueChanged)
        {
            string str = string.Join(";", UserProfile.instance.HardLevelDataFromList.Select(x => x.ToString()).ToArray());
            PlayerPrefs.SetString("GetHardLevelList", str);
        }
    }

    public void GetEpisodeDetails() { 
    }
}
