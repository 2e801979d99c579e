/*
 * Records gift-event and tournament counters with single DynamoDB UpdateItem calls, and assembles
 * leaderboard data in stages. Each counter method sends its update without waiting, and logs a
 * failure only for non-live users. The leaderboard runs as a chain of async callbacks and
 * coroutines. They share the flags isFetchingDataOnLaunch and isFetchingDataOnLevelComplete, and
 * clearing both flags cancels the chain at its next callback or loop step.
 * GetLeaderBoardScoreDetails either queries fresh players level by level through
 * GetLatestUsersListHelper, or first rechecks previously shown players through
 * CheckExistingUserLastUnlockedLevel. Scores for the players in FinalUserList are then loaded one
 * player at a time into the shared levelScoreDict.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using System.Linq;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    static public bool allowTouch = true;

    /// <summary>
    /// Adds 1 to TotalUsers on the event row keyed by the numeric Id, and sends nothing for ids of
    /// zero or below. The SET expression reads the stored TotalUsers, so the attribute must already
    /// exist on the row for the update to succeed.
    /// </summary>
    public void UpdateGiftEventUserCount(int eventId)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync && eventId > 0)
        {
            var request = new UpdateItemRequest
            {
                TableName = "bubble_gift_tournament_details",
                Key = new Dictionary<string, AttributeValue>
                {
                    {
                        "Id", new AttributeValue {
                            N = eventId.ToString()
                        }
                    }
                },
                UpdateExpression = "SET #a = #a + :val",
                ExpressionAttributeNames = new Dictionary<string, string>
                    {{
                        "#a","TotalUsers"
                    }
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {
                        ":val", new AttributeValue {
                            N = (1).ToString()
                        }
                    }
                },
            };

            // Issue request
            _client.UpdateItemAsync(request, (result) =>
            {
                // A failure is dropped after an optional log. Nothing retries, and the caller is
                // never told.
                if (result.Exception != null)
                {
                    // Error text is logged only when gameUserType is not Live, so live players
                    // produce no log.
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "UpdateGiftEventUserCount", message: result.Exception.Message);
                    return;
                }
                else
                {
                    
                }
            });
        }
    }
    /// <summary>
    /// Counts a finished gift run in one of three per-event columns, chosen by the locally stored
    /// CompletedGifts value. eventId only has to parse as an int above zero, and the raw string is
    /// then sent as the numeric key.
    /// </summary>
    public void UpdateGiftEventCompleteUser(string eventId, bool doCheckForEvent = false)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync && ExtentionMethods.TryParseInt(eventId, 0) > 0)
        {
            var request = new UpdateItemRequest
            {
                TableName = "bubble_gift_tournament_details",
                Key = new Dictionary<string, AttributeValue>
                    {
                        {"Id", new AttributeValue { N=eventId} },
                    },
                UpdateExpression = "ADD #a :val",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                {
                    ":val", new AttributeValue {
                        N = (1).ToString()
                    }
                }
            },
            };
            // CompletedGifts 3 maps to Gifts_3_Completed and 2 to Gifts_2_Completed. Every other
            // value, such as 0, 1 or 5, falls through to Gifts_1_Completed.
            if (PlayerPrefs.GetInt("CompletedGifts", 0) == 3)
            {
                request.ExpressionAttributeNames = new Dictionary<string, string>
                    {{
                        "#a","Gifts_3_Completed"
                    }
                };
            }
            else if(PlayerPrefs.GetInt("CompletedGifts", 0) == 2)
            {
                request.ExpressionAttributeNames = new Dictionary<string, string>
                    {{
                        "#a","Gifts_2_Completed"
                    }
                };
            }
            else{
                request.ExpressionAttributeNames = new Dictionary<string, string>
                    {{
                        "#a","Gifts_1_Completed"
                    }
                };
            }
            // Issue request
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "UpdateGiftEventCompleteUser", message: result.Exception.Message);
                    return;
                }
                else
                {
                    // The local count resets only after the server accepted the update. A failed
                    // call leaves it in place, so a later call counts the same tier again.
                    PlayerPrefs.SetInt("CompletedGifts", 0);
                    if (doCheckForEvent)
                    {
                        // GetEpisodeLevelEventDetails is chained only on a successful update, and
                        // only when doCheckForEvent is set.
                        GetEpisodeLevelEventDetails();
                    }
                }
            });
        }
    }

    /// <summary>
    /// Adds 1 to GiftButtonClick for the event. ADD treats a missing attribute as zero, so the
    /// first click stores 1.
    /// </summary>
    public void UpdateGiftButtonClick(string eventId)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync && ExtentionMethods.TryParseInt(eventId, 0) > 0)
        {
            var request = new UpdateItemRequest
            {
                TableName = "bubble_gift_tournament_details",
                Key = new Dictionary<string, AttributeValue>
                {
                    {
                        "Id", new AttributeValue {
                            N = eventId
                        }
                    }
                },
                UpdateExpression = "ADD #a :val",
                ExpressionAttributeNames = new Dictionary<string, string>
                    {{
                        "#a","GiftButtonClick"
                    }
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {
                        ":val", new AttributeValue {
                            N = (1).ToString()
                        }
                    }
                },
            };

            // Issue request
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "UpdateGiftButtonClick", message: result.Exception.Message);
                    return;
                }
                else
                {
                }
            });
        }
    }

    /// <summary>
    /// Adds 1 to a counter on the current player's profile row, using the tournamentType string as
    /// the attribute name. Passing that name through the #a placeholder lets any string, including
    /// DynamoDB reserved words, be used as the column name.
    /// </summary>
    public void UpdateUserTournamentCount(string tournamentType)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            var request = new UpdateItemRequest
            {
                TableName = "bubble_userprofile",
                Key = new Dictionary<string, AttributeValue>
                {
                    {
                        "Unique_Id", new AttributeValue {
                            S = UserProfile.uniqueId
                        }
                    }
                },
                UpdateExpression = "ADD #a :val",
                ExpressionAttributeNames = new Dictionary<string, string>
                    {{
                        "#a",tournamentType
                    }
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {
                        ":val", new AttributeValue {
                            N = (1).ToString()
                        }
                    }
                },
            };

            // Issue request
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "UpdateUserTournamentCount", message: result.Exception.Message);
                    return;
                }
                else
                {
                }
            });
        }
    }

    /// <summary>
    /// Raised once ReferenceUserList holds the shuffled candidate players for the leaderboard.
    /// </summary>
    public static event Action OnReferenceUserForLeaderBoardFetched;
    /// <summary>
    /// Raised after the score load has appended an entry to LeaderBoardDetails for each
    /// FinalUserList player it processed.
    /// </summary>
    public static event Action OnUserLevelScoreFetched;

    /// <summary>
    /// Chooses between a first full fetch and a refresh, based on LeaderBoard_LastLevelFetched.
    /// That setting reads as 1 when no fetch was ever stored.
    /// </summary>
    public void GetLeaderBoardScoreDetails()
    {
        int lastLvlFetched = PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", 1);
        // The gap is lastLvlFetched minus the player's level. 25 and 18 give 7, and 15 and 20 give
        // -5, so both allow a fetch. 40 and 18 give 22, and neither branch below can then run.
        // doFetchDataForLeaderBoard is never set back to false here.
        if (lastLvlFetched == 1 || ((lastLvlFetched - UserProfile.LastUnlokedLevel) <= 10))
            doFetchDataForLeaderBoard = true;
        // Runs before either branch so that minUnlockedLevel, maxUnlockedLevel,
        // levelNumberForQuery and levelSlot are ready for the queries those branches start.
        SetValuesForFetchData();
        if (doFetchDataForLeaderBoard && lastLvlFetched == 1)
        {
            // Starts unless both flags are already set, and then sets both. A second call made
            // while a first fetch is running is therefore ignored.
            if (!isFetchingDataOnLaunch || !isFetchingDataOnLevelComplete)
            {
                isFetchingDataOnLaunch = true;
                isFetchingDataOnLevelComplete = true;
                // The level counter restarts at 1 because GetLatestUsersListHelper stops once the
                // counter equals levelSlot.
                methodCallCountForLastUnlockedLevel = 1;
                Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Clear();
                OtherUserLastUnlockedLevelData.Clear();
                GetLatestUsersList();
            }
        }
        else if (doFetchDataForLeaderBoard && (lastLvlFetched - UserProfile.LastUnlokedLevel) <= 10 && !isFetchingDataOnLaunch)
        {
            // This refresh path rechecks the players already in LeaderBoardDetails before querying
            // new ones. It is skipped while a launch fetch is running.
            isFetchingDataOnLaunch = true;
            methodCallCountForLastUnlockedLevel = 1;
            Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Clear();
            OtherUserLastUnlockedLevelData.Clear();
            CheckExistingUserLastUnlockedLevel();
            // Offline the refresh does not start, and the flag is not left set to skip the next one.
            isFetchingDataOnLaunch = isFetchingDataOnLevelComplete;
        }
    }

    /// <summary>
    /// Derives the level window from stored settings. Example: LastLevelFetched 1, player level 12,
    /// slot 5. minUnlockedLevel is 1 and is raised to 12, maxUnlockedLevel becomes 16, and the
    /// first query level is 17. Scores then cover levels 12 to 16, and players are searched from
    /// level 17 upward.
    /// </summary>
    public void SetValuesForFetchData()
    {
        int daysToFetch = PlayerPrefs.GetInt("LeaderBoard_Days", 0);
        // previousDate is server time minus LeaderBoard_Days days, stored as text. With the
        // default of 0 it is the current server time.
        previousDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().AddDays(-daysToFetch).ToString("yyyy-MM-dd HH':'mm':'ss");
        levelSlot = PlayerPrefs.GetInt("LeaderBoard_LevelSlot", 0);

        // After a stored fetch the window starts one level above it, so 20 gives 21. The value 1
        // means nothing was stored and is used as is.
        if (PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", 1) == 1)
            minUnlockedLevel = PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", 1);
        else
            minUnlockedLevel = PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", 1) + 1;

        // The window never starts below the player's own level.
        if (minUnlockedLevel <= UserProfile.LastUnlokedLevel)
            minUnlockedLevel = UserProfile.LastUnlokedLevel;

        // The query level sits one above maxUnlockedLevel, which is the last level whose score is
        // read.
        levelNumberForQuery = minUnlockedLevel + levelSlot;
        maxUnlockedLevel = minUnlockedLevel + levelSlot - 1;

        Singleton<LeaderBoardManager_LC>.Instance.leaderBoardUsersLimit = PlayerPrefs.GetInt("LeaderBoard_UserCount", 0);

        // Near the last level, both ends of the window are pinned to TotalLevels and levelSlot
        // shrinks to the levels left. With 500 levels and the player on 497, levelSlot becomes 3.
        // levelNumberForQuery was computed earlier and keeps its unclamped value.
        if (minUnlockedLevel >= UserProfile.TotalLevels)
        {
            minUnlockedLevel = UserProfile.TotalLevels;
            maxUnlockedLevel = UserProfile.TotalLevels;
            levelSlot = UserProfile.TotalLevels - UserProfile.LastUnlokedLevel;
        }
        // Saved because GetLatestUsersListHelper reads LeaderBoard_LevelSlot from PlayerPrefs
        // rather than the field, and must see the clamped value.
        PlayerPrefs.SetInt("LeaderBoard_LevelSlot", levelSlot);
    }

    /// <summary>
    /// Starts paging at the current levelNumberForQuery with no start key. Does nothing unless a
    /// fetch flag is set.
    /// </summary>
    public void GetLatestUsersList()
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            ThresholdCountForLoop = 1;
            GetLatestUsersListHelper(new QueryRequest(), null);
        }
    }

    /// <summary>
    /// Queries one level at a time on the LastUnlockedLevel index, pages until that level is
    /// exhausted, then moves to the next level. unlockedLevel is nonzero only on those level moves,
    /// where it advances levelNumberForQuery and methodCallCountForLastUnlockedLevel. Follow-up
    /// pages pass 0 and reuse the same request.
    /// </summary>
    public void GetLatestUsersListHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, int unlockedLevel = 0)
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            // This local shadows the levelSlot field, and it is the value the stop test below
            // compares against.
            int levelSlot = PlayerPrefs.GetInt("LeaderBoard_LevelSlot", 0);
            if (unlockedLevel != 0)
            {
                levelNumberForQuery++;
                methodCallCountForLastUnlockedLevel++;
            }
            request.TableName = "bubble_userprofile";
            request.IndexName = "LastUnlockedLevel-index";
            string kce;
            Dictionary<string, AttributeValue> eav;

            kce = "LastUnlockedLevel = :v_lastunlockedlevel";

            eav = new Dictionary<string, AttributeValue>()
                    {
                        {":v_lastunlockedlevel", new AttributeValue { N = (levelNumberForQuery).ToString() }},
                    };
            request.KeyConditionExpression = kce;

            request.ExpressionAttributeValues = eav;

            // Items come in descending index sort-key order, at most 75 per page. Each page's
            // LastEvaluatedKey is fed back as ExclusiveStartKey for the next page.
            request.ScanIndexForward = false;
            request.ExclusiveStartKey = lastKeyEvaluated;
            request.ReturnConsumedCapacity = ReturnConsumedCapacity.TOTAL;
            request.Limit = 75;
            _client.QueryAsync(request, (result) =>
            {
                if (result.Exception == null)
                {
                    foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                    {
                        // Each item is tagged with the level currently being queried.
                        FillUserListForLeaderBoard(attributeList, levelNumberForQuery);
                    }
                    // isException marks a run that was cancelled, by clearing both flags, while
                    // this query was in flight. The page's items are still kept, but no further
                    // request or event follows.
                    bool isException = false;
                    if (!isFetchingDataOnLaunch && !isFetchingDataOnLevelComplete)
                    {
                        isException = true;
                    }
                    lastKeyEvaluated = result.Response.LastEvaluatedKey;

                    // Paging stops early once 100 same-region players have been collected.
                    if (Singleton<LeaderBoardManager_LC>.Instance != null && Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Count >= 100)
                    {
                        lastKeyEvaluated = null;
                    }
                    if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                    {
                        if (!isException)
                        {
                            // Requests the next page of the same level.
                            GetLatestUsersListHelper(request, result.Response.LastEvaluatedKey);
                        }
                    }
                    else
                    {
                        int threshold = 100;
                        if (Singleton<LeaderBoardManager_LC>.Instance != null && Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Count < threshold && !isException)
                        {
                            // Example with levelSlot 3, starting at level 17. The counter is 1
                            // after level 17, 2 after 18 and 3 after 19, so exactly three levels
                            // are read before finishing; with no slot (0, when the constants were
                            // not read) the first level ends it.
                            if (methodCallCountForLastUnlockedLevel >= levelSlot)
                            {
                                // Other-region players are shuffled so the top-up takes a random
                                // subset. The whole list is then shuffled so that region does not
                                // decide the order.
                                OtherUserLastUnlockedLevelData = OtherUserLastUnlockedLevelData.OrderBy(f => UnityEngine.Random.value).ToList();
                                AddDataManuallyInReferenceUserList();

                                Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList = Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.OrderBy(f => UnityEngine.Random.value).ToList();

                                if (OnReferenceUserForLeaderBoardFetched != null)
                                    OnReferenceUserForLeaderBoardFetched();
                            }
                            else
                            {
                                // Uses a fresh request and a null start key for the next level.
                                GetLatestUsersListHelper(new QueryRequest(), null, 1);
                            }
                        }
                        else if (!isException)
                        {
                            // With 100 or more same-region players, no other-region top-up is
                            // needed.
                            Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList = Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.OrderBy(f => UnityEngine.Random.value).ToList();
                            if (OnReferenceUserForLeaderBoardFetched != null)
                                OnReferenceUserForLeaderBoardFetched();
                        }
                    }
                }
                else
                {
                    // A failed query cancels the run by clearing both flags, and no event is
                    // raised.
                    isFetchingDataOnLaunch = false;
                    isFetchingDataOnLevelComplete = false;
                }
            });
        }
    }

    //function to fill the leaderboard user lists from a queried item
    void FillUserListForLeaderBoard(Dictionary<string, AttributeValue> attributeList, int levelNUmber)
    {
        // Copies id, name, avatar, country code and update time from the item into a new record.
        // Attributes with other names are ignored.
        ReferenceUserClassForLeaderBoard data = new ReferenceUserClassForLeaderBoard();
        data.LastUnlockedLevel = levelNUmber;
        string updatedAt = string.Empty;
        foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
        {
            string attributeName = kvp.Key;
            AttributeValue value = kvp.Value;
            switch (attributeName)
            {
                case "Unique_Id":
                    data.UniqueId = value.S;
                    break;
            case "UserName":
                    data.userName = value.S;
                    break;
                case "AvatarId":
                    data.avatarId = (value.N).TryParseInt(0);
                    break;
                case "CountryCode":
                    data.Region = value.S;
                    break;
                case "UpdatedDateTime":
                    updatedAt = value.S;
                    break;
            }
        }
        // The 200 cap counts only ReferenceUserList, yet it also blocks additions to
        // OtherUserLastUnlockedLevelData.
        if (Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Count < 200) //Max Limit 200
        {
            // Duplicates are checked against ReferenceUserList only. A same-region player found on
            // two levels is added there once, but the other-region list is not checked.
            int index = Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.FindIndex(f => f.UniqueId == data.UniqueId);
            if (index < 0)
            {
                // Players whose CountryCode equals InAppDataManager's CurrancyCode go to the main
                // list. The rest wait as top-up candidates.
                if (data.Region == Singleton<InAppDataManager>.Instance.CurrancyCode)
                {
                    Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Add(data);
                }
                else
                {
                    OtherUserLastUnlockedLevelData.Add(data);
                }
            }
        }
    }

    /// <summary>
    /// Tops ReferenceUserList up to 100 from the other-region list, taken in its current order.
    /// With 60 entries and 70 candidates, it adds the first 40.
    /// </summary>
    void AddDataManuallyInReferenceUserList()
    {
        int restrictCount = 100;
        for (int i = 0; i < OtherUserLastUnlockedLevelData.Count; i++)
        {
            if (Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Count < restrictCount)
            {
                Singleton<LeaderBoardManager_LC>.Instance.ReferenceUserList.Add(OtherUserLastUnlockedLevelData[i]);
            }
            else
                break;
        }
    }

    /// <summary>
    /// Starts the score load only while a fetch flag is set.
    /// </summary>
    public void GetLevelScoreFronUID()
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            StartCoroutine(CoroutineGetLevelScoreFronUID());
        }
    }

    /// <summary>
    /// Loads scores for FinalUserList players strictly one after another. Each query writes into
    /// the shared levelScoreDict and signals through the shared isScoreFetched, so they cannot
    /// overlap.
    /// </summary>
    IEnumerator CoroutineGetLevelScoreFronUID()
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            for (int i = 0; i < Singleton<LeaderBoardManager_LC>.Instance.FinalUserList.Count; i++)
            {
                LeaderBoard tempData = new LeaderBoard();
                levelScoreDict = null;
                // A new dictionary per player, rather than a cleared one, because each LeaderBoard
                // entry keeps a reference to its own dictionary through levelDetails.
                levelScoreDict = new Dictionary<int, int>();
                isScoreFetched = false;
                GetLevelScoreFronUIDHelper(new QueryRequest(), null, Singleton<LeaderBoardManager_LC>.Instance.FinalUserList[i].UniqueId);
                // Waits until this player's query chain has reported its last page through
                // isScoreFetched, or until a failed query has cancelled the run.
                yield return new WaitWhile(() => isScoreFetched == false && (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete));
                tempData.uId = Singleton<LeaderBoardManager_LC>.Instance.FinalUserList[i].UniqueId;
                tempData.userName = Singleton<LeaderBoardManager_LC>.Instance.FinalUserList[i].userName;
                tempData.avatarId = Singleton<LeaderBoardManager_LC>.Instance.FinalUserList[i].avatarId;
                tempData.levelDetails = levelScoreDict;
                // Entries are appended to LeaderBoardDetails, which is not cleared here; a player already
                // there from an earlier fetch takes the new scores instead, so each player is listed once.
                LeaderBoard known = LeaderBoardManager_LC.LeaderBoardDetails.Find(o => o.uId == tempData.uId);
                if (known == null)
                    LeaderBoardManager_LC.LeaderBoardDetails.Add(tempData);
                else
                    foreach (KeyValuePair<int, int> level in levelScoreDict) known.levelDetails[level.Key] = level.Value;
                // Stops early if the run was cancelled.
                if (!isFetchingDataOnLaunch && !isFetchingDataOnLevelComplete)
                {
                    break;
                }
            }
            // The flags are cleared and the event raised only when a handler is subscribed. With
            // no handler, both flags stay set.
            if(LeaderBoardManager_LC.LeaderBoardDetails.Count >= 0 && OnUserLevelScoreFetched != null)
            {
                isFetchingDataOnLevelComplete = false;
                isFetchingDataOnLaunch = false;
                OnUserLevelScoreFetched();
            }
        }
    }

    /// <summary>
    /// Reads one player's rows with LevelNo from minUnlockedLevel to maxUnlockedLevel, both ends
    /// included as BETWEEN does. Paging continues until no LastEvaluatedKey remains.
    /// </summary>
    public void GetLevelScoreFronUIDHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string uid)
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            request.TableName = UserLevelTableName;
            string kce;
            Dictionary<string, AttributeValue> eav;
            kce = "Unique_Id = :v_id AND LevelNo BETWEEN :v_minlevel AND :v_maxlevel";
            eav = new Dictionary<string, AttributeValue>()
                    {
                        {":v_id", new AttributeValue { S =  uid }},
                        {":v_minlevel", new AttributeValue { N = minUnlockedLevel.ToString() }},
                        {":v_maxlevel", new AttributeValue { N = maxUnlockedLevel.ToString() }}
                    };
            request.KeyConditionExpression = kce;

            request.ExpressionAttributeValues = eav;

            request.ScanIndexForward = false;
            request.ExclusiveStartKey = lastKeyEvaluated;
            request.ReturnConsumedCapacity = ReturnConsumedCapacity.TOTAL;
            _client.QueryAsync(request, (result) =>
            {
                if (result.Exception == null)
                {
                    foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                    {
                        FillUserScoreList(attributeList);
                    }
                    bool isException = false;
                    if (!isFetchingDataOnLaunch && !isFetchingDataOnLevelComplete)
                    {
                        isException = true;
                    }
                    lastKeyEvaluated = result.Response.LastEvaluatedKey;
                    if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                    {
                        if (!isException)
                        {
                            GetLevelScoreFronUIDHelper(request, result.Response.LastEvaluatedKey, uid);
                        }
                    }
                    else
                    {
                        // isScoreFetched is set only on the last page of a run that was not
                        // cancelled.
                        if (!isException)
                        {
                            isScoreFetched = true;
                        }
                    }
                }
                else
                {
                    // An error logs for non-live users and cancels the whole run by clearing both
                    // flags.
                    if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "GetLevelScoreFronUIDHelper", message: result.Exception.Message);
                    isFetchingDataOnLevelComplete = false;
                    isFetchingDataOnLaunch = false;
                }
            });
        }
    }

    //function to fill the level score list from a queried item
    void FillUserScoreList(Dictionary<string, AttributeValue> attributeList)
    {
        
        // Level and score default to 0. An item without a LevelNo keeps 0 and is skipped below.
        int levelNumber = 0;
        int score = 0;
        foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
        {
            string attributeName = kvp.Key;
            AttributeValue value = kvp.Value;
            switch (attributeName)
            {
                case "LevelScore":
                    score = (value.N).TryParseInt(0);
                    break;
                case "LevelNo":
                    levelNumber = (value.N).TryParseInt(0);
                    break;
            }
        }
        if (levelNumber != 0)
        {
            // If a level arrives twice for the same player, the first score stored is kept.
            if (!levelScoreDict.ContainsKey(levelNumber))
            {
                levelScoreDict.Add(levelNumber, score);
            }
        }
    }

    /// <summary>
    /// Picks a random avatar by shuffling lst_avatarImages and taking the first entry. An empty
    /// list makes the index throw.
    /// </summary>
    public int GetUserRandomAvatarId(string uniqueId)
    {
        int avatarId = UserProfile.instance.AvatarDetails.lst_avatarImages.OrderBy(o => UnityEngine.Random.value).ToList()[0].avatarId;
        return avatarId;
    }

    /// <summary>
    /// Loads the profile row for uid and, if it exists, writes back the given avatar and the name
    /// stored under GameUserName, or an empty name if that was never set. A missing row or a load
    /// error changes nothing.
    /// </summary>
    public void SetPlayersAvatarId(string uid, int avatarId)
    {
        UsersProfileData data = new UsersProfileData();
        Context.LoadAsync<UsersProfileData>(uid, (result) =>
         {
             if (result.Exception == null)
             {
                 data = result.Result;
                 if (data != null)
                 {
                     data.AvatarId = avatarId;
                     data.UserName = PlayerPrefs.GetString("GameUserName", string.Empty);
                     Context.SaveAsync<UsersProfileData>(data, (res) =>
                     {
                         if (res.Exception != null)
                         {
                             if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                 DebugLogs(methodName: "UpdateUserProfileData SaveAsync", message: res.Exception.Message);
                             return;
                         }
                     });
                 }
             }
         });
    }

    /// <summary>
    /// Entry point of the refresh path. It runs only when online and while no level-complete fetch
    /// is active, then sets both flags and empties FinalUserList before starting the coroutine.
    /// </summary>
    public void CheckExistingUserLastUnlockedLevel()
    {
        if (UserProfile.instance.isInternetAvailable() && !isFetchingDataOnLevelComplete)
        {
            isFetchingDataOnLevelComplete = true;
            isFetchingDataOnLaunch = true;
            Singleton<LeaderBoardManager_LC>.Instance.FinalUserList.Clear();
            StartCoroutine("CoroutineCheckExistingUserLastUnlockedLevel");
        }
    }

    /// <summary>
    /// Rechecks every player from the previous LeaderBoardDetails one at a time, keeping in
    /// FinalUserList those who have moved past the scored window.
    /// </summary>
    IEnumerator CoroutineCheckExistingUserLastUnlockedLevel()
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            for (int i = 0; i < LeaderBoardManager_LC.LeaderBoardDetails.Count; i++)
            {
                isUserRetained = false;
                // The window start is LeaderBoard_LastLevelFetched, or the player's own level if
                // none is stored. It is paired with the levelSlot field set by
                // SetValuesForFetchData.
                CheckExistingUserLastUnlockedLevelHelper(LeaderBoardManager_LC.LeaderBoardDetails[i].uId, PlayerPrefs.GetInt("LeaderBoard_LastLevelFetched", UserProfile.LastUnlokedLevel), levelSlot);
                // Every helper callback sets isUserRetained, even on an error or a missing
                // profile, so this wait ends once the load returns.
                yield return new WaitWhile(() => isUserRetained == false);
                if (!isFetchingDataOnLaunch && !isFetchingDataOnLevelComplete)
                {
                    break;
                }
            }
            // With too few retained players, the window is recomputed and more players are queried
            // through GetLatestUsersList. With enough, their scores are loaded. Both calls check
            // the flags, so a cancelled run stops here.
            if (Singleton<LeaderBoardManager_LC>.Instance.FinalUserList.Count < Singleton<LeaderBoardManager_LC>.Instance.leaderBoardUsersLimit)
            {
                SetValuesForFetchData();
                GetLatestUsersList();
            }
            else if (Singleton<LeaderBoardManager_LC>.Instance.FinalUserList.Count >= Singleton<LeaderBoardManager_LC>.Instance.leaderBoardUsersLimit)
            {
                GetLevelScoreFronUID();
            }
        }
    }

    /// <summary>
    /// Adds the player to FinalUserList, built from the current profile row, when LastUnlockedLevel
    /// reaches minUnlockedLevel plus levelSlot. With 20 and 5, a player must be at level 25 or
    /// above.
    /// </summary>
    public void CheckExistingUserLastUnlockedLevelHelper(string uid, int minUnlockedLevel, int levelSlot)
    {
        if (isFetchingDataOnLaunch || isFetchingDataOnLevelComplete)
        {
            UsersProfileData profileData = new UsersProfileData();
            Context.LoadAsync<UsersProfileData>(uid, (result) =>
            {
                if (result.Exception == null)
                {
                    profileData = result.Result;
                    if (profileData != null)
                    {
                        if (profileData.LastUnlockedLevel >= (minUnlockedLevel + levelSlot))
                        {
                            ReferenceUserClassForLeaderBoard tempData = new ReferenceUserClassForLeaderBoard();
                            tempData.userName = profileData.UserName;
                            tempData.LastUnlockedLevel = profileData.LastUnlockedLevel;
                            tempData.UniqueId = profileData.Unique_Id;
                            tempData.avatarId = profileData.AvatarId;
                            tempData.Region = profileData.CountryCode;
                            Singleton<LeaderBoardManager_LC>.Instance.FinalUserList.Add(tempData);
                        }
                    }
                }
                // Set on every path so the waiting coroutine can move on to the next player.
                isUserRetained = true;
            });
        }
    }
}
