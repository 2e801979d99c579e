/*
 * Keeps a player's records in a DynamoDB account in step with the device. An offer's
 * countdown-button counter is raised with an atomic update. Session history is read page by page
 * for the player's unique id and collected into lstUserServerSessionsData. It is then compared
 * with UserProfile.SessionDetails, so that either the missing local sessions are batch-uploaded or
 * the local store is rebuilt from the server. A single session is updated by loading its row and
 * saving it back, with an insert when no row exists. The level-gift event is found by scanning for
 * rows whose date window holds the current server time, and each paged read runs its follow-up
 * step only from the last page's callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using Amazon.DynamoDBv2;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2.DataModel;
using Amazon.S3;
using Amazon.Runtime;
using Amazon.DynamoDBv2.Model;
using Facebook.MiniJSON;
using System.Collections;
using System.Globalization;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    #region All Offer Countdown Click Event
    /// <summary>
    /// Adds one to the CountDownButtonClick attribute of the item keyed by the offer's DynamoDB
    /// name, as one server-side update, so clicks from many players are all counted. Nothing
    /// happens offline or when Constants.AWSSync is off, and a skipped click is not queued for
    /// later.
    /// </summary>
    public void UpdateAllOfferCountdownClick()
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            var request = new UpdateItemRequest
            {
                TableName = AllUsersOfferTableName,
                Key = new Dictionary<string, AttributeValue>() { { "OfferTitle", new AttributeValue { S = Singleton<OfferController>.Instance.GetOfferDynamoDbName() } } },
                UpdateExpression = "SET #a = #a + :val",
                ExpressionAttributeNames = new Dictionary<string, string>()
                {
                    {"#a", "CountDownButtonClick"}
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue>() {
                    {":val", new AttributeValue {N = "1"}}
                }
            };

            // The callback only logs a failure, and only for users who are not Live. Success needs
            // no follow-up.
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs("UpdateAllOfferCountdownClick", result.Exception.Message);
                    return;
                }
            });
        }
    }
    /// <summary>
    /// Counts the same click through a web form post instead of DynamoDB. It must be run with
    /// StartCoroutine, and it sends OfferTitle rather than the DynamoDB key name used above.
    /// </summary>
    IEnumerator FBUpdateAllOfferCountdownClick()
    {
        string url = FBDatabaseURL + "UpdateAllOfferCountdownClick.php";
        WWWForm form = new WWWForm();
        form.AddField("offertitle", Singleton<OfferController>.Instance.OfferTitle);

        WWW www = new WWW(url, form);
        // Yields until the request finishes, so the error check below sees the final result.
        yield return www;

        if (www.error == null)
        {

        }
        else
        {
            DebugLogs("FBUpdateAllOfferCountdownClick: " + www.error);
        }
    }
    #endregion

    #region AWS Session Data Features
    /// <summary>
    /// Starts a fresh read of every server session for the player. The results land in
    /// lstUserServerSessionsData, and the comparison with local data runs only after the last page
    /// arrives.
    /// </summary>
    public void GetUserSessionsData()
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
            {
                // The list is emptied and replaced before the first query because
                // FillUserServerSessionsData only appends. Without the reset, sessions from an
                // earlier sync would be counted twice in the comparison.
                lstUserServerSessionsData.Clear();
                lstUserServerSessionsData = null;
                lstUserServerSessionsData = new List<SessionData>();
                GetUserSessionsDataHelper(new QueryRequest(), null);
            }
        }
    }

    /// <summary>
    /// Queries one page of the session table for UserProfile.uniqueId, starting after
    /// lastKeyEvaluated, which is null for the first page. It calls itself with each page's
    /// LastEvaluatedKey until DynamoDB returns none. For example, three pages give three calls, and
    /// only the third call's callback runs CompareServerSessions.
    /// </summary>
    void GetUserSessionsDataHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        request.TableName = UserSessionTableName;
        request.KeyConditionExpression = "UniqueId = :v_id";
        request.ExpressionAttributeValues = new Dictionary<string, AttributeValue>() {
                    {":v_id", new AttributeValue {
                    S = UserProfile.uniqueId }}};
        // Pages come with the highest sort key first. The order does not matter downstream because
        // CompareServerSessions sorts by SessionId itself.
        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (var attributeList in result.Response.Items)
                {
                    FillUserServerSessionsData(attributeList);
                }
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    // The same request object is reused, and only its ExclusiveStartKey changes
                    // between pages.
                    GetUserSessionsDataHelper(request,result.Response.LastEvaluatedKey);
                }
                else
                {
                    CompareServerSessions();
                }
            }
            else
            {
                // When a page fails, no comparison runs, so nothing is uploaded or restored in
                // this pass. Sessions already collected stay in the list until the next
                // GetUserSessionsData resets it. Logging and DisableCommonSync(false) happen only
                // for users who are not Live.
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetUserSessionsDataHelper", result.Exception.Message);
                    DisableCommonSync(false);
                }
            }
        });
    }

    /// <summary>
    /// Fills lstUserServerSessionsData from a web endpoint instead of DynamoDB, then runs the same
    /// comparison. It appends to the list without clearing it, so the list should be reset before
    /// this coroutine starts.
    /// </summary>
    IEnumerator FBGetUserSessionsDataHelper()
    {
        string url = FBDatabaseURL + "get_gp_session_data.php";
        WWWForm form = new WWWForm();
        form.AddField("uid", UserProfile.uniqueId);
        WWW www = new WWW(url, form);
        yield return www;

        if (www.error == null)
        {
            // The reply is read as a JSON object whose "data" entry is a list of rows. Each row
            // maps an attribute name to an object that holds the value.
            Dictionary<string, object> dict = (Dictionary<string, object>)Json.Deserialize(www.text);

            if (dict.ContainsKey("data"))
            {
                List<object> lstData = (List<object>)dict["data"];

                foreach (Dictionary<string, object> data in lstData)
                {
                    SessionData episodeData = new SessionData();
                    // Every value inside an attribute's object is assigned in turn, so when the
                    // object has several entries, the last one wins. Numeric fields fall back to 0
                    // (or 0f) when the text does not parse.
                    foreach (KeyValuePair<string, object> row in data)
                    {
                        Dictionary<string, object> properties = (Dictionary<string, object>)row.Value;
                        foreach (KeyValuePair<string, object> property in properties)
                        {
                            switch (row.Key)
                            {
                                case "UniqueId":
                                    episodeData.UniqueId = property.Value.ToString();
                                    break;
                                case "SessionId":
                                    episodeData.SessionId = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "SessionDuration":
                                    episodeData.SessionDuration = property.Value.ToString();
                                    break;
                                case "PlayedTotalLevels":
                                    episodeData.PlayedTotalLevels = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "InterSessionTime":
                                    episodeData.InterSessionTime = property.Value.ToString();
                                    break;
                                case "CompTime":
                                    episodeData.CompTime = property.Value.ToString();
                                    break;
                                case "SpentAmount":
                                    episodeData.SpentAmount = property.Value.ToString().TryParseFloat(0f);
                                    break;
                                case "StartTime":
                                    episodeData.StartTime = property.Value.ToString();
                                    break;
                                case "TimeChanged":
                                    episodeData.TimeChanged = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "TotalPurchase":
                                    episodeData.TotalPurchase = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "CompletedLevels":
                                    episodeData.CompletedLevels = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "TotalRetries":
                                    episodeData.TotalRetries = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "TotalSpentCoins":
                                    episodeData.TotalSpentCoins = property.Value.ToString().TryParseInt(0);
                                    break;
                                case "GameLoadingTime":
                                    episodeData.GameLoadingTime = property.Value.ToString().TryParseFloat(0f);
                                    break;
                                case "ScreenFlow":
                                    episodeData.ScreenFlow = property.Value.ToString();
                                    break;
                            }
                        }
                    }
                    lstUserServerSessionsData.Add(episodeData);
                }
            }
        }
        // Runs even when the request failed or the reply had no "data" entry, comparing against
        // whatever the list already holds.
        CompareServerSessions();
    }

    /// <summary>
    /// Turns one DynamoDB item into a SessionData and appends it to lstUserServerSessionsData.
    /// Strings come from the S member and numbers from the N member. Unknown attribute names are
    /// ignored, and absent ones keep SessionData's defaults.
    /// </summary>
    public void FillUserServerSessionsData(Dictionary<string, AttributeValue> attributeList)
    {
        SessionData data = new SessionData();
        foreach (var kvp in attributeList)
        {
            var attributeName = kvp.Key;
            var value = kvp.Value;
            switch (attributeName)
            {
                case "UniqueId":
                    data.UniqueId = value.S;
                    break;
                case "SessionId":
                    // TryParseInt(0) gives 0 when the number text is missing or not an integer;
                    // for example, "12" gives 12 and "abc" gives 0.
                    data.SessionId = value.N.TryParseInt(0);
                    break;
                case "SessionDuration":
                    data.SessionDuration = value.S;
                    break;
                case "PlayedTotalLevels":
                    data.PlayedTotalLevels = value.N.TryParseInt(0);
                    break;
                case "InterSessionTime":
                    data.InterSessionTime = value.S;
                    break;
                case "CompTime":
                    data.CompTime = value.S;
                    break;
                case "SpentAmount":
                    data.SpentAmount = float.Parse(value.N, CultureInfo.InvariantCulture);
                    break;
                case "StartTime":
                    data.StartTime = value.S;
                    break;
                case "TimeChanged":
                    data.TimeChanged = value.N.TryParseInt(0);
                    break;
                case "TotalPurchase":
                    data.TotalPurchase = value.N.TryParseInt(0);
                    break;
                case "CompletedLevels":
                    data.CompletedLevels = value.N.TryParseInt(0);
                    break;
                case "TotalRetries":
                    data.TotalRetries = value.N.TryParseInt(0);
                    break;
                case "TotalSpentCoins":
                    data.TotalSpentCoins = value.N.TryParseInt(0);
                    break;
                case "GameLoadingTime":
                    float.TryParse(value.N, NumberStyles.Float, CultureInfo.InvariantCulture, out data.GameLoadingTime);
                    break;
                case "ScreenFlow":
                    data.ScreenFlow = value.S;
                    break;
            }
        }
        lstUserServerSessionsData.Add(data);
    }

    // Compare Server session data with local session data...
    void CompareServerSessions()
    {
        // Chooses the sync direction by comparing counts. If the server holds no more sessions
        // than the device, local sessions are uploaded unless the server already has a finished
        // copy. If the server holds more, the device's session store is rebuilt from the server.
        List<SessionData> lstCurrentSessionData = UserProfile.SessionDetails;

        // Sorting by SessionId in ascending order means restored sessions are written back locally
        // in sequence: 1, 2, 3 and so on.
        List<SessionData> lstCompareServerSessionData = lstUserServerSessionsData.OrderBy(f => f.SessionId).ToList();
        List<SessionData> lstNewAddedSessions = new List<SessionData>();

        // If local session count is more than server session count then total new added session ids...
        if (lstCompareServerSessionData.Count <= lstCurrentSessionData.Count)
        {
            // Every local session starts as an upload candidate, and the ones the server already
            // has in finished form are then removed.
            for (int i = 0; i < lstCurrentSessionData.Count; i++)
            {
                lstNewAddedSessions.Add(lstCurrentSessionData[i]);
            }
            for (int i = 0; i < lstCurrentSessionData.Count; i++)
            {
                int item = lstCompareServerSessionData.FindIndex(f => f.SessionId == lstCurrentSessionData[i].SessionId);
                // A server copy counts as present only if its CompTime is not "0". Uploads store
                // "0" when there is no completion time, so an unfinished session is uploaded
                // again. Example: local sessions 1–5 and server sessions 1–3, where session 3 has
                // CompTime "0": sessions 1 and 2 are removed, and 3, 4 and 5 are uploaded.
                if (item > -1 && lstCompareServerSessionData[item].CompTime != "0")
                {
                    int index = lstNewAddedSessions.FindIndex(f => f.SessionId == lstCurrentSessionData[i].SessionId);
                    // The index is always found because the candidate list starts as a copy of the
                    // local list. When SessionIds repeat, each pass removes the first matching
                    // entry.
                    lstNewAddedSessions.RemoveAt(index);
                }
            }
        }
        else
        {
            // The server has more sessions here, so the local store is cleared and refilled from
            // the server copies. The current session counter is set to the server count; for
            // example, 7 server sessions set it to 7. The XML is committed once after all the
            // writes, and nothing is uploaded because the candidate list stays empty.
            UserProfile.instance.DeleteSessionData();
            for (int i = 0; i < lstCompareServerSessionData.Count; i++)
            {
                UserProfile.instance.SetSessionData(lstCompareServerSessionData[i], false);
            }
            SessionManager.Instance.SetCurrentSession(lstCompareServerSessionData.Count);
            UserProfile.instance.CommitSessionDataXML();
        }
        if (lstNewAddedSessions.Count > 0)
        {
            UploadSessionData(lstNewAddedSessions);
        }
    }

    /// <summary>
    /// Drops duplicates by keeping the first of each group of equal entries, using SessionData's
    /// own equality. It then starts the batch upload at index 0.
    /// </summary>
    void UploadSessionData(List<SessionData> lstNewAddedSessions)
    {
        lstNewAddedSessions = lstNewAddedSessions.GroupBy(f => f).Select(g => g.First()).ToList();
        UploadSessionDataHelper(lstNewAddedSessions, 0);
    }

    /// <summary>
    /// Uploads sessions from loopStart in chunks of at most 25, the DynamoDB BatchWriteItem limit,
    /// and calls itself from the callback for the next chunk. Example: 60 sessions go out as 0–24,
    /// 25–49 and 50–59, one request at a time. If the user type is still none, it first waits for
    /// CheckForLocalUser.
    /// </summary>
    void UploadSessionDataHelper(List<SessionData> lstNewAddedSessions, int loopStart)
    {
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.None)
        {
            List<WriteRequest> writeRequestList = new List<WriteRequest>();
            int loopEnd = 0;
            loopEnd = loopStart + 25;
            // Clamps the last chunk; with 60 sessions and loopStart 50, loopEnd becomes 60 instead
            // of 75.
            if (loopEnd > lstNewAddedSessions.Count)
                loopEnd = lstNewAddedSessions.Count;
            for (int i = loopStart; i < loopEnd; i++)
            {
                Dictionary<string, AttributeValue> sessionAttributes = new Dictionary<string, AttributeValue>();
                // The hash key always comes from UserProfile.uniqueId, not from the session
                // record, so every uploaded row belongs to the current player.
                sessionAttributes.Add("UniqueId", new AttributeValue { S = UserProfile.uniqueId });
                sessionAttributes.Add("SessionId", new AttributeValue { N = lstNewAddedSessions[i].SessionId.ToString() });
                // Null or empty string fields are stored as "0" (and ScreenFlow as "NA"), so every
                // row carries all attributes. A "0" CompTime is what CompareServerSessions treats
                // as unfinished.
                sessionAttributes.Add("StartTime", new AttributeValue { S = string.IsNullOrEmpty(lstNewAddedSessions[i].StartTime) ? "0" : lstNewAddedSessions[i].StartTime });
                sessionAttributes.Add("CompTime", new AttributeValue { S = string.IsNullOrEmpty(lstNewAddedSessions[i].CompTime) ? "0" : lstNewAddedSessions[i].CompTime });
                sessionAttributes.Add("SpentAmount", new AttributeValue { N = (lstNewAddedSessions[i].SpentAmount.ToString(CultureInfo.InvariantCulture)) });
                sessionAttributes.Add("TotalPurchase", new AttributeValue { N = lstNewAddedSessions[i].TotalPurchase.ToString() });
                sessionAttributes.Add("InterSessionTime", new AttributeValue { S = string.IsNullOrEmpty(lstNewAddedSessions[i].InterSessionTime) ? "0" : lstNewAddedSessions[i].InterSessionTime });
                sessionAttributes.Add("SessionDuration", new AttributeValue { S = string.IsNullOrEmpty(lstNewAddedSessions[i].SessionDuration) ? "0" : lstNewAddedSessions[i].SessionDuration });
                sessionAttributes.Add("PlayedTotalLevels", new AttributeValue { N = lstNewAddedSessions[i].PlayedTotalLevels.ToString() });
                sessionAttributes.Add("TimeChanged", new AttributeValue { N = lstNewAddedSessions[i].TimeChanged.ToString() });
                sessionAttributes.Add("CompletedLevels", new AttributeValue { N = lstNewAddedSessions[i].CompletedLevels.ToString() });
                sessionAttributes.Add("TotalRetries", new AttributeValue { N = lstNewAddedSessions[i].TotalRetries.ToString() });
                sessionAttributes.Add("TotalSpentCoins", new AttributeValue { N = lstNewAddedSessions[i].TotalSpentCoins.ToString() });
                sessionAttributes.Add("GameLoadingTime", new AttributeValue { N = lstNewAddedSessions[i].GameLoadingTime.ToString(CultureInfo.InvariantCulture) });
                sessionAttributes.Add("ScreenFlow", new AttributeValue { S = string.IsNullOrEmpty(lstNewAddedSessions[i].ScreenFlow) ? "NA" :
                    lstNewAddedSessions[i].ScreenFlow });
                // Both update stamps use the server clock from IpAddressManager rather than the
                // device clock, so a changed device time does not affect them.
                sessionAttributes.Add("UpdatedDate", new AttributeValue { S = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd") });
                sessionAttributes.Add("UpdatedDateTime", new AttributeValue { S = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") });

                PutRequest putRequest = new PutRequest { Item = sessionAttributes };
                WriteRequest writeRequest = new WriteRequest { PutRequest = putRequest };
                writeRequestList.Add(writeRequest);
            }

            Dictionary<string, List<WriteRequest>> requestItems = new Dictionary<string, List<WriteRequest>>();
            requestItems.Add(UserSessionTableName, writeRequestList);
            BatchWriteItemRequest batchWriteItemRequest = new BatchWriteItemRequest { RequestItems = requestItems };

            // The next chunk starts only after this one succeeds. If a chunk fails, the remaining
            // chunks are not sent and wait for the next sync.
            _client.BatchWriteItemAsync(requestItems, (result) =>
            {
                if (result.Exception == null)
                {
                    if (result.Response.UnprocessedItems != null && result.Response.UnprocessedItems.Count > 0)
                        RetryUnprocessedWrites(result.Response.UnprocessedItems);
                    if (loopEnd < lstNewAddedSessions.Count)
                        UploadSessionDataHelper(lstNewAddedSessions, loopEnd);
                }
                else
                {
                    if(IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs("UploadSessionDataHelper", result.Exception.Message);
                }
            });
        }
        else
        {
            // When the user type is not yet known, CheckForLocalUser runs as a coroutine, and the
            // same chunk is retried once a type other than none is reported. If none is reported
            // again, the upload is dropped.
            StartCoroutine(IpAddressManager.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser type)
            {
                if (type != IpAddressManager.GameUser.None)
                {
                    UploadSessionDataHelper(lstNewAddedSessions, loopStart);
                }
            }));
        }
    }

    private void RetryUnprocessedWrites(Dictionary<string, List<WriteRequest>> unprocessedItems)
    {
        _client.BatchWriteItemAsync(unprocessedItems, (result) =>
        {
            if (result.Exception == null)
            {
                if (result.Response.UnprocessedItems != null && result.Response.UnprocessedItems.Count > 0)
                    RetryUnprocessedWrites(result.Response.UnprocessedItems);
            }
            else if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                DebugLogs("RetryUnprocessedWrites", result.Exception.Message);
        });
    }

    /// <summary>
    /// Saves the device's copy of one session through the object mapper, after stamping it with the
    /// player's id and server-clock dates. The row is written under its keys and is created when
    /// none exists.
    /// </summary>
    public void InsertSessionData(int sessionId)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            // The record comes from UserProfile, so sessionId must exist locally. The id and dates
            // are set on the returned object itself before it is saved.
            var data = UserProfile.instance.GetSessionData(sessionId);
            data.UniqueId = UserProfile.uniqueId;
            data.UpdatedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
            data.UpdatedDateTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
            Context.SaveAsync(data, (result) =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {

                        DebugLogs("InsertSessionData ", result.Exception.Message);
                    }
                    return;
                }
            });
        }
    }

    /// <summary>
    /// Merges a changed session into its server row. It loads the row by the player's id and the
    /// SessionId, copies the editable fields over it and saves it. If no row exists, it inserts the
    /// local copy instead.
    /// </summary>
    public void UpdateSessionData(SessionData updatedSession)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            // Both keys must be known, because the unique id is the hash key used in the load
            // below.
            if (updatedSession != null && !string.IsNullOrEmpty(UserProfile.uniqueId))
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.None)
                {
                    // The row is loaded by hash key and range key. result.Result is null when no
                    // row matches, which leads to the insert path.
                    Context.LoadAsync<SessionData>(UserProfile.uniqueId, updatedSession.SessionId, (result) =>
                    {
                        if (result.Exception == null)
                        {
                            SessionData data = result.Result;

                            if (data != null)
                            {
                                // UniqueId and SessionId are kept from the loaded row, so the save
                                // writes back to the same item.
                                data.CompletedLevels = updatedSession.CompletedLevels;
                                data.CompTime = updatedSession.CompTime;
                                data.GameLoadingTime = updatedSession.GameLoadingTime;
                                data.InterSessionTime = updatedSession.InterSessionTime;
                                data.PlayedTotalLevels = updatedSession.PlayedTotalLevels;
                                data.ScreenFlow = updatedSession.ScreenFlow;
                                data.SessionDuration = updatedSession.SessionDuration;
                                data.SpentAmount = updatedSession.SpentAmount;
                                data.StartTime = updatedSession.StartTime;
                                data.TimeChanged = updatedSession.TimeChanged;
                                data.TotalPurchase = updatedSession.TotalPurchase;
                                data.TotalRetries = updatedSession.TotalRetries;
                                data.TotalSpentCoins = updatedSession.TotalSpentCoins;

                                data.UpdatedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
                                data.UpdatedDateTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                                Context.SaveAsync(data, (res) =>
                                {
                                    if (res.Exception != null)
                                        DebugLogs("UpdateSessionData SaveAsync", res.Exception.Message);
                                    else
                                    {

                                    }
                                });
                            }
                            else
                            {
                                // The insert reads the session from UserProfile, not from
                                // updatedSession, so the local store must already hold the new
                                // values.
                                InsertSessionData(updatedSession.SessionId);
                            }
                        }
                        else
                        {
                            if(IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                            DebugLogs("UpdateSessionData LoadAsync", result.Exception.Message);
                        }
                    });
                }
                else
                {
                    // Waits and retries the same way as the upload. The whole method runs again
                    // once the user type is known, and it checks connectivity and AWSSync again
                    // first.
                    StartCoroutine(IpAddressManager.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser type)
                    {
                        if (type != IpAddressManager.GameUser.None)
                        {
                            UpdateSessionData(updatedSession);
                        }
                    }));
                }
            }
        }
    }

    #endregion

    #region Logs
    public void DebugLogs(string methodName, string message = null)
    {
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
        {
        }
        if (message != null && message.ToLower().Contains("signature"))
        {
        }
    }

    #endregion

    #region For Send Episode Event Details FOR Level Gift
    /// <summary>
    /// Chooses between starting the stored gift event, waiting, and fetching a new one. When
    /// GiftEventLevels is saved in PlayerPrefs, the event is started from local data with no query.
    /// Otherwise the saved completion time decides: a time still in the future means the previous
    /// event has not ended, so nothing is fetched.
    /// </summary>
    public void GetEpisodeLevelEventDetails()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            // The event list is replaced before the scan because FillEpisodeLevelEventData appends
            // to it. The start rule later needs a count from this scan alone.
            lstEpisodeLevelEvents = null;
            lstEpisodeLevelEvents = new List<EpisodeLevelEventDetails>();


            if (string.IsNullOrEmpty(PlayerPrefs.GetString("GiftEventLevels", string.Empty)))
            {
                DateTime LevelEventEndTime = IpAddressManager.Instance.GetCurrentServerTime();
                // If GiftEventCompleteTime is missing or does not parse, TryParse sets the value
                // to DateTime.MinValue and overwrites the server time assigned above. The check
                // below is then false, and a fetch starts.
                DateTime.TryParse(PlayerPrefs.GetString("GiftEventCompleteTime", string.Empty), out LevelEventEndTime);
                if (LevelEventEndTime > IpAddressManager.Instance.GetCurrentServerTime())
                {
                    DebugLogs("GetEpisodeLevelEventDetails 1 : ", LevelEventEndTime+ " : " + IpAddressManager.Instance.GetCurrentServerTime());
                    return;
                }
                else
                {
                    DebugLogs("GetEpisodeLevelEventDetails", " Fetching data");
                    GetEpisodeLevelEventDetailsHelper(null);
                }
            }
            else
            {
                Singleton<LevelGiftEventController>.Instance.InitLevelGiftEvent();
            }
        }
    }

    /// <summary>
    /// Scans the gift event table page by page for events whose window holds the current server
    /// time, adding each match to lstEpisodeLevelEvents. After the last page, it starts the event
    /// if exactly one matched.
    /// </summary>
    public void GetEpisodeLevelEventDetailsHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        ScanRequest scanRequest = new ScanRequest
        {
            TableName = "bubble_gift_tournament_details",
            ExpressionAttributeValues = new Dictionary<string, AttributeValue>() {
                    { ":val", new AttributeValue { S = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") }}
            },
            FilterExpression = "StartDate <= :val AND EndDate > :val",
            ExclusiveStartKey = lastKeyEvaluated
        };
        _client.ScanAsync(scanRequest, (result) =>
        {
            if (result.Exception == null)
            {
                DebugLogs("GetEpisodeLevelEventDetails", " result.Response.Items " +result.Response.Items.Count);
                foreach (var attributeList in result.Response.Items)
                {
                    FillEpisodeLevelEventData(attributeList);
                }

                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetEpisodeLevelEventDetailsHelper(result.Response.LastEvaluatedKey);
                }
                else
                {
                    // An event starts only when exactly one is active; with zero or several
                    // matches, nothing starts.
                    if (lstEpisodeLevelEvents.Count == 1)
                    {
                        // giftExcludeVersion holds the Google exclude list of the last added
                        // event. The event is skipped when that text contains the app version.
                        if (giftExcludeVersion == string.Empty || !giftExcludeVersion.Contains(UserProfile.instance.AppVersion))
                        {
                            DateTime timeEnd = IpAddressManager.Instance.GetCurrentServerTime();
                            // If EndDate does not parse, timeEnd becomes DateTime.MinValue, t is
                            // negative and the event is not started.
                            DateTime.TryParse(lstEpisodeLevelEvents[0].EndDate, out timeEnd);
                            TimeSpan t = timeEnd - IpAddressManager.Instance.GetCurrentServerTime();
                            // At least two hours must remain, except for Local users, who need
                            // only a non-negative time. Example: an EndDate five hours from now
                            // gives t.TotalHours of 5, so the event starts; 1.5 hours starts it
                            // only for Local users.
                            int MinHours = 2;
                            if (IpAddressManager.Instance.gameUserType == (IpAddressManager.GameUser.Local))
                                MinHours = 0;
                            DebugLogs("GetEpisodeLevelEventDetails 123 totalHours ", MinHours +" : "+ t.TotalHours.ToString());
                            if (t.TotalHours >= MinHours)
                            {
                                // The event id is saved in PlayerPrefs. The controller receives
                                // the rewards, the end date, the three level caps and the
                                // remaining hours.
                                PlayerPrefs.SetString("GiftEventId", lstEpisodeLevelEvents[0].Id.ToString());
                                Singleton<LevelGiftEventController>.Instance.GiftEventRewards = lstEpisodeLevelEvents[0].Rewards;
                                Singleton<LevelGiftEventController>.Instance.GiftEventCompletionTime = lstEpisodeLevelEvents[0].EndDate;
                                Singleton<LevelGiftEventController>.Instance.AssignLevelGiftEvent(lstEpisodeLevelEvents[0].Level_CapLimit_1, lstEpisodeLevelEvents[0].Level_CapLimit_2,
                                    lstEpisodeLevelEvents[0].Level_CapLimit_3, lstEpisodeLevelEvents[0].Id, t.TotalHours);
                            }
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// Turns one scanned item into an EpisodeLevelEventDetails. Numbers that fail to parse fall
    /// back to fixed defaults: 1 for Id, TotalUsers and UserLimit, and 48 for Duration.
    /// </summary>
    public void FillEpisodeLevelEventData(Dictionary<string, AttributeValue> attributeList)
    {
        EpisodeLevelEventDetails data = new EpisodeLevelEventDetails();
        foreach (var kvp in attributeList)
        {
            var attributeName = kvp.Key;
            var value = kvp.Value;
            switch (attributeName)
            {
                case "Id":
                    data.Id = value.N.TryParseInt(1);
                    break;
                case "Duration":
                    data.Duration = value.N.TryParseFloat(48);
                    break;
                case "StartDate":
                    data.StartDate = value.S;
                    break;
                case "EndDate":
                    data.EndDate = value.S;
                    break;
                case "Level_CapLimit_1":
                    data.Level_CapLimit_1 = value.S;
                    break;
                case "Level_CapLimit_2":
                    data.Level_CapLimit_2 = value.S;
                    break;
                case "Level_CapLimit_3":
                    data.Level_CapLimit_3 = value.S;
                    break;
                case "Rewards":
                    data.Rewards = value.S;
                    break;
                case "TotalUsers":
                    data.TotalUsers = value.N.TryParseInt(1);
                    break;
                case "UserLimit":
                    data.UserLimit = value.N.TryParseInt(1);
                    break;
                case "GoogleExcludeVersions":
                    data.GoogleExcludeVersions = value.S;
                    break;
                case "AmazonExcludeVersions":
                    data.AmazonExcludeVersions = value.S;
                    break;
                case "IosExcludeVersions":
                    data.IosExcludeVersions = value.S;
                    break;
                case "SamsungExcludeVersions":
                    data.SamsungExcludeVersions = value.S;
                    break;
            }
        }
        // Only the first item with a given Id is kept, so an event that appears again is counted
        // once. giftExcludeVersion is updated only when an item is added.
        int index = lstEpisodeLevelEvents.FindIndex(f => f.Id == data.Id);
        if (index == -1)
        {
            giftExcludeVersion = data.GoogleExcludeVersions;
            lstEpisodeLevelEvents.Add(data);
        }
    }
    #endregion
}
