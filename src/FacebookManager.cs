/*
 * Wraps the Facebook SDK for the game. FB_Init restores the cached player identity from
 * PlayerPrefs and, for players flagged above 13, starts SDK init. The init callback fires
 * OnInitCompleted, handles deferred campaign link data and, for a remembered login, schedules
 * MeHandler. Login or MeHandler lead to GetGrantedPermissionList, which fills the permission map
 * and calls GetMeData; that stores the player's id and name, then starts friend lists, picture
 * downloads and profile sync. Results reach callers only through the static events, and shared
 * lists hold friends, gift requests and pending downloads until ClearUserAllData or Logout empties
 * them.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;
using System;
using System.Linq;
//Attech this prefabs to the Gamesetup.
public class FacebookManager : Singleton<FacebookManager>
{	
    public const string FacebookAppID = "YOUR_FACEBOOK_APP_ID";   

    /// <summary>
    /// Replaced with a new TWManager on every FB_Init, and only initialised in Start_Called when
    /// Constants.isAgeAbove13 is set.
    /// </summary>
    public TWManager twitterInstance;

	[HideInInspector]
	public bool isUserFriendsPermission = false;

	[HideInInspector]
	public bool isEmailPermission = false;

    [HideInInspector]
    public bool isUserChanged = false;

    [HideInInspector]
    public bool isFBInitialized = false;

    [HideInInspector]
    public bool isTwitterAvaiable = false;

    [HideInInspector]
    public bool isInviteFriendAvaiable=false;

	/// <summary>
	/// Maps each permission name to the string "granted". GetGrantedPermissionList fills it only
	/// while it is empty, so it is reused until ClearUserAllData, while ReAuthorized_Callback
	/// overwrites entries by key.
	/// </summary>
	Dictionary<string, string> permissionList = new Dictionary<string, string>();	
	/// <summary>
	/// Friends who play, plus the player's own entry added by GetMeData; entries are unique by id,
	/// and fetchServerImageAtUrl fills their sprite and isImageDownloaded.
	/// </summary>
	public List<PlayingFriendsData> lstPlayingFriendsData = new List<PlayingFriendsData>();
	public List<InvitableFriendsData> lstInvitableFriendsData = new List<InvitableFriendsData>();
	/// <summary>
	/// Gift requests, kept at most once per sender id and data string; GetAppRequestData deletes
	/// later duplicates on the server.
	/// </summary>
	public List<AppRequestsData> lstAppRequestsData = new List<AppRequestsData>();
	public List<FriendsLevelData> lstFriendsLevelData = new List<FriendsLevelData>();
    
	/// <summary>
	/// Pending picture downloads for playing friends. fetchServerImageAtUrl drains this queue and
	/// refills it with friends whose picture is still missing.
	/// </summary>
	List<ImageUrlDownload> lstPlayingFriendsImage = new List<ImageUrlDownload>();
	List<ImageUrlDownload> lstInvitableFriendsImage = new List<ImageUrlDownload>();
	[HideInInspector]
	public List<int> lstFetchedLevelNo = new List<int>();

	[HideInInspector]
	public string MeName = "Guest User";
	/// <summary>
	/// Equals DefaultId until GetMeData stores the real id. GetMeData compares the previous value
	/// with DefaultId to tell a first login from a change of account.
	/// </summary>
	[HideInInspector]
	public string MeId = "1";
	[HideInInspector]
	public string MeGender = "none";
	[HideInInspector]
	public string MeAge_Range = "none";
	[HideInInspector]
	public string DefaultId="1";
	[HideInInspector]
	public string FBEmailId=string.Empty;

    /// <summary>
    /// Static, so subscriptions outlive any single scene object; owners must remove their handlers
    /// themselves.
    /// </summary>
    public static event Action<bool> OnInitCompleted;
    public static event Action<bool> OnLoginCompleted;
    public static event Action<bool> OnLogoutCompleted;
    public static event Action<Dictionary<string, string>> OnGrantedPermissionListReceived;
    public static event Action<List<PlayingFriendsData>> OnPlayingFriendsListReceived;
    public static event Action<List<InvitableFriendsData>> OnInvitableFriendsListReceived;
    public static event Action<List<AppRequestsData>> OnApprequestListReceived;
    public static event Action<string> OnImageDownloadCompleted;
    public static event Action<bool> OnShareCompleted;
   
	/// <summary>
	/// Read when the SDK answers, not when the request is made, so overlapping SendAppRequest calls
	/// deliver their results to the most recent handler.
	/// </summary>
	Action<bool, List<object>> appRequestsCallback;

    [HideInInspector]
    public double currentFbTimestamp;

	[HideInInspector]
	public double hours = 86400;

	/// <summary>
	/// Guards GetAppRequestData against overlapping graph calls. It is set before the request and
	/// cleared first thing in the callback; while it is set, further calls only report the current
	/// list.
	/// </summary>
	bool isAppRequesCalled = false;

	[HideInInspector]
	public string FBBanner_Path="https://s3-us-west-2.amazonaws.com/bubble-shooter/fbimages/";
	[HideInInspector]
	public string FBStoreLink="https://www.lannolin.example";

	[HideInInspector]
	public string TWStoreLink="http://www.lannolin.example/pastry-pop-51.html";
    
	/// <summary>
	/// Backed by PlayerPrefs, so the choice survives restarts. A missing key counts as enabled
	/// through the default of 1, and any stored value other than 1 counts as disabled.
	/// </summary>
	public bool EnableFacebookEventLog
    {
		get {
			if (PlayerPrefs.GetInt("EnableFacebookEventLog", 1)==1) {
				return true;
			}
			return false;
		}
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("EnableFacebookEventLog", 1);
            }
            else
            {
                PlayerPrefs.SetInt("EnableFacebookEventLog", 0);
            }
        }
    }
	/// <summary>
	/// Uses the same PlayerPrefs scheme as EnableFacebookEventLog under its own key, also
	/// defaulting to enabled.
	/// </summary>
	public bool EnableFacebookPurchaseEventLog
	{
		get {
			if (PlayerPrefs.GetInt("EnableFacebookPurchaseEventLog", 1)==1) {
				return true;
			}
			return false;
		}
		set
		{
			if (value)
			{
				PlayerPrefs.SetInt("EnableFacebookPurchaseEventLog", 1);
			}
			else
			{
				PlayerPrefs.SetInt("EnableFacebookPurchaseEventLog", 0);
			}
		}
	}

    /// <summary>
    /// Logs through FB.LogPurchase only when event logging is on and DataBaseManager does not
    /// report a test device. Currency is passed both as the argument and as fb_currency, and sku,
    /// productType and description go in as iap_ parameters.
    /// </summary>
    public void TrackInAppPurchaseEvent(float purchaseAmount,string currency, string sku,string productType, string description)
    {
        if (EnableFacebookEventLog && !Singleton<DataBaseManager>.Instance.isTestDevice())
        {
            Dictionary<string, object> eventParameters = new Dictionary<string, object>();
            eventParameters["fb_currency"] = currency;

            //for android
            eventParameters["iap_product_title"] = description;
            eventParameters["iap_product_id"] = sku;
            eventParameters["iap_product_type"] = productType;

            FB.LogPurchase(purchaseAmount, currency, eventParameters);
        }
    }
    /// <summary>
    /// Order matters: Start_Called may call twitterInstance.Init, and Awake_Called is what creates
    /// that instance.
    /// </summary>
    public void FB_Init()
    {
        Awake_Called();
        Start_Called();
    }
    /// <summary>
    /// Resets ids, links and the invite flag to fixed values on every call; FBStoreLink is assigned
    /// twice, so only the second value remains.
    /// </summary>
    void Awake_Called()
	{			
		MeId = "1";
		DefaultId = "1";
        twitterInstance = new TWManager();
		isInviteFriendAvaiable=false;

        FBStoreLink="https://www.lannolin.example";
        FBStoreLink="https://play.google.com/store/apps/details?id=com.lannolin.bubble.pop.bubble.shooter.puzzle.game.match3";
		TWStoreLink = "http://www.lannolin.example/pastry-pop-51.html";
		FBBanner_Path="https://s3-us-west-2.amazonaws.com/bubble-shooter/fbimages/";
	}
	
    /// <summary>
    /// Returns true only when Constants.isFacebookAvaiable is set and Unity reports carrier data or
    /// local network reachability. Nearly every graph call here is gated on this, so with the flag
    /// off the manager does no network work.
    /// </summary>
    public bool isInternetAvailable() 
	{
        if (Constants.isFacebookAvaiable)
        {
            return (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork
                        || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) ? true : false;
        }
        return false;
	}

	/// <summary>
	/// Reloads the cached identity, falling back to DefaultId and "Guest User", then writes id and
	/// name back so both keys exist from the first run. Facebook is enabled and initialised only
	/// when Constants.isAgeAbove13 is set.
	/// </summary>
	void Start_Called() 
	{				
		MeId = PlayerPrefs.GetString ("FacebookId",DefaultId);
		MeName = PlayerPrefs.GetString ("FacebookName", "Guest User");
		MeGender = PlayerPrefs.GetString ("FacebookGender", "none");
		MeAge_Range = PlayerPrefs.GetString ("FacebookAgeRange", "0_0");
		
		PlayerPrefs.SetString ("FacebookId",MeId);
		PlayerPrefs.SetString ("FacebookName",MeName);

        if (Constants.isAgeAbove13)
        {
            Constants.isFacebookAvaiable = true;
            InitializeFacebook();

            isTwitterAvaiable = true;
            twitterInstance.Init();
        }
	}

	void OnEnable() 
	{		
	}
	void OnDisable() 
	{
	}

	/// <summary>
	/// FB.Init is called only once per process. If the SDK is already up, OnInitComplete runs
	/// directly so the init flow and its events still happen. The third argument is the SDK's auth
	/// response type.
	/// </summary>
	public void InitializeFacebook () 
	{
		if (!FB.IsInitialized) 
		{
			FB.Init (OnInitComplete, OnHideUnity, "rerequest");
		} 
		else 
		{
			OnInitComplete ();
		}
	}
	/// <summary>
	/// Reports false when offline even if the SDK holds a token, so callers cannot tell offline
	/// apart from logged out.
	/// </summary>
	public bool isUserLoggedIn()
	{
		if (isInternetAvailable()) 
		{
            return FB.IsLoggedIn;
		}
		return false;
	}
    void OnInitComplete() 
	{
		// App activation is logged only when the SDK actually came up and the event-log setting is
		// on.
		if (FB.IsInitialized) 
		{
			// Signal an app activation App Event
			if (EnableFacebookEventLog) {
				FB.ActivateApp ();
			}					
		}
		isFBInitialized = FB.IsInitialized;

        //Call when logged out or first time login screen
		if (OnInitCompleted != null && PlayerPrefs.GetInt ("isFacebookLoginDone", 0) == 0) 
		{
			OnInitCompleted.Invoke (FB.IsLoggedIn);
		}

		// When the player is logged out, online and sync is on, DataBaseManager's delayed profile
		// routine starts with a one second delay.
		if (!FB.IsLoggedIn && Constants.AWSSync &&isInternetAvailable()) {			
			StartCoroutine (Singleton<DataBaseManager>.Instance.GetProfileWithDelay(1.0f));
		}

		// "NA" marks a key that was never written. Deferred link data is fetched only when all
		// three keys are unwritten; once they are written, even as empty strings, the later
		// branches decide whether to resend.
		if (PlayerPrefs.GetString ("Facebook_Ref", "NA") == "NA" && PlayerPrefs.GetString ("Facebook_TargetUrl", "NA") == "NA"&& PlayerPrefs.GetString ("Facebook_Url", "NA") == "NA") {
			// Gets Deferred deep link. Be sure to log an app event if campaign data is found
			FB.Mobile.FetchDeferredAppLinkData( 
				delegate(IAppLinkResult result) {
                    if (result != null)
                    {
                        PlayerPrefs.SetString("Facebook_Ref", result.Ref);
                        PlayerPrefs.SetString("Facebook_TargetUrl", result.TargetUrl);
                        PlayerPrefs.SetString("Facebook_Url", result.Url);

                        // Campaign data is sent when any of the three stored fields is non-empty.
                        // Otherwise FetchDeferredAppLinkData becomes 2, which matches neither
                        // later branch, so later launches stop here.
                        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("Facebook_Ref", "NA")) || !string.IsNullOrEmpty(PlayerPrefs.GetString("Facebook_TargetUrl", "NA")) || !string.IsNullOrEmpty(PlayerPrefs.GetString("Facebook_Url", "NA")))
                        {
                            UserProfile.instance.SendCampaignData(false);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("FetchDeferredAppLinkData", 2);
                        }
                    }
				}
			);

		} 
		else if (PlayerPrefs.GetInt ("FetchDeferredAppLinkData", 0) == 0) {
			if (!string.IsNullOrEmpty (PlayerPrefs.GetString ("Facebook_Ref", "NA")) || !string.IsNullOrEmpty (PlayerPrefs.GetString ("Facebook_TargetUrl", "NA")) || !string.IsNullOrEmpty (PlayerPrefs.GetString ("Facebook_Url", "NA")))
            {
				UserProfile.instance.SendCampaignData (false);
			} else {
				PlayerPrefs.SetInt ("FetchDeferredAppLinkData", 2);
			}

		} 
		else if (PlayerPrefs.GetInt ("FetchDeferredAppLinkData", 0) == 1 && !string.IsNullOrEmpty(UserProfile.uniqueId))
        {
			UserProfile.instance.SendCampaignData (true);
		}

        if (PlayerPrefs.GetInt ("isFacebookLoginDone", 0) == 1) {
			// Invoke calls the method by name string, so renaming MeHandler would silently stop
			// this delayed call.
			Invoke ("MeHandler", 0.5f);
		} 
	}

    void RefreshCallback(IAccessTokenRefreshResult result)
    {
        if (FB.IsLoggedIn)
        {
        }
    }

	/// <summary>
	/// Restarts the signed-in flow for a remembered login. Permissions are requested, which chains
	/// into GetMeData, along with an access token refresh. OnInitCompleted then fires with the
	/// login state, but only when online.
	/// </summary>
	public void MeHandler()
	{
        if (isInternetAvailable()) 
		{
			if (FB.IsLoggedIn) 
			{
				GetGrantedPermissionList ();
                FB.Mobile.RefreshCurrentAccessToken(RefreshCallback);


			}

			if (OnInitCompleted != null) 
			{
				OnInitCompleted.Invoke (FB.IsLoggedIn);
			}
		}
	}

	void OnHideUnity(bool isGameShown)
	{
	}

	/// <summary>
	/// When already logged in, OnLoginCompleted fires at once, before profile data loads, and fires
	/// again later from GetMeData. Otherwise the login dialog asks for public_profile, user_friends
	/// and email. This method invokes OnLoginCompleted without a null check, so a listener must be
	/// subscribed before it is called.
	/// </summary>
	public void Login()
	{
		if (FB.IsInitialized) 
		{
			isUserFriendsPermission = false;
			isEmailPermission = false;
			if (FB.IsLoggedIn) 
			{
				permissionList.Clear ();

                OnLoginCompleted.Invoke(FB.IsLoggedIn);
                if (FB.IsLoggedIn) 
				{
					PlayerPrefs.SetInt ("isFacebookLoginDone", 1);
					PlayerPrefs.SetInt ("isFacebookLoginSucessfully", 1);
					GetGrantedPermissionList ();
				}
			} 
			else 
			{
                FB.LogInWithReadPermissions(new List<string>() { "public_profile","user_friends", "email"}, handleFacebookLoginResult);
            }
		}
		else 
		{
			// Not initialised: init starts in the background and failure is reported at once, so
			// the player must call Login again after init completes.
			if (!FB.IsInitialized) 
			{
				FB.Init(() => {
					if (EnableFacebookEventLog) {
						FB.ActivateApp();
					}    
				},null,null);
			}
			OnLoginCompleted.Invoke(false);
		}

	}

	/// <summary>
	/// On success this only persists the login flags and starts the permission chain, and
	/// OnLoginCompleted(true) comes later from GetMeData. On failure or cancel it reports false at
	/// once.
	/// </summary>
	protected void handleFacebookLoginResult(ILoginResult result)
	{
		if (FB.IsLoggedIn) 
		{
			PlayerPrefs.SetInt ("isFacebookLoginDone", 1);
			PlayerPrefs.SetInt ("isFacebookLoginSucessfully", 1);

			GetGrantedPermissionList();
		} 
		else if (OnLoginCompleted != null) 
		{
            OnLoginCompleted.Invoke(FB.IsLoggedIn);
		}
	}

	/// <summary>
	/// Empties every cached list and the permission map. MeId, MeName and PlayerPrefs are left
	/// alone, so the next GetMeData still sees the previous id.
	/// </summary>
	public void ClearUserAllData()
	{		
		lstPlayingFriendsData.Clear ();
		lstInvitableFriendsData.Clear ();
		lstAppRequestsData.Clear ();
		lstInvitableFriendsImage.Clear ();
		lstPlayingFriendsImage.Clear ();
		lstFetchedLevelNo.Clear ();
		lstFriendsLevelData.Clear ();
		permissionList.Clear ();
	}

    /// <summary>
    /// On resume more than 15 seconds of real time after launch, app activation is logged again,
    /// with the SDK initialised first if needed. Resumes within the first 15 seconds log nothing
    /// here.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (!pause)
        {
            if (Time.realtimeSinceStartup > 15f)
            {
                // app resume
                if (FB.IsInitialized)
                {
                    // Signal an app activation App Event
                    if (EnableFacebookEventLog)
                    {
                        FB.ActivateApp();
                    }
                }
                else
                {
                    // Initialize the Facebook SDK
                    FB.Init(() =>
                    {
                        if (EnableFacebookEventLog)
                        {
                            FB.ActivateApp();
                        }
                    }, null, null);
                }


            }
        }
    }

	/// <summary>
	/// Rebuilds permissionList from the current token only while it is empty; Dictionary.Add would
	/// throw on a repeated name. It then fires OnGrantedPermissionListReceived and always continues
	/// to GetMeData.
	/// </summary>
	public void GetGrantedPermissionList()
    {
		if (isInternetAvailable()) 
		{
			if (permissionList == null || permissionList.Count == 0) 
			{

				// Every caller in this class checks FB.IsLoggedIn first, because a missing token
				// would throw here.
				var perms = Facebook.Unity.AccessToken.CurrentAccessToken.Permissions;
				foreach (string perm in perms) 
				{
					permissionList.Add (perm, "granted");
					// Contains matches substrings, so any permission name that includes
					// user_friends sets the flag.
					if (perm.Contains ("user_friends")) {
						isUserFriendsPermission = true;
					}
				}
			}

			if (OnGrantedPermissionListReceived != null) 
			{
				OnGrantedPermissionListReceived.Invoke (permissionList);
			}

			GetMeData ();		
		}
	}

    /// <summary>
    /// Queries the graph only while fewer than two entries are cached. GetMeData adds the player
    /// too, so one entry means no friend has loaded yet. With two or more entries it only re-fires
    /// the event, so new friends appear only after ClearUserAllData.
    /// </summary>
    public void GetPlayingFriendsList()
	{
		if (isInternetAvailable()) 
		{
			if (lstPlayingFriendsData == null || lstPlayingFriendsData.Count < 2 ) 
			{
				FB.API("/me/friends", Facebook.Unity.HttpMethod.GET, delegate (IGraphResult fbResult) 
				{
					CurrentTimeStep ();	    
					// A result counts only if it exists, has no error and was not cancelled; an
					// empty raw body is skipped as well. In every failed case no event fires.
					bool isResponseCorrect = true;
					if (fbResult == null)
					{
						isResponseCorrect = false;
					}
					else if (isResponseCorrect && !string.IsNullOrEmpty (fbResult.Error))
					{
						isResponseCorrect = false;
					}
					else if (isResponseCorrect && fbResult.Cancelled)
					{
						isResponseCorrect = false;
					}
					if (isResponseCorrect && !string.IsNullOrEmpty (fbResult.RawResult)) 
					{
						// MiniJSON returns dictionaries and lists of objects. The casts expect
						// every friend to carry a string id and name, and any other shape throws
						// inside the callback.
						var responseJson = (Dictionary<string, object>) Facebook.MiniJSON.Json.Deserialize(fbResult.RawResult);
						if (responseJson.ContainsKey ("data")) 
						{
							var datalist = (List<object>) responseJson["data"];
							foreach (Dictionary<string, object> data in datalist) 
							{                                    
								PlayingFriendsData playingFriend = new PlayingFriendsData((string)data["id"], (string)data["name"], "https://graph.facebook.com/" + (string)data["id"]+ "/picture?type=large");
								if (!lstPlayingFriendsData.Any(friendData => friendData.id == playingFriend.id))
								{
									lstPlayingFriendsData.Add(playingFriend);
								}
								// The download queue is also deduplicated by id, so repeated
								// fetches do not queue the same picture twice.
								if (!lstPlayingFriendsImage.Any(friendData => friendData.uid == playingFriend.id))
								{
									lstPlayingFriendsImage.Add(new ImageUrlDownload(playingFriend.id, "https://graph.facebook.com/" + (string)data["id"]+ "/picture?type=large"));
								}
							}
						}
						// Picture downloads start first, then friends' levels are requested when
						// sync is on, and only then does the event fire with the merged list.
						FetchImageFromUserId();
						if (Constants.AWSSync) {					
							Singleton<DataBaseManager>.Instance.GetFriendsLastUnlockedLevels ();
						}                                   
						if (OnPlayingFriendsListReceived != null) 
						{
							OnPlayingFriendsListReceived.Invoke (lstPlayingFriendsData);
						}
					}
				});
			} 
			else 
			{
				if (OnPlayingFriendsListReceived != null) 
				{
					OnPlayingFriendsListReceived.Invoke (lstPlayingFriendsData);
				}
			}
		}
	}

	public void GetInvitableFriendsList() 
	{
		if (isInternetAvailable()) 
		{
			// Fetches only while the cache is empty and isInviteFriendAvaiable is set; otherwise
			// it re-reports the current list.
			if (lstInvitableFriendsData == null || lstInvitableFriendsData.Count == 0) 
			{
				if (isInviteFriendAvaiable) {
					FB.API("/me/invitable_friends", Facebook.Unity.HttpMethod.GET, delegate (IGraphResult fbResult) 
					{	    
						bool isResponseCorrect = true;
						if (fbResult == null)
						{
							isResponseCorrect = false;
						}
						else if (isResponseCorrect && !string.IsNullOrEmpty (fbResult.Error))
						{
							isResponseCorrect = false;
						}
						else if (isResponseCorrect && fbResult.Cancelled)
						{
							isResponseCorrect = false;
						}
						if (isResponseCorrect && !string.IsNullOrEmpty (fbResult.RawResult)) 
						{
							var responseJson = (Dictionary<string, object>) Facebook.MiniJSON.Json.Deserialize(fbResult.RawResult);
							var datalist = (List<object>) responseJson["data"];
							foreach (Dictionary<string, object> data in datalist) 
							{
								// Each entry nests its picture as picture.data with is_silhouette
								// and url. The url feeds both the friend record and the download
								// queue.
								Dictionary<string, object> datapicture = (Dictionary<string, object>) ((Dictionary<string, object>) data["picture"]) ["data"];
								InvitableFriendsData invitableFriend = new InvitableFriendsData((string)data["id"], (string)data["name"], (bool)datapicture["is_silhouette"], (string)datapicture["url"]);
								if (!lstInvitableFriendsData.Any(friendData => friendData.id == invitableFriend.id)) 
								{
									lstInvitableFriendsData.Add (invitableFriend);
								}
								if (!lstInvitableFriendsImage.Any(friendData => friendData.uid == invitableFriend.id)) 
								{
									lstInvitableFriendsImage.Add (new ImageUrlDownload (invitableFriend.id, (string)datapicture ["url"]));
								}
							}

							if (OnInvitableFriendsListReceived != null) 
							{
								OnInvitableFriendsListReceived.Invoke (lstInvitableFriendsData);
							}
							if (lstInvitableFriendsImage.Count > 0) 
							{
								// The coroutine is started by name string, so
								// fetchInviteImageAtUrl must keep that name.
								StartCoroutine ("fetchInviteImageAtUrl");
							}
							else if (lstInvitableFriendsImage != null)
							{
								lstInvitableFriendsImage.Clear();
							}
						}
					});
				} else {
					if (OnInvitableFriendsListReceived != null) 
					{
						OnInvitableFriendsListReceived.Invoke (lstInvitableFriendsData);
					}
				}
			} 
			else 
			{
				if (OnInvitableFriendsListReceived != null) 
				{
					OnInvitableFriendsListReceived.Invoke (lstInvitableFriendsData);
				}
			}
		}
	}

	/// <summary>
	/// Fetches id and name, and adds the player to the playing list so their own picture downloads
	/// along with their friends'. It then fires OnLoginCompleted, persists the identity, and picks
	/// a profile sync path from how the id changed.
	/// </summary>
	public void GetMeData() 
	{
		if (isInternetAvailable()) 
		{
            FB.API("/me?fields=id,name", Facebook.Unity.HttpMethod.GET, delegate (IGraphResult fbResult) 
			{
				bool isResponseCorrect = true;
				if (fbResult == null)
				{
					isResponseCorrect = false;
				}
				else if (isResponseCorrect && !string.IsNullOrEmpty (fbResult.Error))
				{
					isResponseCorrect = false;
				}
				else if (isResponseCorrect && fbResult.Cancelled)
				{
					isResponseCorrect = false;
				}

				if (isResponseCorrect && !string.IsNullOrEmpty (fbResult.RawResult)) 
				{
					// Captured before MeId is overwritten, because the sync branches below compare
					// the old and new ids.
					string previousId = MeId;
					var responseJson = (Dictionary<string, object>) Facebook.MiniJSON.Json.Deserialize(fbResult.RawResult);
					MeName = responseJson["name"].ToString();
					MeId = responseJson["id"].ToString();

					PlayingFriendsData playingFriend = new PlayingFriendsData(MeId, MeName, "https://graph.facebook.com/" + MeId+ "/picture?type=large");
					if (!lstPlayingFriendsData.Any(friendData => friendData.id == playingFriend.id))
					{
						lstPlayingFriendsData.Add(playingFriend);
					}
					if (!lstPlayingFriendsImage.Any(friendData => friendData.uid == playingFriend.id))
					{
						lstPlayingFriendsImage.Add(new ImageUrlDownload(MeId, "https://graph.facebook.com/" + MeId+ "/picture?type=large"));
					}

					if (OnLoginCompleted != null) 
					{
						OnLoginCompleted.Invoke (FB.IsLoggedIn);
					}

					PlayerPrefs.SetString ("FacebookId", MeId);
					PlayerPrefs.SetString ("FacebookName", MeName);
                    if (Constants.AWSSync) 
                    {
                        //Default
                        if (previousId == DefaultId)
                        {
                            Singleton<DataBaseManager>.Instance.CheckIfUserProfileExist(MeId, previousId);
                        }
                        // Different FB login
                        else if ((MeId != previousId && previousId != DefaultId) || PlayerPrefs.GetInt("FacebookProcessCompleted", 0) == 0)
                        {
						Singleton<DataBaseManager>.Instance.CheckIfUserProfileExist (MeId, previousId);
                        }
                        //Same FB Login
                        else
                        {
						GetOtherDataAfterVarification();
						Singleton<DataBaseManager>.Instance.GetUserProfileData(UserProfile.uniqueId);
					}
				}
				// With friends permission, GetPlayingFriendsList starts image downloads itself.
				// Without it, only the player's own queued picture is downloaded.
				if (isUserFriendsPermission)
                    {
						GetPlayingFriendsList ();
					}
                    else 
                    {
						FetchImageFromUserId ();
					}
				
					if (Constants.isAgeAbove13) {
						Singleton<GameAnalyticsController>.Instance.SetUserFBID (MeId);
					}
                }
            });
		}
	}		

	public void GetEmailAddress() 
	{
		if (isInternetAvailable()) 
		{
		}
	}

    /// <summary>
    /// Requests the player's pending gift requests and reports the list through
    /// OnApprequestListReceived on every path, including failed responses and skipped calls.
    /// </summary>
    public void GetAppRequestData()
    {
        if (isInternetAvailable() && !isAppRequesCalled)
        {
            if (lstAppRequestsData != null && FB.IsInitialized && FB.IsLoggedIn)
            {
                isAppRequesCalled = true;
                FB.API("/me/apprequests", Facebook.Unity.HttpMethod.GET, delegate (IGraphResult fbResult)
                {
                    // The flag is cleared and send_life cooldowns are refreshed before parsing,
                    // even when the response failed.
                    isAppRequesCalled = false;
                    UpdateRequest();
                    bool isResponseCorrect = true;
                    if (fbResult == null)
                    {
                        isResponseCorrect = false;
                    }
                    else if (isResponseCorrect && !string.IsNullOrEmpty(fbResult.Error))
                    {
                        isResponseCorrect = false;
                    }
                    else if (isResponseCorrect && fbResult.Cancelled)
                    {
                        isResponseCorrect = false;
                    }
                    if (isResponseCorrect && !string.IsNullOrEmpty(fbResult.RawResult))
                    {
                        var responseJson = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(fbResult.RawResult);
                        var datalist = (List<object>)responseJson["data"];
                        foreach (Dictionary<string, object> data in datalist)
                        {
                            Dictionary<string, object> fromData = (Dictionary<string, object>)data["from"];
                            // The request's data string fills three fields of AppRequestsData;
                            // appRequest.data is what the duplicate checks below compare.
                            AppRequestsData appRequest = new AppRequestsData((string)data["id"], (string)fromData["id"], (string)data["data"], (string)fromData["name"], (string)data["data"], (string)data["data"]);
                            // Requests whose data contains invite are deleted on the server
                            // instead of being listed.
                            if (!appRequest.data.Contains("invite"))
                            {
                                // Only the first request per sender and data string is kept. A
                                // later request with a different id is deleted on the server, so
                                // repeated gifts from one friend count once.
                                if (!lstAppRequestsData.Any(friendData => friendData.sender_uid == appRequest.sender_uid && friendData.data == appRequest.data))
                                {
                                    lstAppRequestsData.Add(appRequest);
                                }
                                else if (lstAppRequestsData.Any(friendData => friendData.sender_uid == appRequest.sender_uid && friendData.data == appRequest.data && friendData.request_id != appRequest.request_id))
                                {
                                    DeleteAppRequests(appRequest.request_id);
                                }
                                else
                                {
                                    if (!lstAppRequestsData.Any(friendData => friendData.sender_uid == appRequest.sender_uid && friendData.data == appRequest.data))
                                    {
                                        DeleteAppRequests(appRequest.request_id);
                                    }
                                }
                            }
                            else
                            {
                                DeleteAppRequests(appRequest.request_id);
                            }

                        }
                    }
                    if (OnApprequestListReceived != null)
                    {
                        OnApprequestListReceived.Invoke(lstAppRequestsData);
                    }
                });

            }
            else
            {
                // Reached when the list is null, the SDK is not ready or the player is logged out.
                // Init starts if needed, but this does not log the player in.
                if (!FB.IsInitialized)
                {
                    FB.Init(() =>
                    {
                        if (EnableFacebookEventLog)
                        {
                            FB.ActivateApp();
                        }
                    }, null, null);
                }
                if (OnApprequestListReceived != null)
                {
                    OnApprequestListReceived.Invoke(lstAppRequestsData);
                }

            }
        }
        else
        {
            if (OnApprequestListReceived != null)
            {
               OnApprequestListReceived.Invoke(lstAppRequestsData);
            }
        }
    }
    /// <summary>
    /// Does nothing unless the player is logged in. FacebookProcessCompleted becomes 1 and
    /// isFacebookLoginDone becomes 0, so the next init fires OnInitCompleted again. MeId is kept,
    /// so the next GetMeData compares against the old account.
    /// </summary>
    public void Logout()
	{
		if (FB.IsLoggedIn) 
		{
			FB.LogOut ();
			PlayerPrefs.SetInt ("FacebookProcessCompleted", 1);
			isUserFriendsPermission = false;
			ClearUserAllData ();
			PlayerPrefs.SetInt ("isFacebookLoginDone", 0);
			if (OnLogoutCompleted != null) 
			{
				OnLogoutCompleted.Invoke (true);
			}
		}
	}

	/// <summary>
	/// The permission flags must already be set. Friends, invitable friends and gift requests load
	/// only with friends permission, after the timestamp is refreshed.
	/// </summary>
	public void GetOtherDataAfterVarification() 
	{
		if (isUserFriendsPermission) 
		{
			CurrentTimeStep ();
			GetPlayingFriendsList();
			GetInvitableFriendsList();
			GetAppRequestData();
		}
		if (isEmailPermission) 
		{
			GetEmailAddress();
		}
	}

	/// <summary>
	/// Asks a logged-in player again for user_friends and email, and ReAuthorized_Callback handles
	/// the result.
	/// </summary>
	public void ReAuthorized()
	{
		if (isInternetAvailable() && FB.IsLoggedIn) 
		{
		   FB.LogInWithReadPermissions(new List<string>() {  "user_friends", "email" }, ReAuthorized_Callback);
		}
	}

	/// <summary>
	/// Reads the token regardless of the login result and merges by key, so repeated names
	/// overwrite instead of throwing. It then loads the friend data according to the updated flags.
	/// </summary>
	public void ReAuthorized_Callback(ILoginResult result)
	{
		var perms = Facebook.Unity.AccessToken.CurrentAccessToken.Permissions;
		foreach (string perm in perms) 
		{
			permissionList[perm] = "granted";
			if (perm.Contains ("user_friends")) 
			{
				isUserFriendsPermission = true;
			}
			if (perm.Contains ("email")) 
			{
				isEmailPermission = true;
			}
		}
		GetOtherDataAfterVarification();
	}

	//Share
    public void ShareMessage(string title, string message, string contentURL, string photoURL, Action<bool> completionHandler) 
	{
		OnShareCompleted = completionHandler;

		if (FB.IsInitialized) 
		{		    
            FB.FeedShare(string.Empty, new Uri (contentURL), title, message, string.Empty, new Uri (photoURL), string.Empty, delegate (IShareResult fbResult) 
			{
				if (fbResult.RawResult != null) 
				{
					JSONObject jsonObject = JSONObject.Parse( fbResult.RawResult );
					// The raw result is parsed as JSON and counts as failed when cancelled or
					// error is true; a null raw result also counts as failed.
					if ( jsonObject.GetBoolean_Result("cancelled") || jsonObject.GetBoolean_Result("error"))
					{
						OnShareCompleted.Invoke (false);
					} 
					else 
					{
						OnShareCompleted.Invoke (true);
					}
				} 
				else
                {
                    OnShareCompleted.Invoke (false);
				}
            });
		} 
		else 
		{
			// Not initialised: init starts in the background and false is reported at once.
			if (!FB.IsInitialized) 
			{
				FB.Init(() => {
					if (EnableFacebookEventLog) {
						FB.ActivateApp();
					}    
				}, null, null);
			}
            OnShareCompleted.Invoke (false);
		}
	}
	//Request
	public void DeleteAppRequests(string requestId)
	{
		// Deletes the request object by its id through the graph API; the callback is empty, so
		// the outcome is not checked.
		FB.API (requestId + "", Facebook.Unity.HttpMethod.DELETE, delegate (IGraphResult fbResult) 
			{
            
		}); 
	}
    /// <summary>
    /// to is a comma-separated list of ids split into recipients, and data doubles as the request
    /// type that the switch below checks.
    /// </summary>
    public void SendAppRequest(string title, string msg, string data, string to, Action<bool, List<object>> completionHandler) 
	{			
	

		appRequestsCallback = completionHandler;

		if (FB.IsInitialized && FB.IsLoggedIn) 
		{
			string[] args = to.Split(',');

			string appRequestType = data;
			FB.AppRequest( 
				msg,
				(string[])args,
				null,
				null,
				null,
				data,
				title,
				delegate (IAppRequestResult fbResult) 
				{
					List<object> toList = new List<object>();
					CurrentTimeStep ();
					// A null RequestID means no request was created, and the handler then gets
					// false with an empty list.
					if (fbResult.RequestID != null) 
					{
						foreach (string toID in fbResult.To) 
						{
							toList.Add(toID);
                            // Unless LifeSentFromMessage is set, a recipient found in the playing
                            // list has its stored node removed. For send_life, the friend is also
                            // marked unable to get another life and a new node is stored with the
                            // current timestamp, which UpdateRequest compares later. Other types
                            // only remove the node.
                            if (PlayerPrefs.GetInt("LifeSentFromMessage", 0) == 0)
                            {
                                int index = -1;
                                bool isRequestValid = false;
                                index = lstPlayingFriendsData.FindIndex((PlayingFriendsData d) => { return d.id == toID; });
                                if (index != -1)
                                {
                                    Singleton<GameDataManager>.Instance.Remove_FBAppRequestNode(MeId, toID, appRequestType);

                                    switch (appRequestType)
                                    {
                                        case "send_life":
                                            {
                                                isRequestValid = true;
                                                lstPlayingFriendsData[index].canSendLife = false;
                                                break;
                                            }
                                    }
                                }
                                if (isRequestValid) 
                                {
                                    Singleton<GameDataManager>.Instance.Insert_FBAppRequestNode(MeId, toID, appRequestType, currentFbTimestamp.ToString());
                                }
                            }
                        }
						appRequestsCallback.Invoke (true, toList);
					} 
					else 
					{
						appRequestsCallback.Invoke (false, toList);
					}
                    // Reset after every response, so the flag affects only one send.
                    PlayerPrefs.SetInt("LifeSentFromMessage",0);
                }
			);

		}
        else
        {
			List<object> toList = new List<object>();
			if (!FB.IsInitialized) 
			{
				FB.Init(() => {
					if (EnableFacebookEventLog) {
							FB.ActivateApp();
						}    
				}, null, null);
			}
            appRequestsCallback.Invoke (false, toList);
        }
	}

	void FetchImageFromUserId() 
	{
		if (lstPlayingFriendsImage != null && lstPlayingFriendsImage.Count > 0) 
		{
			// Started by name string. A second call while one is already running starts another
			// coroutine over the same shared queue.
			StartCoroutine ("fetchServerImageAtUrl");
		}
	}

	/// <summary>
	/// Downloads queued pictures one at a time and builds a sprite with its pivot at Vector2.one,
	/// the top-right corner. It fires OnImageDownloadCompleted with the friend id. Afterwards the
	/// queue is rebuilt from friends still missing a picture and the coroutine restarts, retrying
	/// until every download succeeds.
	/// </summary>
	public IEnumerator fetchServerImageAtUrl() 
	{
		for (int i=0; i < lstPlayingFriendsImage.Count; i++) 
		{            
				ImageUrlDownload item = lstPlayingFriendsImage[i];
				WWW www = new WWW(item.userUrl);
				yield return www;
				if (string.IsNullOrEmpty(www.error)) 
				{
				// Rechecked after the yield, because the queue can be cleared while the download
				// is in progress.
				if(lstPlayingFriendsImage.Count>i)
				{
					int index= lstPlayingFriendsData.FindIndex((PlayingFriendsData f )=>{return f.id == item.uid;});
					if (index > -1) 
					{						
						lstPlayingFriendsData [index].sprite = Sprite.Create (www.texture, new Rect (0.0f, 0.0f, www.texture.width, www.texture.height), Vector2.one);
						lstPlayingFriendsData [index].isImageDownloaded = true;
						if (OnImageDownloadCompleted != null) 
						{
							OnImageDownloadCompleted.Invoke (item.uid);
						}
					}
				}
				}
		}

		lstPlayingFriendsImage.Clear ();

		List<PlayingFriendsData> result = lstPlayingFriendsData.FindAll(f => f.isImageDownloaded == false);
		if (result.Count > 0) 
		{
			foreach (PlayingFriendsData data in result) 
			{
                string url = "https://graph.facebook.com/" + data.id + "/picture?type=large";
                lstPlayingFriendsImage.Add (new ImageUrlDownload (data.id, url));
			}
			FetchImageFromUserId ();
		}
	}

	/// <summary>
	/// Works like fetchServerImageAtUrl for invitable friends, but fires no event and makes no
	/// retry; the queue is cleared at the end.
	/// </summary>
	public IEnumerator fetchInviteImageAtUrl() 
	{
		for (int i=0; i < lstInvitableFriendsImage.Count; i++) 
		{	            
        ImageUrlDownload item = lstInvitableFriendsImage[i];
        WWW www = new WWW(item.userUrl);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) 
			{
            int index= lstInvitableFriendsData.FindIndex((InvitableFriendsData f )=>{return f.id == item.uid;});
            if (index > -1) 
			{						
                 lstInvitableFriendsData[index].sprite = Sprite.Create (www.texture, new Rect (0.0f, 0.0f, www.texture.width, www.texture.height), Vector2.one);
                 lstInvitableFriendsData[index].isImageDownloaded = true;
			}
        }
			if (lstInvitableFriendsImage == null)
			{
				break;
			}
		}

		if (lstInvitableFriendsImage != null) 
		{
			lstInvitableFriendsImage.Clear ();
		}
	}

	public void CurrentTimeStep()
	{
        currentFbTimestamp = DateTimeToUnixTimestamp(DateTime.Now);
	}

	/// <summary>
	/// The epoch is converted to local time so it subtracts cleanly from a local DateTime.Now.
	/// Example: at UTC+2 the epoch becomes 02:00 local, and the difference equals the count of UTC
	/// seconds.
	/// </summary>
	public double DateTimeToUnixTimestamp(DateTime dateTime)
	{
		return (dateTime - new DateTime (1970, 1, 1).ToLocalTime()).TotalSeconds;
	}

	/// <summary>
	/// Recomputes canSendLife for every friend except the player. Example: a friend's last life
	/// stored at 1000 with now at 87401 gives 87401 minus (1000 + 86400) = 1, which is above zero,
	/// so the node is removed and a life can be sent again. With now at 87400 the result is 0, so
	/// the friend stays blocked.
	/// </summary>
	public void UpdateRequest()
	{
        CurrentTimeStep();
		if ( lstPlayingFriendsData != null)
        {
            for (int i = 0; i < lstPlayingFriendsData.Count; i++)
            {
                if (lstPlayingFriendsData[i].id != MeId)
                {
                    double loopDate = Singleton<GameDataManager>.Instance.Get_RequestTimeStamp(MeId, lstPlayingFriendsData[i].id, "send_life");
                    if ((currentFbTimestamp - (loopDate + hours)) > 0)
                    {
                        Singleton<GameDataManager>.Instance.Remove_FBAppRequestNode(MeId, lstPlayingFriendsData[i].id, "send_life");
                        lstPlayingFriendsData[i].canSendLife = true;
                    }
                    else
                    {
                        lstPlayingFriendsData[i].canSendLife = false;
                    }
                }
            }
        }
	}

	/// <summary>
	/// set FB post image
	/// </summary>
	/// <param name="ImgName">Image name.</param>
	/// <param name="friendId">Friend identifier.</param>

	public void SetFBPostImage(string ImgName,string friendId="123") {
		// friendId falls back to a fixed default when no friend is given.
		StartCoroutine (CoroutineSetFBPostImage(ImgName,friendId));
	}

	/// <summary>
	/// Sends the image type and both ids as query parameters of the request and does nothing with
	/// the response.
	/// </summary>
	IEnumerator CoroutineSetFBPostImage (string ImgName, string friendId)
	{
		WWWForm form = new WWWForm();
		form.AddField("type", ImgName);
		form.AddField("fbid1", MeId);
		form.AddField("fbid2", friendId);

		WWW www = new WWW("http://203.0.113.10/serverdata/icecreamparadise/image-post.php?type=" + ImgName +
			"&fbid1=" + MeId + "&fbid2=" + friendId);

		yield return www;

		if (www.error == null) {
		}
	}

	#region Analytics Method
	public void LogOtherEvents(string eventName, string eventParam, string eventValue, float valueToSum = 0f) 
	{
        // Only users that IpAddressManager classes as Live reach the analytics calls in this
        // region.
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
			var eventParameters = new Dictionary<string, object>(); 
			eventParameters.Add(eventParam, eventValue);
		}
	}

	/// <summary>
	/// Logs the standard achieved-level event with the level, plus a per-level event named from it;
	/// for example, level "12" gives LV12_Completed.
	/// </summary>
	public void LogAchievedLevelEvent(string level) 
	{
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
			var eventParameters = new Dictionary<string, object>(); 
			eventParameters[AppEventParameterName.Level] = level;

			FB.LogAppEvent(AppEventName.AchievedLevel, 1.0f, eventParameters);
            FB.LogAppEvent("LV" + level + "_Completed", 1.0f, null);
        }
    }
	/// <summary>
	/// The event name is built from count; for example, "5" gives Video_5_or_More.
	/// </summary>
	public void LogAchievedVideoEvent(String count) 
	{
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
            FB.LogAppEvent("Video_" + count + "_or_More", 1.0f, null);
		}
	}
	/// <summary>
	/// A PlayerPrefs key with an _1 suffix records that a price tier was already sent, so each tier
	/// is logged at most once per install. For example, "4.99" logs SP_4.99_or_More and sets
	/// SP_4.99_or_More_1.
	/// </summary>
	public void LogAchievedInAppEvent(String inappPrice) 
	{
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
			if (PlayerPrefs.GetInt("SP_"+inappPrice+"_or_More_1",0) == 0){
				FB.LogAppEvent("SP_"+inappPrice+"_or_More", 1.0f, null);
				PlayerPrefs.SetInt("SP_"+inappPrice+"_or_More_1",1);
			}
		}
	}

	public void LogInAppEvents(float productPrice,Dictionary<string, object>dict, string currencyCode = "USD")
	{
        if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {			
		}
	}

	#endregion
}
