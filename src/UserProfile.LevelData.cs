/*
 * Keeps the player's per-level progress and power inventory consistent between in-memory lists and
 * their XML documents. The gap-fill routines sort each level list and create placeholder records
 * for any skipped level numbers, adding a matching "level" element to the XML. UpdateLevelData
 * merges a finished level into the normal or theme list and then hands off to the XML update or
 * insert helpers. LoadUserData reads powers and the coin balance from the user XML, and the
 * AddNewPowerElements coroutine performs two one-time upgrades, each guarded by a PlayerPrefs
 * flag. The static list properties expose the same backing lists that these methods replace
 * whenever they re-sort.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;

public partial class UserProfile : MonoBehaviour
{
	#region Theme Level Update to XML

	/// <summary>
	/// Fills numbering gaps in the theme level list so that levels run 1..max with no holes. For
	/// example, stored levels 1, 2, 5 yield placeholders 3 and 4, and a list starting at 3 yields 1
	/// and 2 because lastLevel starts at 0. An empty list produces nothing. The XML is committed
	/// only when at least one placeholder was added and doSaveXML is true.
	/// </summary>
	public void UpdateThemeLevelXmlIfNeeded(bool doSaveXML = true)
	{
		// The gap scan below relies on ascending LevelNo. OrderBy builds a new list, so anyone
		// holding the old reference from ThemelevelDetails keeps the unsorted copy.
		_ThemelevelDetails = _ThemelevelDetails.OrderBy(o => o.LevelNo).ToList();

		List<int> missingLevels = new List<int>();
		int lastLevel = 0;
		for (int i = 0; i < _ThemelevelDetails.Count; i++)
		{
			// Duplicate LevelNo values give a difference of 0 and are not treated as gaps; they
			// stay in the list as they are.
			if ((_ThemelevelDetails[i].LevelNo - lastLevel) > 1)
			{
				for (int j = lastLevel + 1; j < _ThemelevelDetails[i].LevelNo; j++)
				{
					missingLevels.Add(j);
				}
			}
			lastLevel = _ThemelevelDetails[i].LevelNo;
		}
		if (missingLevels.Count > 0)
		{
			for (int i = 0; i < missingLevels.Count; i++)
			{
				// Placeholders carry only identity fields and the current coin balance. Every
				// other stat keeps the LevelData default and is written to XML as that default's
				// string form.
				LevelData data = new LevelData
				{
					EpisodeNumber = GetEpisodeNumberFromLevelNumber(missingLevels[i], string.Empty),
					Unique_Id = uniqueId,
					FB_Id = FacebookManager.Instance.MeId,
					LevelNo = missingLevels[i],
					TotalCoins = CoinBalance
				};
				_ThemelevelDetails.Add(data);
				// The list is re-sorted after each insert, but the new XML element is always
				// appended at the end of Root. The XML order can therefore differ from the list
				// order.
				_ThemelevelDetails = _ThemelevelDetails.OrderBy(o => o.LevelNo).ToList();
				// The attribute set mirrors the LevelData fields one for one. Each value is turned
				// into text by concatenating it with string.Empty, so a null field becomes an
				// empty attribute.
				this.Theme_xdoc_levelData.Root.Add(new XElement("level",
																new XAttribute("LevelNo", string.Empty + data.LevelNo + string.Empty),
																new XAttribute("Unique_Id", uniqueId),
																new XAttribute("FB_Id", FacebookManager.Instance.MeId),
																new XAttribute("LevelScore", data.LevelScore + string.Empty),
																new XAttribute("LevelStar", data.LevelStar + string.Empty),
																new XAttribute("LevelType", data.LevelType + string.Empty),
																new XAttribute("RemainingMoves", data.RemainingMoves + string.Empty),
																new XAttribute("Status", data.status + string.Empty),
																new XAttribute("CompTime", data.CompTime + string.Empty),
																new XAttribute("StartTime", data.StartTime + string.Empty),
																new XAttribute("RemainingObjectives", data.RemainingObjectives + string.Empty),
																new XAttribute("StartSession", data.StartSession + string.Empty),
																new XAttribute("EndSession", data.EndSession + string.Empty),
																new XAttribute("TotalSpentCoin", data.TotalSpentCoin + string.Empty),
																new XAttribute("BoostPowerUsed", data.BoostPowerUsed + string.Empty),
																new XAttribute("InGamePowerUsed", data.InGamePowerUsed + string.Empty),
																new XAttribute("TotalRescueCount", data.TotalRescueCount + string.Empty),
																new XAttribute("TotalMultiRescueCount", data.TotalMultiRescueCount + string.Empty),
																new XAttribute("MaxRescueCount", data.MaxRescueCount + string.Empty),
																new XAttribute("TotalLevelRetry", data.TotalLevelRetry + string.Empty),
																new XAttribute("ObjectiveType", data.ObjectiveType + string.Empty),
																new XAttribute("OnfireFireBall", data.OnfireFireBall + string.Empty),
																new XAttribute("OnfireBomb", data.OnfireBomb + string.Empty),
																new XAttribute("OnfireStripe", data.OnfireStripe + string.Empty),
																new XAttribute("RainbowPower", data.RainbowPower + string.Empty),
																new XAttribute("SwapPower", data.SwapPower + string.Empty),
																new XAttribute("BigBombPower", data.BigBombPower + string.Empty),
																new XAttribute("RainbowBubbleFusion", data.RainbowBubbleFusion + string.Empty),
																new XAttribute("OnfirePowerPumper", data.OnfirePowerPumper + string.Empty),
																new XAttribute("SurpriseBubbleBlower", data.SurpriseBubbleBlower + string.Empty),
																new XAttribute("BossRollingPin", data.BossRollingPin + string.Empty),
																new XAttribute("LifeRefillCoins", data.LifeRefillCoins + string.Empty),
																new XAttribute("LevelSequence", data.LevelSequence + string.Empty),
																new XAttribute("TotalCoins", data.TotalCoins + string.Empty),
																new XAttribute("UserType", data.UserType + string.Empty),
																new XAttribute("PurchaseCount", data.PurchaseCount + string.Empty),
																new XAttribute("ShopOpenCount", data.ShopOpenCount + string.Empty),
																new XAttribute("DifficultyBy", data.DifficultyBy + string.Empty),
																new XAttribute("FreeCoins", data.FreeCoins + string.Empty),
																new XAttribute("FreeRescue", data.FreeRescue + string.Empty),
																new XAttribute("TotalAdSeen", data.TotalAdSeen + string.Empty),
																new XAttribute("FreePowers", data.FreePowers + string.Empty),
																new XAttribute("CrownEnabled", data.CrownEnabled + string.Empty),
																new XAttribute("CrownStatus", data.CrownStatus + string.Empty)));
			}
			if (doSaveXML)
			{
				this.CommitThemeLevelDataXML();
			}
		}
	}

	#endregion


	#region Normal Level Update to XML

	/// <summary>
	/// Performs the same gap fill as the theme version, but on _levelDetails and xdoc_levelData,
	/// and saves through CommitLevelDataXML. For example, levels 2 and 4 produce placeholders 1 and
	/// 3. Any change to the attribute list here should be mirrored in the theme version so both
	/// files keep the same schema.
	/// </summary>
	public void UpdateLevelXmlIfNeeded(bool doSaveXML = true)
	{
		_levelDetails = _levelDetails.OrderBy(o => o.LevelNo).ToList();

		List<int> missingLevels = new List<int>();
		int lastLevel = 0;
		for (int i = 0; i < _levelDetails.Count; i++)
		{
			// The subtraction assumes the list is sorted ascending, which the OrderBy above
			// guarantees.
			if ((_levelDetails[i].LevelNo - lastLevel) > 1)
			{
				for (int j = lastLevel + 1; j < _levelDetails[i].LevelNo; j++)
				{
					missingLevels.Add(j);
				}
			}
			lastLevel = _levelDetails[i].LevelNo;
		}
		if (missingLevels.Count > 0)
		{
			for (int i = 0; i < missingLevels.Count; i++)
			{
				LevelData data = new LevelData
				{
					EpisodeNumber = GetEpisodeNumberFromLevelNumber(missingLevels[i], string.Empty),
					Unique_Id = uniqueId,
					FB_Id = FacebookManager.Instance.MeId,
					LevelNo = missingLevels[i],
					TotalCoins = CoinBalance
				};
				// Placeholders are appended and then re-sorted one at a time. Since missingLevels
				// is already ascending, each sort just moves the new entry into its slot.
				_levelDetails.Add(data);
				_levelDetails = _levelDetails.OrderBy(o => o.LevelNo).ToList();
				this.xdoc_levelData.Root.Add(new XElement("level",
															new XAttribute("LevelNo", string.Empty + data.LevelNo + string.Empty),
															new XAttribute("Unique_Id", uniqueId), 
															new XAttribute("FB_Id", FacebookManager.Instance.MeId),
															new XAttribute("LevelScore", data.LevelScore + string.Empty),
															new XAttribute("LevelStar", data.LevelStar + string.Empty),
															new XAttribute("LevelType", data.LevelType + string.Empty),
															new XAttribute("RemainingMoves", data.RemainingMoves + string.Empty),
															new XAttribute("Status", data.status + string.Empty),
															new XAttribute("CompTime", data.CompTime + string.Empty),
															new XAttribute("StartTime", data.StartTime + string.Empty),
															new XAttribute("RemainingObjectives", data.RemainingObjectives + string.Empty),
															new XAttribute("StartSession", data.StartSession + string.Empty),
															new XAttribute("EndSession", data.EndSession + string.Empty),
															new XAttribute("TotalSpentCoin", data.TotalSpentCoin + string.Empty),
															new XAttribute("BoostPowerUsed", data.BoostPowerUsed + string.Empty),
															new XAttribute("InGamePowerUsed", data.InGamePowerUsed + string.Empty),
															new XAttribute("TotalRescueCount", data.TotalRescueCount + string.Empty),
															new XAttribute("TotalMultiRescueCount", data.TotalMultiRescueCount + string.Empty),
															new XAttribute("MaxRescueCount", data.MaxRescueCount + string.Empty),
															new XAttribute("TotalLevelRetry", data.TotalLevelRetry + string.Empty),
															new XAttribute("ObjectiveType", data.ObjectiveType + string.Empty),
															new XAttribute("OnfireFireBall", data.OnfireFireBall + string.Empty),
															new XAttribute("OnfireBomb", data.OnfireBomb + string.Empty),
															new XAttribute("OnfireStripe", data.OnfireStripe + string.Empty),
															new XAttribute("RainbowPower", data.RainbowPower + string.Empty),
															new XAttribute("SwapPower", data.SwapPower + string.Empty),
															new XAttribute("BigBombPower", data.BigBombPower + string.Empty),
															new XAttribute("RainbowBubbleFusion", data.RainbowBubbleFusion + string.Empty),
															new XAttribute("OnfirePowerPumper", data.OnfirePowerPumper + string.Empty),
															new XAttribute("SurpriseBubbleBlower", data.SurpriseBubbleBlower + string.Empty),
															new XAttribute("BossRollingPin", data.BossRollingPin + string.Empty),
															new XAttribute("LifeRefillCoins", data.LifeRefillCoins + string.Empty),
															new XAttribute("LevelSequence", data.LevelSequence + string.Empty),
															new XAttribute("TotalCoins", data.TotalCoins + string.Empty),
															new XAttribute("UserType", data.UserType + string.Empty),
															new XAttribute("PurchaseCount", data.PurchaseCount + string.Empty),
															new XAttribute("ShopOpenCount", data.ShopOpenCount + string.Empty),
															new XAttribute("DifficultyBy", data.DifficultyBy + string.Empty),
															new XAttribute("FreeCoins", data.FreeCoins + string.Empty),
															new XAttribute("FreeRescue", data.FreeRescue + string.Empty),
															new XAttribute("TotalAdSeen", data.TotalAdSeen + string.Empty),
															new XAttribute("FreePowers", data.FreePowers + string.Empty),
															new XAttribute("CrownEnabled", data.CrownEnabled + string.Empty),
															new XAttribute("CrownStatus", data.CrownStatus + string.Empty)));
			}
			// Passing false lets a caller batch several changes and commit the level XML once
			// afterwards.
			if (doSaveXML)
			{
				this.CommitLevelDataXML();
			}
		}
	}
	#endregion

	/// <summary>
	/// Reads the power inventory and coin balance from the user XML when it is loaded. A null
	/// document leaves both untouched.
	/// </summary>
	public void LoadUserData()
	{
		if (this.xdoc_userData != null)
		{
			// Descendants matches Power elements at any depth under Root, not only direct
			// children.
			List<XElement> UserDatas = this.xdoc_userData.Root.Descendants("Power").ToList();
			foreach (XElement UserDatas_XML in UserDatas)
			{
				// Entries are appended to _PowerDetails without clearing it first, so each call
				// adds the parsed powers again. Non-numeric id or value parse to 0. A missing id,
				// value or Desc attribute throws NullReferenceException when .Value is read.
				this._PowerDetails.Add(new PowerData(ExtentionMethods.TryParseInt((UserDatas_XML.Attribute("id")).Value, 0), ExtentionMethods.TryParseInt((UserDatas_XML.Attribute("value")).Value, 0), (UserDatas_XML.Attribute("Desc")).Value));
			}
			
			// If there is no Coin element, _CoinBalance keeps whatever value it already had.
			if (this.xdoc_userData.Root.Element("Coin") != null)
			{
				_CoinBalance = (this.xdoc_userData.Root.Element("Coin").Attribute("value")).Value.TryParseInt(0);
			}
		}
	}

	/// <summary>
	/// A coroutine that must be started with StartCoroutine. All of its work runs in its first
	/// step, before the single yield.
	/// </summary>
	private IEnumerator AddNewPowerElements()
	{
		// The flag is set before any XML is touched, so this block runs at most once per device.
		// That holds even if the user XML has no Power elements and nothing gets added.
		if (PlayerPrefs.GetInt("newPowersAddedInXml", 0) == 0)
		{
			PlayerPrefs.SetInt("newPowersAddedInXml", 1);
			// Only direct Power children of Root are checked here, unlike the Descendants search
			// in LoadUserData.
			List<XElement> powerElements = this.xdoc_userData.Root.Elements("Power").ToList();
			// ToList never returns null; the Count check is what skips the upgrade when the user
			// XML has no Power elements.
			if (powerElements != null && powerElements.Count > 0)
			{
				string powerName = string.Empty;
				// Ids 7 through 10 are each added only if absent, with a starting value of "2".
				// For example, if id 8 already exists, only 7, 9 and 10 are appended.
				for (int i = 7; i <= 10; i++)
				{
					powerName = string.Empty;
					// int.Parse throws FormatException on any Power element whose id is not a
					// plain integer, which aborts the coroutine partway.
					if (powerElements.FindIndex(o => int.Parse(o.Attribute("id").Value) == i) == -1)
					{
						switch (i)
						{
							case 7:
								powerName = "Rainbow";
								break;
							case 8:
								powerName = "Bomb-Plus";
								break;
							case 9:
								powerName = "Rocket";
								break;
							case 10:
								powerName = "Bomb-Stripe";
								break;
						}
						XElement data = new XElement("Power");
						data.Add(new XAttribute("id", i.ToString()));
						data.Add(new XAttribute("Desc", powerName.ToString()));
						data.Add(new XAttribute("value", "2"));
						// The new elements are added to the in-memory document only; nothing in
						// this method saves the user XML or updates _PowerDetails.
						this.xdoc_userData.Root.Add(data);
					}
				}
			}
		}

		// A one-time pass that marks EpisdoeCompleteReward_1 through EpisdoeCompleteReward_(n-1)
		// as already granted, where n is the episode of LastUnlokedLevel.
		if (PlayerPrefs.GetInt("EpisodeRewardPrefsSet", 0) == 0)
		{
			PlayerPrefs.SetInt("EpisodeRewardPrefsSet", 1);
			// GetEpisodeNumberFromLevelNumber as shown returns 1, so latestEpisodeReached is 1 and
			// the loop below sets no keys.
			int latestEpisodeReached = GetEpisodeNumberFromLevelNumber(LastUnlokedLevel);
			if (latestEpisodeReached > 1)
			{
				for (int i = 1; i < latestEpisodeReached; i++)
				{
					PlayerPrefs.SetInt("EpisdoeCompleteReward_" + i + string.Empty, 1);
				}
			}
		}
		yield return new WaitForSeconds(0);
	}

	/// <summary>
	/// Returns 1 for every level number and theme name; neither argument affects the result.
	/// </summary>
	public int GetEpisodeNumberFromLevelNumber(int LevelNumber, string ThemeName = "")
	{
		int episodeNumber = 1;
		return episodeNumber;
	}
	/// <summary>
	/// These static properties return the current backing lists. Re-sorting assigns a new list, so
	/// callers should read the property again rather than cache the list it returned.
	/// </summary>
	public static List<LevelData> LevelDetails { get { return _levelDetails; } }
	public static List<UserPurchaseDetails> PurchaseDetails { get { return _PurchaseDetails; } }
	public static List<LevelData> ThemelevelDetails { get { return _ThemelevelDetails; } }
	public static List<OtherGamesBanner> SpotAdPriorityList { get { return _SpotAdPriorityList; } }

	/// <summary>
	/// Any non-empty ThemeName selects the theme list, but the name itself is not used for
	/// matching. Lookup is by LevelNo alone, and null is returned when that level has no record.
	/// </summary>
	public LevelData GetLevelData(int levelNumber,string ThemeName = "")
	{
		// A null ThemeName is also unequal to string.Empty, so null selects the theme list too.
		if (ThemeName != string.Empty)
		{
			int index = _ThemelevelDetails.FindIndex(o => o.LevelNo == levelNumber);
			if (index == -1)
			{
				return null;
			}
			return _ThemelevelDetails[index];
		}
		else
		{
			int index = _levelDetails.FindIndex(o => o.LevelNo == levelNumber);
			if (index == -1)
			{
				return null;
			}
			return _levelDetails[index];
		}
		
	}

	/// <summary>
	/// Stores the result of a played level, choosing the theme or normal list the same way as
	/// GetLevelData. For an existing record, star, score and remaining moves keep the higher of the
	/// stored and incoming values; all other fields come from the incoming data. The incoming
	/// object then replaces the stored one in the list.
	/// </summary>
	public void UpdateLevelData(LevelData data, bool doSaveXML = true, string ThemeName = "")
	{
		if (ThemeName != string.Empty)
		{
			int index = _ThemelevelDetails.FindIndex(o => o.LevelNo == data.LevelNo);
			if (index != -1)
			{
				data.FB_Id = FacebookManager.Instance.MeId;
				// Keeps the best result. For example, stored 3 stars and incoming 2 gives 3, while
				// stored 1 and incoming 2 gives 2.
				data.LevelStar = data.LevelStar < _ThemelevelDetails[index].LevelStar ? _ThemelevelDetails[index].LevelStar : data.LevelStar;
				data.LevelScore = data.LevelScore < _ThemelevelDetails[index].LevelScore ? _ThemelevelDetails[index].LevelScore : data.LevelScore;
				data.RemainingMoves = data.RemainingMoves < _ThemelevelDetails[index].RemainingMoves ? _ThemelevelDetails[index].RemainingMoves : data.RemainingMoves;
				data.CompTime = data.CompTime;
				data.StartTime = data.StartTime;
				// Any saved record is marked with status 1, whatever the caller set.
				data.status = 1;
				data.RemainingObjectives = data.RemainingObjectives;
				data.StartSession = data.StartSession;
				data.EndSession = data.EndSession;
				data.TotalSpentCoin = data.TotalSpentCoin;
				data.BoostPowerUsed = data.BoostPowerUsed;
				data.InGamePowerUsed = data.InGamePowerUsed;
				data.TotalRescueCount = data.TotalRescueCount;
				data.TotalMultiRescueCount = data.TotalMultiRescueCount;
				data.MaxRescueCount = data.MaxRescueCount;
				data.TotalLevelRetry = data.TotalLevelRetry;
				data.ObjectiveType = data.ObjectiveType;
				data.OnfireFireBall = data.OnfireFireBall;
				data.OnfireBomb = data.OnfireBomb;
				data.OnfireStripe = data.OnfireStripe;
				data.RainbowPower = data.RainbowPower;
				data.SwapPower = data.SwapPower;
				data.BigBombPower = data.BigBombPower;
				data.RainbowBubbleFusion = data.RainbowBubbleFusion;
				data.OnfirePowerPumper = data.OnfirePowerPumper;
				data.SurpriseBubbleBlower = data.SurpriseBubbleBlower;
				data.BossRollingPin = data.BossRollingPin;
				data.LifeRefillCoins = data.LifeRefillCoins;
				data.LevelSequence = data.LevelSequence;
				// Coin total and user type are snapshotted from the profile at save time, not
				// taken from the caller.
				data.TotalCoins = CoinBalance;
				data.UserType = currentUserType.ToString();
				data.PurchaseCount = data.PurchaseCount;
				data.ShopOpenCount = data.ShopOpenCount;
				data.DifficultyBy = data.DifficultyBy;
				data.FreeCoins = data.FreeCoins;
				data.FreeRescue = data.FreeRescue;
				data.TotalAdSeen = data.TotalAdSeen;
				data.FreePowers = data.FreePowers;
				data.CrownEnabled = data.CrownEnabled;
				data.CrownStatus = data.CrownStatus;
				data.Theme = ThemeName;
				// From here on the caller's object is the one held in the list, so later changes
				// to it through the caller's reference also change the stored record.
				_ThemelevelDetails[index] = data;
				// The list entry is replaced first, then the XML is updated through UpdateXmlData
				// with the same save flag.
				UpdateXmlData(data, doSaveXML, ThemeName);
			}
			else
			{
				data.status = 1;
				_ThemelevelDetails.Add(data);
				// The new level is sorted into place, and AddNewDataToXML writes it out. Unlike
				// the update path, this path does not set FB_Id, TotalCoins or UserType.
				_ThemelevelDetails = _ThemelevelDetails.OrderBy(o => o.LevelNo).ToList();
				AddNewDataToXML(data, doSaveXML, ThemeName);
			}
		}
		else
		{
			int index = _levelDetails.FindIndex(o => o.LevelNo == data.LevelNo);
			if (index != -1)
			{
				data.FB_Id = FacebookManager.Instance.MeId;
				// This is the same best-of merge as the theme branch, applied to the normal level
				// list.
				data.LevelStar = data.LevelStar < _levelDetails[index].LevelStar ? _levelDetails[index].LevelStar : data.LevelStar;
				data.LevelScore = data.LevelScore < _levelDetails[index].LevelScore ? _levelDetails[index].LevelScore : data.LevelScore;
				data.RemainingMoves = data.RemainingMoves < _levelDetails[index].RemainingMoves ? _levelDetails[index].RemainingMoves : data.RemainingMoves;
				data.CompTime = data.CompTime;
				data.StartTime = data.StartTime;
				data.status = 1;
				data.RemainingObjectives = data.RemainingObjectives;
				data.StartSession = data.StartSession;
				data.EndSession = data.EndSession;
				data.TotalSpentCoin = data.TotalSpentCoin;
				data.BoostPowerUsed = data.BoostPowerUsed;
				data.InGamePowerUsed = data.InGamePowerUsed;
				data.TotalRescueCount = data.TotalRescueCount;
				data.TotalMultiRescueCount = data.TotalMultiRescueCount;
				data.MaxRescueCount = data.MaxRescueCount;
				data.TotalLevelRetry = data.TotalLevelRetry;
				data.ObjectiveType = data.ObjectiveType;
				data.OnfireFireBall = data.OnfireFireBall;
				data.OnfireBomb = data.OnfireBomb;
				data.OnfireStripe = data.OnfireStripe;
				data.RainbowPower = data.RainbowPower;
				data.SwapPower = data.SwapPower;
				data.BigBombPower = data.BigBombPower;
				data.RainbowBubbleFusion = data.RainbowBubbleFusion;
				data.OnfirePowerPumper = data.OnfirePowerPumper;
				data.SurpriseBubbleBlower = data.SurpriseBubbleBlower;
				data.BossRollingPin = data.BossRollingPin;
				data.LifeRefillCoins = data.LifeRefillCoins;
				data.LevelSequence = data.LevelSequence;
				data.TotalCoins = CoinBalance;
				data.UserType = currentUserType.ToString();
				data.PurchaseCount = data.PurchaseCount;
				data.ShopOpenCount = data.ShopOpenCount;
				data.DifficultyBy = data.DifficultyBy;
				data.FreeCoins = data.FreeCoins;
				data.FreeRescue = data.FreeRescue;
				data.TotalAdSeen = data.TotalAdSeen;
				data.CrownEnabled = data.CrownEnabled;
				data.CrownStatus = data.CrownStatus;
				data.FreePowers = data.FreePowers;
				// Theme is not assigned on this path, so the record keeps whatever Theme the
				// caller put on it.
				_levelDetails[index] = data;
				UpdateXmlData(data, doSaveXML, ThemeName);
			}
			else
			{
				data.status = 1;
				_levelDetails.Add(data);
				// Re-sorting replaces _levelDetails with a new list, which keeps later gap scans
				// and lookups working on ascending order.
				_levelDetails = _levelDetails.OrderBy(o => o.LevelNo).ToList();
				AddNewDataToXML(data, doSaveXML, ThemeName);
			}
		}
	}
}
