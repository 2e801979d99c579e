/*
 * Loads a player's cloud profile and per-level records from DynamoDB, merges them into in-memory
 * lists, and writes a finished level's record back. CheckIfUserProfileExistHelper pages through
 * the profile table by Facebook id and builds up candidates in lstProfileData. On the last page it
 * chooses between a new or guest profile, a changed user, and a returning user, then hands off to
 * GetUserProfileData and FacebookManager. GetUserLevelsData and the batch helper fetch level rows
 * and pass each row to the Fill methods. After the last page they call the compare step or finish
 * the sync. Every entry point first checks Constants.AWSSync, internet availability and the
 * resolved user type.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Facebook.Unity;
using Amazon.DynamoDBv2;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.DynamoDBv2.DataModel;
using System.Linq;
using Amazon.S3;
using UnityEngine.UI;
using Amazon.S3.Model;
using DG.Tweening;


public partial class DataBaseManager : Singleton<DataBaseManager>
{
    /// <summary>
    /// Queries the profile table's FB_Id-index for MeId, following LastEvaluatedKey by calling
    /// itself, and decides the login path once the final page arrives. previousFacebookId is
    /// compared with MeId and with FacebookManager's DefaultId to tell a guest, a changed user and
    /// a returning user apart.
    /// </summary>
    void CheckIfUserProfileExistHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string MeId, string previousFacebookId)
    {
        // These flags are reset before the request goes out. FacebookProcessCompleted goes back to
        // 1 only when a response arrives without an exception.
        PlayerPrefs.SetInt("FirstTimeUserDataUpdate", 0);
        PlayerPrefs.SetInt("FacebookProcessCompleted", 0);
        // The timeout passed to the sync indicator is five more than
        // UserProfile.DefaultThresoldTime.
        EnableCommonSync(true, UserProfile.DefaultThresoldTime + 5);

        request.TableName = UserProfileTableName;
        request.IndexName = "FB_Id-index";

        string keyExpression;

        Dictionary<string, AttributeValue> valueExpression = new Dictionary<string, AttributeValue>();

        keyExpression = "FB_Id = :v_id";
        valueExpression.Add(":v_id", new AttributeValue { S = MeId });
        request.KeyConditionExpression = keyExpression;
        request.ExpressionAttributeValues = valueExpression;

        // With false, DynamoDB returns items in descending sort-key order. The list is re-sorted
        // at the end of each page anyway.
        request.ScanIndexForward = false;
        // The ExclusiveStartKey is null on the first call and the previous page's LastEvaluatedKey
        // on later calls, which makes DynamoDB continue from where the last page stopped.
        request.ExclusiveStartKey = lastKeyEvaluated;
        request.ReturnConsumedCapacity = "TOTAL";

        // The request object is reused across pages. Only ExclusiveStartKey changes between
        // recursive calls, so the table, index and key condition stay fixed.
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                PlayerPrefs.SetInt("FacebookProcessCompleted", 1);
                foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                {
                    // A profile that lacks Unique_Id, LastUnlockedLevel or Coin keeps that field
                    // at its default. Numeric fields are parsed with 0 passed as the fallback.
                    UsersProfileData profileData = new UsersProfileData();
                    foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
                    {
                        var attributeName = kvp.Key;
                        var attributeValue = kvp.Value;

                        if (attributeName == "Unique_Id")
                        {
                            profileData.Unique_Id = attributeValue.S;
                        }
                        else if (attributeName == "LastUnlockedLevel")
                        {
                            profileData.LastUnlockedLevel = attributeValue.N.TryParseInt(0);
                        }
                        else if (attributeName == "Coin")
                        {
                            profileData.Coin = attributeValue.N.TryParseInt(0);
                        }
                    }

                    // lstProfileData builds up across all pages of one lookup and is emptied only
                    // after the final page.
                    lstProfileData.Add(profileData);
                }

                // The whole list is re-sorted after every page, so index 0 is the
                // furthest-progressed profile, with coins breaking ties. For example, (level 40,
                // 100 coins), (level 40, 300 coins) and (level 12, 900 coins) sort as 40/300,
                // 40/100, 12/900, and the 40/300 profile is the one used later.
                lstProfileData = lstProfileData.OrderByDescending(f => f.LastUnlockedLevel).ThenByDescending(f => f.Coin).ToList();

                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    // Another page exists, so the same request is re-issued from LastEvaluatedKey.
                    // No login decision is made until a page comes back without a continuation
                    // key.
                    CheckIfUserProfileExistHelper(request, result.Response.LastEvaluatedKey, MeId, previousFacebookId);
                }
                else
                {
                    // The branch is chosen from the item count of the page that ended the query,
                    // not from lstProfileData.
                    if (result.Response.Items.Count == 0)
                    {
                        // No profile matched MeId and the device was on the default id, so a new
                        // or guest profile is being set up.
                        if (previousFacebookId == FacebookManager.Instance.DefaultId)
                        {
                            //It's first time when user plays game or created new guest profile
                            if (PlayerPrefs.GetInt("IsFirstTimeLoggedIn", 0) == 0)
                            {
                                //Give 10 coins to non logged in user as it's first time game loaded
                                UserProfile.AddCoins(10, false, "Free");
                                if (PlayerPrefs.GetInt("FBLoginScreenValue", 0) == 1)
                                {
                                }
                            }
                            // Saves the local profile to the server, with false as its argument,
                            // whether or not the first-time coins were just granted.
                            UpdateUserProfileData(false);
                        }
                        //if user changed then from below condition
                        else if (MeId != previousFacebookId && previousFacebookId != FacebookManager.Instance.DefaultId)
                        {
                            FacebookManager.Instance.isUserChanged = true;
                            LevelGiftEventController.Instance.CallOnGiftTimerComplete();
                            if (TournamentController.Instance != null)
                            {
                                TournamentController.Instance.ResetTournamentData();
                            }
                            if (OnfireTournamentController.Instance != null)
                            {
                                OnfireTournamentController.Instance.ResetTournamentData();
                            }
                            if (ValentineTournamentController.Instance != null)
                            {
                                ValentineTournamentController.Instance.ResetTournamentData();
                            }
                            if (LevelTournamentManager.Instance != null)
                            {
                                LevelTournamentManager.Instance.StopTournament();
                                LevelTournamentManager.Instance.StopRepeatTournament();
                                PlayerPrefs.DeleteKey("LevelTournamentStatus");
                            }

                            if (CrownTournamentManager.Instance != null)
                            {
                                CrownTournamentManager.Instance.CloseTournamentProgress();
                            }
                            if (OnUserChanged != null)
                            {
                                OnUserChanged(true);
                            }
                        }
                        // isUserChanged may have been set just above or earlier elsewhere. When it
                        // is set, local lists are cleared with an empty id, the Cognito id is
                        // removed and the profile is reloaded by UserProfile.uniqueId. Otherwise
                        // the local level records are just re-tagged with MeId.
                        if (FacebookManager.Instance.isUserChanged)
                        {
                            PlayerPrefs.SetInt("FirstTimeUserDataUpdate", 0);
                            ClearAllLists(string.Empty);

                            RemoveCognitoId();
                            GetUserProfileData(UserProfile.uniqueId);
                        }
                        else
                        {
                            SetLocalLevelsFbId(MeId);
                        }

                        // The first-login flag is raised only after the branch above, so the 10
                        // free coins can be granted only while it is still 0.
                        PlayerPrefs.SetInt("IsFirstTimeLoggedIn", 1);
                        FacebookManager.Instance.GetOtherDataAfterVarification();
                    }
                    else
                    {
                        // A server profile exists and the device was on the default id. Tournament
                        // and gift state is reset here, but isUserChanged is not set by this
                        // branch.
                        if (previousFacebookId == FacebookManager.Instance.DefaultId)
                        {
                            PlayerPrefs.SetInt("IsDefaultLogin", 1);
                            PlayerPrefs.SetInt("PlayerStatus", 1);
                            shouldUpdateInAppData = true;

                            LevelGiftEventController.Instance.CallOnGiftTimerComplete();
                            if (TournamentController.Instance != null)
                            {
                                TournamentController.Instance.ResetTournamentData();
                            }
                            if (OnfireTournamentController.Instance != null)
                            {
                                OnfireTournamentController.Instance.ResetTournamentData();
                            }
                            if (ValentineTournamentController.Instance != null)
                            {
                                ValentineTournamentController.Instance.ResetTournamentData();
                            }
                            if (LevelTournamentManager.Instance != null)
                            {
                                LevelTournamentManager.Instance.StopTournament();
                                LevelTournamentManager.Instance.StopRepeatTournament();
                                PlayerPrefs.DeleteKey("LevelTournamentStatus");
                            }
                            if (CrownTournamentManager.Instance != null)
                            {
                                CrownTournamentManager.Instance.CloseTournamentProgress();
                            }
                        }
                        //if user changed then from below condition
                        else if (MeId != previousFacebookId && previousFacebookId != FacebookManager.Instance.DefaultId)
                        {
                            // Same reset sequence as the no-profile branch. In addition,
                            // PlayerStatus is set to 1 after OnUserChanged fires.
                            FacebookManager.Instance.isUserChanged = true;

                            LevelGiftEventController.Instance.CallOnGiftTimerComplete();
                            if (TournamentController.Instance != null)
                            {
                                TournamentController.Instance.ResetTournamentData();
                            }
                            if (OnfireTournamentController.Instance != null)
                            {
                                OnfireTournamentController.Instance.ResetTournamentData();
                            }
                            if (ValentineTournamentController.Instance != null)
                            {
                                ValentineTournamentController.Instance.ResetTournamentData();
                            }
                            if (LevelTournamentManager.Instance != null)
                            {
                                LevelTournamentManager.Instance.StopTournament();
                                LevelTournamentManager.Instance.StopRepeatTournament();
                                PlayerPrefs.DeleteKey("LevelTournamentStatus");
                            }
                            if (CrownTournamentManager.Instance != null)
                            {
                                CrownTournamentManager.Instance.CloseTournamentProgress();
                            }

                            if (OnUserChanged != null)
                            {
                                OnUserChanged(true);
                            }
                            PlayerPrefs.SetInt("PlayerStatus", 1);
                        }

                        // In both cases the profile at index 0, the highest level with coins
                        // breaking ties, is loaded. Only on a user change are the local lists
                        // cleared first, keeping that profile's Unique_Id.
                        if (FacebookManager.Instance.isUserChanged)
                        {
                            PlayerPrefs.SetInt("FirstTimeUserDataUpdate", 0);
                            ClearAllLists(lstProfileData[0].Unique_Id);
                            GetUserProfileData(lstProfileData[0].Unique_Id);
                        }
                        else
                        {
                            SetLocalLevelsFbId(MeId);
                            GetUserProfileData(lstProfileData[0].Unique_Id);
                        }

                        FacebookManager.Instance.GetOtherDataAfterVarification();
                        PlayerPrefs.SetInt("IsFirstTimeLoggedIn", 1);
                    }

                    // Emptying the list here lets the next lookup start from nothing. This happens
                    // only on a successful final page.
                    lstProfileData.Clear();
                }
            }
            else if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
            {
                DebugLogs("GetUserLevelsDataHelper", result.Exception.Message);
            }

            // Reset after every response, success or failure, including responses for intermediate
            // pages.
            PlayerPrefs.SetInt("FBLoginScreenValue", 0);
        }, null);
    }

    /// <summary>
    /// Entry point for loading all of a player's level rows by uniqueId. It does nothing when AWS
    /// sync is off or there is no internet.
    /// </summary>
    public void GetUserLevelsData(string uniqueId)
    {
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.None)
                {
                    EnableSyncIcon();
                    if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
                    {
                        GetUserLevelsDataHelper(new QueryRequest(), null, uniqueId);
                    }
                }
                else
                {
                    // If the user type is still None, CheckForLocalUser runs as a coroutine. Its
                    // callback calls this method again only when a type other than None comes
                    // back. If the type stays None, no fetch happens.
                    StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((obj) =>
                    {
                        if (obj != IpAddressManager.GameUser.None)
                        {
                            GetUserLevelsData(uniqueId);
                        }
                    }));
                }
            }
        }
    }

    /// <summary>
    /// Fetches the server copies of the levels listed in UploadLevelListFromPref, starting at index
    /// StartLoop. It works in chunks of up to 80 keys, which stays under DynamoDB's 100-key limit
    /// for BatchGetItem. After the last chunk it calls CompareServerSelectedLevels.
    /// </summary>
    void GetUserLevelDataHelperWithBatchGetItemRequest(string uniqueId, int StartLoop)
    {
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.None)
                {
                    if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
                    {
                        EnableSyncIcon();

                        // EndPoint is capped at the list length. For example, with 170 entries the
                        // chunks are [0,80), [80,160) and [160,170), and after the third one
                        // EndPoint equals the count, so the comparison runs.
                        int EndPoint = StartLoop + 80;
                        if (EndPoint > UploadLevelListFromPref.Count)
                        {
                            EndPoint = UploadLevelListFromPref.Count;
                        }

                        List<string> keyNameToRetrieve = new List<string>() { "LevelScore", "LevelStar", "LevelNo", "Unique_Id" };

                        // StartLoop equals EndPoint when the list is empty or already fully
                        // consumed. In that case the comparison runs immediately with no request.
                        if (StartLoop != EndPoint)
                        {
                            List<Dictionary<string, AttributeValue>> arrayKeys = new List<Dictionary<string, AttributeValue>>();

                            for (int i = StartLoop; i < EndPoint; i++)
                            {
                                // Each key is the table's composite key: Unique_Id as a string,
                                // taken from UserProfile.uniqueId rather than the uniqueId
                                // parameter, and LevelNo as a number.
                                arrayKeys.Add(new Dictionary<string, AttributeValue>{
                                    {"Unique_Id",  new AttributeValue { S  = UserProfile.uniqueId.ToString()}},
                                    {"LevelNo", new AttributeValue { N = UploadLevelListFromPref[i].ToString()}}
                                });
                            }

                            KeysAndAttributes keysAttributes = new KeysAndAttributes
                            {
                                Keys = arrayKeys,
                                AttributesToGet = keyNameToRetrieve
                            };

                            Dictionary<string, KeysAndAttributes> dictionaryTableKeys = new Dictionary<string, KeysAndAttributes>();
                            dictionaryTableKeys["bubble_leveldata"] = keysAttributes;

                            BatchGetItemRequest request = new BatchGetItemRequest
                            {
                                RequestItems = dictionaryTableKeys
                            };

                            // The callback is declared as null first so that the lambda can refer
                            // to itself when re-submitting unprocessed keys.
                            AmazonServiceCallback<BatchGetItemRequest, BatchGetItemResponse> onBatchResult = null;
                            onBatchResult = (result) =>
                            {
                                if (result.Exception == null)
                                {
                                    foreach (KeyValuePair<string, List<Dictionary<string, AttributeValue>>> table in result.Response.Responses)
                                    {
                                        List<Dictionary<string, AttributeValue>> tableItems = table.Value;
                                        foreach (var tableItem in tableItems)// they are your combination of keys actually, each item in tableItems is equivalent to one PRIMARY_KEY combination 
                                        {
                                            FillUserSelectedServerLevelsData(tableItem);
                                        }
                                    }

                                    // Unprocessed keys are re-sent with the same callback before
                                    // moving on. EndPoint is captured by the closure, so once the
                                    // retries drain, the next chunk starts at the right index.
                                    if (result.Response.UnprocessedKeys != null && result.Response.UnprocessedKeys.Count > 0)
                                    {
                                        _client.BatchGetItemAsync(new BatchGetItemRequest { RequestItems = result.Response.UnprocessedKeys }, onBatchResult, null);
                                    }
                                    else if (EndPoint < UploadLevelListFromPref.Count)
                                    {
                                        GetUserLevelDataHelperWithBatchGetItemRequest(UserProfile.uniqueId, EndPoint);
                                    }
                                    else
                                    {
                                        CompareServerSelectedLevels();
                                    }
                                }
                                else if (result.Exception.Message.Contains("unmarshalling response"))
                                {
                                    GetUserLevelDataHelperWithBatchGetItemRequest(UserProfile.uniqueId, StartLoop);
                                }
                                else
                                {
                                    DisableCommonSync(false);
                                }
                            };
                            _client.BatchGetItemAsync(request, onBatchResult, null);
                        }
                        else
                        {
                            CompareServerSelectedLevels();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queries the level table for every row whose partition key is uniqueId, one page at a time,
    /// and passes each row to FillUserServerLevelsData. Recursion on LastEvaluatedKey continues
    /// until the query is finished.
    /// </summary>
    void GetUserLevelsDataHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string uniqueId)
    {
        request.TableName = UserLevelTableName;

        string keyExpression;

        Dictionary<string, AttributeValue> valueExpression = new Dictionary<string, AttributeValue>();

        keyExpression = "Unique_Id = :v_id";
        valueExpression.Add(":v_id", new AttributeValue { S = uniqueId });
        request.KeyConditionExpression = keyExpression;
        request.ExpressionAttributeValues = valueExpression;

        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        // Only the four fields the Fill methods read are returned. SPECIFIC_ATTRIBUTES is the
        // Select value that goes with a projection expression.
        request.ProjectionExpression = "LevelScore,LevelStar,LevelNo,Unique_Id";
        request.Select = "SPECIFIC_ATTRIBUTES";

        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                {
                    FillUserServerLevelsData(attributeList);
                }

                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetUserLevelsDataHelper(request, result.Response.LastEvaluatedKey, uniqueId);
                }
                else if (UserProfile.LastUnlokedLevel > 0)
                {
                    CompareServerLevels();
                }
                else
                {
                    SyncCompleted();
                    isSyncInProgress = false;
                    CalledFirstTime = false;
                }
            }
            else
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetUserLevelsDataHelper", result.Exception.Message);
                }
                // On an "unmarshalling response" error the query restarts from the first page with
                // a null start key. Rows already added are not duplicated, because
                // FillUserServerLevelsData skips any LevelNo it already holds.
                if (result.Exception.Message.Contains("unmarshalling response"))
                {
                    GetUserLevelsDataHelper(request, null, uniqueId);
                }
                else
                {
                    DisableCommonSync(false);
                }
            }
        }, null);
    }

    /// <summary>
    /// Converts one DynamoDB level row into LevelData and merges it into lstUserServerLevelsData
    /// and FacebookManager's lstFriendsLevelData. Unknown attribute names are ignored, and numbers
    /// are parsed with 0 passed as the fallback.
    /// </summary>
    public void FillUserServerLevelsData(Dictionary<string, AttributeValue> attributeList)
    {
        LevelData levelData = new LevelData();
        foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
        {
            var attributeName = kvp.Key;
            var attributeValue = kvp.Value;

            switch (attributeName)
            {
                case "Unique_Id":
                    levelData.Unique_Id = attributeValue.S;
                    break;
                case "LevelNo":
                    levelData.LevelNo = attributeValue.N.TryParseInt(0);
                    break;
                case "LevelScore":
                    levelData.LevelScore = attributeValue.N.TryParseInt(0);
                    break;
                case "LevelStar":
                    levelData.LevelStar = attributeValue.N.TryParseInt(0);
                    break;

            }
        }

        // FB_Id is not read from the row. It is set to the current MeId, so every fetched row is
        // stored under the logged-in player.
        levelData.FB_Id = FacebookManager.Instance.MeId;

        // The first row for each LevelNo is kept. Later rows with the same level number do not
        // replace it.
        int index = lstUserServerLevelsData.FindIndex(f => f.LevelNo == levelData.LevelNo);
        if (index == -1)
        {
            lstUserServerLevelsData.Add(levelData);
        }

        //If friend score exists then update else add in list
        index = FacebookManager.Instance.lstFriendsLevelData.FindIndex(f => f.FB_Id == levelData.FB_Id && f.LevelNo == levelData.LevelNo);
        if (index > -1)
        {
            if (FacebookManager.Instance.lstFriendsLevelData[index].LevelScore < levelData.LevelScore)
            {
                FacebookManager.Instance.lstFriendsLevelData[index].LevelScore = levelData.LevelScore;
            }
        }
        else
        {
            FacebookManager.Instance.lstFriendsLevelData.Add(new FriendsLevelData(levelData.FB_Id, levelData.LevelNo, levelData.LevelScore,UserProfile.uniqueId));
        }
    }

    /// <summary>
    /// Same conversion and merge as FillUserServerLevelsData, but the level list it fills is
    /// lstUserServerSelectedLevelsData. This is the list read after the batch fetch completes.
    /// </summary>
    public void FillUserSelectedServerLevelsData(Dictionary<string, AttributeValue> attributeList)
    {
        LevelData levelData = new LevelData();
        foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
        {
            var attributeName = kvp.Key;
            var attributeValue = kvp.Value;

            switch (attributeName)
            {
                case "Unique_Id":
                    levelData.Unique_Id = attributeValue.S;
                    break;
                case "LevelNo":
                    levelData.LevelNo = attributeValue.N.TryParseInt(0);
                    break;
                case "LevelScore":
                    levelData.LevelScore = attributeValue.N.TryParseInt(0);
                    break;
                case "LevelStar":
                    levelData.LevelStar = attributeValue.N.TryParseInt(0);
                    break;

            }
        }

        levelData.FB_Id = FacebookManager.Instance.MeId;

        int index = lstUserServerSelectedLevelsData.FindIndex(f => f.LevelNo == levelData.LevelNo);
        if (index == -1)
        {
            lstUserServerSelectedLevelsData.Add(levelData);
        }

        //If friend score exists then update else add in list
        index = FacebookManager.Instance.lstFriendsLevelData.FindIndex(f => f.FB_Id == levelData.FB_Id && f.LevelNo == levelData.LevelNo);
        if (index > -1)
        {
            if (FacebookManager.Instance.lstFriendsLevelData[index].LevelScore < levelData.LevelScore)
            {
                FacebookManager.Instance.lstFriendsLevelData[index].LevelScore = levelData.LevelScore;
            }
        }
        else
        {
            FacebookManager.Instance.lstFriendsLevelData.Add(new FriendsLevelData(levelData.FB_Id, levelData.LevelNo, levelData.LevelScore, UserProfile.uniqueId));
        }
    }

    /// <summary>
    /// Insert level data into dynamo db
    /// </summary>
    /// <param name="levelData"> Level data to save</param>
    public void InsertLevelData(LevelData levelData)
    {
        // The entry gates match GetUserLevelsData. When the user type is unresolved, a coroutine
        // resolves it and then calls this method again with the same levelData.
        if (Constants.AWSSync)
        {
            if (UserProfile.instance.isInternetAvailable())
            {
                if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
                {

                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.None)
                    {
                        // A new record is built instead of saving levelData directly. Unique_Id
                        // always comes from UserProfile.uniqueId, empty time fields become "0",
                        // and empty objective or type fields become "NA". It also adds the current
                        // level sequence, the coin balance, the server time formatted as
                        // yyyy-MM-dd HH:mm:ss, the user type, and DifficultyBy 0.
                        LevelData newUser = new LevelData
                        {
                            Unique_Id = UserProfile.uniqueId,
                            LevelNo = levelData.LevelNo,
                            LevelScore = levelData.LevelScore,
                            LevelStar = levelData.LevelStar,
                            RemainingMoves = levelData.RemainingMoves,
                            StartTime = string.IsNullOrEmpty(levelData.StartTime) ? "0" : levelData.StartTime,
                            CompTime = string.IsNullOrEmpty(levelData.CompTime) ? "0" : levelData.CompTime,
                            RemainingObjectives = string.IsNullOrEmpty(levelData.RemainingObjectives) ? "NA" : levelData.RemainingObjectives,
                            LevelType = string.IsNullOrEmpty(levelData.LevelType) ? "NA" : levelData.LevelType,
                            StartSession = levelData.StartSession,
                            EndSession = levelData.EndSession,
                            TotalSpentCoin = levelData.TotalSpentCoin,
                            BoostPowerUsed = levelData.BoostPowerUsed,
                            InGamePowerUsed = levelData.InGamePowerUsed,
                            TotalRescueCount = levelData.TotalRescueCount,
                            TotalMultiRescueCount = levelData.TotalMultiRescueCount,
                            MaxRescueCount = levelData.MaxRescueCount,
                            TotalLevelRetry = levelData.TotalLevelRetry,
                            ObjectiveType = levelData.ObjectiveType,
                            OnfireFireBall = levelData.OnfireFireBall,
                            OnfireBomb = levelData.OnfireBomb,
                            OnfireStripe = levelData.OnfireStripe,
                            RainbowPower = levelData.RainbowPower,
                            SwapPower = levelData.SwapPower,
                            BigBombPower = levelData.BigBombPower,
                            RainbowBubbleFusion = levelData.RainbowBubbleFusion,
                            OnfirePowerPumper = levelData.OnfirePowerPumper,
                            SurpriseBubbleBlower = levelData.SurpriseBubbleBlower,
                            BossRollingPin = levelData.BossRollingPin,
                            LifeRefillCoins = levelData.LifeRefillCoins,
                            LevelSequence = UserProfile.GetLevelSequence(),
                            TotalCoins = UserProfile.CoinBalance,
                            UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                            UserType = UserProfile.instance.currentUserType.ToString(),
                            PurchaseCount = levelData.PurchaseCount,
                            ShopOpenCount = levelData.ShopOpenCount,
                            FreeCoins = levelData.FreeCoins,
                            FreeRescue = levelData.FreeRescue,
                            TotalAdSeen = levelData.TotalAdSeen,
                            FreePowers = levelData.FreePowers,
                            CrownEnabled = levelData.CrownEnabled,
                            CrownStatus = levelData.CrownStatus,
                            DifficultyBy = 0
                        };

                        // The save goes through the object-persistence Context and is not awaited
                        // by callers. A failure is only logged, and only for non-Live user types.
                        // There is no retry.
                        Context.SaveAsync(newUser,
                        (result) =>
                        {
                            if (result.Exception != null)
                            {
                                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                {
                                    DebugLogs("InsertLevelData", result.Exception.Message);
                                }
                            }
                        }, null);


                    }
                    else
                    {
                        // If the resolved type is still None, the record is not saved.
                        StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((type) =>
                        {
                            if (type != IpAddressManager.GameUser.None)
                            {
                                InsertLevelData(levelData);
                            }
                        }));
                    }
                }
            }
        }
    }
}
