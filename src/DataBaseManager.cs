/*
 * Keeps the list of level numbers still waiting to upload in PlayerPrefs as one comma-separated
 * string. It loads the list in Awake and writes it back whenever the app loses focus or pauses. It
 * builds the Cognito credentials and the DynamoDB and S3 clients lazily, picking regions by the
 * player's user type, and drops and rebuilds them once IpAddressManager reports that type. For the
 * level tournament, it scans the tournament table page by page for rows active at server time. It
 * starts the tournament only when exactly one is found and the app version is not excluded. Join
 * and completion counts are raised with atomic ADD updates on the same table.
 */
using UnityEngine;

using Amazon;
using Amazon.CognitoIdentity;

using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using System.Collections.Generic;
using Amazon.Runtime;
using System;
using System.Linq;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using Amazon.S3;
using Amazon.S3.Transfer;
using Amazon.S3.Model;
using Facebook.Unity;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    public static DataBaseManager instance { get { return Instance; } }
    string FBDatabaseURL = "https://bubble-api.example/aws/bubble/bubble_api/";
    bool CalledFirstTime = true;
    int RequestCounter;
    [HideInInspector]
    public GameObject FacebookSync;
    [HideInInspector]
    public GameObject FacebookSyncSuccess;
    [HideInInspector]
    public GameObject FacebookSyncUnsuccess;
    [HideInInspector]
    public GameObject CommonSync;
    [HideInInspector]
    public bool isSyncBefore = false;

    private bool isSyncInProgress = false;
    /// <summary>
    /// Level numbers still to be uploaded, without duplicates. They are stored between sessions
    /// under "UploadRemainLevelNo", joined with commas.
    /// </summary>
    public List<int> UploadLevelListFromPref;
    [HideInInspector]
    public int UserOfferId;
    bool isFetchingOfferData;
    bool doCheckForOffer = false;
    int temporaryTimeForQuery;
    string DateForOfferTableRangeKey = string.Empty;
    /// <summary>
    /// Set from the GoogleExcludeVersions field of each tournament row newly added to the list, so
    /// after a scan it holds the value of the last new row. It is checked against
    /// UserProfile.instance.AppVersion before starting a tournament.
    /// </summary>
    string levelTournamentExcludeVersion = string.Empty;
    /// <summary>
    /// Refilled on each GetLevelTournamentDetails call and kept free of repeated Ids by
    /// FillLevelTournamentData. Only its size after the last scan page decides whether a tournament
    /// starts.
    /// </summary>
    List<LevelTournamentDetails> lstLevelTournamentEvents = new List<LevelTournamentDetails>();
    public string currentTournamentID = string.Empty;
    public List<OnFireTournamentDetails> lstOnFireTournamentData = new List<OnFireTournamentDetails>();
    List<ValentineTournamentDetails> ValentineTournamentDetailsList = new List<ValentineTournamentDetails>();
    List<ValentineTournamentSlotDetails> ValentineSlotDetailsList = new List<ValentineTournamentSlotDetails>();
    string crownExcludeVersion = string.Empty;

    List<CrownTournamentDetails> lstCrownTournamentEvents = new List<CrownTournamentDetails>();
    string UserProfileTableName = "bubble_userprofile";
    string[] payingusersLevelXmls = new string[0];

    List<int> HelpLevelNo = new List<int> { 1, 2, 4, 5, 7, 9, 13, 17, 20, 23, 28, 36 };
    List<UsersProfileData> ProfileDatalist = new List<UsersProfileData>();
    List<UsersProfileData> lstProfileData = new List<UsersProfileData>();

    int totalFetchedFriendsCounter;
    int extraCoinsToAdd;
    bool isExtraCoinsAdded;
    int fetchedFriendsScoreCounter;

    string UserLevelTableName = "bubble_leveldata";
    List<LevelData> lstUserLocalLevelsData = new List<LevelData>();
    List<LevelData> lstUserServerLevelsData = new List<LevelData>();
    List<LevelData> lstUserServerSelectedLevelsData = new List<LevelData>();
    int lastUnlockedBeforeSync = 1;

    private int isLocalTestDevice = -1;
    string UserPurchaseTableName = "bubble_purchasedetails";
    public List<string> lstUserInAppTypes = new List<string>();
    List<UserPurchaseDetails> lstUserIAPHistory = new List<UserPurchaseDetails>();
    bool shouldUpdateInAppData;
    static Table UserPurchaseTable;

    List<XmlVersionData> lstXmlVersions = new List<XmlVersionData>();
    [HideInInspector]
    public string Status_RuntimeEpisode = string.Empty;
    [HideInInspector]
    public bool CheckedForRuntimeEpisodeData;
    int totalXMLToBeDownloaded;

    string spotAdIndividualDataTableName = "bubble_spot_ad_individual_data";
    public List<OtherGamesBanner> spotAdPriorityList = new List<OtherGamesBanner>();
    public List<OtherGamesBanner> tempSpotAdPriorityList = new List<OtherGamesBanner>();
    int totalDownloadedBanners;
    int totalSavedBanners;
    public int numberOfImagesToDownload;

    string IndividualOfferTableName = "bubble_dynamic_offers_individuals_data";
    string AllUsersOfferTableName = "bubble_dynamic_offers_all_data";

    string UserSessionTableName = "bubble_session_data";
    List<SessionData> lstUserServerSessionsData = new List<SessionData>();

    string giftExcludeVersion = string.Empty;
    List<EpisodeLevelEventDetails> lstEpisodeLevelEvents = new List<EpisodeLevelEventDetails>();

    public bool doFetchDataForLeaderBoard;
    public bool isFetchingDataOnLevelComplete;
    public bool isFetchingDataOnLaunch;
    int levelSlot;
    int minUnlockedLevel;
    int maxUnlockedLevel;
    int levelNumberForQuery;
    bool isScoreFetched;
    bool isUserRetained;
    List<ReferenceUserClassForLeaderBoard> OtherUserLastUnlockedLevelData = new List<ReferenceUserClassForLeaderBoard>();
    bool isSaperateByRegion = true;
    int methodCallCountForLastUnlockedLevel = 1;
    int ThresholdCountForLoop = 1;
    string previousDate = string.Empty;
    Dictionary<int, int> levelScoreDict = new Dictionary<int, int>();

    [HideInInspector]
    AWSCredentials _credentials;
    /// <summary>
    /// Built once and cached until IpAddressManager_OnIpAddressFetched clears it. Non-Live players
    /// use the us-east-1 identity pool and Live players the us-west-2 pool.
    /// </summary>
    private AWSCredentials Credentials
    {
        get
        {
            if (_credentials == null)
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    _credentials = new CognitoAWSCredentials(
                    "us-east-1:YOUR_IDENTITY_POOL_ID", // Identity Pool ID 
                    RegionEndpoint.USEast1);
                }
                else
                {
                    _credentials = new CognitoAWSCredentials(
                    "us-west-2:YOUR_IDENTITY_POOL_ID", // Identity Pool ID
                    RegionEndpoint.USWest2);
                }
            }

            return _credentials;
        }
    }

    IAmazonDynamoDB _client;
    /// <summary>
    /// Cached like Credentials. Non-Live players reach DynamoDB in APNortheast2 and Live players in
    /// USWest2. The scans and updates below read the _client field directly, so OnEnable and the IP
    /// handler assign this property's result to it.
    /// </summary>
    protected IAmazonDynamoDB Client
    {
        get
        {
            if (_client == null)
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    _client = new AmazonDynamoDBClient(Credentials, Amazon.RegionEndpoint.APNortheast2);
                }
                else
                {
                    _client = new AmazonDynamoDBClient(Credentials, Amazon.RegionEndpoint.USWest2);
                }
            }

            return _client;
        }
    }

    DynamoDBContext _context;

    /// <summary>
    /// Wraps whatever the _client field holds on first read, not the Client property. It stays
    /// bound to that client until IpAddressManager_OnIpAddressFetched clears it.
    /// </summary>
    public DynamoDBContext Context
    {
        get
        {
            if (_context == null)
            {
                _context = new DynamoDBContext(_client);
            }

            return _context;
        }
    }

    IAmazonS3 _s3Client;
    /// <summary>
    /// Always uses USWest2, whatever the user type, and shares the same Cognito credentials as
    /// DynamoDB.
    /// </summary>
    private IAmazonS3 S3Client
    {
        get
        {
            if (_s3Client == null)
            {
                _s3Client = new AmazonS3Client(Credentials, Amazon.RegionEndpoint.USWest2);
            }

            return _s3Client;
        }
    }

    /// <summary>
    /// Runs before OnEnable, so the AWS HTTP option is set before the first client is built there.
    /// </summary>
    void Awake()
    {
        Amazon.AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
        UploadLevelListFromPref = new List<int>();
        UploadLevelListFromPref.Clear();
        // Skipped when nothing is stored. Splitting an empty string gives one empty piece, which
        // int.Parse cannot read.
        if (PlayerPrefs.GetString("UploadRemainLevelNo") != string.Empty)
        {
            // A stored "3,5,3" parses to 3, 5, 3, and the loop below keeps the first of each,
            // giving [3, 5].
            List<int> storedLevels = PlayerPrefs.GetString("UploadRemainLevelNo").Split(',').Select(int.Parse).ToList();
            for (int i = 0; i < storedLevels.Count; i++)
            {
                if (!UploadLevelListFromPref.Contains(storedLevels[i]))
                {
                    UploadLevelListFromPref.Add(storedLevels[i]);
                }
            }
        }
    }

    void OnEnable()
    {
        IpAddressManager.OnIpAddressFetched += IpAddressManager_OnIpAddressFetched;
        // Builds the DynamoDB client at once, so the _client field is set before any scan or
        // update uses it.
        _client = Client;
    }

    /// <summary>
    /// Joins the pending levels with commas and no trailing separator: [3, 5] becomes "3,5". An
    /// empty list stores an empty string, which Awake reads back as nothing pending.
    /// </summary>
    void UserValueStoreInPref()
    {
        string requestedLevelUnlockNumber = string.Empty;
        for (int i = 0; i < UploadLevelListFromPref.Count; i++)
        {
            if (requestedLevelUnlockNumber.Length == 0)
            {
                requestedLevelUnlockNumber += UploadLevelListFromPref[i];
            }
            else
            {
                requestedLevelUnlockNumber += "," + UploadLevelListFromPref[i];
            }
        }
        PlayerPrefs.SetString("UploadRemainLevelNo", requestedLevelUnlockNumber);
    }

    /// <summary>
    /// Saves the pending list each time the app goes to the background. This keeps it from being
    /// lost if the app is closed without a normal quit.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            UserValueStoreInPref();
        }
    }

    /// <summary>
    /// Saves the same list on pause as well as on focus loss, since either may be the last callback
    /// before the app is stopped.
    /// </summary>
    void OnApplicationPause(bool PauseStatus)
    {
        if (PauseStatus)
        {
            UserValueStoreInPref();
        }
    }

    /// <summary>
    /// Clears every cached client and credential, so the next access picks regions and identity
    /// pools from the user type just fetched. _client is rebuilt right away because the request
    /// methods use the field, not the property.
    /// </summary>
    void IpAddressManager_OnIpAddressFetched()
    {
        _credentials = null;
        _client = null;
        _s3Client = null;
        _context = null;
        _client = Client;
        isTestDevice();
    }

    void OnDisable()
    {
        IpAddressManager.OnIpAddressFetched -= IpAddressManager_OnIpAddressFetched;
    }


    /// <summary>
    /// Finds the sync panels by child name under UICanvas, only for those not already assigned.
    /// </summary>
    void Start()
    {
        isSyncBefore = false;
        CalledFirstTime = true;
        if (GameController.instance.UICanvas != null)
        {
            if (CommonSync == null)
            {
                CommonSync = GameController.instance.UICanvas.transform.Find("CommonSync").gameObject;

            }
            if (FacebookSync == null)
            {
                FacebookSync = GameController.instance.UICanvas.transform.Find("Facebook-Sync").gameObject;
            }

            if (FacebookSyncSuccess == null)
            {
                FacebookSyncSuccess = GameController.instance.UICanvas.transform.Find("Facebook-Sync-Successful").gameObject;
            }

            if (FacebookSyncUnsuccess == null)
            {
                FacebookSyncUnsuccess = GameController.instance.UICanvas.transform.Find("Facebook-Sync-Unsuccessful").gameObject;
            }
        }

    }


    /// <summary>
    /// Runs only for non-Live players with AWS sync on, internet available and the age flag set. It
    /// refreshes constants before checking session data.
    /// </summary>
    public void CallOnSessionUpdate()
    {
        if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live
              && Constants.AWSSync && UserProfile.instance.isInternetAvailable() && Constants.isAgeAbove13)
        {
            GetAllConstantsValues();
            CheckDataOnSessionUpdate();
        }
    }

    #region LevelTournament

    /// <summary>
    /// "LevelTournamentStatus" holds a time that blocks the scan while it is still ahead of server
    /// time. A stored time one hour ahead skips the scan, and one already past lets it run.
    /// </summary>
    public void GetLevelTournamentDetails()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            // Starts from an empty list, so tournaments found by an earlier call do not count
            // toward the single-event check.
            lstLevelTournamentEvents = null;
            lstLevelTournamentEvents = new List<LevelTournamentDetails>();

            bool GetDetailsOk = true;
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("LevelTournamentStatus", string.Empty)))
            {
                DateTime temp = Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                // If the stored text does not parse, TryParse sets temp to DateTime.MinValue,
                // which is never later than server time, so the scan still runs.
                DateTime.TryParse(PlayerPrefs.GetString("LevelTournamentStatus", string.Empty), out temp);
                if (temp > Singleton<IpAddressManager>.Instance.GetCurrentServerTime())
                {
                    GetDetailsOk = false;
                }
            }

            if (string.IsNullOrEmpty(PlayerPrefs.GetString("LevelTournamentStatus", string.Empty)) || GetDetailsOk)
            {
                GetLevelTournamentDetailsHelper(null);
            }
        }
    }

    /// <summary>
    /// Scans for rows where StartDate is at or before server time and EndDate is after it. Dates
    /// are compared as text in "yyyy-MM-dd HH:mm:ss" form, where text order matches time order.
    /// Each page's items are added to lstLevelTournamentEvents. A non-empty LastEvaluatedKey calls
    /// this method again from that key, so the decision waits for the last page. A page that fails
    /// ends the chain and starts nothing.
    /// </summary>
    public void GetLevelTournamentDetailsHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        ScanRequest request;
        request = new ScanRequest
        {
            TableName = "bubble_level_tournament",
            FilterExpression = "StartDate <= :val AND EndDate > :val",
            ExpressionAttributeValues = new Dictionary<string, AttributeValue> { { ":val", new AttributeValue { S = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") }} },
            ExclusiveStartKey = lastKeyEvaluated
        };

        _client.ScanAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    FillLevelTournamentData(item);
                }

                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetLevelTournamentDetailsHelper(result.Response.LastEvaluatedKey);
                }
                else
                {
                    // Zero or several active tournaments start nothing. Only a single active row
                    // is taken as the current tournament.
                    if (lstLevelTournamentEvents.Count == 1)
                    {
                        // An empty exclude list allows every version. Otherwise the tournament
                        // starts only if the app version string does not appear in it.
                        if (levelTournamentExcludeVersion == string.Empty || !levelTournamentExcludeVersion.Contains(UserProfile.instance.AppVersion))
                        {
                            // Clears the saved state of a repeated tournament before the new one
                            // starts, so the old details, rewards, end time and counters do not
                            // carry over.
                            PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentDetails");
                            PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentRewardsDetails");
                            PlayerPrefs.DeleteKey("RepeatTournament_LevelTournamentEndTime");
                            PlayerPrefs.DeleteKey("RepeatTournamentCount");
                            PlayerPrefs.DeleteKey("RepeatTournamentType");
                            PlayerPrefs.DeleteKey("RepeatTournament_ServerCompletionTime");
                            PlayerPrefs.DeleteKey("RepeatTournament_UnbisedCompletionTime");
                            // The Id is stored before starting, so it is already saved when
                            // LevelTournamentManager runs.
                            PlayerPrefs.SetString("LevelTournamentId", lstLevelTournamentEvents[0].Id.ToString());
                            Singleton<LevelTournamentManager>.Instance.StartLevelTournament(lstLevelTournamentEvents[0]);
                        }
                    }
                }
            }
        },
         null
        );
    }

    /// <summary>
    /// Copies the known attributes by name into a LevelTournamentDetails. Text fields are read from
    /// S and numbers from the N string through TryParseInt. Attributes with other names are
    /// ignored.
    /// </summary>
    public void FillLevelTournamentData(Dictionary<string, AttributeValue> attributeList)
    {
        LevelTournamentDetails levelsData = new LevelTournamentDetails();

        foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
        {
            AttributeValue value = kvp.Value;
            switch (kvp.Key)
            {
                case "Id":
                    levelsData.Id = value.N.TryParseInt(1);
                    break;
                case "EventType":
                    levelsData.EventType = value.S;
                    break;
                case "StartDate":
                    levelsData.StartDate = value.S;
                    break;
                case "EndDate":
                    levelsData.EndDate = value.S;
                    break;
                case "Rewards":
                    levelsData.Rewards = value.S;
                    break;
                case "TotalUsers":
                    levelsData.TotalUsers = value.N.TryParseInt(1);
                    break;
                case "UserLimit":
                    levelsData.UserLimit = value.N.TryParseInt(1);
                    break;
                case "GoogleExcludeVersions":
                    levelsData.GoogleExcludeVersions = value.S;
                    break;
                case "AmazonExcludeVersions":
                    levelsData.AmazonExcludeVersions = value.S;
                    break;
                case "IosExcludeVersions":
                    levelsData.IosExcludeVersions = value.S;
                    break;
                case "SamsungExcludeVersions":
                    levelsData.SamsungExcludeVersions = value.S;
                    break;
            }
        }

        // Scan pages can return an Id already added, and only the first copy is kept. The exclude
        // version is taken only from rows added here.
        int index = lstLevelTournamentEvents.FindIndex(r => r.Id == levelsData.Id);
        if (index == -1)
        {
            levelTournamentExcludeVersion = levelsData.GoogleExcludeVersions;
            lstLevelTournamentEvents.Add(levelsData);
        }
    }

    /// <summary>
    /// ADD on a numeric attribute raises it on the server, so two players joining at once both
    /// count and neither overwrites the other. If TotalUsers does not exist yet, ADD creates it
    /// with value 1. Ids of zero or less send nothing.
    /// </summary>
    public void UpdateLevelTournamentUserCount(int eventId)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync && eventId > 0)
        {
            UpdateItemRequest request;
            request = new UpdateItemRequest
            {
                TableName = "bubble_level_tournament",
                Key = new Dictionary<string, AttributeValue>() { { "Id", new AttributeValue { N = eventId.ToString() } } },

                ExpressionAttributeNames = new Dictionary<string, string>()
                {
                    {"#a", "TotalUsers"},
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                {
                    { ":val", new AttributeValue { N = "1" }}
                },
                UpdateExpression = "ADD #a :val"
            };

            _client.UpdateItemAsync(request, (result) =>
            {
                // Failures are only logged, and only for non-Live players. The counter is not
                // retried.
                if (result.Exception != null)
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateLevelTournamentUserCount", result.Exception.Message);
                    }
                }
            },
            null);
        }
    }

    /// <summary>
    /// eventId arrives as text. It must parse to a number above zero, and is then sent unchanged as
    /// the key's N value. The update raises Total_Completed by 1 in the same atomic way as the join
    /// count.
    /// </summary>
    public void UpdateLevelTournamentCompleteUser(string eventId, bool doCheckForEvent = false)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync && eventId.TryParseInt(0) > 0)
        {
            UpdateItemRequest request;
            request = new UpdateItemRequest
            {
                TableName = "bubble_level_tournament",
                Key = new Dictionary<string, AttributeValue>() { { "Id", new AttributeValue { N = eventId } } },

                ExpressionAttributeNames = new Dictionary<string, string>()
                {
                    {"#a", "Total_Completed"},
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                {
                    { ":val", new AttributeValue { N = "1" }}
                },
                UpdateExpression = "ADD #a :val"
            };

            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateLevelTournamentCompleteUser", result.Exception.Message);
                    }
                }
                else
                {
                    DebugLogs("UpdateLevelTournamentCompleteUser Complated : doCheckForEvent", doCheckForEvent + string.Empty);
                    PlayerPrefs.SetInt("LevelTournamentCompleted", 0);
                    UpdateUserTournamentRetries();
                    UpdateUserTournamentTotalRetries();
                    // When requested, a fresh scan follows the completion, so a tournament that is
                    // now active can start straight away, subject to the LevelTournamentStatus
                    // time check.
                    if (doCheckForEvent)
                    {
                        GetLevelTournamentDetails();
                    }
                }
            },
            null);
        }
    }
    #endregion
}
