/*
 * Maps level numbers to difficulties using an asset whose entries each hold a comma-separated list
 * of level numbers and one difficulty. GetLevelDifficulty scans the entries in order and returns
 * the difficulty of the first entry that lists the level, falling back to MediumPlus.
 * GetEpisodeDifficulty collects every MediumPlus or Hard level inside an episode's level range,
 * returning each as a single-level entry. Callers reach the first instance to wake through the
 * static instance field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelDifficulties", menuName = "GPScriptables/LevelDifficulties", order = 2)]
public class LevelDifficulties : ScriptableObject
{
    public List<LevelDifficultiesData> levelDifficultiesData;
}

[Serializable]
public class LevelDifficultiesData
{
    public string Levels;
    public LevelDifficulty levelDifficulty;

    /// <summary>
    /// GetEpisodeDifficulty uses this constructor to emit one entry per level, so Levels then holds
    /// a single number.
    /// </summary>
    public LevelDifficultiesData(string _levelNos, LevelDifficulty _levelDifficulty)
    {
        Levels = _levelNos;
        levelDifficulty = _levelDifficulty;
    }
}

public class LevelDifficultiesGetter : MonoBehaviour
{
    public LevelDifficulties levelDifficultiesInfo;

    public static LevelDifficultiesGetter instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Later instances return here and leave instance pointing at the first one. Their own
            // GameObjects stay alive.
            return;
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    public LevelDifficulty GetLevelDifficulty(int levelNo)
    {
        foreach (LevelDifficultiesData levelDifficultiesData in levelDifficultiesInfo.levelDifficultiesData)
        {
            // int.Parse throws FormatException on an empty or non-numeric item, such as the
            // trailing comma in "3,7,".
            List<int> noList = levelDifficultiesData.Levels.Split(',').Select(int.Parse).ToArray().ToList();
            foreach (int _levelNo in noList)
            {
                if (_levelNo == levelNo)
                {
                    return levelDifficultiesData.levelDifficulty;
                }
            }
        }
        // Levels not listed in any entry default to MediumPlus.
        return LevelDifficulty.MediumPlus;
    }

    public List<LevelDifficultiesData> GetEpisodeDifficulty(int EpisodeNumber)
    {
        // If EpisodeTotalLevels were 20, episode 3 would cover levels 41 to 60 inclusive.
        int fromLevel = (EpisodeNumber - 1) * UserProfile.EpisodeTotalLevels + 1;
        int ToLevel = EpisodeNumber * UserProfile.EpisodeTotalLevels;
        List<LevelDifficultiesData> lst_EpisodeData = new List<LevelDifficultiesData>();

        foreach (LevelDifficultiesData levelDifficultiesData in levelDifficultiesInfo.levelDifficultiesData)
        {
            if (levelDifficultiesData.levelDifficulty == LevelDifficulty.MediumPlus || levelDifficultiesData.levelDifficulty == LevelDifficulty.Hard)
            {
                List<int> noList = levelDifficultiesData.Levels.Split(',').Select(int.Parse).ToArray().ToList();
                foreach (int _levelNo in noList)
                {
                    if (_levelNo >= fromLevel && _levelNo <= ToLevel)
                    {
                        // A level listed in several qualifying entries is added once per entry.
                        lst_EpisodeData.Add(new LevelDifficultiesData(_levelNo.ToString(), levelDifficultiesData.levelDifficulty));
                    }
                }
            }
        }
        return lst_EpisodeData;
    }
}
