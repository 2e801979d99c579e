/*
 * Runs a timed tournament against DynamoDB. It scans the tournaments table for entries that are
 * active at the current server time, then looks up this player's row in the slots table for the
 * first one found. If a row exists, its end time, score and claim flag decide whether the
 * controller starts the countdown, marks the tournament completed or resets it. If no row exists
 * and the caps allow, the player is enrolled in a slot derived from the user count. Leaderboards
 * come from querying a slot and start-time index, merging the rows into the controller's player
 * list and sorting them by score. All calls are asynchronous with callbacks, paging by recursion
 * on LastEvaluatedKey, and the shared lists ValentineTournamentDetailsList and
 * ValentineSlotDetailsList carry results between steps.
 */
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    #region ValentineTournament_TableAdded

    /// <summary>
    /// Pages through the tournaments table and appends every active tournament to
    /// ValentineTournamentDetailsList. After the last page, the first entry goes on to the slot
    /// lookup. Pass null to start from the first page. If nothing is active, nothing further
    /// happens.
    /// </summary>
    public void GetValentineTournamentDetailsHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        // The filter compares dates as strings. The zero-padded "yyyy-MM-dd HH:mm:ss" form sorts
        // the same way as time, so this reads as StartDate <= now < EndDate only when stored dates
        // use the same format. For example, a tournament ending "2000-01-02 00:00:00" is still
        // active at "2000-01-01 23:59:59".
        ScanRequest scanRequest = new ScanRequest
        {
            TableName = "bubble_seasontournaments",
            ExclusiveStartKey = lastKeyEvaluated,
            ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
            { ":val", new AttributeValue{ S = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") }}
        },
            FilterExpression = "StartDate <= :val AND EndDate > :val"
        };
        // A scan with a filter can return an empty page that still carries a LastEvaluatedKey, so
        // paging continues until the key is null or empty, not until Items is empty.
        _client.ScanAsync(scanRequest, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                {
                    FillValentineTournamentData(attributeList);
                }
                // Move to the next batch of results
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetValentineTournamentDetailsHelper(result.Response.LastEvaluatedKey);
                }
                else if (ValentineTournamentDetailsList.Count > 0)
                {
                    // Only the first tournament collected across all pages is checked. Any others
                    // stay in the list but are not acted on here.
                    CheckForValentineTournamentSlotDetails(ValentineTournamentDetailsList[0]);
                }
            }
            else
            {
                Debug.LogError("Error==" + result.Exception.Message.ToString());
            }
        }, null);
    }
    /// <summary>
    /// Maps one DynamoDB item onto a new ValentineTournamentDetails by attribute name and appends
    /// it to ValentineTournamentDetailsList. Attributes missing from the item leave their fields at
    /// the type's default, and unknown attribute names are ignored.
    /// </summary>
    public void FillValentineTournamentData(Dictionary<string, AttributeValue> attributeList)
    {
        ValentineTournamentDetails valentineTournamentDetails = new ValentineTournamentDetails();

        foreach (var pair in attributeList)
        {
            string tableKey = pair.Key;
            AttributeValue value = pair.Value;
            switch (tableKey)
            {
                case "Tournament_Id":
                    valentineTournamentDetails.Tournament_Id = value.S;
                    break;
                case "StartDate":
                    valentineTournamentDetails.StartDate = value.S;
                    break;
                case "EndDate":
                    valentineTournamentDetails.EndDate = value.S;
                    break;
                case "UserCount":
                    // Numeric attributes arrive as strings in AttributeValue.N and go through
                    // ExtentionMethods.TryParseInt with the value shown as its second argument.
                    valentineTournamentDetails.UserCount = ExtentionMethods.TryParseInt(value.N, 1);
                    break;
                case "UserLimit":
                    valentineTournamentDetails.UserLimit = ExtentionMethods.TryParseInt(value.N, 10000);
                    break;
                case "SlotLimit":
                    valentineTournamentDetails.SlotLimit = ExtentionMethods.TryParseInt(value.N, 100);
                    break;
                case "Reward1":
                    valentineTournamentDetails.Reward1 = value.S;
                    break;
                case "Reward2":
                    valentineTournamentDetails.Reward2 = value.S;
                    break;
                case "Reward3":
                    valentineTournamentDetails.Reward3 = value.S;
                    break;
                case "Reward4":
                    valentineTournamentDetails.Reward4 = value.S;
                    break;
                case "Reward5":
                    valentineTournamentDetails.Reward5 = value.S;
                    break;
                default:
                    break;
            }
        }
        if (valentineTournamentDetails != null)
        {
            ValentineTournamentDetailsList.Add(valentineTournamentDetails);
        }
    }
    /// <summary>
    /// Entry point for the player's slot lookup. It does nothing while offline. The slot list is
    /// emptied first so rows from an earlier lookup cannot be mistaken for this tournament's row.
    /// </summary>
    public void CheckForValentineTournamentSlotDetails(ValentineTournamentDetails valentineTournamentDetails)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            ValentineSlotDetailsList.Clear();
            CheckForValentineTournamentSlotDetailsHelper(null, valentineTournamentDetails);
        }
    }
    /// <summary>
    /// Queries the slots table on the composite key (player unique id, tournament id), which
    /// matches at most this player's own row for this tournament. Found rows go into
    /// ValentineSlotDetailsList, and the callback then either restores an existing entry or enrolls
    /// the player.
    /// </summary>
    private void CheckForValentineTournamentSlotDetailsHelper(Dictionary<string, AttributeValue> lastKeyEvaluated, ValentineTournamentDetails valentineTournamentDetails)
    {
        // Key values come from the static UserProfile.uniqueId and the tournament's Tournament_Id.
        var eav = new Dictionary<string, AttributeValue> { { ":v_UniqueId", new AttributeValue { S = UserProfile.uniqueId } }, { ":v_TournamentId", new AttributeValue { S = valentineTournamentDetails.Tournament_Id } } };
        var queryrequest = new QueryRequest
        {
            TableName = "bubble_seasontournament_slots",
            KeyConditionExpression = "Unique_Id = :v_UniqueId AND Tournament_Id = :v_TournamentId",
            ExpressionAttributeValues = eav
        };
        _client.QueryAsync(queryrequest, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                {
                    FillValentineTournamentSlotData(attributeList);
                }
                // Move to the next batch of results
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    CheckForValentineTournamentSlotDetailsHelper(result.Response.LastEvaluatedKey, valentineTournamentDetails);
                }
                // With an existing row, the stored EndTime is cached in PlayerPrefs and compared
                // with server time to get the remaining time.
                if (ValentineSlotDetailsList.Count > 0)
                {
                    PlayerPrefs.SetString("Valent_TournamentEndTime", ValentineSlotDetailsList[0].EndTime);
                    DateTime endTime = DateTime.Parse(ValentineSlotDetailsList[0].EndTime);
                    TimeSpan _differnce = endTime - Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                    // An isClaim of 0 means the reward has not been claimed yet. Any other value
                    // resets the controller's tournament data instead.
                    if (ValentineSlotDetailsList[0].isClaim == 0)
                    {
                        // With time left, the remaining seconds go to the timer and the score,
                        // claim flag and end time are cached. For example, an end 90 minutes away
                        // gives TotalSeconds 5400. Once the end has passed, the controller is
                        // flagged completed. InitTournament runs in both cases.
                        if (_differnce.TotalMinutes > 0)
                        {
                            ValentineTournamentTimerController.Instance.TournamentRemainingTime = _differnce.TotalSeconds;
                            PlayerPrefs.SetInt("Valent_TournamentScore", ValentineSlotDetailsList[0].Score);
                            PlayerPrefs.SetInt("Valent_TournamentClaimStatus", ValentineSlotDetailsList[0].isClaim);
                            PlayerPrefs.SetString("Valent_TournamentEndTime", ValentineSlotDetailsList[0].EndTime);
                        }
                        else
                        {
                            ValentineTournamentController.Instance.isValentineTournamentCompleted = true;
                        }
                        ValentineTournamentController.Instance.InitTournament();
                    }
                    else
                    {
                        ValentineTournamentController.Instance.ResetTournamentData();
                    }
                }
                else
                {
                    // No row exists yet, so the tournament's own EndDate decides whether joining
                    // is still worthwhile.
                    DateTime endDate = DateTime.Parse(valentineTournamentDetails.EndDate);
                    TimeSpan _differnce = endDate - Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                    bool isTournamentValid = false;
                    // Joining requires more than 120 minutes left. An end 3 hours away gives 180
                    // minutes and allows enrollment. An end 90 minutes away does not, so the
                    // player gets no slot.
                    if (_differnce.TotalMinutes > 120)
                    {
                        isTournamentValid = true;
                    }
                    if (isTournamentValid)
                    {
                        // Enrolls while the count is below the cap, for example 9999 < 10000. A
                        // UserLimit of 0 is treated as no cap and also enrolls. In any other case
                        // nothing is written.
                        if (valentineTournamentDetails.UserCount < valentineTournamentDetails.UserLimit)
                        {
                            InsertValentineTournamentSlotDetails(valentineTournamentDetails);
                        }
                        else if (valentineTournamentDetails.UserLimit == 0)
                        {
                            InsertValentineTournamentSlotDetails(valentineTournamentDetails);
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("Error==" + result.Exception.Message.ToString());
            }
        }, null);
    }
    /// <summary>
    /// Maps one slot item onto a ValentineTournamentSlotDetails by attribute name and appends it to
    /// ValentineSlotDetailsList. Absent attributes keep their defaults and unknown names are
    /// ignored.
    /// </summary>
    public void FillValentineTournamentSlotData(Dictionary<string, AttributeValue> attributeList)
    {
        ValentineTournamentSlotDetails valentineTournamentSlotDetails = new ValentineTournamentSlotDetails();

        foreach (var pair in attributeList)
        {
            string tableKey = pair.Key;
            AttributeValue value = pair.Value;
            switch (tableKey)
            {
                case "Unique_Id":
                    valentineTournamentSlotDetails.Unique_Id = value.S;
                    break;
                case "Tournament_Id":
                    valentineTournamentSlotDetails.Tournament_Id = value.S;
                    break;
                case "EndTime":
                    valentineTournamentSlotDetails.EndTime = value.S;
                    break;
                case "Score":
                    valentineTournamentSlotDetails.Score = ExtentionMethods.TryParseInt(value.N, 1);
                    break;
                case "SlotNo":
                    valentineTournamentSlotDetails.SlotNo = ExtentionMethods.TryParseInt(value.N, 1);
                    break;
                case "StartTime":
                    valentineTournamentSlotDetails.StartTime = value.S;
                    break;
                case "isClaim":
                    valentineTournamentSlotDetails.isClaim = ExtentionMethods.TryParseInt(value.N, 0);
                    break;
                case "UserName":
                    valentineTournamentSlotDetails.UserName = value.S;
                    break;
                default:
                    break;
            }
        }
        if (valentineTournamentSlotDetails != null)
        {
            ValentineSlotDetailsList.Add(valentineTournamentSlotDetails);
        }
    }
    /// <summary>
    /// Creates this player's slot row and updates the tournament's user count around it. It
    /// requires a connection and a non-empty unique id, and otherwise does nothing.
    /// </summary>
    private void InsertValentineTournamentSlotDetails(ValentineTournamentDetails valentineTournamentDetails)
    {
        if (UserProfile.instance.isInternetAvailable() && !string.IsNullOrEmpty(UserProfile.uniqueId))
        {
            // The count is raised before the PutItem is sent. If the put fails, the callback
            // lowers it again with Sub_UpdateValentinePlayerCount, so a failed enrollment does not
            // keep a seat counted.
            Add_UpdateValentinePlayerCount(valentineTournamentDetails.Tournament_Id);
            Dictionary<string, AttributeValue> attributes = new Dictionary<string, AttributeValue>();
            attributes["Unique_Id"] = new AttributeValue { S = UserProfile.uniqueId };
            attributes["Tournament_Id"] = new AttributeValue { S = valentineTournamentDetails.Tournament_Id };
            // The slot's EndTime and StartTime copy the tournament's EndDate and StartDate. The
            // leaderboard query later matches on this StartTime.
            attributes["EndTime"] = new AttributeValue { S = valentineTournamentDetails.EndDate };
            attributes["Score"] = new AttributeValue { N = "0" };
            int SlotNo = 1;
            // Slots are filled in blocks of SlotLimit using integer division on the count read
            // during the scan. For example, UserCount 250 with SlotLimit 100 gives 250 / 100 + 1 =
            // 3, and UserCount 99 gives slot 1. A count of zero or less goes straight to slot 1.
            if (valentineTournamentDetails.UserCount <= 0)
            {
                SlotNo = 1;
            }
            else
            {
                SlotNo = (valentineTournamentDetails.UserCount / valentineTournamentDetails.SlotLimit) + 1;
            }
            attributes["SlotNo"] = new AttributeValue { N = SlotNo.ToString() };
            attributes["StartTime"] = new AttributeValue { S = valentineTournamentDetails.StartDate };
            attributes["isClaim"] = new AttributeValue { N = "0" };
            string UserName = string.Empty;
            // A default name, either "Guest User" or the localized "txtYou" text, is replaced by
            // the short unique id so the leaderboard shows something other than a placeholder.
            if ((UserProfile.instance.GetUserName() == "Guest User") || (UserProfile.instance.GetUserName() == LocaleManager.Instance.GetTextFromID("txtYou")))
            {
                UserName = UserProfile.instance.GetShortUniqueId();
            }
            else
            {
                UserName = (UserProfile.instance.GetUserName());
            }
            attributes["UserName"] = new AttributeValue { S = UserName };
            var request = new PutItemRequest
            {
                Item = attributes,
                TableName = "bubble_seasontournament_slots"
            };
            // Only after a successful put are the tournament id, times, zero score, slot, claim
            // flag and the five reward strings cached in PlayerPrefs, and TournamentStart is
            // called.
            _client.PutItemAsync(request, (result) =>
            {
                if (result.Exception == null)
                {
                    PlayerPrefs.SetString("Valent_TournamentId", valentineTournamentDetails.Tournament_Id);
                    PlayerPrefs.SetString("Valent_TournamentStartTime", valentineTournamentDetails.StartDate);
                    PlayerPrefs.SetString("Valent_TournamentEndTime", valentineTournamentDetails.EndDate);
                    PlayerPrefs.SetInt("Valent_TournamentScore", 0);
                    PlayerPrefs.SetInt("Valent_TournamentSlotNo", SlotNo);
                    PlayerPrefs.SetInt("Valent_TournamentClaimStatus", 0);
                    PlayerPrefs.SetString("Valent_TournamentReward1", valentineTournamentDetails.Reward1);
                    PlayerPrefs.SetString("Valent_TournamentReward2", valentineTournamentDetails.Reward2);
                    PlayerPrefs.SetString("Valent_TournamentReward3", valentineTournamentDetails.Reward3);
                    PlayerPrefs.SetString("Valent_TournamentReward4", valentineTournamentDetails.Reward4);
                    PlayerPrefs.SetString("Valent_TournamentReward5", valentineTournamentDetails.Reward5);
                    ValentineTournamentController.Instance.TournamentStart();
                }
                else
                {
                    Sub_UpdateValentinePlayerCount(valentineTournamentDetails.Tournament_Id);
                }
            }, null);
        }
    }
    /// <summary>
    /// Loads the leaderboard for one slot of one tournament run, identified by slot number and
    /// start time. It does nothing while offline.
    /// </summary>
    public void GetValentineTournamentList(int SlotNumber, string StartTime)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            GetValentineTournamentListHelper(new QueryRequest(), null, SlotNumber, StartTime);
        }
    }
    /// <summary>
    /// The same QueryRequest object is reused for every page. Each call rebuilds the key condition
    /// and only the ExclusiveStartKey changes, which starts as null.
    /// </summary>
    private void GetValentineTournamentListHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, int SlotNumber, string StartTime)
    {
        request.TableName = "bubble_seasontournament_slots";
        // The secondary index is keyed on SlotNo and StartTime, so the query returns every player
        // row in that slot for tournaments sharing this start time.
        request.IndexName = "SlotNo-StartTime-index";
        string KeyConditionExpression;
        var eav = new Dictionary<string, AttributeValue>();
        KeyConditionExpression = "SlotNo = :v_slotnumber AND StartTime = :v_starttimes";
        eav[":v_slotnumber"] = new AttributeValue { N = SlotNumber.ToString() };
        eav[":v_starttimes"] = new AttributeValue { S = StartTime };
        request.KeyConditionExpression = KeyConditionExpression;
        request.ExpressionAttributeValues = eav;
        // The query reads in descending index order. The final leaderboard order comes from the
        // score sort after the last page.
        request.ScanIndexForward = false;
        request.ExclusiveStartKey = lastKeyEvaluated;
        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> attributeList in result.Response.Items)
                {
                    FillValentineTournamentPlayerList(attributeList);
                }
                // Move to the next batch of results
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetValentineTournamentListHelper(request, result.Response.LastEvaluatedKey, SlotNumber, StartTime);
                }
                else
                {
                    // Once all pages are merged, the player list is sorted by score from highest
                    // to lowest, listeners are notified, and then the winners are finalized. This
                    // order lets finalization see the sorted list.
                    ValentineTournamentController.Instance.ValentineTournamentPlayersDetails = ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.OrderByDescending(f => f.Score).ToList();
                    ValentineTournamentController.Instance.InvokeOnValentineTournamentUserListFetched();
                    ValentineTournamentController.Instance.ValentineTournamentWinnerFinalize();
                }
            }
            else
            {
                Debug.LogError("OnfireException===" + result.Exception);
            }
        }, null);
    }
    /// <summary>
    /// Converts one leaderboard item into a ValentineTournamentPlayersDetails and merges it into
    /// the controller's list by Unique_Id. A new id is appended, while a known id has its fields
    /// overwritten, so repeated fetches do not duplicate players.
    /// </summary>
    private void FillValentineTournamentPlayerList(Dictionary<string, AttributeValue> attributeList)
    {
        ValentineTournamentPlayersDetails playersData = new ValentineTournamentPlayersDetails();
        foreach (var pair in attributeList)
        {
            string tableKey = pair.Key;
            AttributeValue value = pair.Value;
            switch (tableKey)
            {
                case "Unique_Id":
                    playersData.Unique_Id = value.S;
                    break;
                case "Tournament_Id":
                    // Tournament_Id is stored as a string attribute but parsed into an int here.
                    playersData.Tournament_Id = ExtentionMethods.TryParseInt(value.S, 0);
                    break;
                case "SlotNo":
                    playersData.SlotNo = ExtentionMethods.TryParseInt(value.N, 0);
                    break;
                case "Score":
                    playersData.Score = ExtentionMethods.TryParseInt(value.N, 0);
                    break;
                case "UserName":
                    playersData.Name = value.S;
                    break;
                default:
                    break;
            }
        }
        int pos = ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.FindIndex(f => f.Unique_Id == playersData.Unique_Id);
        if (pos == -1)
        {
            ValentineTournamentController.Instance.ValentineTournamentPlayersDetails.Add(playersData);
        }
        else
        {
            ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].Tournament_Id = playersData.Tournament_Id;
            ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].SlotNo = playersData.SlotNo;
            ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].Score = playersData.Score;
            // Other players take the server name. The local player keeps the controller's UserName
            // instead.
            if (ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].Unique_Id != UserProfile.uniqueId)
            {
                ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].Name = playersData.Name;
            }
            else
            {
                ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].Name = ValentineTournamentController.Instance.UserName;
                // Local and server scores are reconciled toward the higher value. With a local
                // total of 1200 and a server score of 900, the row shows 1200 and the server is
                // updated. With a local total of 800 and a server score of 900, the local total
                // becomes 900.
                if (ValentineTournamentController.Instance.ValentineTournamentTotalScore > playersData.Score)
                {
                    ValentineTournamentController.Instance.ValentineTournamentPlayersDetails[pos].Score = ValentineTournamentController.Instance.ValentineTournamentTotalScore;
                    UpdateValentineTournamentScoreUpdate(ValentineTournamentController.Instance.Valentine_TournamentId, ValentineTournamentController.Instance.ValentineTournamentTotalScore, ValentineTournamentController.Instance.UserName);
                }
                else
                {
                    ValentineTournamentController.Instance.ValentineTournamentTotalScore = playersData.Score;
                }
            }
        }
    }
    /// <summary>
    /// Overwrites Score and UserName on this player's slot row, identified by unique id and
    /// tournament id. It needs a connection and a unique id, and the result is not inspected.
    /// </summary>
    public void UpdateValentineTournamentScoreUpdate(string TournamentId, int Score, string UserName)
    {
        if (UserProfile.instance.isInternetAvailable() && !string.IsNullOrEmpty(UserProfile.uniqueId))
        {
            string TABLE_NAME = "bubble_seasontournament_slots";
            var request = new UpdateItemRequest
            {
                TableName = TABLE_NAME,
                Key = new Dictionary<string, AttributeValue> {
                { "Unique_Id", new AttributeValue { S = UserProfile.uniqueId } },
                { "Tournament_Id", new AttributeValue { S = TournamentId }}
            },
                UpdateExpression = "SET Score = :score,UserName = :userName",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                { ":score", new AttributeValue { N = Score.ToString() }},
                { ":userName", new AttributeValue { S = UserName }}
            },
            };
            _client.UpdateItemAsync(request, (result) =>
            {
            }, null);
        }
    }
    /// <summary>
    /// Overwrites only UserName on this player's slot row. It uses the same preconditions as the
    /// score update and also ignores the result.
    /// </summary>
    public void UpdateValentineTournamentUserNameUpdate(string TournamentId, string UserName)
    {
        if (UserProfile.instance.isInternetAvailable() && !string.IsNullOrEmpty(UserProfile.uniqueId))
        {
            string TABLE_NAME = "bubble_seasontournament_slots";
            var request = new UpdateItemRequest
            {
                TableName = TABLE_NAME,
                Key = new Dictionary<string, AttributeValue> {
                { "Unique_Id", new AttributeValue { S = UserProfile.uniqueId } },
                { "Tournament_Id", new AttributeValue { S = TournamentId }}
            },
                UpdateExpression = "SET UserName = :userName",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                { ":userName", new AttributeValue { S = UserName }}
            },
            };
            _client.UpdateItemAsync(request, (result) =>
            {
            }, null);
        }
    }
    /// <summary>
    /// Sets isClaim to 1 on this player's slot row. The callback receives Success only when the
    /// update succeeds. It gets no call on failure or when offline, so callers cannot wait for a
    /// failure signal.
    /// </summary>
    public void UpdateValentineTournamentUserClaimStatus(string tournamentId, Action<RequestStatus> callback)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            string TABLE_NAME = "bubble_seasontournament_slots";
            var request = new UpdateItemRequest
            {
                TableName = TABLE_NAME,
                Key = new Dictionary<string, AttributeValue> {
                { "Unique_Id", new AttributeValue { S = UserProfile.uniqueId } },
                { "Tournament_Id", new AttributeValue { S = tournamentId }}
            },
                UpdateExpression = "SET isClaim = :isClam",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                { ":isClam", new AttributeValue { N = "1" }},
            },
            };
            _client.UpdateItemAsync(request, (result) =>
            {
                if (result.Exception == null)
                {
                    if (callback != null)
                    {
                        callback(RequestStatus.Success);
                    }
                }
            }, null);
        }
    }
    /// <summary>
    /// Increments UserCount on the tournament item. DynamoDB's ADD adds atomically on the server
    /// and creates the attribute if it is missing, so concurrent joins are not lost to a
    /// read-modify-write.
    /// </summary>
    private void Add_UpdateValentinePlayerCount(string TournamentId)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            string TABLE_NAME = "bubble_seasontournaments";
            var request = new UpdateItemRequest
            {
                TableName = TABLE_NAME,
                Key = new Dictionary<string, AttributeValue> {
                { "Tournament_Id", new AttributeValue { S = TournamentId }}
            },
                UpdateExpression = "ADD UserCount:userCount",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                { ":userCount", new AttributeValue { N = "1" }},
            },
            };
            _client.UpdateItemAsync(request, (result) =>
            {
            }, null);
        }
    }
    /// <summary>
    /// Uses the same ADD with -1 to undo an increment after a failed slot insert.
    /// </summary>
    private void Sub_UpdateValentinePlayerCount(string TournamentId)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            string TABLE_NAME = "bubble_seasontournaments";
            var request = new UpdateItemRequest
            {
                TableName = TABLE_NAME,
                Key = new Dictionary<string, AttributeValue> {
                { "Tournament_Id", new AttributeValue { S = TournamentId }}
            },
                UpdateExpression = "ADD UserCount:userCount",
                ExpressionAttributeValues = new Dictionary<string, AttributeValue> {
                { ":userCount", new AttributeValue { N = "-1"}},
            },
            };
            _client.UpdateItemAsync(request, (result) =>
            {
            }, null);
        }
    }
    /// <summary>
    /// Fetches crown tournament details only when AWS sync is on, the device is online, and no
    /// cached end date lies in the future.
    /// </summary>
    public void GetCrownTournamentDetails()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            bool isFetchNeeded = true;
            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("CrownTournamentEndDate", string.Empty)))
            {
                // If TryParse fails, endDate is set to DateTime.MinValue, which is never after
                // server time. An unreadable cached date therefore still leads to a fetch.
                DateTime endDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                DateTime.TryParse(PlayerPrefs.GetString("CrownTournamentEndDate", string.Empty), out endDate);
                if (endDate > Singleton<IpAddressManager>.Instance.GetCurrentServerTime())
                {
                    isFetchNeeded = false;
                }
            }
            // isFetchNeeded is already true whenever the cached string is empty, so in practice
            // the result depends on that flag alone.
            if (string.IsNullOrEmpty(PlayerPrefs.GetString("CrownTournamentEndDate", string.Empty)) || isFetchNeeded)
            {
                GetCrownTournamentDetailsHelper(null);
            }
        }
    }
    #endregion
}
