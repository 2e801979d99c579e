/*
 * Keeps a player's daily special-offer record and a shared record for each offer in DynamoDB in
 * step with the game. LoadUserOfferData reads or creates the player's record, gets server time
 * through CheckOfferTime, then starts the countdown, resumes it or starts the offer, and reports
 * each step through OfferController events. After it saves a record it calls
 * CheckOfferConditionsTable, which creates the shared record or raises its affected-user count.
 * The Update methods add 1 to counters through update expressions, and all of them do nothing
 * while offline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;
using UnityEngine.Networking;
using Amazon.DynamoDBv2;
using Amazon.CognitoIdentity;
using Amazon;
using Amazon.Runtime;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Firebase.Analytics;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    #region Custom methods

    #region Offer related method
    /// <summary>
    /// countdownhours is added to server time to give the stored OfferStartDate, and offerhours is
    /// passed to SetOfferCountdown once that start is set or has passed. Example: a server time of
    /// 10:00 with countdownhours 2 stores a start of 12:00.
    /// </summary>
    private void LoadUserOfferData(float offerhours, float countdownhours)
    {
        // The sync switch and connectivity must both hold. Otherwise the method returns without
        // reading the record or raising any event.
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            // The range key is set once from server time and then reused, so every later update in
            // this class targets the same day's item. "NA" counts as unset, the same as empty.
            if (string.IsNullOrEmpty(DateForOfferTableRangeKey) || DateForOfferTableRangeKey == "NA")
            {
                DateForOfferTableRangeKey = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
            }
            // The load is keyed by the player's UniqueId and that day string. A null Result means
            // no item exists yet and leads to the creation branch below.
            Context.LoadAsync<IndividualUserOfferData>(UserProfile.uniqueId, DateForOfferTableRangeKey, (result) =>
            {
                if (result.Exception == null)
                {
                    IndividualUserOfferData _data = result.Result;
                    if (_data != null)
                    {
                        // An empty or "0" start date marks a record that exists but whose
                        // countdown was never started.
                        if (string.IsNullOrEmpty(_data.OfferStartDate) || _data.OfferStartDate == "0")
                        {
                            StartCoroutine(CheckOfferTime((servertime) =>
                            {
                                if (!string.IsNullOrEmpty(servertime))
                                {
                                    // The start is server time plus countdownhours. It is written
                                    // back to the record before the countdown is set, so a later
                                    // session reads it and resumes instead of starting again.
                                    DateTime tempdate = DateTime.Parse(servertime);
                                    tempdate = tempdate.AddHours(countdownhours);
                                    _data.OfferStartDate = tempdate.ToString();
                                    OfferController.Instance.OfferStartDate = _data.OfferStartDate;
                                    Context.SaveAsync<IndividualUserOfferData>(_data, (result1) =>
                                    {
                                        if (result1.Exception != null)
                                        {
                                            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                            {
                                                DebugLogs("LoadUserOfferData SaveAsync", result1.Exception.Message);
                                            }
                                        }
                                        else
                                        {
                                            // The countdown and the shared-record check run only
                                            // after the save succeeds. After a failed save
                                            // OfferController already holds the new start date,
                                            // but no countdown is started.
                                            SetOfferCountdown(tempdate.ToString(), servertime, offerhours, false, (obj) =>
                                            {
                                                if (obj == RequestStatus.Success)
                                                {
                                                    OfferController.Instance.CallOfferCountDownStartedEvent();
                                                }
                                            });
                                            // This call does not wait for SetOfferCountdown's
                                            // callback; the two requests go out independently.
                                            CheckOfferConditionsTable(OfferController.Instance.OfferDynamoDBName);
                                        }
                                    }, null);
                                }
                                else
                                {
                                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                    {
                                        DebugLogs("GetServerTime Error", null);
                                    }
                                }
                            }));
                        }
                        else
                        {
                            // The record already has a start date. It is handed to OfferController
                            // before server time arrives, and server time then decides which phase
                            // the player is in.
                            OfferController.Instance.OfferStartDate= _data.OfferStartDate;
                            StartCoroutine(CheckOfferTime((servertime) =>
                            {
                                if (!string.IsNullOrEmpty(servertime))
                                {
                                    // Both values are read back with DateTime.Parse, so the stored
                                    // start date must be text that Parse accepts: the creation
                                    // path writes yyyy-MM-dd HH:mm:ss, and the other path writes
                                    // DateTime.ToString().
                                    DateTime StartDateResult = DateTime.Parse(_data.OfferStartDate);
                                    DateTime ServerTimeResult = DateTime.Parse(servertime);
                                    // Positive seconds mean the start is still ahead. Example: a
                                    // start of 12:00 and a server time of 11:30 give 1800, so the
                                    // countdown resumes; a server time of 12:15 gives -900, so the
                                    // countdown is over.
                                    TimeSpan temp = (StartDateResult - ServerTimeResult);
                                    double tempdiff = temp.TotalSeconds;
                                    if (tempdiff > 0)
                                    {
                                        // Resuming passes countdownhours and false, the same flag
                                        // used when a countdown is first started.
                                        SetOfferCountdown(_data.OfferStartDate, servertime, countdownhours, false, (obj) =>
                                        {
                                            if (obj == RequestStatus.Success)
                                            {
                                                OfferController.Instance.CallOfferCountDownStartedEvent();
                                            }
                                        });
                                    }
                                    else
                                    {
                                        // Once the start time has passed, the countdown is marked
                                        // complete and its event fires before the purchase limit
                                        // is checked. Listeners therefore get the completed event
                                        // even when no offer follows.
                                        OfferController.Instance.OfferCountdownCompleted = true;
                                        OfferController.Instance.CallOfferCountDownCompletedEvent();
                                        OfferController.Instance.CurrentPurchaseCount = _data.TotalSalePurchases;
                                        // The offer runs only while today's TotalSalePurchases is
                                        // below MaxOfferPurchaseCount. For example, with a maximum
                                        // of 3, a count of 2 starts the offer and a count of 3
                                        // calls ResetOfferData instead.
                                        if (OfferController.Instance.CurrentPurchaseCount < OfferController.Instance.MaxOfferPurchaseCount)
                                        {
                                            // The true flag with offerhours is used for the offer
                                            // phase itself. On success the record gets
                                            // OfferStarted = 1 and is saved again, and the result
                                            // of that save is ignored.
                                            SetOfferCountdown(_data.OfferStartDate, servertime, offerhours, true, (obj) =>
                                            {
                                                if (obj == RequestStatus.Success)
                                                {
                                                    OfferController.Instance.CallOfferStartedEvent();
                                                    _data.OfferStarted = 1;
                                                    Context.SaveAsync(_data, (result2) => { });
                                                }
                                                
                                            });
                                        }
                                        else
                                        {
                                            ResetOfferData();
                                        }
                                    }
                                }
                            }));
                        }
                    }
                    else
                    {
                        // No record exists for this day, so a new one is built and saved once
                        // server time is known. An empty server time means nothing is created and
                        // nothing is logged.
                        StartCoroutine(CheckOfferTime((servertime) =>
                        {
                            if (!string.IsNullOrEmpty(servertime))
                            {
                                DateTime tempdate = DateTime.Parse(servertime);
                                tempdate = tempdate.AddHours(countdownhours);

                                // Every counter is written as 0 because later updates use SET x =
                                // x + :val, and DynamoDB rejects that when the attribute is
                                // absent. OfferDate comes from the server time, and OfferStartDate
                                // uses the fixed yyyy-MM-dd HH:mm:ss pattern.
                                IndividualUserOfferData newData = new IndividualUserOfferData
                                {
                                    UniqueId = UserProfile.uniqueId,
                                    OfferDate = System.DateTime.Parse(servertime).ToString("yyyy-MM-dd"),
                                    OfferStartDate = tempdate.ToString("yyyy-MM-dd HH':'mm':'ss"),
                                    BundlesPurchasedFromCoinShop = 0,
                                    BundlesPurchasedFromLFBanner = 0,
                                    BundlesPurchasedFromPopup = 0,
                                    BundlesPurchasedFromShop = 0,
                                    CoinPurchasedFromCoinShop = 0,
                                    CoinPurchasedFromLFBanner = 0,
                                    CoinPurchasedFromPopup = 0,
                                    CoinPurchasedFromShop = 0,
                                    OfferId = UserOfferId,
                                    PopupClicked = 0,
                                    PopupViewed = 0,
                                    TotalSalePurchases = 0,
                                    CountDownButtonClick = 0,
                                    OfferStarted = 0,
                                    ShopVisit = 0,                                    
                                    UpdatedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                                    UpdatedDateTime= IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss")

                                };
                                Context.SaveAsync<IndividualUserOfferData>(newData, (result2) =>
                                {                                  
                                     if (result2.Exception != null)
                                    {
                                        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                        {
                                            DebugLogs("InsertOfferConditionData SaveAsync", result2.Exception.Message);
                                        }
                                    }
                                    else
                                    {
                                        // OfferController gets the new start date only after a
                                        // successful save. Then come, in call order, the countdown
                                        // start, the profile update and the shared-record check.
                                        OfferController.Instance.OfferStartDate = newData.OfferStartDate;
                                        SetOfferCountdown(tempdate.ToString(), servertime, offerhours, false, (obj) =>
                                        {
                                            if (obj == RequestStatus.Success)
                                            {
                                                OfferController.Instance.CallOfferCountDownStartedEvent();
                                            }
                                        });
                                        // The profile update is called only on this creation path,
                                        // not when an existing record is read.
                                        UpdateUserProfileData(false, null, false);
                                        CheckOfferConditionsTable(OfferController.Instance.OfferDynamoDBName);
                                    }
                                }, null);
                            }
                        }));
                    }
                }
                else
                {
                    // A failed load is logged only for non-live user types. No offer state or
                    // event is set in that case.
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("LoadUserOfferData LoadAsync", result.Exception.Message);
                    }
                }
            }, null);
        }
    }

    /// <summary>
    /// Adds 1 to the player's counters for one offer interaction, choosing attribute names from the
    /// screen and the purchase type. Example: a Gems purchase from the popup with isPopupClicked
    /// true builds "SET #a = #a + :val, #b = #b + :val, #c = #c + :val, #z = #z + :val, #aa =
    /// :val1, #bb = :val2".
    /// </summary>
    public void UpdateIndividualOfferTable(DataBaseManager.PurchaseType type, DataBaseManager.OfferPurchasedFrom screen, bool isPopupClicked = false)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            // _status stays true only for screen and type pairs that have an expression. The
            // shared tail below appends to that expression and adds to its names dictionary, so it
            // must not run without one.
            bool _status = true;
            // The key is the same UniqueId and DateForOfferTableRangeKey pair that
            // LoadUserOfferData reads and writes. That range key has to be set before this call.
            UpdateItemRequest _itemRequest = new UpdateItemRequest
            {
                TableName = IndividualOfferTableName,
                Key = new Dictionary<string, AttributeValue>
             {
                 {"UniqueId", new AttributeValue{S = UserProfile.uniqueId}},
                 {"OfferDate", new AttributeValue{S = DateForOfferTableRangeKey}},
             }
            };

            // Every popup report counts a view. A purchase also adds its kind and
            // TotalSalePurchases.
            if (screen == OfferPurchasedFrom.OfferPopup)
            {
                if (type == PurchaseType.Gems)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","PopupViewed" },
                        {"#b","CoinsPurchasedFromPopup" },
                        {"#c","TotalSalePurchases" },
                    };
                }
                else if (type == PurchaseType.Bundle)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","PopupViewed" },
                        {"#b","BundlesPurchasedFromPopup" },
                        {"#c","TotalSalePurchases" },
                    };
                }
                else
                {
                    // Any type other than Gems or Bundle counts only the view.
                    _itemRequest.UpdateExpression = "SET #a = #a + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","PopupViewed" },
                    };
                }
                // The click is appended as another SET clause. "#z" does not clash with the names
                // set above, so the Add call does not throw.
                if (isPopupClicked)
                {
                    _itemRequest.UpdateExpression += ", #z = #z + :val";
                    _itemRequest.ExpressionAttributeNames.Add("#z", "PopupClicked");
                }
            }
            else if (screen == OfferPurchasedFrom.ShopScreen)
            {
                // Shop reports always count a ShopVisit; a purchase also adds its kind and
                // TotalSalePurchases.
                if (type == PurchaseType.Gems)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","CoinsPurchasedFromShop" },
                        {"#b","TotalSalePurchases" },
                        {"#c","ShopVisit" },
                    };
                }
                else if (type == PurchaseType.Bundle)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","BundlesPurchasedFromShop" },
                        {"#b","TotalSalePurchases" },
                         {"#c","ShopVisit" },
                    };
                }
                else
                {
                    _itemRequest.UpdateExpression = "SET #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#c","ShopVisit" },
                    };
                }
            }
            else if (screen == OfferPurchasedFrom.LevelFailBanner)
            {
                // The level-fail banner has no view counter, so only a purchase produces an
                // update.
                if (type == PurchaseType.Gems)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","CoinsPurchasedFromLFBanner" },
                        {"#b","TotalSalePurchases" },
                    };
                }
                else if (type == PurchaseType.Bundle)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","BundlesPurchasedFromLFBanner" },
                        {"#b","TotalSalePurchases" },
                    };
                }
                else
                {
                    // No counter applies here, so no request is sent.
                    _status = false;
                }
            }
            else
            {
                // Screens other than these three send nothing.
                _status = false;
            }
            if (_status)
            {
                // The tail assigns UpdatedDate and UpdatedDateTime from server time. These are
                // plain assignments, not additions.
                _itemRequest.UpdateExpression += ", #aa = :val1, #bb = :val2";
                _itemRequest.ExpressionAttributeNames.Add("#aa", "UpdatedDate");
                _itemRequest.ExpressionAttributeNames.Add("#bb", "UpdatedDateTime");
                // ":val" is the string "1" typed as a number, so each "+ :val" adds one. DynamoDB
                // rejects values the expression does not use, and every branch that reaches here
                // uses all three.
                _itemRequest.ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                {
                    {":val",new AttributeValue{N="1" } },
                    {":val1",new AttributeValue{S=IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd") } },
                    { ":val2",new AttributeValue{ S=IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss") } }
                };

                // The request is sent without waiting. A failure is only logged outside live
                // builds and is not retried.
                _client.UpdateItemAsync(_itemRequest, (result) =>
                {
                    if (result.Exception != null)
                    {
                        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        {
                            DebugLogs("UpdateIndividualOfferTable", result.Exception.Message);
                        }
                    }
                }, null);
            }
        }
    }

    /// <summary>
    /// Counts one press of the countdown button on today's player record.
    /// UpdateAllOfferCountdownClick is called only after this update succeeds, so the shared count
    /// is not raised when the player update fails.
    /// </summary>
    public void UpdateIndividualOfferCountdownClick()
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            UpdateItemRequest _itemRequest = new UpdateItemRequest
            {
                TableName = IndividualOfferTableName,
                Key = new Dictionary<string, AttributeValue>
             {
                 {"UniqueId", new AttributeValue{S = UserProfile.uniqueId}},
                 {"OfferDate", new AttributeValue{S = DateForOfferTableRangeKey}},
             },
                UpdateExpression = "SET #a = #a + :val",
                ExpressionAttributeNames = new Dictionary<string, string>()
                {
                    {"#a","CountDownButtonClick" }
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                {
                    { ":val",new AttributeValue{N="1" } }
                }
            };
            _client.UpdateItemAsync(_itemRequest, (result) =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateIndividualOfferCountdownClick", result.Exception.Message);
                    }
                }
                else
                {
                    UpdateAllOfferCountdownClick();
                }
            }, null);
        }
    }
    /// <summary>
    /// Posts the same countdown-click report as a form to a PHP endpoint under FBDatabaseURL. The
    /// coroutine yields until the response arrives and only logs an error.
    /// </summary>
    private IEnumerator FBUpdateIndividualOfferCountdownClick()
    {
        string url = FBDatabaseURL + "UpdateIndividualOfferCountdownClick.php";
        WWWForm form = new WWWForm();
        form.AddField("uniqueid", UserProfile.uniqueId);
        form.AddField("offerdate", DateForOfferTableRangeKey);
        WWW www = new WWW(url, form);
        yield return www;
        // A null error means the request completed. The response body is not read.
        if (www.error == null)
        {
        }
        else
        {
            DebugLogs("FBUpdateIndividualOfferCountdownClick: " + www.error, null);
        }
    }
    #endregion

    #region Special offer condition related method
    /// <summary>
    /// Makes sure the shared record named by condition exists: a missing item is created with zero
    /// counters, and an existing one has TotalAffectedUsers raised by one. LoadUserOfferData passes
    /// OfferController.OfferDynamoDBName after saving a player record.
    /// </summary>
    public void CheckOfferConditionsTable(string condition)
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            // The condition text is the OfferTitle hash key, the same key UpdateAllUsersOfferTable
            // increments under.
            Context.LoadAsync<OfferDataForAllUsers>(condition.ToString(), (result) =>
            {
                if (result.Exception == null)
                {
                    OfferDataForAllUsers _data = result.Result;
                    if (_data == null)
                    {
                        InsertOfferConditionData(condition.ToString());
                    }
                    else
                    {
                        UpdateOfferAffectedUsers(condition.ToString());
                    }
                }
                else
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("CheckOfferConditionsTable LoadAsync", result.Exception.Message);
                    }
                }
            }, null);
        }
    }

    /// <summary>
    /// Builds the shared record with every counter at 0, including one per platform name: Amazon,
    /// Google, Ios, Samsung and Facebook. The additions in UpdateAllUsersOfferTable then have a
    /// number to add to.
    /// </summary>
    private void InsertOfferConditionData(string condition)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            OfferDataForAllUsers newData = new OfferDataForAllUsers
            {
                OfferTitle = condition.ToString(),
                TotalAffectedUsers = 0,
                TotalPurchaseFromCoinShop = 0,
                CoinPurchasedFromCoinShop = 0,
                BundlesPurchasedFromCoinShop = 0,
                TotalPurchaseFromShop = 0,
                CoinPurchasedFromShop = 0,
                BundlesPurchasedFromShop = 0,
                TotalPurchaseFromLFBanner = 0,
                CoinPurchasedFromLFBanner = 0,
                BundlesPurchasedFromLFBanner = 0,
                PopupViewed = 0,
                PopupClicked = 0,
                TotalPurchaseFromPopup=0,
                CoinPurchasedFromPopup=0,
                BundlesPurchasedFromPopup=0,
                Amazon=0,
                Google=0,
                Ios=0,
                Samsung=0,
                Facebook=0,
                CountDownButtonClick=0,
                ShopVisit=0
            };
            // The save writes the whole item. TotalAffectedUsers starts at 0 here and is raised
            // only by UpdateOfferAffectedUsers.
            Context.SaveAsync<OfferDataForAllUsers>(newData, (result) =>
            {

                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("InsertOfferConditionData SaveAsync", result.Exception.Message);
                    }
                }
                else
                {
                    // The PlayerPrefs key is the offer name itself, set to 1 only when the save
                    // succeeds.
                    PlayerPrefs.SetInt(condition, 1);
                }
            }, null);
        }
    }

    /// <summary>
    /// Raises TotalAffectedUsers on the shared record by one in a single UpdateItem, so players
    /// updating at the same time add to the stored value rather than overwrite it. Only
    /// connectivity is checked before sending.
    /// </summary>
    private void UpdateOfferAffectedUsers(string condition)
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            UpdateItemRequest _itemRequest = new UpdateItemRequest
            {
                TableName = AllUsersOfferTableName,
                Key = new Dictionary<string, AttributeValue>
             {
                 {"OfferTitle", new AttributeValue{S = condition}},
             },
                UpdateExpression = "SET #a = #a + :val",
                ExpressionAttributeNames = new Dictionary<string, string>()
                {
                    {"#a","TotalAffectedUsers" }
                },
                ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                {
                    { ":val",new AttributeValue{N="1" } }
                }
            };
            _client.UpdateItemAsync(_itemRequest, (result) =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateOfferAffectedUsers", result.Exception.Message);
                    }
                }
                else
                {                    
                    // This sets the same PlayerPrefs mark as the insert path, so either outcome of
                    // CheckOfferConditionsTable ends with it set.
                    PlayerPrefs.SetInt(condition, 1);
                }
            }, null);
        }
    }

    /// <summary>
    /// The shared-record counterpart of UpdateIndividualOfferTable, keyed by OfferTitle. Besides
    /// the purchase kind, it raises a per-screen TotalPurchaseFrom total and the counter named by
    /// the player's platform string. It writes no update timestamps.
    /// </summary>
    public void UpdateAllUsersOfferTable(string offertitle, DataBaseManager.PurchaseType type, DataBaseManager.OfferPurchasedFrom screen, bool isPopupClicked = false)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            bool _status = true;
            UpdateItemRequest _itemRequest = new UpdateItemRequest
            {
                TableName = AllUsersOfferTableName,
                Key = new Dictionary<string, AttributeValue>
             {
                 {"OfferTitle", new AttributeValue{S =offertitle}},
             }
            };

            if (screen == OfferPurchasedFrom.OfferPopup)
            {
                if (type == PurchaseType.Gems)
                {
                    // "#c" maps to UserProfile.instance.PlatForm, used as an attribute name. A
                    // platform string of "Google" raises the Google counter that
                    // InsertOfferConditionData created. The string must match one of those
                    // zero-initialised names for the addition to succeed.
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val, #d = #d + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","PopupViewed" },
                        {"#b","CoinsPurchasedFromPopup" },
                        {"#c",UserProfile.instance.PlatForm },
                        {"#d","TotalPurchaseFromPopup" }
                    };
                }
                else if (type == PurchaseType.Bundle)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val, #d = #d + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","PopupViewed" },
                        {"#b","BundlesPurchasedFromPopup" },
                        {"#c",UserProfile.instance.PlatForm },
                        {"#d","TotalPurchaseFromPopup" }
                    };
                }
                else
                {
                    // A view without a purchase counts only PopupViewed; the platform counter
                    // moves only on purchases.
                    _itemRequest.UpdateExpression = "SET #a = #a + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","PopupViewed" },
                    };
                }
                // This is the same optional click clause as in the per-player table.
                if (isPopupClicked)
                {
                    _itemRequest.UpdateExpression += ", #z = #z + :val";
                    _itemRequest.ExpressionAttributeNames.Add("#z", "PopupClicked");
                }
            }
            else if (screen == OfferPurchasedFrom.ShopScreen)
            {
                if (type == PurchaseType.Gems)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val, #d = #d + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","CoinsPurchasedFromShop" },
                        {"#b",UserProfile.instance.PlatForm },
                        {"#c","TotalPurchaseFromShop" },
                        {"#d","ShopVisit" }
                    };
                }
                else if (type == PurchaseType.Bundle)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val, #d = #d + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","BundlesPurchasedFromShop" },
                        {"#b",UserProfile.instance.PlatForm },
                        {"#c","TotalPurchaseFromShop" },
                        {"#d","ShopVisit" }
                    };
                }
                else
                {
                    // A shop report without a purchase counts only the visit.
                    _itemRequest.UpdateExpression = "SET #a = #a + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","ShopVisit" },
                    };
                }
            }
            else if (screen == OfferPurchasedFrom.LevelFailBanner)
            {
                if (type == PurchaseType.Gems)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","CoinsPurchasedFromLFBanner" },
                        {"#b",UserProfile.instance.PlatForm },
                        {"#c","TotalPurchaseFromLFBanner" }
                    };
                }
                else if (type == PurchaseType.Bundle)
                {
                    _itemRequest.UpdateExpression = "SET #a = #a + :val, #b = #b + :val, #c = #c + :val";
                    _itemRequest.ExpressionAttributeNames = new Dictionary<string, string>()
                    {
                        {"#a","BundlesPurchasedFromLFBanner" },
                        {"#b",UserProfile.instance.PlatForm },
                        {"#c","TotalPurchaseFromLFBanner" }
                    };
                }
                else
                {
                    // A banner report without a purchase has no counter, so nothing is sent.
                    _status = false;
                }
            }
            else
            {
                _status = false;
            }
            if (_status)
            {
                // Only ":val" is bound because this expression has no timestamp clauses. Any
                // clause added later needs its value bound here too.
                _itemRequest.ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                {
                    { ":val",new AttributeValue{N="1" } }
                };
                // The request is sent without waiting. Success does nothing further, and failures
                // are logged only outside live builds.
                _client.UpdateItemAsync(_itemRequest, (result) =>
                {
                    if (result.Exception != null)
                    {
                        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        {
                            DebugLogs("UpdateAllUsersOfferTable", result.Exception.Message);
                        }
                    }
                    else
                    {
                        
                    }
                }, null);
            }
        }
    }
    /// <summary>
    /// Posts platform, title, and the enum names of type and screen as strings, plus isPopupClicked
    /// as 1 or 0, to the all-users PHP endpoint. The coroutine yields until the response arrives
    /// and only logs an error.
    /// </summary>
    private IEnumerator FBUpdateAllUsersOfferTable(string offertitle, DataBaseManager.PurchaseType type, DataBaseManager.OfferPurchasedFrom screen, bool isPopupClicked)
    {
        string url = FBDatabaseURL + "offerdataforallusers.php";
        WWWForm form = new WWWForm();
        form.AddField("platform", UserProfile.instance.PlatForm);
        form.AddField("offertitle", offertitle);
        form.AddField("type", type.ToString());
        form.AddField("screen", screen.ToString());
        form.AddField("isPopupClicked", (isPopupClicked) ? 1 : 0);
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null)
        {
        }
        else
        {
            DebugLogs("FBUpdateAllUsersOfferTable: " + www.error, null);
        }
    }
    #endregion
    #endregion
}
