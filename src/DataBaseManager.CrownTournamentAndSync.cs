/*
 * Finds tournament events in DynamoDB that are active at the current server time and starts one
 * when exactly one is found. It also increments per-event participant counts and gets the player's
 * Cognito identity, coin totals and profile, plus each Facebook friend's highest unlocked level.
 * Network calls go through the shared _client or Context asynchronously. Paged results are
 * followed by callbacks that call the same helper again with LastEvaluatedKey until no key comes
 * back. Fields such as lstCrownTournamentEvents, pendingFriendProfileData,
 * totalFetchedFriendsCounter and isSyncInProgress carry state between those callbacks, and a set
 * of UI methods shows a blocking sync overlay and timed status icons, using string-named
 * coroutines and Invoke so a later call can cancel an earlier one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LannoLin.Controllers;
using UnityEngine;

using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.Runtime.CredentialManagement;
using Amazon;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.DataModel;
using Amazon.CognitoIdentity;

public partial class DataBaseManager : Singleton<DataBaseManager>
{

    #region Crown Tournament Details

    /// <summary>
    /// Scans the whole tournament table, one page per call, and keeps the events whose window
    /// contains the server's current time. Pass null for the first page. The filter runs after the
    /// read, so a page can hold no items yet still carry a LastEvaluatedKey. Once the last page
    /// arrives, the tournament starts only if exactly one active event has been collected.
    /// </summary>
    public void GetCrownTournamentDetailsHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        // The time is written as fixed-width, zero-padded text, so plain string comparison orders
        // the same way as the times, provided StartDate and EndDate are stored in this same
        // format. StartDate is inclusive and EndDate exclusive.
        ScanRequest request = new ScanRequest
        {
            TableName = "bubble_crown_tournament",
            ExclusiveStartKey = lastKeyEvaluated,
            ExpressionAttributeValues = new Dictionary<string, AttributeValue> { { ":val", new AttributeValue { S = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") } } },
            FilterExpression = "StartDate <= :val AND EndDate > :val"
        };
       

        _client.ScanAsync(request, (result) =>
        {
            // On failure nothing is logged or retried, and no tournament is started.
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> eventData in result.Response.Items)
                {
                    FillCrownTournamentData(eventData);
                }

                // A non-empty LastEvaluatedKey means more pages remain, so the method is called
                // again from inside this callback. Events from earlier pages already sit in
                // lstCrownTournamentEvents.
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetCrownTournamentDetailsHelper(result.Response.LastEvaluatedKey);
                }
                else
                {
                    // Zero or several active events leave the tournament unstarted. The list is
                    // not cleared here, so it also counts events collected by earlier scans, with
                    // duplicates by Id dropped in FillCrownTournamentData.
                    if (lstCrownTournamentEvents.Count == 1)
                    {   
                        // crownExcludeVersion holds the exclude text of the last newly added
                        // event. The tournament starts when that text is empty or does not contain
                        // the current AppVersion as a substring.
                        if (crownExcludeVersion == string.Empty || !crownExcludeVersion.Contains(UserProfile.instance.AppVersion))
                        {
                            // Stored dates, rewards, duration, level and progress from any earlier
                            // tournament are removed first, so the new event starts with no
                            // carried-over local state.
                            PlayerPrefs.DeleteKey("CrownTournamentStartDate");
                            PlayerPrefs.DeleteKey("CrownTournamentEndDate");
                            PlayerPrefs.DeleteKey("CrownTournamentRewards");
                            PlayerPrefs.DeleteKey("CrownTournamentDuration");
                            PlayerPrefs.DeleteKey("CrownTournamentCompleteUnbiased");
                            PlayerPrefs.DeleteKey("CrownTournamentLevel");
                            PlayerPrefs.DeleteKey("CurrentProgressStatus");

                            Singleton<CrownTournamentManager>.Instance.StartCrownTournament(lstCrownTournamentEvents[0]);
                        }
                    }
                }
            }
        },null);
    }


    /// <summary>
    /// Builds a CrownTournamentDetails from one scanned item by matching attribute names. Numbers
    /// are read from the N field and text from S. Unknown attributes are ignored, and missing ones
    /// keep the object's defaults.
    /// </summary>
    public void FillCrownTournamentData(Dictionary<string, AttributeValue> attributeList)
    {
        CrownTournamentDetails temp = new CrownTournamentDetails();

        foreach (var pair in attributeList)
        {
            var attributeName = pair.Key;
            var value = pair.Value;

            switch (attributeName)
            {
                case "Id":
                    temp.Id = value.N.TryParseInt(1);
                    break;
                case "StartDate":
                    temp.StartDate = value.S;
                    break;
                case "EndDate":
                    temp.EndDate = value.S;
                    break;
                case "Rewards":
                    temp.Rewards = value.S;
                    break;
                case "Duration":
                    temp.Duration = value.N.TryParseInt();
                    break;
                case "GoogleExcludeVersions":
                    temp.GoogleExcludeVersions = value.S;
                    break;
                case "AmazonExcludeVersions":
                    temp.AmazonExcludeVersions = value.S;
                    break;
                case "IosExcludeVersions":
                    temp.IosExcludeVersions = value.S;
                    break;
                case "SamsungExcludeVersions":
                    temp.SamsungExcludeVersions = value.S;
                    break;
            }
        }

        // An item whose Id is already listed is discarded, so rescanning never adds an event
        // twice. For example, a second item with Id 3 is dropped even if its dates differ.
        int index = lstCrownTournamentEvents.FindIndex(f => f.Id == temp.Id);
        if (index == -1)
        {
            // Only the Google exclude list is copied into crownExcludeVersion, and only for newly
            // added events.
            crownExcludeVersion = temp.GoogleExcludeVersions;
            lstCrownTournamentEvents.Add(temp);
        }
    }

    /// <summary>
    /// Increments the TotalUsers counter of the tournament row keyed by eventId. Nothing is sent
    /// when offline, when AWS sync is off, or when eventId is zero or negative.
    /// </summary>
    public void UpdateCrownTournamentUserCount(int eventId)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            if (eventId > 0)
            {

                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = "bubble_crown_tournament",
                    Key = new Dictionary<string, AttributeValue>()
                {
                    { "Id", new AttributeValue { N = eventId.ToString() } }
                },
                    UpdateExpression = "ADD #a :val",
                    ExpressionAttributeNames = new Dictionary<string, string>
                {
                    {"#a", "TotalUsers"}
                },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                {
                    {":val" , new AttributeValue{N = "1"}}
                }
                };
                _client.UpdateItemAsync(request, (result) =>
                {
                    // Errors are only written to the debug log outside live builds; a success
                    // needs no handling.
                    if (result.Exception != null)
                    {
                        if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        {
                            DebugLogs("UpdateCrownTournamentUserCount", result.Exception.Message);
                        }
                    }
                });
            }
        }
    }

    #endregion

    #region Manage Data Upload/Uploading

    /// <summary>
    /// Stamps every local level record with the current unique id and Facebook id and writes it
    /// back through UpdateXmlData. It then mirrors the player's own level scores into
    /// FacebookManager's friends level list. GetUserProfileData runs this before fetching the
    /// profile.
    /// </summary>
    public void FillListOnStartUp()
    {

        lstUserLocalLevelsData = UserProfile.LevelDetails;

        foreach (var dataLevel in UserProfile.LevelDetails)
        {
            dataLevel.Unique_Id = UserProfile.uniqueId;
            dataLevel.FB_Id = Singleton<FacebookManager>.Instance.MeId;
            UserProfile.instance.UpdateXmlData(dataLevel);
        }

        //To add data in LevelCounter
        for (int j = 0; j < lstUserLocalLevelsData.Count; j++)
        {
            // An entry is added only when no record with the player's MeId and this LevelNo
            // exists, so repeated calls create no duplicates. Existing entries keep their old
            // score.
            if (Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindIndex(f => f.FB_Id == Singleton<FacebookManager>.Instance.MeId && f.LevelNo == lstUserLocalLevelsData[j].LevelNo) == -1)
            {
                Singleton<FacebookManager>.Instance.lstFriendsLevelData.Add(new FriendsLevelData(Singleton<FacebookManager>.Instance.MeId, lstUserLocalLevelsData[j].LevelNo, lstUserLocalLevelsData[j].LevelScore));
            }
        }
    }

    /// <summary>
    /// Moves level data saved under the default Facebook id over to fbId. Local level records are
    /// restamped and persisted, and friends level entries still carrying DefaultId are changed in
    /// place.
    /// </summary>
    private void SetLocalLevelsFbId(string fbId)
    {
        foreach (var level in UserProfile.LevelDetails)
        {
            level.Unique_Id = UserProfile.uniqueId;
            level.FB_Id = fbId;
            UserProfile.instance.UpdateXmlData(level);
        }
        List<FriendsLevelData> temp = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindAll(f => f.FB_Id == Singleton<FacebookManager>.Instance.DefaultId);
        for (int i = 0; i < temp.Count; i++)
        {
            temp[i].FB_Id = fbId;
        }
    }

    /// <summary>
    /// Resets local account state to a fresh user. It clears the upload and level lists and stores
    /// the given unique id, which is null by default. It zeroes all four coin totals and the ten
    /// power-up usage counters, and deletes the saved session, user and level data.
    /// </summary>
    public void ClearAllLists(string uniqueId = null)
    {
        PlayerPrefs.SetInt("FirstTimeUserDataUpdate", 0);
        UploadLevelListFromPref.Clear();
        lstUserLocalLevelsData.Clear();
        lstUserServerLevelsData.Clear();
        lstUserServerSelectedLevelsData.Clear();
        UserProfile.uniqueId = uniqueId;
        PlayerPrefs.SetString("UserUniqueId", UserProfile.uniqueId);
        UserProfile.ResetCoin(0, false);
        UserProfile.ResetPurchasedCoin(0, false);
        UserProfile.ResetFreeCoin(0,false);
        UserProfile.ResetSpentCoin(0,false);
        PlayerPrefs.SetInt("TotalPower1Used", 0);
        PlayerPrefs.SetInt("TotalPower2Used", 0);
        PlayerPrefs.SetInt("TotalPower3Used", 0);
        PlayerPrefs.SetInt("TotalPower4Used", 0);
        PlayerPrefs.SetInt("TotalPower5Used", 0);
        PlayerPrefs.SetInt("TotalPower6Used", 0);
        PlayerPrefs.SetInt("TotalPower7Used", 0);
        PlayerPrefs.SetInt("TotalPower8Used", 0);
        PlayerPrefs.SetInt("TotalPower9Used", 0);
        PlayerPrefs.SetInt("TotalPower10Used", 0);
        UserProfile.instance.DeleteSessionData();
        UserProfile.instance.DeleteUserData();
        UserProfile.instance.DeleteLevelData();
    }

    /// <summary>
    /// RequestCounter changes by a plain ++ and --, so each increase must be paired with one
    /// decrease for the count to return to its start.
    /// </summary>
    public void IncreaseRequestCounter()
    {
        RequestCounter++;
    }
    public void DecreaseRequestCounter()
    {
        RequestCounter--;
    }

    #endregion

    #region Manage Sync UI

    /// <summary>
    /// Shows the blocking sync overlay and stops all input. When ShouldCallDisableLoading is true,
    /// the overlay hides again after delay seconds. Any earlier pending auto-hide is cancelled
    /// first, so only the latest delay applies.
    /// </summary>
    public void EnableCommonSync(bool ShouldCallDisableLoading = false, float delay = 0)
    {
        // The coroutine is started and stopped by its string name, which is what lets
        // StopCoroutine with that name cancel it.
        StopCoroutine("DisableCommonSycWithDelay");
        if (ShouldCallDisableLoading)
        {
            StartCoroutine("DisableCommonSycWithDelay", delay);
        }
        // DisableAllowTouch also cancels a pending EnableAllowTouch, so touch stays blocked even
        // if an earlier overlay was hidden less than a second ago.
        DisableAllowTouch();
        InputController.isLoading = true;
        InputController.Instance.DisableInput();
        if (CommonSync != null)
        {
            CommonSync.SetActive(true);
            // Last sibling draws the overlay above the other UI under the same parent.
            CommonSync.GetComponent<RectTransform>().SetAsLastSibling();
        }
    }

    public IEnumerator DisableCommonSycWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        DisableCommonSync(true);
    }

    /// <summary>
    /// Hides the overlay, cancels any pending timed hide and restores input at once. allowTouch
    /// becomes true only one second later, through Invoke.
    /// </summary>
    public void DisableCommonSync(bool DisableForcefully =false)
    {
        StopCoroutine("DisableCommonSycWithDelay");
        Invoke("EnableAllowTouch", 1);
        InputController.Instance.EnableInput();
        InputController.isLoading = false;
        if (CommonSync != null)
        {
            CommonSync.SetActive(false);
        }
    }

    public void EnableAllowTouch()
    {
        allowTouch = true;
    }

    public void DisableAllowTouch()
    {
        CancelInvoke("EnableAllowTouch");
        allowTouch = false;
    }

    /// <summary>
    /// Shows the in-progress sync icon unless the blocking overlay is already visible, and
    /// schedules DisableSyncIcon after 30 seconds as a timeout. If CommonSync is null the icon is
    /// not shown, but the timeout is still scheduled.
    /// </summary>
    public void EnableSyncIcon()
    {
        Invoke("DisableSyncIcon", 30);
        if (CommonSync != null)
        {
            if (!CommonSync.activeInHierarchy)
            {
                FacebookSync.SetActive(true);
                FacebookSync.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }
    }
    /// <summary>
    /// Cancels the 30-second timeout, replaces the in-progress and failure icons with the success
    /// icon, and hides it after 2 seconds. The analytics call runs only for users flagged as above
    /// 13.
    /// </summary>
    public void EnableSyncSuccessIcon()
    {
        CancelInvoke("DisableSyncIcon");
        FacebookSync.SetActive(false);
        FacebookSyncUnsuccess.SetActive(false);
        FacebookSyncSuccess.SetActive(true);
        FacebookSyncSuccess.GetComponent<RectTransform>().SetAsLastSibling();

        StartCoroutine(DisableObject(FacebookSyncSuccess));
        if (Constants.isAgeAbove13)
        {
            GA_InappUserType();
        }
    }
    /// <summary>
    /// Shows the failure icon in place of the other two and hides it after 2 seconds. A
    /// DisableSyncIcon timeout scheduled earlier stays pending.
    /// </summary>
    public void EnableSyncUnsuccessIcon()
    {
        FacebookSync.SetActive(false);
        FacebookSyncSuccess.SetActive(false);
        FacebookSyncUnsuccess.SetActive(true);
        FacebookSyncUnsuccess.GetComponent<RectTransform>().SetAsLastSibling();

        StartCoroutine(DisableObject(FacebookSyncUnsuccess));
        if (Constants.isAgeAbove13)
        {
            GA_InappUserType();
        }
    }
    /// <summary>
    /// Runs 30 seconds after EnableSyncIcon unless a success cancelled it. A sync still marked in
    /// progress at that point is reported as failed. CalledFirstTime is cleared either way.
    /// </summary>
    private void DisableSyncIcon()
    {
        if (isSyncInProgress)
        {
            EnableSyncUnsuccessIcon();

        }
        if (CalledFirstTime)
        {
            CalledFirstTime = false;
        }
    }

    /// <summary>
    /// Hides the given object after 2 seconds; both result icons use it.
    /// </summary>
    private IEnumerator DisableObject(GameObject temp)
    {
        yield return new WaitForSeconds(2);
        temp.SetActive(false);
    }
 
    #endregion

    #region CheckData

    /// <summary>
    /// Starts the unlocked level and episode sync only when all of these hold: AWS sync is on, the
    /// device is online, and no sync is running. The runtime episode status must also not be
    /// "waiting", and that data must not have been checked yet.
    /// </summary>
    public void CheckDataOnSessionUpdate()
    {
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                if (!isSyncInProgress)
                {
                    if (Status_RuntimeEpisode != "waiting")
                    {
                        if (!CheckedForRuntimeEpisodeData)
                        {
                            CheckForUnlockedLevelAndEpsiodeSync();
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Builds credentials for the identity pool of the current environment, us-east-1 for non-live
    /// and us-west-2 for live. It then calls Clear, which drops the cached Cognito identity, so
    /// GetCachedIdentityId stops returning it.
    /// </summary>
    private void RemoveCognitoId()
    {
        if (Constants.AWSSync)
        {
            CognitoAWSCredentials credentials;

            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
            {
                credentials = new CognitoAWSCredentials("<COGNITO_TEST_IDENTITY_POOL_ID>", RegionEndpoint.USEast1);

            }
            else
            {
                 
                credentials = new CognitoAWSCredentials("<COGNITO_LIVE_IDENTITY_POOL_ID>", RegionEndpoint.USWest2);
            }

            credentials.Clear();
        }
    }
    /// <summary>
    /// Makes sure UserProfile.uniqueId holds a Cognito identity id, then reports Success or
    /// Exception through callback. An id already set is kept. Otherwise the id cached on the device
    /// is used, and only if none is cached is one requested from Cognito; a new id is saved to
    /// PlayerPrefs. The callback is not invoked when AWS sync is off, or when the user stays
    /// Testlive after CheckForLocalUser.
    /// </summary>
    public void FetchUserCognitoId(Action<RequestStatus> callback)
    {
        if (Constants.AWSSync)
        {
            // For a Testlive user, CheckForLocalUser is awaited, and the whole method runs again
            // once the user type is known to be something else.
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Testlive)
            {
                if (UserProfile.instance.isInternetAvailable())
                {
                    if (string.IsNullOrEmpty(UserProfile.uniqueId))
                    {
                        CognitoAWSCredentials credentials;

                        if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        {
                            credentials = new CognitoAWSCredentials("<COGNITO_TEST_IDENTITY_POOL_ID>", RegionEndpoint.USEast1);
                        }
                        else
                        {
                            credentials = new CognitoAWSCredentials("<COGNITO_LIVE_IDENTITY_POOL_ID>", RegionEndpoint.USWest2);
                        }

                        // A cached id avoids a network round trip; an empty result falls through
                        // to GetIdentityIdAsync.
                        UserProfile.uniqueId = credentials.GetCachedIdentityId(); //To avoid delay in receving the cognito id even if fetched earlier
                        if (string.IsNullOrEmpty(UserProfile.uniqueId))
                        {
                            credentials.GetIdentityIdAsync((result) =>
                            {
                                if (result.Exception != null)
                                {
                                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                    {
                                        DebugLogs("GetIdentityIdAsync", result.Exception.Message);
                                    }
                                    callback(RequestStatus.Exception);
                                }
                                else
                                {
                                    UserProfile.uniqueId = result.Response;
                                    PlayerPrefs.SetString("UserUniqueId", UserProfile.uniqueId);
                                    callback(RequestStatus.Success);
                                }
                            });
                        }
                        else
                        {
                            PlayerPrefs.SetString("UserUniqueId", UserProfile.uniqueId);
                            callback(RequestStatus.Success);
                        }
                    }
                    else
                    {
                        callback(RequestStatus.Success);
                    }
                }
                else
                {
                    // Being offline reports Exception even when a unique id is already set.
                    callback(RequestStatus.Exception);
                }
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser.Testlive)
                    {
                        FetchUserCognitoId(callback);
                    }
                }));
            }
        }
    }

    /// <summary>
    /// Raised once per GetFriendsLastUnlockedLevels run, after every friend's query has finished,
    /// whether it succeeded or failed.
    /// </summary>
    public static event Action OnFriendsLastUnlockedLevelFetched;

    /// <summary>
    /// Resets the shared completion counter and starts one paged query per playing friend other
    /// than the player. Nothing is queried unless the player is logged in to Facebook and the
    /// playing friends list has more than one entry. Otherwise the event is not raised.
    /// </summary>
    public void GetFriendsLastUnlockedLevels()
    {
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Testlive)
                {
                    if (Singleton<FacebookManager>.Instance.isUserLoggedIn() && Singleton<FacebookManager>.Instance.lstPlayingFriendsData.Count > 1)
                    {
                        totalFetchedFriendsCounter = 0;
                        int totalFriends = 0;

                        List<PlayingFriendsData> lstTemp = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindAll(f => f.id != Singleton<FacebookManager>.Instance.MeId);
                        totalFriends = lstTemp.Count;

                        if (totalFriends > 0)
                        {
                            for (int i = 0; i < lstTemp.Count; i++)
                            {
                                GetFriendsLastUnlockedLevelsHelper(new QueryRequest(), null, lstTemp[i].id, totalFriends);
                            }
                        }
                    }
                }
                else
                {
                    StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                    {
                        if (obj != IpAddressManager.GameUser.Testlive)
                        {
                            GetFriendsLastUnlockedLevels();
                        }
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Collects each friend's rows across query pages, keyed by Facebook id. The first page of a
    /// friend's query replaces any list left from an earlier run.
    /// </summary>
    private Dictionary<string, List<FriendsAllData>> pendingFriendProfileData = new Dictionary<string, List<FriendsAllData>>();

    /// <summary>
    /// Queries the profile table through FB_Id-index for all rows with this Facebook id, following
    /// pages by calling itself with the same request object. On the last page it keeps the row with
    /// the highest LastUnlockedLevel, with Coin breaking ties, and copies its level and unique id
    /// onto the matching playing friend. Each friend raises totalFetchedFriendsCounter by one, on
    /// its last page or on error, and the event fires when the count reaches totalFriends.
    /// </summary>
    public void GetFriendsLastUnlockedLevelsHelper(Amazon.DynamoDBv2.Model.QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string FB_Id, int totalFriends)
    {
        List<FriendsAllData> lstFriendProfileData;
        if (lastKeyEvaluated == null || !pendingFriendProfileData.TryGetValue(FB_Id, out lstFriendProfileData))
        {
            lstFriendProfileData = new List<FriendsAllData>();
            pendingFriendProfileData[FB_Id] = lstFriendProfileData;
        }
        request.TableName = UserProfileTableName;
        request.IndexName = "FB_Id-index";
        string keyConditionExpression;

        keyConditionExpression = "FB_Id = :v_id";

        Dictionary<string, AttributeValue> expressionAttributeValues = new Dictionary<string, AttributeValue> {
        {":v_id", new AttributeValue { S =  FB_Id}}       
        };

        request.KeyConditionExpression = keyConditionExpression;
        request.ExpressionAttributeValues = expressionAttributeValues;
        // Descending order applies only to the index's own sort key. The row that is used is
        // chosen by the in-memory sort below.
        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        request.ReturnConsumedCapacity = "TOTAL";

        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> eventData in result.Response.Items)
                {
                    lstFriendProfileData.Add(FillFriendsLastUnlockedLevels(eventData));
                }
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetFriendsLastUnlockedLevelsHelper(request, result.Response.LastEvaluatedKey, FB_Id, totalFriends);
                }
                else
                {
                    totalFetchedFriendsCounter++;
                    // Example: rows with level and coin (40, 100), (40, 250) and (35, 900) sort
                    // with (40, 250) first, so that friend shows level 40.
                    lstFriendProfileData = lstFriendProfileData.OrderByDescending(f => f.LastUnlockedLevel).ThenByDescending(f=>f.Coin).ToList();
                    // The friend is found by the FB_Id read from the top row. An empty result
                    // gives -1 and leaves the friend's data unchanged.
                    int index = lstFriendProfileData.Count > 0 ? Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == lstFriendProfileData[0].FB_Id) : -1;
                    if (index > -1)
                    {
                        Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].LastUnlockedLevel = lstFriendProfileData[0].LastUnlockedLevel;
                        Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].uniqueId = lstFriendProfileData[0].Unique_Id;
                    }
                    if (totalFetchedFriendsCounter == totalFriends)
                    {
                        if (OnFriendsLastUnlockedLevelFetched != null)
                        {
                            OnFriendsLastUnlockedLevelFetched();
                        }
                    }
                }
            }
            else
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetFriendsLastUnlockedLevelsHelper Query", result.Exception.Message);
                }
                // A failed query still counts as finished, so one friend cannot hold back the
                // event. That friend's playing data stays unchanged.
                totalFetchedFriendsCounter++;
                if (totalFetchedFriendsCounter == totalFriends)
                {
                    if (OnFriendsLastUnlockedLevelFetched != null)
                    {
                        OnFriendsLastUnlockedLevelFetched();
                    }
                }
            }
        });
    }

    /// <summary>
    /// Maps one queried row into FriendsAllData. FB_Id and Unique_Id are read as text,
    /// LastUnlockedLevel and Coin as numbers, and other attributes are ignored.
    /// </summary>
    private FriendsAllData FillFriendsLastUnlockedLevels(Dictionary<string, AttributeValue> attributeList)
    {
        FriendsAllData temp = new FriendsAllData();

        foreach (var pair in attributeList)
        {
            var attributeName = pair.Key;
            var value = pair.Value;

            switch (attributeName)
            {
                case "FB_Id":
                    temp.FB_Id = value.S;
                    break;
                case "Unique_Id":
                    temp.Unique_Id = value.S;
                    break;
                case "LastUnlockedLevel":
                    temp.LastUnlockedLevel = value.N.TryParseInt();
                    break;
                case "Coin":
                    temp.Coin = value.N.TryParseInt();
                    break;
            }
        }

        return temp;
    }
    #endregion

    #region Profile

    #region Get User Coin  (Buy Shop)

    /// <summary>
    /// Raised with true after the coin totals have been loaded and saved. It is not raised when the
    /// load fails or finds no item.
    /// </summary>
    public static event Action<bool> OnUserCoinDetailFetched;

    /// <summary>
    /// Loads the player's coin totals from the server, keyed by UserProfile.uniqueId. A Testlive
    /// user retries after CheckForLocalUser resolves.
    /// </summary>
    public void GetUserCoin()
    {
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Testlive)
                {
                    if (UserProfile.instance.isInternetAvailable())
                    {
                        GetUserCoinDataHelper(new QueryRequest(), null, UserProfile.uniqueId);
                    }
                }
                else
                {
                    StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                    {
                        if (obj != IpAddressManager.GameUser.Testlive)
                        {
                            GetUserCoin();
                        }
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Loads the UsersProfileData item whose hash key is the third argument, through the object
    /// persistence Context. A missing item returns with no change. Otherwise the server's coin,
    /// free, spent and purchased totals replace the local values, the user XML is saved, and the
    /// event is raised.
    /// </summary>
    private void GetUserCoinDataHelper(Amazon.DynamoDBv2.Model.QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string FB_Id)
    {
        UsersProfileData fetchedUserProfileData = new UsersProfileData();
        Context.LoadAsync<UsersProfileData>(FB_Id, (result) =>
        {
            if (result.Exception == null)
            {
                fetchedUserProfileData = result.Result;
                if (fetchedUserProfileData == null)
                {
                    return;
                }

                UserProfile.ResetCoin(fetchedUserProfileData.Coin, false);
                UserProfile.ResetFreeCoin(fetchedUserProfileData.FreeCoin, false);
                UserProfile.ResetSpentCoin(fetchedUserProfileData.SpentCoin, false);
                UserProfile.ResetPurchasedCoin(fetchedUserProfileData.PurchasedCoin, false);

                UserProfile.instance.SaveAllXML(UserProfile.XmlToSave.UserXml);
                if (OnUserCoinDetailFetched != null)
                {
                    OnUserCoinDetailFetched(true);
                }
            }
            else
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetUserCoinDataHelper LoadAsync", result.Exception.Message);
                }
            }
        });
    }

    #endregion

    #region Profile data to save as new profile (Cognitoid Reset Use)
    /// <summary>
    /// Coroutine that waits delay seconds, then fetches the profile for the current unique id if
    /// AWS sync is on and the device is online.
    /// </summary>
    public IEnumerator GetProfileWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                GetUserProfileData(UserProfile.uniqueId);
            }
        }
    }

    /// <summary>
    /// Starts a profile sync. It sets isSyncInProgress, which DisableSyncIcon reads, refreshes
    /// local level data through FillListOnStartUp, then hands off to GetUserProfileDataHelper. With
    /// no uniqueId passed, a Cognito id is fetched first, and nothing happens if that fails. The
    /// outer check passes when the user is logged in to Facebook or is online.
    /// </summary>
    public void GetUserProfileData(string uniqueId = null)
    {
        if (Singleton<FacebookManager>.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Testlive)
            {
                if (string.IsNullOrEmpty(uniqueId))
                {
                    FetchUserCognitoId((res) =>
                    {
                        if (res == RequestStatus.Success)
                        {
                            isSyncInProgress = true;
                            FillListOnStartUp();
                            GetUserProfileDataHelper(UserProfile.uniqueId);
                        }
                    });
                }
                else
                {
                    isSyncInProgress = true;
                    FillListOnStartUp();
                    GetUserProfileDataHelper(uniqueId);
                }
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser.Testlive)
                    {
                        GetUserProfileData(uniqueId);
                    }
                }));
            }
        }
    }
    #endregion
    #endregion
}
