/*
 * Keeps a player's level progress, in-app purchase records, next-level difficulty and coin
 * balances in step with DynamoDB tables, using the low-level client `_client` for batch writes,
 * queries and updates, and the object-persistence `Context` for loading and saving whole records.
 * Each public entry point first checks that the internet is available, and some also check
 * Constants.AWSSync. While IpAddressManager's gameUserType is Invalid, the call starts
 * CheckForLocalUser as a coroutine and calls itself again once a valid type comes back. Paged work
 * (level uploads in slices of 25, queries that follow LastEvaluatedKey) recurses from inside each
 * async callback, so a page is sent only after the previous one has returned. Results go back
 * through optional RequestStatus callbacks, and most failures are logged through DebugLogs only
 * when the user type is not Live.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Amazon.DynamoDBv2.Model;
using Amazon;
using Facebook.Unity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.Runtime;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    /// <summary>
    /// Uploads the local LevelData rows whose level numbers appear in lstserverLevelNo, one slice
    /// of at most 25 numbers per call, starting at index loopStart. The next slice is requested
    /// only from the success callback. For example, with 60 level numbers the calls run with
    /// loopStart 0 (indexes 0–24), then 25 (25–49), then 50 (50–59). If the user type is Invalid,
    /// it waits for CheckForLocalUser and retries the same slice.
    /// </summary>
    private void UploadUserLevelDataHelper(List<int> lstserverLevelNo, List<LevelData> lstLocalData, int loopStart = 0)
    {
        if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Invalid)
        {
            List<WriteRequest> lstWriteResquest = new List<WriteRequest>();
            int loopEnd = 0;
            // The slice ends 25 past its start, which is the most items DynamoDB's BatchWriteItem
            // takes per call. It is clamped to the list length: loopStart 50 with 60 numbers gives
            // 75, clamped to 60.
            loopEnd = loopStart + 25;
            if (loopEnd > lstserverLevelNo.Count)
            {
                loopEnd = lstserverLevelNo.Count;
            }


            for (int i = loopStart; i < loopEnd; i++)
            {
                // A level number with no matching local row is skipped, so a slice can carry fewer
                // than 25 put requests.
                int dataIndex = lstLocalData.FindIndex(f => f.LevelNo == lstserverLevelNo[i]);
                if (dataIndex > -1)
                {
                    // When several local rows share a level number, the first one in list order is
                    // uploaded. FindIndex has already proved that a match exists, so data is not
                    // null here.
                    LevelData data = lstLocalData.FindAll(f => f.LevelNo == lstserverLevelNo[i]).FirstOrDefault();

                    // Builds the DynamoDB item. Text goes in S values, and numbers go in N values
                    // sent as their ToString text.
                    Dictionary<string, AttributeValue> item = new Dictionary<string, AttributeValue>();

                    item.Add("Unique_Id", new AttributeValue { S = data.Unique_Id.ToString() });
                    item.Add("FB_Id", new AttributeValue { S = data.FB_Id.ToString()});
                    item.Add("LevelNo", new AttributeValue { N = data.LevelNo.ToString() });
                    // CompTime, LevelType, StartTime and ObjectiveType are stored as "0" when
                    // their text form is null or empty.
                    item.Add("CompTime", new AttributeValue { S = string.IsNullOrEmpty(data.CompTime.ToString()) ? "0" : data.CompTime.ToString() });
                    item.Add("LevelScore", new AttributeValue { N = data.LevelScore.ToString() });
                    item.Add("LevelStar", new AttributeValue { N = data.LevelStar.ToString() });
                    item.Add("LevelType", new AttributeValue { S = string.IsNullOrEmpty(data.LevelType.ToString()) ? "0" : data.LevelType.ToString() });

                    item.Add("RemainingMoves", new AttributeValue { N = data.RemainingMoves.ToString() });
                    item.Add("StartTime", new AttributeValue { S = string.IsNullOrEmpty(data.StartTime.ToString()) ? "0" : data.StartTime.ToString() });
                    // RemainingObjectives uses "NA", not "0", as its placeholder when empty.
                    item.Add("RemainingObjectives", new AttributeValue { S = string.IsNullOrEmpty(data.RemainingObjectives) ? "NA" : data.RemainingObjectives });
                    item.Add("StartSession", new AttributeValue { N = data.StartSession.ToString() });
                    item.Add("EndSession", new AttributeValue { N = data.EndSession.ToString() });
                    item.Add("TotalSpentCoin", new AttributeValue { N = data.TotalSpentCoin.ToString() });
                    item.Add("BoostPowerUsed", new AttributeValue { N = data.BoostPowerUsed.ToString() });
                    item.Add("InGamePowerUsed", new AttributeValue { N = data.InGamePowerUsed.ToString() });
                    item.Add("TotalRescueCount", new AttributeValue { N = data.TotalRescueCount.ToString() });
                    item.Add("TotalMultiRescueCount", new AttributeValue { N = data.TotalMultiRescueCount.ToString() });
                    item.Add("MaxRescueCount", new AttributeValue { N = data.MaxRescueCount.ToString() });
                    item.Add("TotalLevelRetry", new AttributeValue { N = data.TotalLevelRetry.ToString() });
                    item.Add("ObjectiveType", new AttributeValue { S = string.IsNullOrEmpty(data.ObjectiveType.ToString()) ? "0" : data.ObjectiveType.ToString() });
                    // The power-up fields from here to BossRollingPin are copied as stored
                    // strings, with no placeholder.
                    item.Add("OnfireFireBall", new AttributeValue { S = data.OnfireFireBall });
                    item.Add("OnfireBomb", new AttributeValue { S = data.OnfireBomb });
                    item.Add("OnfireStripe", new AttributeValue { S = data.OnfireStripe });
                    item.Add("RainbowPower", new AttributeValue { S = data.RainbowPower });
                    item.Add("SwapPower", new AttributeValue { S = data.SwapPower });
                    item.Add("BigBombPower", new AttributeValue { S = data.BigBombPower });
                    item.Add("RainbowBubbleFusion", new AttributeValue { S = data.RainbowBubbleFusion });
                    item.Add("OnfirePowerPumper", new AttributeValue { S = data.OnfirePowerPumper });
                    item.Add("SurpriseBubbleBlower", new AttributeValue { S = data.SurpriseBubbleBlower });
                    item.Add("BossRollingPin", new AttributeValue { S = data.BossRollingPin });
                    item.Add("LifeRefillCoins", new AttributeValue { N = data.LifeRefillCoins.ToString() });
                    item.Add("LevelSequence", new AttributeValue { N = data.LevelSequence.ToString() });
                    item.Add("TotalCoins", new AttributeValue { N = data.TotalCoins.ToString() });
                    item.Add("PurchaseCount", new AttributeValue { N = data.PurchaseCount.ToString() });
                    item.Add("ShopOpenCount", new AttributeValue { N = data.ShopOpenCount.ToString() });
                    item.Add("DifficultyBy", new AttributeValue { N = data.DifficultyBy.ToString() });
                    item.Add("FreeCoins", new AttributeValue { N = data.FreeCoins.ToString() });
                    item.Add("FreeRescue", new AttributeValue { N = data.FreeRescue.ToString() });
                    item.Add("TotalAdSeen", new AttributeValue { N = data.TotalAdSeen.ToString() });
                    item.Add("FreePowers", new AttributeValue { N = data.FreePowers.ToString() });
                    item.Add("CrownEnabled", new AttributeValue { N = data.CrownEnabled.ToString() });
                    item.Add("CrownStatus", new AttributeValue { N = data.CrownStatus.ToString() });
                    // UpdatedDateTime is stamped with the server time at upload, not read from the
                    // local row, in the same format this class uses for every date-time stamp.
                    item.Add("UpdatedDateTime", new AttributeValue { S = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") });
                    item.Add("UserType", new AttributeValue { S = data.UserType });

                    PutRequest prequest = new PutRequest
                    {
                        Item = item
                    };
                    WriteRequest wrequest = new WriteRequest
                    {
                        PutRequest = prequest
                    };
                    lstWriteResquest.Add(wrequest);
                }
            }

            // The batch map is keyed by table name, and every put in this slice goes to
            // UserLevelTableName.
            Dictionary<string, List<WriteRequest>> requestItems = new Dictionary<string, List<WriteRequest>>();
            requestItems.Add(UserLevelTableName, lstWriteResquest);

            var request = new BatchWriteItemRequest
            {
                RequestItems = requestItems
            };



            // On success, any items DynamoDB left unprocessed are passed to
            // RetryUnprocessedWrites, and the next slice is started either way. On an exception
            // the chain stops, so later slices are not uploaded in this run.
            _client.BatchWriteItemAsync(requestItems, (result) =>
            {
                if (result.Exception == null)
                {
                    if (result.Response.UnprocessedItems != null && result.Response.UnprocessedItems.Count > 0)
                    {
                        RetryUnprocessedWrites(result.Response.UnprocessedItems);
                    }
                    // loopEnd is the next slice's start, so recursion ends once the last index has
                    // been sent.
                    if (loopEnd < lstserverLevelNo.Count)
                    {
                        UploadUserLevelDataHelper(lstserverLevelNo, lstLocalData, loopEnd);
                    }

                }
                else
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UploadUserLevelDataHelper", result.Exception.Message);
                    }
                }
            });
        }
        else
        {
            // Keeps the original slice start, so a retry after user detection resumes where this
            // call began.
            StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((type) =>
            {
                if (type != IpAddressManager.GameUser.Invalid)
                {
                    UploadUserLevelDataHelper(lstserverLevelNo, lstLocalData, loopStart);
                }
            }));
        }
    }

    /// <summary>
    /// Sets AFVarifyStatus on the purchase row keyed by InAppDataManager's current OrderReceiptId.
    /// DynamoDB's UpdateItem creates the row with just the key and this attribute if no row exists
    /// for that order id. Nothing runs when offline or when uniqueId is empty.
    /// </summary>
    public void UpdateUserPurchaseData(int inappSucessStatus)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Invalid)
            {
                if (!string.IsNullOrEmpty(UserProfile.uniqueId))
                {

                    // Written at error level on every call that reaches here, whatever the user
                    // type.
                    Debug.LogError("AppsFlyerTrackerCallbacks " + Singleton<InAppDataManager>.Instance.OrderReceiptId);
                    var request = new UpdateItemRequest
                    {
                        TableName = UserPurchaseTableName,
                        Key = new Dictionary<string, AttributeValue> { { "Order_Id", new AttributeValue { S = Singleton<InAppDataManager>.Instance.OrderReceiptId } } },
                        UpdateExpression = "SET AFVarifyStatus = :status",
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue>
                        {
                            {":status", new AttributeValue { N = inappSucessStatus.ToString()}}
                        },

                    };

                    // The result is ignored, so a failed update is neither logged nor retried.
                    _client.UpdateItemAsync(request, (result) => { });
                }
            }
            else
            {
                // Re-enters with the same status once a non-Invalid user type is found.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((type) =>
                {
                    if (type != IpAddressManager.GameUser.Invalid)
                    {
                        UpdateUserPurchaseData(inappSucessStatus);
                    }
                }));
            }
        }
    }

    #region User Purchased Data
    /// <summary>
    /// Inserts the user purchase data.
    /// </summary>
    /// <param name="updateProcessComplete">Value to be updated.</param>
    /// To be called when any purchase is done, row will be added with process_completed = true.
    public void InsertUserPurchaseData(bool updateProcessComplete = false, Action<RequestStatus> callback = null)
    {
        // Builds a UserPurchaseDetails record from the saved product id, InAppDataManager's
        // current order and token, and the player's profile and session data. It then chooses an
        // EventName and saves the record through Context. Offline calls report Exception at once
        // and queue nothing.
        if (UserProfile.instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Invalid)
            {
                if (!string.IsNullOrEmpty(UserProfile.uniqueId))
                {
                    // The purchased product id is read from PlayerPrefs under "ProductId". Its
                    // SkuData supplies the coin reward text, description, prices and sku code.
                    string productId = PlayerPrefs.GetString("ProductId", string.Empty);
                    SkuData sku = Singleton<InAppDataManager>.Instance.GetSkuDataForKey(productId);
                    UserPurchaseDetails purchaseDetails = new UserPurchaseDetails
                    {
                        CurrancyCode = Singleton<InAppDataManager>.Instance.CurrancyCode,
                        Order_Id = Singleton<InAppDataManager>.Instance.OrderReceiptId,
                        Unique_Id = UserProfile.uniqueId,
                        PurchasedCoins = ExtentionMethods.TryParseInt(sku.rewardtext, 0),
                        InAppType = sku.inappdescription,
                        Plateform = UserProfile.instance.PlatForm,
                        PlayingDay = UserProfile.instance.GetPlayingDay(),
                        ProcessComplete = 1,
                        ProcessType = "0",
                        PurchaseDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                        SessionCount = Singleton<SessionManager>.Instance.SessionCount,
                        ShopOpenCount = UserProfile.GetShopOpenCount(),
                        Verified = 1,
                        price = string.IsNullOrEmpty(sku.price.ToString()) ? "0" : sku.price.ToString(),
                        LastUnlockedLevel = UserProfile.LastUnlokedLevel,
                        Baseprice = sku.baseprice,
                        UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                        UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                        sku = sku.sku,
                        PurchaseToken = Singleton<InAppDataManager>.Instance.PurchaseToken
                    };
                    // FBLogin is 1 when the Facebook id differs from FacebookManager's default id,
                    // and 0 otherwise.
                    purchaseDetails.FBLogin = Singleton<FacebookManager>.Instance.MeId != Singleton<FacebookManager>.Instance.DefaultId ? 1 : 0;
                    // LevelRetry comes from the level data of the last unlocked level, or 0 when
                    // that level has no data.
                    LevelData data = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel, string.Empty);
                    if (data != null)
                    {
                        purchaseDetails.LevelRetry = data.TotalLevelRetry;
                    }
                    else
                    {
                        purchaseDetails.LevelRetry = 0;
                    }
                    // EventName is set by the first match in a fixed priority: special theme, then
                    // a gift level while the gift timer runs, then a positive CrownTournamentLevel
                    // pref, then Star, Onfire, Valentine, and Regular otherwise. For example, a
                    // CrownTournamentLevel of 3 while a star tournament runs gives "Crown".
                    if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
                    {
                        purchaseDetails.EventName = UserProfile.instance.GetCurrentRunningSpecialTheme();
                    }
                    else if (Singleton<LevelGiftEventTimerController>.Instance.RemainingTime > 0 && Singleton<LevelGiftEventController>.Instance.CheckIfGiftLevel(UserProfile.LastUnlokedLevel))
                    {
                        purchaseDetails.EventName = "Gift";
                    }
                    else if (PlayerPrefs.GetInt("CrownTournamentLevel", 0) > 0)
                    {
                        purchaseDetails.EventName = "Crown";
                    }
                    else if (Singleton<TournamentController>.Instance.isTournamentStarted && Singleton<TournamentTimerController>.Instance.TournamentRemainingTime > 0)
                    {
                        purchaseDetails.EventName = "Star";
                    }
                    else if (Singleton<OnfireTournamentController>.Instance != null && Singleton<OnfireTournamentController>.Instance.IsOnFireTournamentRunning && Singleton<OnfireTournamentTimerController>.Instance.TournamentRemainingTime > 0)
                    {
                        purchaseDetails.EventName = "Onfire";
                    }
                    else if (Singleton<ValentineTournamentController>.Instance!=null && Singleton<ValentineTournamentController>.Instance.IsValentineTournamentRunning && Singleton<ValentineTournamentTimerController>.Instance.TournamentRemainingTime > 0)
                    {
                        purchaseDetails.EventName = "Valentine";
                    }
                    else
                    {
                        purchaseDetails.EventName = "Regular";
                    }
                    // Save this
                    Context.SaveAsync(purchaseDetails, (result) =>
                    {
                        // This failure is logged for every user type, unlike the other methods
                        // here, and then reported as Exception.
                        if (result.Exception != null)
                        {
                            DebugLogs("InsertUserPurchaseData", result.Exception.Message);
                            if (callback != null)
                                callback(RequestStatus.Exception);
                        }
                        else
                        {
                            if (callback != null)
                                callback(RequestStatus.Success);
                        }
                    });
                }
                else
                {
                    // With no uniqueId yet, it fetches the Cognito id and retries on success. The
                    // retry uses default arguments, so the callback given to this call is not
                    // invoked from that path.
                    FetchUserCognitoId((obj) =>
                    {
                        if (obj == RequestStatus.Success)
                        {
                            InsertUserPurchaseData();
                        }
                    });
                }
            }
            else
            {
                // This retry also uses default arguments, so the original callback is not carried
                // into it.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((type) =>
                {
                    if (type != IpAddressManager.GameUser.Invalid)
                    {
                        InsertUserPurchaseData();
                    }
                }));
            }
        }
        else
        {
            // Offline: the caller learns of the failure straight away through the callback.
            if (callback != null)
                callback(RequestStatus.Exception);
        }
    }


    /// <summary>
    /// Updates the user purchase data.
    /// </summary>
    /// <param name="callback">Callback.</param>
    /// To be updated when process state changed to 1 from 0. Ensures complete processing of purchase.
    public void UpdateUserPurchaseData(Action<RequestStatus> callback = null)
    {
        // Marks the purchase for the current OrderReceiptId as complete. It loads the row by order
        // id; if the row is absent it inserts a fresh one, and otherwise it sets ProcessComplete
        // to 1, refreshes both update stamps and saves. When AWSSync is off, the device is offline
        // or the order id is empty, it returns without calling the callback.
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable() && !string.IsNullOrEmpty(Singleton<InAppDataManager>.Instance.OrderReceiptId))
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Invalid)
            {
                UserPurchaseDetails fetchedUserPurchaseData = new UserPurchaseDetails();
                Context.LoadAsync<UserPurchaseDetails>(Singleton<InAppDataManager>.Instance.OrderReceiptId, (result) =>
                {
                    if (result.Exception == null)
                    {
                        fetchedUserPurchaseData = result.Result;
                        if (fetchedUserPurchaseData == null)
                        {
                            // The insert already writes ProcessComplete as 1, and its result is
                            // passed through to the callback as Success or Exception.
                            InsertUserPurchaseData(true, (obj) =>
                            {
                                if (obj == RequestStatus.Success)
                                {
                                    if (callback != null)
                                        callback(RequestStatus.Success);
                                }
                                else { if (callback != null) callback(RequestStatus.Exception); }
                            });
                        }
                        else
                        {
                            //Update Process Complete state to 1
                            fetchedUserPurchaseData.ProcessComplete = 1;
                            // Both stamps come from the server time, in the same formats as the
                            // insert path.
                            fetchedUserPurchaseData.UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
                            fetchedUserPurchaseData.UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                            //Save this
                            Context.SaveAsync(fetchedUserPurchaseData, (res) =>
                            {
                                if (res.Exception != null)
                                {
                                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                    {
                                        DebugLogs("UpdateUserPurchaseData SaveAsync", res.Exception.Message);
                                    }
                                    if (callback != null)
                                        callback(RequestStatus.Exception);
                                }
                                else
                                {
                                    if (callback != null)
                                        callback(RequestStatus.Success);
                                }
                            });
                        }
                    }
                    else
                    {
                        // A load failure is only logged outside Live, and the callback is not
                        // invoked.
                        if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        {
                            DebugLogs("UpdateUserPurchaseData LoadAsync", result.Exception.Message);
                        }
                    }
                });
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser.Invalid)
                    {
                        UpdateUserPurchaseData(callback);
                    }
                }));
            }
        }
    }
    #endregion

    /// <summary>
    /// Starts a paged query with a fresh request and no start key.
    /// </summary>
    public void GetUserNextLevelDifficulty()
    {
        GetUserNextLevelDifficultyHelper(new QueryRequest { }, null);
    }

    /// <summary>
    /// Queries UserProfileTableName for rows whose Unique_Id is the current uniqueId, in descending
    /// sort-key order, projecting only NextLevelWithDifficulty. The same request object is reused
    /// for every page, and only ExclusiveStartKey changes between pages.
    /// </summary>
    private void GetUserNextLevelDifficultyHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            request.TableName = UserProfileTableName;
            request.KeyConditions = new Dictionary<string, Condition>
            {
                {"Unique_Id", new Condition { ComparisonOperator = ComparisonOperator.EQ, AttributeValueList = new List<AttributeValue>{ new AttributeValue { S = UserProfile.uniqueId } } } }
            };

            request.ScanIndexForward = false;
            request.ExclusiveStartKey = lastKeyEvaluated;
            request.ProjectionExpression = "NextLevelWithDifficulty";

            _client.QueryAsync(request, (result) =>
            {
                if (result.Exception == null)
                {
                    foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                    {
                        foreach (KeyValuePair<string, AttributeValue> pair in item)
                        {
                            // Empty or "NA" values leave the "NextLevelDifficulty" pref untouched.
                            // A value whose first '_'-separated part is 42 is kept when the last
                            // unlocked level is 40, and cleared when it is 45. With several rows,
                            // the last one processed decides the pref.
                            if (pair.Key == "NextLevelWithDifficulty" && !string.IsNullOrEmpty(pair.Value.S) && pair.Value.S != "NA")
                            {
                                string[] parts = pair.Value.S.Split('_');
                                if (ExtentionMethods.TryParseInt(parts[0], 0) >= UserProfile.LastUnlokedLevel)
                                {
                                    PlayerPrefs.SetString("NextLevelDifficulty", pair.Value.S);
                                }
                                else
                                {
                                    PlayerPrefs.SetString("NextLevelDifficulty", string.Empty);
                                }
                            }
                        }
                    }

                    // Follows DynamoDB pagination: a non-empty LastEvaluatedKey means more rows
                    // remain and starts the next query from there.
                    lastKeyEvaluated = result.Response.LastEvaluatedKey;
                    if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                    {
                        GetUserNextLevelDifficultyHelper(request, result.Response.LastEvaluatedKey);
                    }
                }
                else
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("GetUserNextLevelDifficulty ", result.Exception.Message);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Gets the old in app data.
    /// </summary>
    /// <param name="olduniqueId">Olduniqueid.</param>
    /// <param name="newuniqueId">Newuniqueid.</param>
    public void GetOldInAppData(string olduniqueId, string newuniqueId)
    {
        // Re-homes purchase rows from olduniqueId under newuniqueId by paging through the old id's
        // rows. Nothing runs when AWSSync is off or the device is offline, and an Invalid user
        // type defers the work until CheckForLocalUser reports a valid one.
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Invalid)
            {
                GetOldInAppDataHelper(new QueryRequest { }, null, olduniqueId, newuniqueId);
            }
            else
            {
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                {
                    if (obj != IpAddressManager.GameUser.Invalid)
                    {
                        GetOldInAppData(olduniqueId, newuniqueId);
                    }
                }));
            }
        }
    }

    /// <summary>
    /// Gets the old in app data helper.
    /// </summary>
    /// <param name="request">Request.</param>
    /// <param name="lastKeyEvaluated">Last key evaluated.</param>
    /// <param name="olduniqueId">Olduniqueid.</param>
    /// <param name="newuniqueId">Newuniqueid.</param>
    private void GetOldInAppDataHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string olduniqueId, string newuniqueId)
    {
        // Queries the Unique_Id-index secondary index of the purchase table, because the table's
        // own key is the order id.
        request.TableName = UserPurchaseTableName;
        request.IndexName = "Unique_Id-index";
        request.KeyConditions = new Dictionary<string, Condition>
        {
            {"Unique_Id", new Condition { ComparisonOperator = ComparisonOperator.EQ, AttributeValueList = new List<AttributeValue>{ new AttributeValue { S = olduniqueId } } } }
        };

        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        // Asks DynamoDB to report total consumed capacity, which is not read in this callback.
        request.ReturnConsumedCapacity = "TOTAL";

        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    // Each old row is handed to FillUserPurchaseData together with the new id, one
                    // row at a time, page by page.
                    FillUserPurchaseData(item, newuniqueId);
                }

                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    // Pages are fetched one after another from inside the callback, using the same
                    // request object.
                    GetOldInAppDataHelper(request, result.Response.LastEvaluatedKey, olduniqueId, newuniqueId);
                }
            }
            else
            {
                if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetOldInAppDataHelper", result.Exception.Message);
                }
            }
        });
    }

    /// <summary>
    /// Updates the user profile coins.
    /// </summary>
    /// <param name="shouldUpdateRequest">If set to <c>true</c> should update request.</param>
    /// <param name="callback">Callback.</param>
    public void UpdateUserProfileCoins(bool shouldUpdateRequest = false, Action<RequestStatus> callback = null)
    {
        // Pushes the local coin totals into the player's UsersProfileData record. It loads the
        // record by uniqueId; if none exists, it inserts a full profile instead, and otherwise it
        // overwrites the coin fields and saves. When shouldUpdateRequest is true, a save success
        // or a load failure also lowers the request counter and re-enables common sync.
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Invalid)
            {
                if (Singleton<FacebookManager>.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
                {
                    // The new object is replaced by the load result before it is used.
                    UsersProfileData usersProfileDataRetrieved = new UsersProfileData();
                    Context.LoadAsync<UsersProfileData>(UserProfile.uniqueId, (result) =>
                    {
                        if (result.Exception == null)
                        {
                            usersProfileDataRetrieved = result.Result;
                            if (usersProfileDataRetrieved == null)
                            {
                                //fetch remaining data and save
                                InsertUserProfileData(shouldUpdateRequest, (obj) =>
                                {
                                    // The insert's own status is ignored, and Success is reported
                                    // whatever it returned.
                                    if (callback != null)
                                        callback(RequestStatus.Success);
                                });
                            }
                            else
                            {

                                // When the class field isExtraCoinsAdded is set, pending
                                // CoinsToAdd on the server is cleared so it is not applied again.
                                if (isExtraCoinsAdded)
                                {
                                    usersProfileDataRetrieved.CoinsToAdd = 0;
                                }

                                // The local values overwrite the server's coin fields, and the
                                // local profile takes precedence.
                                usersProfileDataRetrieved.Coin = UserProfile.CoinBalance;
                                usersProfileDataRetrieved.FreeCoin = UserProfile.GetFreeCoin();
                                usersProfileDataRetrieved.PurchasedCoin = UserProfile.GetPurchasedCoin();
                                usersProfileDataRetrieved.SpentCoin = UserProfile.GetSpentCoin();
                                usersProfileDataRetrieved.TotalInAppCount = UserProfile.GetTotalInAppCount();
                                //Save this
                                Context.SaveAsync(usersProfileDataRetrieved, (res) =>
                                {
                                    if (res.Exception != null)
                                    {
                                        if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                        {
                                            DebugLogs("UpdateUserProfileCoins SaveAsync", res.Exception.Message);
                                        }
                                        if (callback != null)
                                            callback(RequestStatus.Exception);
                                    }
                                    else
                                    {
                                        // The counter is lowered only on a successful save or a
                                        // failed load. A failed save leaves it unchanged, and the
                                        // insert path receives shouldUpdateRequest itself.
                                        if (shouldUpdateRequest)
                                        {
                                            DecreaseRequestCounter();
                                            Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
                                        }
                                        if (callback != null)
                                            callback(RequestStatus.Success);
                                    }
                                });
                            }
                        }
                        else
                        {
                            // The counter is released even though nothing was saved, so a pending
                            // sync is not left blocked by this failure.
                            if (shouldUpdateRequest)
                            {
                                DecreaseRequestCounter();
                                Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
                            }
                            if (callback != null)
                                callback(RequestStatus.Exception);
                            if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                            {
                                DebugLogs("UpdateUserProfileCoins LoadAsync", result.Exception.Message);
                            }
                        }
                    });
                }
                else if (callback != null)
                    callback(RequestStatus.Exception);
            }
            else
            {
                // Re-enters with the same flag and callback once a valid user type is known.
                StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((obj) =>
                       {
                           if (obj != IpAddressManager.GameUser.Invalid)
                           {
                               UpdateUserProfileCoins(shouldUpdateRequest, callback);
                           }
                       }));
            }
        }
    }
}
