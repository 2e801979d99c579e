/*
 * Counts how often a power or a power category is used in the current level. The public entry
 * starts a coroutine that waits about 2.5 seconds. It then loads the LevelData of the current
 * level for the running special theme, increments the matching counter and saves the record back
 * through UpdateLevelData. The three basic fire powers store a bare integer string. The other
 * powers store an underscore-joined pair: the part after the underscore is the use count, and the
 * part before it is rewritten from GetPowerCount on every use. The rest of this part of the class
 * holds static profile state shared across scenes, such as level counters, coin balance, theme and
 * user identity fields.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

using System.Xml.XPath;
using DG.Tweening;
using Amazon.S3.Model;
using UnityEngine.Networking;
using Firebase.Analytics;

public partial class UserProfile : MonoBehaviour
{
	/// <summary>
	/// Returns at once. The update runs later as a coroutine on this MonoBehaviour, so it is lost
	/// if the object is disabled or destroyed before the delay ends.
	/// </summary>
	public void updatePowerDataInLevelXml(string powerName, string powerType = "")
	{
		StartCoroutine(UpdatePowerDataInLevelXml(powerName, powerType));
	}

	IEnumerator UpdatePowerDataInLevelXml(string powerName, string powerType = "")
	{
		int powerused = 0;
		yield return null;
		//Added delay to take in account that power.isused is false because it  takes some time to make it true
		yield return new WaitForSeconds(2.5f);
			// Level and theme are read only after the delay, so the use is recorded against
			// whatever level is current when the wait ends.
			LevelData data = instance.GetLevelData(UserProfile.CurrentLevel, instance.GetCurrentRunningSpecialTheme());
			if (data != null)
			{
            //Added each one data seperately because data.CommonPowerUsed was causing issue of all the powers with same name increasing their count.
            //Each data has been set separately.
            if (powerName != null)
            {
                // Each case touches only its own field. The same index goes to GetPowerCount and
                // UpdatePowerCount for a name: fire ball 1, bomb 2, stripe 3, rainbow 4, swap 5,
                // bubble fusion 6, big bomb 7, pumper 8, blower 9, rolling pin 10. A name matching
                // no case leaves the counters unchanged.
                switch (powerName)
                {
                    case "OnfireFireBall":
                        // These three fields must hold a plain integer. int.Parse throws on any
                        // other text, which ends the coroutine before the save below.
                        powerused = int.Parse(data.OnfireFireBall);
                        powerused++;
                        data.OnfireFireBall = powerused.ToString();
                        instance.UpdatePowerCount(1);
                        break;
                    case "OnfireBomb":
                        powerused = int.Parse(data.OnfireBomb);
                        powerused++;
                        data.OnfireBomb = powerused.ToString();
                        instance.UpdatePowerCount(2);
                        break;
                    case "OnfireStripe":
                        powerused = int.Parse(data.OnfireStripe);
                        powerused++;
                        data.OnfireStripe = powerused.ToString();
                        instance.UpdatePowerCount(3);
                        break;
                    case "RainbowPower":
                        // Split('_')[1] takes the use count. For example, "3_5" gives 5, which
                        // becomes 6, and the field is rebuilt as GetPowerCount(4) + "_6". A value
                        // with no underscore has no index 1, and the Split lookup throws.
                        powerused = data.RainbowPower.Split('_')[1].TryParseInt();
                        powerused++;
                        data.RainbowPower = instance.GetPowerCount(4) + "_" + powerused.ToString();
                        instance.UpdatePowerCount(4);
                        break;
                    case "SwapPower":
                        powerused = data.SwapPower.Split('_')[1].TryParseInt();
                        powerused++;
                        data.SwapPower = instance.GetPowerCount(5) + "_" + powerused.ToString();
                        instance.UpdatePowerCount(5);
                        break;
                    case "BigBombPower":
                        powerused = data.BigBombPower.Split('_')[1].TryParseInt();
                        powerused++;
                        data.BigBombPower = instance.GetPowerCount(7) + "_" + powerused.ToString();
                        instance.UpdatePowerCount(7);
                        break;
                    case "RainbowBubbleFusion":
                        powerused = data.RainbowBubbleFusion.Split('_')[1].TryParseInt();
                        powerused++;
                        data.RainbowBubbleFusion = instance.GetPowerCount(6) + "_" + powerused.ToString();
                        instance.UpdatePowerCount(6);
                        break;
                    case "OnfirePowerPumper":
                        powerused = data.OnfirePowerPumper.Split('_')[1].TryParseInt();
                        powerused++;
                        data.OnfirePowerPumper = instance.GetPowerCount(8) + "_" + powerused.ToString();
                        instance.UpdatePowerCount(8);
                        break;
                    case "SurpriseBubbleBlower":
                        powerused = data.SurpriseBubbleBlower.Split('_')[1].TryParseInt();
                        powerused++;
                        data.SurpriseBubbleBlower = instance.GetPowerCount(9) + "_" + powerused.ToString();
                        instance.UpdatePowerCount(9);
                        break;
                    case "BossRollingPin":
                        powerused = data.BossRollingPin.Split('_')[1].TryParseInt();
                        powerused++;
                        data.BossRollingPin = instance.GetPowerCount(10) + "_" + powerused.ToString();//changed this to claw power.
                        instance.UpdatePowerCount(10);
                        break;
                }
            }
			// powerName and powerType are checked separately, so one call can bump a named power
			// and a category counter together. The default empty powerType matches no case.
			if (powerType != null)
			{
				switch (powerType)
				{
					case "InGamePowerUsed":
						data.InGamePowerUsed++;
						break;
					case "BoostPowerUsed":

						data.BoostPowerUsed++;
						break;
				}
			}
			// One save covers both switches. When no LevelData exists for the level, nothing is
			// counted or saved.
			instance.UpdateLevelData(data, true, instance.GetCurrentRunningSpecialTheme());
			}
	}

	public static bool allowToUseCoinDirectly = false;
	public static int avatarId = 0;

	/// <summary>
	/// Skill band chosen by UpdateCurrentUserType from retry totals. NotDefined (4) is the default
	/// read from PlayerPrefs and means no band has been stored yet.
	/// </summary>
	public enum UserType
	{
		Poor = 0,
		Average = 1,
		Good = 2,
		Expert = 3,
		NotDefined = 4
	}

	/// <summary>
	/// UserXml starts at 1, so LevelXml, UserAndLevelXml and AllXml take the values 2, 3 and 4.
	/// </summary>
	public enum XmlToSave
	{
		UserXml = 1,
		LevelXml,
		UserAndLevelXml,
		AllXml
	}

	private static string _currentTheme = "Valentine2017";
	private static bool _isRuntimeEpisode=false;
	/// <summary>
	/// In-memory list of sessions, kept in step with the Session elements of the session XML by
	/// SetSessionData and CreateSessionNode.
	/// </summary>
	private static List<SessionData> _sessionDetails = new List<SessionData>();
	private static int _CurrentLevel = 1;
	private static int _TotalLevels = 80;
	private static int _TotalThemeLevles = 25;
	public static int UnlockLevelForTheme = 0;
	private static int _CoinBalance = 0;
	public static bool _SpecialModeTesting = false;
	public static bool isGetUserAgeFromPopup = false;
	public static int EpisodeTotalLevels = 40;

	public static string uniqueId = string.Empty;
	public static int Me_Age = 0;
	public static bool allowToUseGoldDirectly = false;

	public static string LevelName = "1";
	/// <summary>
	/// Holds the UTC time at class load until DataLoader replaces it with the stored first playing
	/// day.
	/// </summary>
	public static DateTime firstPlayingDay = DateTime.UtcNow;
	public static bool fromTop = false;

	public static float DefaultThresoldTime = 10;

	/// for email
	public static string UserEmailId = "NA";
	public static int UserPasswordMinLength = 4;
	public static string previousFacebookId ="1";

	/// <summary>
	/// Default display name. SetUserName overwrites it, and GetUserName treats this exact text
	/// stored in PlayerPrefs as no name chosen.
	/// </summary>
	[HideInInspector]
	public static string UserName = "Guest User";
}
