/// <summary>
/// Serializable record of episode and level state, holding an episode number, a special-episode
/// number and six flags, set through an optional-argument constructor.
/// </summary>
[System.Serializable]
public class EpisodeLevelData
{
	public int _currentEpisodeNumber;
	public bool _unlockLevel;
	public bool _unlockEpisode;
	public bool _callBoostScreen;
	public bool _swapEpisode;
	public bool _isSpecialEpisode;
	public int _currentSpecialEpsiode;
	public bool _ShowTreasureAnim;
	/// <summary>
	/// Leaves every field at its default value, zero or false.
	/// </summary>
	public EpisodeLevelData()
	{ 
	}
	
	/// <summary>
	/// Only the episode number is required; omitted flags stay false and the special-episode number
	/// stays zero.
	/// </summary>
	public EpisodeLevelData(int currentEpisodeNumber, bool UnlockLevel = false, bool UnlockEpisode = false, bool CallBoostScreen = false, bool SwapEpisodes = false,bool IsSpecialEpisode = false, int CurrentSpecialEpsiode = 0, bool ShowTreasureAnim = false)
	{
		_currentEpisodeNumber = currentEpisodeNumber;
		_unlockLevel = UnlockLevel;
		_unlockEpisode = UnlockEpisode;
		_callBoostScreen = CallBoostScreen;
		_swapEpisode = SwapEpisodes;
		_isSpecialEpisode = IsSpecialEpisode;
		_currentSpecialEpsiode = CurrentSpecialEpsiode;
		_ShowTreasureAnim = ShowTreasureAnim;
	}
}
