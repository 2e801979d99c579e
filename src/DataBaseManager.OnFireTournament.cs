/*
 * Keeps the game's "on fire" tournament, tournament retry counters and subscription state in sync
 * with DynamoDB tables, caching what the game needs in PlayerPrefs. GetOnFireTournamentDetails
 * scans for tournaments active at server time into lstOnFireTournamentData. If exactly one has
 * room, CheckForOnFireTournamentSlotDetails loads or creates the user's slot record, and creating
 * one also bumps the tournament's UserCount. Later calls update the slot's score, name and claim
 * flag, and GetOnFireTournamentList pages through a slot's players to build the leaderboard. Every
 * request is asynchronous, and results reach the rest of the game through callbacks into the
 * tournament controllers.
 */
using UnityEngine;
using Amazon;
using Amazon.S3;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.DocumentModel;
using System.Collections.Generic;
using System;
using System.Linq;


public partial class DataBaseManager : Singleton<DataBaseManager> {

    /// <summary>
    /// Counts one tournament button click for an event by atomically adding 1 to
    /// TournamentButtonClick on the level tournament row whose numeric Id is eventId.
    /// </summary>
    public void UpdateLevelTournamenrtButtonClick(string eventId)
    {
        // Nothing is sent when offline or when AWS sync is turned off.
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            Int32 id = 0;
            id = ExtentionMethods.TryParseInt(eventId, 0);
            // Only positive ids send a request, so an eventId of "0" or "-3" is dropped. The key
            // itself uses the original eventId string, not the parsed number.
            if (id > 0)
            {
                UpdateItemRequest request = new UpdateItemRequest
                {
                    TableName = "bubble_level_tournament",
                    Key = new Dictionary<string, AttributeValue>() { { "Id", new AttributeValue { N = eventId } } },
                    UpdateExpression = "ADD #a :val",
                    ExpressionAttributeNames = new Dictionary<string, string>
                {
                    {"#a", "TournamentButtonClick"}
                },
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {":val",new AttributeValue {N = "1"}}
                }
                };
                // Fire-and-forget: a failure is only logged, and only for non-Live user types.
                _client.UpdateItemAsync(request, (result) =>
                {
                    if (result.Exception != null)
                    {
						if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        {
                            DebugLogs("UpdateLevelTournamenrtButtonClick", result.Exception.Message);
                        }
                    }
                    else
                    {

                    }
                });
            }

        }
    }

	/// <summary>
	/// Update number of tournament retries done by user
	/// </summary>
    public void UpdateUserTournamentRetries()
    {
        // Overwrites Level_5_Tournament_Retries with the locally stored retry count (0 if none).
        // The value is read when the request is built, so a reset done later by
        // UpdateUserTournamentTotalRetries does not change a request already sent.
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            UpdateItemRequest request = new UpdateItemRequest
            {
                TableName = "bubble_userprofile",
                Key = new Dictionary<string, AttributeValue>() { { "Unique_Id", new AttributeValue { S = UserProfile.uniqueId } } },
                UpdateExpression = "SET #a = :val",
                ExpressionAttributeNames = new Dictionary<string, string>
                {
                    {"#a", "Level_5_Tournament_Retries"}
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {":val",new AttributeValue {N = PlayerPrefs.GetInt("TournamentRetries",0).ToString()}}
                }
            };
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
					if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateUserTournamentRetries", result.Exception.Message);
                    }
                }
                else
                {

                }
            });
        }
    }

	/// <summary>
	/// Update total count of tournament retries done by user
	/// </summary>
    public void UpdateUserTournamentTotalRetries()
    {
        // DynamoDB ADD accumulates the local count into the running total, creating the attribute
        // if it is missing. For example, a stored total of 7 plus 3 local retries gives 10.
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            UpdateItemRequest request = new UpdateItemRequest
            {
                TableName = "bubble_userprofile",
                Key = new Dictionary<string, AttributeValue>() { { "Unique_Id", new AttributeValue { S = UserProfile.uniqueId } } },
                UpdateExpression = "ADD #a :val",
                ExpressionAttributeNames = new Dictionary<string, string>
                {
                    {"#a", "Level_5_Tournament_Total_Retries"}
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {":val",new AttributeValue {N = PlayerPrefs.GetInt("TournamentRetries",0).ToString()}}
                }
            };
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception != null)
                {
					if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateUserTournamentTotalRetries", result.Exception.Message);
                    }
                }
                else
                {
                    // The local counter is cleared only after the server confirms the add, so a
                    // failed request keeps the retries for a later attempt.
                    PlayerPrefs.SetInt("TournamentRetries", 0);
                }
            });
        }
    }
	
	/// <summary>
	/// Entry point that starts the paged scan from the first page, signalled by a null start key.
	/// </summary>
	public void GetOnFireTournamentDetails()
	{
		GetOnFireTournamentDetailsHelper(null);
	}
	
	/// <summary>
	/// Scans for tournaments that are live at the current server time and appends each match to
	/// lstOnFireTournamentData. It recurses page by page until DynamoDB returns no
	/// LastEvaluatedKey.
	/// </summary>
	public void GetOnFireTournamentDetailsHelper(Dictionary<string,AttributeValue> lastKeyEvaluated)
	{
		// The dates are compared as strings. This works because the fixed-width "yyyy-MM-dd
		// HH:mm:ss" format sorts in time order, so StartDate <= now < EndDate selects tournaments
		// that have started and not yet ended.
		ScanRequest request = new ScanRequest
                  {
                    TableName = "bubble_onfire_tournament",
                    ExclusiveStartKey = lastKeyEvaluated,
                    ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                    {":val",new AttributeValue {S = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss")}}
                },
                FilterExpression = "StartDate <= :val AND EndDate > :val"
            };
		_client.ScanAsync(request, (result) =>
            {
                if (result.Exception == null)
                {
					foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                    {
						FillOnFireTournamentData(attributeList);
					}
					lastKeyEvaluated = result.Response.LastEvaluatedKey;
					// The filter is applied after items are read, so a page can be empty and still
					// carry a continuation key. Paging therefore depends on the key, not on the
					// item count.
					if(lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
					{
						GetOnFireTournamentDetailsHelper(result.Response.LastEvaluatedKey);
					}
					else
					{
                        // Runs only after the final page, and only when the list holds exactly one
                        // tournament that still has room (UserCount below UserLimit). The list is
                        // appended to here and not cleared, so entries left from earlier calls
                        // count toward this check.
                        if (lstOnFireTournamentData.Count == 1 && lstOnFireTournamentData[0].UserCount < lstOnFireTournamentData[0].UserLimit)
                                    CheckForOnFireTournamentSlotDetails(UserProfile.uniqueId, lstOnFireTournamentData[0].Tournament_Id);
					}
					
                }
                else
                {
                    DebugLogs("GetOnFireTournamentDetailsHelper", result.Exception.ToString());
                }
            });
	}
	
	/// <summary>
	/// Maps one scanned item into an OnFireTournamentDetails and adds it to
	/// lstOnFireTournamentData. Attributes not listed are ignored, and any field whose attribute is
	/// absent keeps its default value.
	/// </summary>
	public void FillOnFireTournamentData(Dictionary<string, AttributeValue> attributeList)
	{
		OnFireTournamentDetails tournamentDetails = new OnFireTournamentDetails();
		foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            var key = pair.Key;
            var value = pair.Value;
			if (key == "Tournament_Id")
            {
                tournamentDetails.Tournament_Id = value.S;
            }
            else if (key == "StartDate")
            {
                tournamentDetails.StartDate = value.S;
            }
            else if (key == "EndDate")
            {
                tournamentDetails.EndDate = value.S;
            }
			else if (key == "Duration")
			{
				tournamentDetails.Duration = value.S;
			}
            else if (key == "UserCount")
            {
                // The numeric fields are parsed from the item's N string through TryParseInt, with
                // a separate second argument per field: 1 here, 100000 for UserLimit and 100 for
                // SlotLimit.
                tournamentDetails.UserCount = ExtentionMethods.TryParseInt(value.N, 1);
            }
			else if (key == "UserLimit")
			{
				tournamentDetails.UserLimit = ExtentionMethods.TryParseInt(value.N, 100000);
			}
            else if (key == "SloatLimit" || key == "SlotLimit")
            {
                tournamentDetails.SlotLimit = ExtentionMethods.TryParseInt(value.N, 100);
            }
			else if (key == "GoogleExcludeVersions")
			{
				tournamentDetails.GoogleExcludeVersions = value.S;
			}
			else if (key == "IosExcludeVersions")
			{
				tournamentDetails.IosExcludeVersions = value.S;
			}
			else if (key == "AmazonExcludeVersions")
			{
				tournamentDetails.AmazonExcludeVersions = value.S;
			}
			else if (key == "SamsungExcludeVersions")
			{
				tournamentDetails.SamsungExcludeVersions = value.S;
			}
        }
        lstOnFireTournamentData.Add(tournamentDetails);
	}
	
	/// <summary>
	/// Public wrapper around the slot lookup. The helper reads lstOnFireTournamentData[0] when no
	/// slot record exists yet, so that list must hold the tournament being joined.
	/// </summary>
	public void CheckForOnFireTournamentSlotDetails(string uniqueId, string tournamentId)
    {
        CheckForOnFireTournamentSlotDetailsHelper(uniqueId, tournamentId);
    }

    /// <summary>
    /// Loads the user's subscription record (hash key uniqueId, range key 1). Only an active
    /// subscription whose EndDate is still after server time is cached in PlayerPrefs. Expired or
    /// missing records leave any cached values untouched.
    /// </summary>
    private void CheckForSubscriptionDetailsHelper(string uniqueId)
    {
		if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Local)
        {
            SubscriptionDetails subscriptionData = new SubscriptionDetails();
            Context.LoadAsync<SubscriptionDetails>(uniqueId, 1, (result) =>
            {
                if (result.Exception == null)
                {
                    subscriptionData = result.Result;
                    if (subscriptionData != null && result.Result.Subscription)
                    {

						DateTime endTimeLimitDate = DateTime.Parse(subscriptionData.EndDate);
						// A positive number of seconds means the subscription has not yet ended at
						// server time.
						if ((endTimeLimitDate - IpAddressManager.Instance.GetCurrentServerTime()).TotalSeconds > 0)
						{
							PlayerPrefs.SetString("SubscriptionEndTime", subscriptionData.EndDate);
							PlayerPrefs.SetInt("isWeeklySubscriptionAvail", 1);
						}
						
                    }
                    else
                    {
                    }
                }
                else
                {
                }
            });
        }
    }
	
	/// <summary>
	/// Writes a subscription record for the current user with range key 1, the same key the lookup
	/// above reads. The callback takes no action on either outcome.
	/// </summary>
	public void AddUserWhoSubscribe()
	{
		SubscriptionDetails subscriptionData = new SubscriptionDetails();
			
		subscriptionData.Unique_Id = UserProfile.uniqueId;
		subscriptionData.EndDate = "2018-06-26 20:00:00";
		subscriptionData.Subscription = true;
		subscriptionData.Id = 1;
		
		InsertSubscriptionDetails(subscriptionData,(callback)=>
		{
			if(callback == RequestStatus.Success)
			{
			}
		});
	
	}

	/// <summary>
	/// Saves a subscription record and reports Success or Exception through the optional callback.
	/// </summary>
	public void InsertSubscriptionDetails(SubscriptionDetails data, Action<RequestStatus> callback)
    {
		Context.SaveAsync(data, (result) =>
            {
                if (result.Exception != null)
                {
					if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                    {
                    }
                    else
                    {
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
	
	/// <summary>
	/// Decides the user's tournament state once the account type is known. An existing slot record
	/// is restored or reset, and a missing one is created when enough time remains. Local users are
	/// first re-resolved through a coroutine.
	/// </summary>
	private void CheckForOnFireTournamentSlotDetailsHelper(string uniqueId, string tournamentId)
    {
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Local)
        {
            OnFireTournamentSlotDetails tournamentData = new OnFireTournamentSlotDetails();
            // The slot record is keyed by the user's unique id and the tournament id.
            Context.LoadAsync<OnFireTournamentSlotDetails>(uniqueId, tournamentId, (result) =>
            {
                if (result.Exception == null)
                {
                    tournamentData = result.Result;
                    if (tournamentData != null)
                    {
                        DateTime endTimeLimitDate = DateTime.Parse(tournamentData.EndTime);
                        TimeSpan ts = (endTimeLimitDate - IpAddressManager.Instance.GetCurrentServerTime());
                        // isClaim 0 means the reward has not been claimed. Any other value resets
                        // the tournament data instead.
                        if (tournamentData.isClaim == 0)
                        {
                            if (ts.TotalSeconds > 0)
                            {
                                // Restores the live tournament into PlayerPrefs and starts the
                                // timer from the seconds left. For example, an EndTime 30 minutes
                                // ahead gives a remaining time of 1800.
                                if (tournamentData.Tournament_Id != string.Empty)
                                {
                                    PlayerPrefs.SetString("OnFireTournamentId", tournamentId);
                                    PlayerPrefs.SetString("OnFireTournamentStartTime", tournamentData.StartTime);
                                    PlayerPrefs.SetString("OnFireTournamentEndTime", tournamentData.EndTime);
                                    PlayerPrefs.SetInt("OnFireTournamentScore", tournamentData.Score);
                                    PlayerPrefs.SetInt("OnFireTournamentSlotNo", tournamentData.SlotNo);
                                    PlayerPrefs.SetInt("OnFireTournamentClaimStatus", tournamentData.isClaim);
                                    OnfireTournamentTimerController.Instance.TournamentRemainingTime = ts.TotalSeconds;
                                }
                            }
                            else
                            {
                                // The tournament has ended but its reward is unclaimed, so it is
                                // flagged completed. InitTournament still runs after this.
                                OnfireTournamentController.Instance.isOnFireTournamentCompleted = true;
                                FirebaseController.analytics.SetUserProperty(UserProperty.EventPlayers, UserPropertyType.Blast.ToString());
                            }
                            OnfireTournamentController.Instance.InitTournament();
                        }
                        else
                        {
                            OnfireTournamentController.Instance.ResetTournamentData();
                        }
                    }
                    else
                    {
                        // No slot record exists, so the user joins only if the active tournament
                        // ends more than 120 minutes from now. With 90 minutes left, no record is
                        // created and nothing starts.
                        DateTime endTimeLimitDate = DateTime.Parse(lstOnFireTournamentData[0].EndDate);
                        TimeSpan ts = (endTimeLimitDate - IpAddressManager.Instance.GetCurrentServerTime());
                        bool isTournamentValid = false;
                        if (ts.TotalMinutes > 120)
                        {
                            isTournamentValid = true;
                        }
                        if (isTournamentValid)
                        {

                            string UserName = string.Empty;
                            // Default or placeholder names are replaced by the short unique id so
                            // the leaderboard shows something distinct. The same rule is used when
                            // saving scores.
                            if (UserProfile.instance.GetUserName() == "Guest User" || UserProfile.instance.GetUserName() == LocaleManager.Instance.GetTextFromID("txtYou"))
                            {
                                UserName = UserProfile.instance.GetShortUniqueId();
                            }
                            else
                            {
                                UserName = UserProfile.instance.GetUserName();
                            }
                            OnFireTournamentSlotDetails newUserTournamentDetails = new OnFireTournamentSlotDetails();
                            newUserTournamentDetails.Unique_Id = UserProfile.uniqueId;
                            newUserTournamentDetails.Tournament_Id = tournamentId;
                            newUserTournamentDetails.UserName = UserName;
                            newUserTournamentDetails.StartTime = lstOnFireTournamentData[0].StartDate;
                            newUserTournamentDetails.EndTime = lstOnFireTournamentData[0].EndDate;
                            newUserTournamentDetails.isClaim = 0;
                            // Slots are filled in blocks of SlotLimit in join order. For example,
                            // UserCount 250 with SlotLimit 100 gives 250/100+1 = slot 3, and the
                            // first joiner (UserCount 0) gets slot 1.
                            newUserTournamentDetails.SlotNo = (lstOnFireTournamentData[0].UserCount / lstOnFireTournamentData[0].SlotLimit) + 1;
                            newUserTournamentDetails.Score = 0;
                            // PlayerPrefs and the timer are updated only after the save succeeds,
                            // so a failed insert leaves the user outside the tournament.
                            InsertOnFireTournamentSlotDetails(newUserTournamentDetails, (callback) =>
                            {
                                if (callback == RequestStatus.Success)
                                {
                                    PlayerPrefs.SetString("OnFireTournamentId", tournamentId);
                                    PlayerPrefs.SetString("OnFireTournamentStartTime", newUserTournamentDetails.StartTime);
                                    PlayerPrefs.SetString("OnFireTournamentEndTime", newUserTournamentDetails.EndTime);
                                    PlayerPrefs.SetInt("OnFireTournamentScore", newUserTournamentDetails.Score);
                                    PlayerPrefs.SetInt("OnFireTournamentSlotNo", newUserTournamentDetails.SlotNo);
                                    OnfireTournamentTimerController.Instance.TournamentRemainingTime = ts.TotalSeconds;
                                    OnfireTournamentController.Instance.TournamentStart();
                                }
                            });
                        }
                    }
                }
            else
                {
                    DebugLogs("CheckForLeaderBoardTournamentSlotDetailsHelper", result.Exception.ToString());
                }
            });
        }
        else
        {
            // Local users wait for CheckForLocalUser to re-resolve the account type. The lookup is
            // retried only if the result is no longer Local, otherwise it stops.
            StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((obj) =>
            {
                if (obj != IpAddressManager.GameUser.Local)
                {
                    CheckForOnFireTournamentSlotDetailsHelper(uniqueId, tournamentId);
                }
            }));
        }
    }
	
	/// <summary>
	/// Saves a new slot record and, on success, increments the tournament's UserCount. The callback
	/// fires without waiting for that increment to finish.
	/// </summary>
	public void InsertOnFireTournamentSlotDetails(OnFireTournamentSlotDetails data, Action<RequestStatus> callback)
    {
        Context.SaveAsync(data, (result) =>
            {
                if (result.Exception != null)
                {
					if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                    {
                    }
                    else
                    {
                    }
                    if (callback != null)
                        callback(RequestStatus.Exception);
                }
                else
                {
                    UpdateOnFireTournamentUserCount(data.Tournament_Id);
                    if (callback != null)
                        callback(RequestStatus.Success);
                }
            });
    }
	
	/// <summary>
	/// Loads the tournament row first, which only confirms it exists, then atomically adds 1 to
	/// UserCount. The ADD means concurrent joins are counted rather than overwriting one another.
	/// </summary>
	public void UpdateOnFireTournamentUserCount(string tournamentId)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            OnFireTournamentDetails updatedata = new OnFireTournamentDetails();
            Context.LoadAsync<OnFireTournamentDetails>(tournamentId, (result) =>
            {
                if (result.Exception == null)
                {
                    updatedata = result.Result;
                    // A missing tournament is logged and no counter update is sent.
                    if (updatedata == null)
                    {
                        DebugLogs("UpdateOnFireTournamentUserCount", "Tournament not found: " + tournamentId);
                        return;
                    }
                    UpdateItemRequest request = new UpdateItemRequest
                    {
                        TableName = "bubble_onfire_tournament",
                        Key = new Dictionary<string, AttributeValue>() { { "Tournament_Id", new AttributeValue { S = tournamentId } } },
                        UpdateExpression = "ADD #a :val",
                        ExpressionAttributeNames = new Dictionary<string, string>
                        {
                            {"#a", "UserCount"}
                        },
                        ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                            {":val",new AttributeValue {N = "1"}}
                        }
                    };
                    // The outcome of the increment is not acted on in either case.
                    _client.UpdateItemAsync(request, (res) =>
                    {
                        if (res.Exception != null)
                        {
                        }
                        else
                        {
                        }
                    });
                }
                else
                {
                    DebugLogs("UpdateOnFireTournamentUserCount", result.Exception.ToString());
                }
            });
        }
    }



    /// <summary>
    /// Loads the user's slot record, replaces its score and display name, and saves the whole item
    /// back. After a successful save the controller refreshes the player list.
    /// </summary>
    public void UpdateOnFireTournamentUserScore(int score, string tournamentId)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            OnFireTournamentSlotDetails upgradableData = new OnFireTournamentSlotDetails();
            Context.LoadAsync<OnFireTournamentSlotDetails>(UserProfile.uniqueId, tournamentId, (result) =>
            {
                if (result.Exception == null)
                {
                    upgradableData = result.Result;
                    // The score is set rather than added, so the latest submitted value wins.
                    upgradableData.Score = score;
                    string UserName = string.Empty;
                    if (UserProfile.instance.GetUserName() == "Guest User" || UserProfile.instance.GetUserName() == LocaleManager.Instance.GetTextFromID("txtYou"))
                    {
                        UserName = UserProfile.instance.GetShortUniqueId();
                    }
                    else
                    {
                        UserName = UserProfile.instance.GetUserName();
                    }
                    upgradableData.UserName = UserName;
                    Context.SaveAsync(upgradableData, (res) =>
                    {
                        if (res.Exception != null)
                        {

                        }
                        else
                        {
                            OnfireTournamentController.Instance.getUsersList();
                        }
                    });
                }
                else
                {
                    DebugLogs("UpdateOnFireTournamentUserScore", result.Exception.ToString());
                }
            });
        }
    }



    /// <summary>
    /// Marks the user's slot record as claimed (isClaim 1), which sends later slot lookups into the
    /// reset branch. The callback only ever receives Success; a load or save failure is logged, and
    /// the offline case gives no callback at all.
    /// </summary>
    public void UpdateOnFireTournamentUserClaimStatus(string tournamentId, Action<RequestStatus> callback)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            OnFireTournamentSlotDetails upgradableData = new OnFireTournamentSlotDetails();
            Context.LoadAsync<OnFireTournamentSlotDetails>(UserProfile.uniqueId, tournamentId, (result) =>
            {
                if (result.Exception == null)
                {
                    upgradableData = result.Result;
                    upgradableData.isClaim = 1;
                    Context.SaveAsync(upgradableData, (res) =>
                    {
                        if (res.Exception != null)
                        {
                            DebugLogs("UpdateOnFireTournamentUserClaimStatus", res.Exception.ToString());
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
                    DebugLogs("UpdateOnFireTournamentUserClaimStatus", result.Exception.ToString());
                }
            });
        }
    }

    /// <summary>
    /// Replaces only the display name on the user's slot record, keeping all other fields as
    /// loaded.
    /// </summary>
    public void UpdateOnFireTournamentSlotUserName(string userName, string tournamentId)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            OnFireTournamentSlotDetails upgradableData = new OnFireTournamentSlotDetails();
            Context.LoadAsync<OnFireTournamentSlotDetails>(UserProfile.uniqueId, tournamentId, (result) =>
            {
                if (result.Exception == null)
                {
                    upgradableData = result.Result;
                    upgradableData.UserName = userName;
                    Context.SaveAsync(upgradableData, (res) =>
                    {
                        if (res.Exception != null)
                        {

                        }
                        else
                        {
                        }
                    });
                }
                else
                {
                    DebugLogs("UpdateOnFireTournamentSlotUserName", result.Exception.ToString());
                }
            });
        }
    }
	
	/// <summary>
	/// Starts the paged leaderboard query for one slot and start time with a fresh request object
	/// and no start key.
	/// </summary>
	public void GetOnFireTournamentList(string SlotNumber,string StartTime)
    {
        
        GetOnFireTournamentListHelper(new QueryRequest(), null,SlotNumber,StartTime);
        
    }




    /// <summary>
    /// Queries the SlotNo-StartTime index for rows matching both values and merges them into the
    /// controller's player list. The same request object is reused across pages, and only
    /// ExclusiveStartKey changes between calls.
    /// </summary>
    private void GetOnFireTournamentListHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated,string SlotNumber, string StartTime)
	{
		string KeyExpression;
		Dictionary<string, AttributeValue> Values;
        request.TableName = "bubble_onfire_slot";
        request.IndexName = "SlotNo-StartTime-index";
		
        KeyExpression = "SlotNo = :v_slotnumber AND StartTime = :v_starttimes";

		
		Values = new Dictionary<string, AttributeValue> { 
			{":v_slotnumber", new AttributeValue {N = SlotNumber}},
			{":v_starttimes", new AttributeValue{S =  StartTime }}
			};
		
		request.KeyConditionExpression = KeyExpression;
		request.ExpressionAttributeValues =Values;
        // Requests the index in descending order. The full list is sorted by score again once
        // every page has been read.
        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
				foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
				{
					FillOnFireTournamentPlayerList(attributeList);
				}
				lastKeyEvaluated = result.Response.LastEvaluatedKey;
				if(lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
				{
					GetOnFireTournamentListHelper(request, result.Response.LastEvaluatedKey,SlotNumber,StartTime);
				}
				else
				{
				// After the last page, players are ordered by descending score before listeners
				// are notified and the winner is finalized.
				OnfireTournamentController.Instance.TournamentPlayersDetails = OnfireTournamentController.Instance.TournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
						OnfireTournamentController.Instance.InvokeOnTournamentUserListFetched();
                        OnfireTournamentController.Instance.TournamentWinnerFinalize();
				}
                
            }
            else
            {
                DebugLogs("GetOnFireTournamentListHelper", result.Exception.ToString());
                // On failure listeners are still notified, so anything waiting on the fetch is
                // released, but no winner is finalized.
                OnfireTournamentController.Instance.InvokeOnTournamentUserListFetched();
            }
        });
	}

    /// <summary>
    /// Converts one queried row into player data and merges it by Unique_Id into the controller's
    /// list. New ids are appended and known ids are updated in place.
    /// </summary>
    private void FillOnFireTournamentPlayerList(Dictionary<string, AttributeValue> attributeList)
    {
        // Rows are kept only if their slot matches the slot cached in PlayerPrefs, which is 0 when
        // none is cached. A query for any other slot therefore adds nothing.
        int slotNumber = PlayerPrefs.GetInt("OnFireTournamentSlotNo", 0);
		OnFireTournamentPlayersDetails playerData = new OnFireTournamentPlayersDetails();
        foreach (KeyValuePair<string, AttributeValue> pair in attributeList)
        {
            var key = pair.Key;
            var value = pair.Value;
            if (key == "Unique_Id")
            {
                playerData.Unique_Id = value.S;
            }
            else if (key == "Tournament_Id")
            {
                // Tournament_Id arrives as a string attribute but is stored on the player as an
                // int.
                playerData.Tournament_Id = ExtentionMethods.TryParseInt(value.S, 0);
            }
            else if (key == "SlotNo")
            {
                playerData.SlotNo = ExtentionMethods.TryParseInt(value.N, 0);
            }
            else if (key == "Score")
            {
                playerData.Score = ExtentionMethods.TryParseInt(value.N, 0);
            }
            else if (key == "UserName")
            {
               playerData.Name = value.S;
            }
        }
        if (playerData.SlotNo == slotNumber)
        {
            int index = OnfireTournamentController.Instance.TournamentPlayersDetails.FindIndex(f => f.Unique_Id == playerData.Unique_Id);
            if (index == -1)
                OnfireTournamentController.Instance.TournamentPlayersDetails.Add(playerData);
            else
            {
                OnfireTournamentController.Instance.TournamentPlayersDetails[index].Tournament_Id = playerData.Tournament_Id;
                OnfireTournamentController.Instance.TournamentPlayersDetails[index].SlotNo = playerData.SlotNo;
                OnfireTournamentController.Instance.TournamentPlayersDetails[index].Score = playerData.Score;
                // For the current user, the name comes from the controller rather than the server,
                // and the server score becomes the user's total score.
                if (OnfireTournamentController.Instance.TournamentPlayersDetails[index].Unique_Id != UserProfile.uniqueId)
                {
                    OnfireTournamentController.Instance.TournamentPlayersDetails[index].Name = playerData.Name;
                }
                else
                {
                    OnfireTournamentController.Instance.TournamentPlayersDetails[index].Name = OnfireTournamentController.Instance.UserName;
                    OnfireTournamentController.Instance.OnfireTournamentTotalScore = playerData.Score;
                }
            }
        }
    }

	/// <summary>
	/// Starts the valentine tournament lookup from its first page (null start key), and only when
	/// online.
	/// </summary>
	public void GetValentineTournamentDetails()
	{
		if (UserProfile.instance.isInternetAvailable())
        {
        	GetValentineTournamentDetailsHelper(null);
		}
	}
}
