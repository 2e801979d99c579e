/*
 * Singleton profile component whose Awake resets several PlayerPrefs flags, switches off a set of
 * service toggles in Constants when building with the creator, and claims the static instance. It
 * then parses the data files, reads version and rate-us settings, runs a one-time halving of
 * stored power-use counts, and chooses a level sequence. A sequence id already stored in
 * PlayerPrefs is looked up in the scriptable list. Otherwise a server coroutine supplies an index,
 * or one is picked at random, and SetLevelSequence persists the chosen id under the
 * "LevelSequence" key.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Facebook.MiniJSON;
using System.Collections;
using System.Linq;

public partial class UserProfile : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later instance destroys its own GameObject, so only one
    /// profile stays alive.
    /// </summary>
    public static UserProfile instance = null;
		
	#region Global_Variable
	/// <summary>
	/// Parsed data documents kept in memory; each starts null until loaded.
	/// </summary>
	public XDocument xdoc_userData = null;
	public XDocument xdoc_levelData = null;
	public XDocument Theme_xdoc_levelData = null;
	public XDocument xdoc_purchaseDetails = null;
	public XDocument xdoc_sessionDetails = null;
	public XDocument xdoc_QuestDetails = null;


    public XDocument xdoc_SpotAd = null;
	
	
	#endregion
	
	#region HideFacebook_SetVariable
	
	[HideInInspector]
	public int TotalRequiredSalesCount=5;
	public int TotalEpisodes=4;
	public int TotalUpdatedEpisodes=0;
	
	public float speed=1;
	
	[HideInInspector]
	public string DeviceInfo= string.Empty;
    
    int UnlockTemporaryLevelCount = 0;
	[HideInInspector]
    public  List<EpisodeLevels> AllEpisodeLastLevelDetails  ;
    public int InGameEpisodes;
    public int RuntimeEpisodes;
    public int staticEpisodes;
    public int PredefinedEpisodes;
    [HideInInspector]
    public string PayingUserType = "Normal";
	
	#region reward
	
    [HideInInspector]
    public bool isDeductCoinInInApp=false;
    [HideInInspector]
    public bool isDeductCoinInBoost=false;
    [HideInInspector]
    public bool isAddCoinInBoost=false;
    [HideInInspector]
    public bool purchaseFailed=false;
    
    [HideInInspector]
    public Boolean IAPSupportOpen = false;

    public static event Action<int,float> OnCoinUpdated;

    public static event Action<bool> RemoveAdsSuccess;
    
    
    #endregion

    #endregion
    string level_XML_Name = "LevelData.xml";
	
	string Theme_level_XML_Name = "Theme_LevelData.xml";
	
	public string userData_XML_Name = "UserData.xml";
    
    /// <summary>
    /// Points at the same file name as userData_XML_Name.
    /// </summary>
    public string PowerDetails_XML_Name="UserData.xml";
		
	string purchaseDetails_XML_Name = "PurchaseDetails.xml";

	string session_XML_Name = "SessionDetails.xml";
	

    string quest_XML_Name = "QuestDetails.xml";

    string spotAd_XML_Name = "SpotAdData.xml";

	private static List<LevelData> _levelDetails;
	
	private static List<UserPurchaseDetails> _PurchaseDetails;

	private static List<LevelData> _ThemelevelDetails;

    #region OtherGamesAd
    private static List<OtherGamesBanner> _SpotAdPriorityList;
    #endregion
    
	#region last_Unlocked_level
    private static int _lastUnlokedLevel;

	private static int _Theme_lastUnlokedLevel;

	/// <summary>
	/// Read-only view of _currentTheme; it is also used as a suffix in PlayerPrefs keys.
	/// </summary>
	public static string CurrentTheme {
		get {
			return _currentTheme;
		}
	}
	/// <summary>
	/// Hard-coded to report that themes are available.
	/// </summary>
	public static bool ThemeAvailble
	{
		get {
			return true;
		}
	}
	
    #endregion

    public static bool isRuntimeEpisode
    {
        get {
            return _isRuntimeEpisode;
        }
    }

    /// <summary>
    /// Sole setter for the static flag read through isRuntimeEpisode.
    /// </summary>
    public static void SetisRuntimeEpisode(bool status) {
        _isRuntimeEpisode = status;
    }

    #region UserAvatar
    public UserAvatar AvatarDetails;
    #endregion

    public RewardImagesScriptable rewardimageslist;

    #region AWS_LevelData
    [HideInInspector]
    public SkuData purchasedSkuData = null;
    #endregion

    public string AppVersion = string.Empty;
    public string PlatForm = string.Empty;
    public string RateUsURL;
    [HideInInspector]
    public string OtherInstalledGames = "NA";

    #region OreoFix
    public  bool IsOreo26 = false;
    public  bool IsOreo27 = false;
    #endregion
    #region Active Day Setting
    private bool activeDayPrefsSetManually = false;
    #endregion

    [HideInInspector]
    public bool doShowUpdateScreen = false;

    public UserProfile.UserType currentUserType = UserProfile.UserType.NotDefined;
    #region RewardVariable
    private List<PowerData> _PowerDetails = new List<PowerData>();
    #endregion

    [HideInInspector]
    public List<int> HardLevelDataFromList = new List<int>();
    #region removeads
    [HideInInspector]
    public bool HasPurchasedPowerBundle = false;
    #endregion

    #region Sessions
    [HideInInspector]
    public int DisplaySessioncount;
    [HideInInspector]
    public int TotalDisplaySessionCount = 2;
    #endregion

    #region tempEditorVariable
    private int totalRequests = 0;
    private int requestCounter = 0;
    private DataBaseManager.RequestStages lastRequestStage = DataBaseManager.RequestStages.NotDefined;

    #endregion
    [HideInInspector]
    public float GameLoadingTime = 0;

    #region Level Sequence
    public LevelSequenceDetails levelSequenceDetails;

    public LevelSequenceManager levelSequenceScriptable;

    public int StartLevel;
    public int EndLevel;

    #endregion



    #region UnityMethods

    /// <summary>
    /// The Constants toggles are written before the singleton check, so a duplicate that is about
    /// to be destroyed still applies them.
    /// </summary>
    void Awake ()
	{
        firstPlayingDay = IpAddressManager.Instance.GetCurrentServerTime();

        currentUserType = UserType.NotDefined;
       
        PlayerPrefs.SetInt("FBLoginScreenValue", 0);
        PlayerPrefs.SetInt("ClickedBalloonParadiseLifeController", 0);
        OtherInstalledGames = "NA";
        if (Constants.withCreator)
        {
            Constants.AWSSync = false;
            Constants.isFacebookAvaiable = false;
            Constants.isOneSignalEnable = false;
            Constants.isFirebaseEnable = false;
            Constants.isFlurryEnable = false;
            Constants.isGameAnalyticsEnable = false;
            Constants.isGoogleAnalyticsEnable = false;
            Constants.isAppFlyerEnable = false;
        }
        else
        {
            Constants.LOADRESOURCELEVEL = true;
        }
        // The early return stops a duplicate from re-parsing files or touching PlayerPrefs.
        if (instance == null) {
				instance = this;
		}	else {
				Destroy (gameObject);
				return;
		}
        DisplaySessioncount = 0;
        // For example, with a stored sale count of 5 and TotalRequiredSalesCount 5,
        // DisplaySessioncount becomes 2.
        if (PlayerPrefs.GetInt("ThemeSpecialSale_" + CurrentTheme, 0) >= TotalRequiredSalesCount) {
            DisplaySessioncount = TotalDisplaySessionCount;
        }
        // Integer division drops the remainder: for example, 100 levels with 30 per episode gives
        // 3.
        staticEpisodes = TotalLevels / EpisodeTotalLevels;
        uniqueId = PlayerPrefs.GetString("UserUniqueId", uniqueId);
		ParseDataFiles();

        AppVersion = KeyManager.Instance.GetFieldValue_string("Version", "1.1.3");
		PlatForm = "Google";
        RateUsURL = KeyManager.Instance.GetFieldValue_string("RateUsURL_google",
            "market://details?id=com.example.bubbleshooter");
        if (!Constants.AWSSync) {
				allowToUseGoldDirectly = true;
		}
		// A missing "AvailableAppVersion" key defaults to the current version, so the update flag
		// is also cleared when nothing is stored.
		if (AppVersion == PlayerPrefs.GetString ("AvailableAppVersion", AppVersion)) {
            PlayerPrefs.SetInt("UpdateAvailable",0);
		}
        #region Reset PowerUsed Due To New Count
        // The guard flag is set before the work, so this migration runs at most once per install.
        if (PlayerPrefs.GetInt("PowerCountUpdate_V1",0) == 0)
        {
            PlayerPrefs.SetInt("PowerCountUpdate_V1", 1);
            int currentVersion = 0;
            // Dots are stripped before parsing: "1.0.4" becomes 104 and is migrated, while "1.1.3"
            // becomes 113 and is skipped. A failed parse leaves 0, which also triggers the
            // migration.
            int.TryParse(UserProfile.instance.AppVersion.Replace(".", string.Empty), out currentVersion);
            if (currentVersion < 105)
            {
                List<int> lst = new List<int>() { 1, 2, 3, 4, 7, 9, 11, 12 };
                foreach (int i in lst)
                {
                    int count = PlayerPrefs.GetInt("TotalPower" + i + "Used", 0);
                    // Halves the count and rounds up: 5 becomes 3, 1 stays 1 and 0 stays 0.
                    count = Mathf.CeilToInt(count/2f);
                    PlayerPrefs.SetInt("TotalPower" + i + "Used", count);
                }
            }
        }
        #endregion
        PlayerPrefs.SetInt("StoryStep1Completed", 1);
        PlayerPrefs.SetInt("ShopScreenType", (int)ShopManager.ShopType.StandardShop);

		// Called by name after a two-second delay, so the method name must stay in sync with this
		// string.
		Invoke ("SetPlayingDaysPrefs",2);
        if (Constants.isLevelSequenceEnable)
        {
            if (!PlayerPrefs.HasKey("LevelSequence"))
            {
                if (isInternetAvailable())
                {
                    StartCoroutine("GetLevelSequenceFromServer");
                }
                else
                {
                    // With no connection, a random sequence is picked instead of waiting for the
                    // server.
                    SetSequence_level(0, true);
                }
            }
            else
            {
                // Restores the previously stored sequence by matching its id; the default of 1 is
                // only used if the key disappears between the checks.
                levelSequenceDetails = levelSequenceScriptable.lst_LevelSequenceDetails.Find(o=>o.sequenceId == PlayerPrefs.GetInt("LevelSequence", 1));
            }
        }
        else
        {
            // When sequences are disabled, id 0 is stored.
            SetLevelSequence(0);
        }
		PlayerPrefs.SetInt("Show_PreviousLevel_Help",1);
        SpawnLanguageButtonForDebugBuild();
	}

    public void SpawnLanguageButtonForDebugBuild()
    {
        if (Constants.isLocalizeHandler)
        {
            GameObject GO = (GameObject)Instantiate(Resources.Load("LanguageChangeHandler"));
            GO.name = "LanguageChangeHandler";
        }
    }
    #endregion

    #region LevelSequenceScript

    /// <summary>
    /// Copies a bundled resource into persistent storage, then re-reads it from there. The incoming
    /// xdoc value is ignored and overwritten.
    /// </summary>
    public XDocument CreateXMl(XDocument xdoc, string xmlName, string resourcePath)
    {
        xdoc = XMLParser.ParseXML(resourcePath, XMLParser.FileLocation.ApplicationResource, false, "None");
        XMLParser.SaveXML(xdoc, xmlName, true);
        xdoc = null;
        xdoc = XMLParser.ParseXML(xmlName, XMLParser.FileLocation.PersistantResource, true, "None");
        return xdoc;
    }

    
    /// <summary>
    /// The list must hold at least one entry. The random branch leaves StartLevel and EndLevel
    /// unchanged; only the indexed branch copies them.
    /// </summary>
    public void SetSequence_level(int Number,bool IsRandom)
    {
        if (IsRandom)
        {
            levelSequenceDetails = levelSequenceScriptable.lst_LevelSequenceDetails[UnityEngine.Random.Range(0, levelSequenceScriptable.lst_LevelSequenceDetails.Count)];
        }
        else
        {
            // Wraps the server value: an index of 7 with 5 entries selects entry 2.
            levelSequenceDetails = levelSequenceScriptable.lst_LevelSequenceDetails[(Number) % (levelSequenceScriptable.lst_LevelSequenceDetails.Count)];
            StartLevel = levelSequenceDetails.startLevel;
            EndLevel = levelSequenceDetails.endLevel;
        }
        SetLevelSequence(levelSequenceDetails.sequenceId);
    }

    /// <summary>
    /// Coroutine that waits for the request and expects a JSON object whose "incrementalvalue"
    /// object holds "N". A request error or a body that is not an object falls back to a random
    /// sequence.
    /// </summary>
    public IEnumerator GetLevelSequenceFromServer()
    {
        int sequence = 0;
        string url = "https://levels.example/api/incrementalvar.php";
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            Dictionary<string, object> result1 = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (result1 == null)
            {
                SetSequence_level(0, true);
                www.Dispose();
                yield break;
            }
            foreach (var kvp in result1)
            {
                switch (kvp.Key)
                {
                    case "incrementalvalue":
                        Dictionary<string, object> ydata = (Dictionary<string, object>)kvp.Value;
                        foreach (var kvp1 in ydata)
                        {
                            switch (kvp1.Key)
                            {
                                case "N":
                                    // The value is converted to text and parsed as an int. If "N"
                                    // never appears, sequence stays 0 and entry 0 is used.
                                    sequence = (kvp1.Value).ToString().TryParseInt(0);
                                    break;
                            }
                        }
                        break;
                }
            }
            SetSequence_level(sequence,false);
        }
        else
        {
            SetSequence_level(0, true);
        }
        // Disposed on the success and error paths; the null-result branch disposes before its
        // early exit.
        www.Dispose();
    }

    /// <summary>
    /// Returns -1 when no sequence has been stored yet.
    /// </summary>
    public static int GetLevelSequence()
    {
        return PlayerPrefs.GetInt("LevelSequence", -1);
    }

    /// <summary>
    /// Stores the sequence id rather than a list index; Awake later uses it to find the entry again
    /// by sequenceId.
    /// </summary>
    public static void SetLevelSequence(int sequence)
    {
        PlayerPrefs.SetInt("LevelSequence", sequence);

    }
    #endregion
}
