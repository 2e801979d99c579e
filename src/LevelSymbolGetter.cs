/*
 * Builds, per episode, a level-ordered list of each level's symbol and hard-level flag. The lists
 * are parsed from comma-separated level numbers in LevelSymbols assets or in downloaded episode
 * details, and results are cached in AllLevelSymbolsList. The first enabled instance is kept as
 * the static instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelSymbolGetter : MonoBehaviour
{
	/// <summary>
	/// Source for normal static episodes and for GetBossNextLevel. themelevelSymbolsInfo is the
	/// source for special episodes.
	/// </summary>
	public LevelSymbols levelSymbolsInfo;
	public LevelSymbols themelevelSymbolsInfo;


	public static LevelSymbolGetter instance;

	/// <summary>
	/// Cache keyed by episode number plus the runtime and special flags. Entries are only added,
	/// never removed.
	/// </summary>
	public List<AllLevelSymbols> AllLevelSymbolsList = new List<AllLevelSymbols>();
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	// Start is called before the first frame update
	void Start()
	{

	}

	public int GetBossNextLevel(int lastUnlockLevel)
	{
		int TargetLevel = 0;

		// Uses the Mouse entry's LevelNos. Every comma-separated part must parse as an int.
		var ch= levelSymbolsInfo.levelSymbolsData.Find(f => LevelSymbol.Mouse == f.levelSymbol).LevelNos.Split(',');

		var tp = ch.Select(int.Parse).ToArray();
		List<int> ch1 = tp.ToList();
		// Keeps list order and does not sort. With "5,12,20" and 10 the result is 12, and it is 0
		// when no level is at or above lastUnlockLevel.
		List<int> ch2 = ch1.FindAll(s => s >= lastUnlockLevel);

		if (ch2.Count > 0)
		{
			TargetLevel = ch2[0];

		}
		return TargetLevel;
	}

	public List<LevelSymbolsInfo> GetLevelSymbolsForEpisode(int episodeNo)
	{
		List<LevelSymbolsInfo> levelSymbolsList = new List<LevelSymbolsInfo>();

		bool isSpecialEpisode = false;
		if(EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.EpisodeData._isSpecialEpisode)
		{
			isSpecialEpisode = true;
		}
        // A cache hit returns the stored list itself, so changes a caller makes to it persist for
        // later calls.
        int index = AllLevelSymbolsList.FindIndex(o => o.EpisodeNumber == episodeNo && o.IsRuntimeEpisode == UserProfile.isRuntimeEpisode && o.IsSpecialEpisode == isSpecialEpisode);

		if (index != -1)
		{
			return AllLevelSymbolsList[index].LevelSymbols;
		}

		int startLevel = 1;
		// Levels outside 1 to TotalLevels are dropped. A hardLevel of "0" therefore flags no
		// level.
		int endLevel = UserProfile.TotalLevels;

		
		if (isSpecialEpisode)
		{
			foreach (LevelSymbolData O in themelevelSymbolsInfo.levelSymbolsData)
			{
				List<int> levelContainer = O.LevelNos.Split(',').Select(int.Parse).ToArray().ToList().FindAll(s => s >= startLevel && s <= endLevel);
				List<int> hardLevels = O.hardLevel.Split(',').Select(int.Parse).ToArray().ToList().FindAll(s => s >= startLevel && s <= endLevel);
				foreach (int I in levelContainer)
				{
					levelSymbolsList.Add(new LevelSymbolsInfo(I, (int)O.levelSymbol, hardLevels.Contains(I) ? true : false));
				}
			}
		}
		else if (UserProfile.isRuntimeEpisode && episodeNo > UserProfile.instance.staticEpisodes)
		{
			// Runtime episodes past the static count read symbols from UpdateManager's downloaded
			// episode details for that episode number.
			List<LevelSymbolData> levelSymbollevels = Singleton<UpdateManager>.Instance.EpisodeDetails.Find(o => o.EpisodeNumber == episodeNo).levelsymbols;
			
			foreach (LevelSymbolData O in levelSymbollevels)
			{
				List<int> levelContainer = O.LevelNos.Split(',').Select(int.Parse).ToArray().ToList().FindAll(s => s >= startLevel && s <= endLevel);
				List<int> hardLevels = O.hardLevel.Split(',').Select(int.Parse).ToArray().ToList().FindAll(s => s >= startLevel && s <= endLevel);

				foreach (int I in levelContainer)
				{
					levelSymbolsList.Add(new LevelSymbolsInfo(I,(int) O.levelSymbol, hardLevels.Contains(I) ? true : false));
				}
			}
		}
		else
		{
			foreach (LevelSymbolData O in levelSymbolsInfo.levelSymbolsData)
			{
				List<int> levelContainer = O.LevelNos.Split(',').Select(int.Parse).ToArray().ToList().FindAll(s => s >= startLevel && s <= endLevel);
				List<int> hardLevels = O.hardLevel.Split(',').Select(int.Parse).ToArray().ToList().FindAll(s => s >= startLevel && s <= endLevel);
				foreach (int I in levelContainer)
				{
					levelSymbolsList.Add(new LevelSymbolsInfo(I, (int)O.levelSymbol, hardLevels.Contains(I) ? true : false));
				}
			}
		}

		// The branches add levels grouped by symbol entry. Sorting puts them in level order before
		// caching.
		levelSymbolsList = levelSymbolsList.OrderBy(o => o.level).ToList();
		AllLevelSymbolsList.Add(new AllLevelSymbols(episodeNo, levelSymbolsList, UserProfile.isRuntimeEpisode, isSpecialEpisode));
		return levelSymbolsList;
	}
}

/// <summary>
/// One level's number, its symbol as the LevelSymbol enum's int value, and whether it is listed as
/// hard.
/// </summary>
public class LevelSymbolsInfo
{
	public int level;
	public int levelSymbol;
	public bool isHardLevel;

	public LevelSymbolsInfo(int _level, int _levelSymbol, bool _isHardLevel)
	{
		level = _level;
		levelSymbol = _levelSymbol;
		isHardLevel = _isHardLevel;
	}
}

/// <summary>
/// Cached symbol list for one episode, with the runtime and special flags it was built under.
/// </summary>
public class AllLevelSymbols
{
	public int EpisodeNumber;
	public bool IsSpecialEpisode;
	public bool IsRuntimeEpisode;

	public List<LevelSymbolsInfo> LevelSymbols = new List<LevelSymbolsInfo>();

	public AllLevelSymbols(int _EpisodeNumber, List<LevelSymbolsInfo> _LevelSymbols, bool _IsRuntimeEpisode=false, bool _IsSpecialEpisode=false)
	{
		EpisodeNumber = _EpisodeNumber;
		LevelSymbols = _LevelSymbols;
		IsRuntimeEpisode = _IsRuntimeEpisode;
		IsSpecialEpisode = _IsSpecialEpisode;
	}
}
