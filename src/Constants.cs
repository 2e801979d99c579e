/*
 * Holds global static settings shared across the game: mode and row values, feature flags and
 * tournament values. The tournament minimum levels are read from FirebaseController.remoteConfig
 * on every access, so they follow whatever that config object holds at the time. All other fields
 * are plain mutable statics with the defaults shown.
 */
using UnityEngine;

public class Constants
{
	/// <summary>
	/// Boss uses ACTIVE_ROW as the topmost row it scans for empty slots.
	/// </summary>
	public static int GAME_MODE = 1, ACTIVE_ROW= 0, ACTIVE_ROW_GAP = 11;
	public static string level_adder = string.Empty;
	public static bool isLocalizeHandler = false;
	public static bool isOnfireClickable = true;
	public static string GameName = "Pastry Pop";
	public static string ShortGameName = "BS";
	public static bool LOADRESOURCELEVEL = true;
	public static int CupCakeUnlockLevel = 360;
	public static bool GameHelp = true;
	public static bool isStory = true;
	public static bool isFamilyApp = true;
	public static bool withCreator = false;
	/// <summary>
	/// When true, BossAnimationVillan skips the dizziness stars and sound.
	/// </summary>
	public static bool isVideoCapture = false;
	public static int CURRENT_SCREEN = 0;
	public static bool isFromCreator = false;
	public static bool isLevelSequenceEnable = false;
	public static bool isChristmasThemeEnabled = false;

	public const string DefaultServerUserId = "1111111";
	public static int LastXMLVersion = 0;
	public static bool AWSSync = false;

	#region NEW_TOURNAMENT
	public static int RepeatTournamentStartTime = 150;
	public static int RepeatTournamentTotalCount = 3;
	public static int MinmumRemainTimeForRepeatTournamentStart = 120;

	/// <summary>
	/// No value is cached. Each get reads minlevel_trophy fresh, and the same holds for the
	/// properties below.
	/// </summary>
	public static int CrownTournament_MinLevel
	{
		get
		{
			return FirebaseController.remoteConfig.minlevel_trophy;
		}
	}
	public static int StarTournament_MinLevel
	{
		get
		{
			return FirebaseController.remoteConfig.minlevel_star;
		}
	}
	public static int OnFireTournament_MinLevel
	{
		get
		{
			return FirebaseController.remoteConfig.minlevel_blast;
		}
	}
	public static int GiftTournament_MinLevel
	{
		get
		{
			return FirebaseController.remoteConfig.minlevel_gift;
		}
	}
	public static int LevelTournament_MinLevel
	{
		get
		{
			return FirebaseController.remoteConfig.minlevel_leveltournament;
		}
	}
	public static int ValentineTournament_MinLevel
	{
		get
		{
			return FirebaseController.remoteConfig.minlevel_valentinetournament;
		}
	}
	#endregion

	#region DEPLOY_RELATED
	//SDK FLAG
	public static bool isFirebaseEnable = false;
	public static bool isFlurryEnable = false;
	public static bool isOneSignalEnable = false;
	public static bool isGoogleAnalyticsEnable = false;
	public static bool isGameAnalyticsEnable = false;
	public static bool isAdMobAdsEnable = false;
	public static bool isAppFlyerEnable = false;
	public static bool isAgeAbove13 = false;
	//AGE
	public const int ChildMaxAge = 16;
	public static bool isFacebookAvaiable = false;
	#endregion
}
