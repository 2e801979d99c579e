/*
 * Syncs the player's profile and friends' level scores with DynamoDB, and finds an earlier profile
 * for a reinstalled game by its advertising id. UpdateUserProfileData loads the stored record by
 * UserProfile.uniqueId. If none exists it inserts one; otherwise it overwrites the record with
 * local values and saves it. The friend-score and ad-id lookups run paged queries that call
 * themselves again with LastEvaluatedKey until the last page. Shared fields such as
 * fetchedFriendsScoreCounter and ProfileDatalist gather results across those async callbacks. Each
 * public entry point waits until IpAddressManager resolves the user type, then runs itself again.
 */
#pragma warning disable 0618
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.DynamoDBv2.DataModel;
using Firebase.RemoteConfig;
using Firebase.Analytics;
using Amazon.Runtime;
using UnityEngine.Networking;

using System.Xml;

///<summary> This class is used for syncing data on cloud using amazon database (aws).
///This class only regulate the functionality of Dynamodb according to data</summary>

public partial class DataBaseManager : Singleton<DataBaseManager> {
	
	#region USER DETAIL MANAGEMENT
	
	///<summary>Insert current logged in user information in DataBase server.
	/// 	<para>Set shouldUpdateRequest as true if request made with executor.</para> 
	/// 	<para>callback is used for returning operation successful or not</para> 
	///<para>updateLastUnlockedLevelForcefully : used to update with next lastunlockedlevel forcefully if level is complited</para> 
	///</summary>
	public void                     UpdateUserProfileData(bool shouldUpdateRequest = false, Action<RequestStatus> callback = null, bool updateLastUnlockedLevelForcefully = false) {
		// Both the sync flag and a connection are required. When either is missing nothing is sent
		// and the callback is never invoked.
		if (Constants.AWSSync && UserProfile.instance.isInternetAvailable()) {
			if (( Singleton<FacebookManager>.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())) {
				// While the user type is still None, the CheckForLocalUser coroutine resolves it
				// and this method re-runs with the same arguments. If the type stays None, the
				// request is dropped and the callback is never called.
				if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.None) {
					StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((IpAddressManager.GameUser type) => {
                        if (type != IpAddressManager.GameUser.None) {
                            UpdateUserProfileData(shouldUpdateRequest, callback, updateLastUnlockedLevelForcefully);
                        }
                    }));
				}
				else {
					// Placeholder only; it is replaced by the load result inside the callback.
					UsersProfileData usersProfileDataRetrieved = new UsersProfileData();
					// Loads the record by its hash key. The callback runs later, so every local
					// value below is read when the response arrives, not when this method was
					// called.
					Context.LoadAsync<UsersProfileData>(UserProfile.uniqueId, (AmazonDynamoDBResult<UsersProfileData> result) => {
						if (result.Exception == null) {
							usersProfileDataRetrieved = result.Result;
							if (usersProfileDataRetrieved == null) {
								// No stored record yet, so the insert path takes over with the
								// same flag and callback. updateLastUnlockedLevelForcefully is not
								// passed on.
								InsertUserProfileData(shouldUpdateRequest, callback);
							}
							else {
								
								// The first '_'-separated part is parsed as a level number, and an
								// unparsable part counts as 0. For example, with "12_x" and
								// LastUnlokedLevel 10, 12 > 10, so the string is kept in prefs. At
								// level 12 or above, the pref is cleared instead.
								if (!string.IsNullOrEmpty(usersProfileDataRetrieved.NextLevelWithDifficulty) && usersProfileDataRetrieved.NextLevelWithDifficulty != "NA") {
									string[] difficultyNextLevel = usersProfileDataRetrieved.NextLevelWithDifficulty.Split('_');
									if (difficultyNextLevel[0].TryParseInt(0) > UserProfile.LastUnlokedLevel) {
										PlayerPrefs.SetString("NextLevelDifficulty", usersProfileDataRetrieved.NextLevelWithDifficulty);
									} else {
										PlayerPrefs.SetString("NextLevelDifficulty", string.Empty);
									}
								}
								
								// #3179 :: Download Level Xml's
								if (!string.IsNullOrEmpty(usersProfileDataRetrieved.XmlName) && usersProfileDataRetrieved.XmlName != "NA") {
									// XmlName is a comma-separated list. Each entry is downloaded
									// from the test folder unless the user type is Live, in which
									// case the live folder is used.
									payingusersLevelXmls = usersProfileDataRetrieved.XmlName.Trim().Split(',');
									if (payingusersLevelXmls != null && payingusersLevelXmls.Length > 0) {
										foreach (var fileLocation in payingusersLevelXmls) {
											if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
												DownloadPayingUserLevelXML(fileLocation, "bubble-shooter-test/special-levels");
											} else {
												DownloadPayingUserLevelXML(fileLocation, "bubble-shooter/special-levels");
											}
										}
									}
								}
								
								// Zeroes the pending CoinsToAdd while isExtraCoinsAdded is set.
								// The flag is cleared only after a successful save, so after a
								// failed save the next update zeroes it again.
								if (isExtraCoinsAdded) {
									usersProfileDataRetrieved.CoinsToAdd = 0;
								}
								
								
								// InstalledVersion is filled only once, when the server has none.
								// Version below is overwritten on every update.
								if (string.IsNullOrEmpty(usersProfileDataRetrieved.InstalledVersion)) {
									usersProfileDataRetrieved.InstalledVersion = UserProfile.instance.AppVersion;
								}
								
								// Forced mode stores one level ahead of the local value, so a
								// local 14 is saved as 15.
								if (updateLastUnlockedLevelForcefully) { // #954: Update LastPlayedLevel forcefully
									usersProfileDataRetrieved.LastUnlockedLevel = UserProfile.LastUnlokedLevel + 1;
								} else {
									usersProfileDataRetrieved.LastUnlockedLevel = UserProfile.LastUnlokedLevel;
								}
								
								// Local coin totals overwrite whatever the server held; no server
								// value is merged in.
								usersProfileDataRetrieved.Coin                  = UserProfile.CoinBalance;
								usersProfileDataRetrieved.FreeCoin              = UserProfile.GetFreeCoin();
								usersProfileDataRetrieved.PurchasedCoin         = UserProfile.GetPurchasedCoin();
								usersProfileDataRetrieved.SpentCoin             = UserProfile.GetSpentCoin();
								
								usersProfileDataRetrieved.SellType = "0";
								
								usersProfileDataRetrieved.FB_Id         = Singleton<FacebookManager>.Instance.MeId;
								usersProfileDataRetrieved.FirstPlayingDay = UserProfile.firstPlayingDay.ToString("yyyy-MM-dd HH':'mm':'ss");
								usersProfileDataRetrieved.ShopOpenCount = UserProfile.GetShopOpenCount();
								// Needs a LevelDetails entry whose LevelNo equals CurrentLevel,
								// because the result of Find is dereferenced directly.
								usersProfileDataRetrieved.LastLevelRetry        = UserProfile.LevelDetails.Find(f => f.LevelNo == UserProfile.CurrentLevel).TotalLevelRetry;
								
								// Keeps a server-side name unless it is empty or still the default
								// guest label.
								if (string.IsNullOrEmpty(usersProfileDataRetrieved.UserName) || usersProfileDataRetrieved.UserName == "Guest User") {
									usersProfileDataRetrieved.UserName = UserProfile.instance.GetUserName();
								}
								// An empty advertising id is stored as "NA", the same marker used
								// for FBEmailId and OneSignalUserId.
								usersProfileDataRetrieved.AdvertisingId = string.IsNullOrEmpty(Singleton<AdvertIdController>.Instance.AdvertisingId) ? "NA" : Singleton<AdvertIdController>.Instance.AdvertisingId;
								
								usersProfileDataRetrieved.TotalInAppCount       = UserProfile.GetTotalInAppCount();
								usersProfileDataRetrieved.Version             = UserProfile.instance.AppVersion;
								usersProfileDataRetrieved.PlatForm            = UserProfile.instance.PlatForm;
								
								// #3179 :: Email Id //
								usersProfileDataRetrieved.EmailId             = PlayerPrefs.GetString("UserEmailId", UserProfile.UserEmailId);
								
								usersProfileDataRetrieved.TotalPlayingDays    = UserProfile.instance.GetPlayingDay();
								// Reads the value attribute of an element in the user XML
								// document. An unparsable value becomes 0.
								usersProfileDataRetrieved.ActivePlayingDays = UserProfile.instance.xdoc_userData.Root.Element("ActivePlayingDay").Attribute("value").Value.TryParseInt(0);
								usersProfileDataRetrieved.MaxSessionPerDay    = UserProfile.instance.GetMaxSessionPerDay();
								
								// Powers 1–3 send only a usage count. Powers 4–10 send
								// "<owned>_<used>", so owning 3 and having used 5 gives "3_5".
								usersProfileDataRetrieved.OnfireFireBall    = PlayerPrefs.GetInt("TotalPower1Used", 0).ToString();
								usersProfileDataRetrieved.OnfireBomb        = PlayerPrefs.GetInt("TotalPower2Used", 0).ToString();
								usersProfileDataRetrieved.OnfireStripe      = PlayerPrefs.GetInt("TotalPower3Used", 0).ToString();
								usersProfileDataRetrieved.RainbowPower      = UserProfile.instance.GetPowerCount(4).ToString() + "_" + PlayerPrefs.GetInt("TotalPower4Used", 0);
								usersProfileDataRetrieved.SwapPower         = UserProfile.instance.GetPowerCount(5).ToString() + "_" + PlayerPrefs.GetInt("TotalPower5Used", 0);
								usersProfileDataRetrieved.RainbowBubbleFusion = UserProfile.instance.GetPowerCount(6).ToString() + "_" + PlayerPrefs.GetInt("TotalPower6Used", 0);
								usersProfileDataRetrieved.BigBombPower              = UserProfile.instance.GetPowerCount(7).ToString() + "_" + PlayerPrefs.GetInt("TotalPower7Used", 0);
								usersProfileDataRetrieved.OnfirePowerPumper     = UserProfile.instance.GetPowerCount(8).ToString() + "_" + PlayerPrefs.GetInt("TotalPower8Used", 0);
								usersProfileDataRetrieved.SurpriseBubbleBlower  = UserProfile.instance.GetPowerCount(9).ToString() + "_" + PlayerPrefs.GetInt("TotalPower9Used", 0);
								usersProfileDataRetrieved.BossRollingPin        = UserProfile.instance.GetPowerCount(10).ToString() + "_" + PlayerPrefs.GetInt("TotalPower10Used", 0);
								
								// Rescue and ad totals are sums over every level record in
								// LevelDetails.
								usersProfileDataRetrieved.TotalMultiRescueCount     = UserProfile.LevelDetails.Sum(f => f.TotalMultiRescueCount);
								usersProfileDataRetrieved.TotalRescueCount      = UserProfile.LevelDetails.Sum(f => f.TotalRescueCount);
								
								// Both timestamps use server time in a 24-hour, sortable
								// "yyyy-MM-dd HH:mm:ss" form, the same format as FirstPlayingDay.
								usersProfileDataRetrieved.LastPlayedDate        = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
								usersProfileDataRetrieved.DeviceInfo            = UserProfile.instance.DeviceInfo;
								usersProfileDataRetrieved.LanguageCode          = Singleton<LocaleManager>.Instance.GetCurrentLocale().languageLocale ;
								usersProfileDataRetrieved.InstalledGames        = UserProfile.instance.OtherInstalledGames ;
								// Stored as a number: 1 when ads are served, 0 otherwise.
								usersProfileDataRetrieved.ShowAds               = Singleton<AdMobController>.Instance.CheckIfAdsToBeServed() ? 1 : 0;
								
								usersProfileDataRetrieved.FBGender              = Singleton<FacebookManager>.Instance.MeGender;
								usersProfileDataRetrieved.FBAge_Range           = Singleton<FacebookManager>.Instance.MeAge_Range;
								usersProfileDataRetrieved.CountryCode           = Singleton<InAppDataManager>.Instance.CurrancyCode;
								usersProfileDataRetrieved.FBEmailId             = string.IsNullOrEmpty(Singleton<FacebookManager>.Instance.FBEmailId)       ? "NA" : Singleton<FacebookManager>.Instance.FBEmailId;
								usersProfileDataRetrieved.IpAddress             = Singleton<IpAddressManager>.Instance.IpAddress;
								
								usersProfileDataRetrieved.DeviceRam             = SystemInfo.systemMemorySize;
								usersProfileDataRetrieved.DeviceModel           = SystemInfo.deviceModel;
								usersProfileDataRetrieved.DeviceOS              = SystemInfo.operatingSystem;
								
								usersProfileDataRetrieved.GameLoadingTime       = UserProfile.instance.GameLoadingTime;
								
								usersProfileDataRetrieved.UpdatedDateTime       = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
								usersProfileDataRetrieved.TotalAdsShown         = UserProfile.LevelDetails.Sum(f => f.TotalAdSeen);
								usersProfileDataRetrieved.AvatarId              = UserProfile.avatarId;
								usersProfileDataRetrieved.TotalSpentAmount      = UserProfile.instance.xdoc_userData.Root.Element("TotalSpentAmount").Attribute("value").Value.TryParseInt(0);
								usersProfileDataRetrieved.OneSignalUserId       = "NA";
                                usersProfileDataRetrieved.UserType = UserProfile.instance.currentUserType.ToString();
								
								// With no active offer, no offer fetch running, and a stored id
								// below 100, a positive local UserOfferId is saved plus 100 (7
								// becomes 107), while 0 stays 0. In every other case the local id
								// is saved unchanged.
								if (!Singleton<OfferController>.Instance.isOfferAvailable && !isFetchingOfferData && usersProfileDataRetrieved.UserOfferId < 100) {
									int incrementValue = 0;
									if (UserOfferId > 0) {
										incrementValue = 100;
									}
									usersProfileDataRetrieved.UserOfferId = UserOfferId + incrementValue;
								}
								else {
									usersProfileDataRetrieved.UserOfferId = UserOfferId;
								}
								
								usersProfileDataRetrieved.UserOfferStartDate = DateForOfferTableRangeKey;

								// Writes the whole modified object back. On both outcomes,
								// executor-driven requests decrement the request counter and turn
								// off common sync before the callback gets Success or Exception.
								Context.SaveAsync<UsersProfileData>(usersProfileDataRetrieved, (AmazonDynamoDBResult res) => {
									if (res.Exception != null) {
										if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
											DebugLogs("UpdateUserProfileData SaveAsync", res.Exception.Message);
										}
										if (shouldUpdateRequest) {
											DecreaseRequestCounter();
											DisableCommonSync(false);
										}
										if (callback != null) {
											callback(RequestStatus.Exception);
										}
									}
									else {
										isExtraCoinsAdded = false;
										
										if (shouldUpdateRequest) {
											DecreaseRequestCounter();

											DisableCommonSync(false);
										}
										if (callback != null) {
											callback(RequestStatus.Success);
										}
									}
								});
							}
						} else {
							// A failed load follows the same cleanup as a failed save, so the
							// executor is not left waiting.
							if (shouldUpdateRequest) {
								DecreaseRequestCounter();
								DisableCommonSync(false);
							}
							if (callback != null) {
								callback(RequestStatus.Exception);
							}
							if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
								DebugLogs("UpdateUserProfileData LoadAsync", result.Exception.Message);
							}
						}
					});
				}
			}
			else if (callback != null) {
				callback(RequestStatus.Exception);
			};
		}
	}
	
	/// <summary>
	/// After UserProfile.DefaultThresoldTime seconds it turns common sync off, whether or not a
	/// response has arrived.
	/// </summary>
	IEnumerator ThresholdTimerForServerResponse() {
		yield return new WaitForSeconds(UserProfile.DefaultThresoldTime);
		DisableCommonSync(false);
	}
	
	#endregion
	
	#region FRIENDS DETAILS RETRIVE
	
	/// <summary>
	/// Every completion path raises this with true, including when some queries failed.
	/// </summary>
	public static event Action<bool> OnFriendsLevelScoreCompleted;

	public void GetUserFriendsLevelsScore(int levelNo) {
		if (Constants.AWSSync && UserProfile.instance.isInternetAvailable()) {
			if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.None) {
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((IpAddressManager.GameUser obj) => {
                    if (obj != IpAddressManager.GameUser.None) {
                        GetUserFriendsLevelsScore(levelNo);
                    }
                }));
			}
			else {
				// Requires a Facebook login and more than one entry in the playing-friends list;
				// otherwise completion is raised at once.
				if (Singleton<FacebookManager>.Instance.isUserLoggedIn() && Singleton<FacebookManager>.Instance.lstPlayingFriendsData.Count > 1) {
					//#3334 :: LoadingScreen stuck :: Solved
					fetchedFriendsScoreCounter = 0;
					int totalLevelFriends = 0;
					// Keeps only friends who have reached this level, have a unique id, and are
					// not the player. Their count is the completion target.
					List<PlayingFriendsData> lstPlayingFriendsData = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindAll(f => f.LastUnlockedLevel >= levelNo && f.uniqueId != string.Empty && f.id != Singleton<FacebookManager>.Instance.MeId);
					totalLevelFriends = lstPlayingFriendsData.Count;
					// With no qualifying friend there are no queries, so completion is raised
					// straight away.
					if (totalLevelFriends > 0) {
						foreach (var item in lstPlayingFriendsData) {
							GetUserFriendsLevelsScoreHelper(new QueryRequest(), null, item.uniqueId, levelNo, totalLevelFriends);
						}
					} else if (OnFriendsLevelScoreCompleted != null) {
						OnFriendsLevelScoreCompleted(true);
					}
					
				}
				else if (OnFriendsLevelScoreCompleted != null) {
					OnFriendsLevelScoreCompleted(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Queries one friend's row for one level by key. Note that fb_id actually carries the friend's
	/// uniqueId. The same request object is reused for each page, with the next ExclusiveStartKey.
	/// </summary>
	void GetUserFriendsLevelsScoreHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string fb_id, int levelNo, int totalLevelFriends) {
		string LevelNoValue = levelNo.ToString();
		request.TableName = UserLevelTableName;
		string filterExpression;
		Dictionary<string, AttributeValue> values = new Dictionary<string, AttributeValue>();
		
		// Both attributes appear in the key condition, so they must be the table's hash and range
		// keys.
		filterExpression = "Unique_Id = :v_id AND LevelNo = :v_levelno";
		values.Add(":v_id", new AttributeValue { S = fb_id });
		values.Add(":v_levelno", new AttributeValue { N = LevelNoValue });
		
		request.KeyConditionExpression = filterExpression;
		request.ExpressionAttributeValues = values;
		// Returns items in descending key order.
		request.ScanIndexForward = false;
		request.ExclusiveStartKey = lastKeyEvaluated;
		request.ReturnConsumedCapacity = ReturnConsumedCapacity.TOTAL;
		
		_client.QueryAsync (request, (AmazonServiceResult<QueryRequest, QueryResponse> result) => {
			if (result.Exception == null) {
				foreach (var item in result.Response.Items) {
					FillFriendsLevelsData(item);
				}
				lastKeyEvaluated = result.Response.LastEvaluatedKey;
				// A non-empty LastEvaluatedKey means more pages remain, so the query runs again
				// from that key before this friend is counted as done.
				if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0) {
					GetUserFriendsLevelsScoreHelper(request, result.Response.LastEvaluatedKey, fb_id, levelNo, totalLevelFriends);
				}
				else {
					fetchedFriendsScoreCounter++;
					// The last friend to finish raises the event and records the level in
					// lstFetchedLevelNo.
					if (fetchedFriendsScoreCounter == totalLevelFriends) {
						if (OnFriendsLevelScoreCompleted != null) {
							OnFriendsLevelScoreCompleted(true);
						}
						Singleton<FacebookManager>.Instance.lstFetchedLevelNo.Add(levelNo);
					}
				}
			} else {
				if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
					DebugLogs("GetUserFriendsLevelsScoreHelper", result.Exception.Message);
				}
				// A failed query still counts toward completion, but the level is not added to
				// lstFetchedLevelNo on this path.
				fetchedFriendsScoreCounter++;
				if (fetchedFriendsScoreCounter == totalLevelFriends && OnFriendsLevelScoreCompleted != null) {
					OnFriendsLevelScoreCompleted(true);
				}
			}
		}, null);
	}

	/// <summary>
	/// Turns one DynamoDB item into a FriendsLevelData and ignores attributes it does not map.
	/// Missing or unparsable numbers become 0. Results are merged into FacebookManager's list,
	/// keeping one entry per Unique_Id and LevelNo.
	/// </summary>
	public void FillFriendsLevelsData(Dictionary<string, AttributeValue> attributeList) {
		FriendsLevelData friendData = new FriendsLevelData();
		foreach (KeyValuePair<string, AttributeValue> pair in attributeList) {
			string attributeName = pair.Key;
			AttributeValue value = pair.Value;
			switch (attributeName) {
				case "Unique_Id":
					friendData.Unique_Id = value.S;
					break;
				case "FB_Id":
					friendData.FB_Id = value.S;
					break;
				case "LevelNo":
					friendData.LevelNo = value.N.TryParseInt(0);
					break;
				case "LevelScore":
					friendData.LevelScore = value.N.TryParseInt(0);
					break;
				default:
					break;
			}
		}
		// Zero or negative scores are dropped, and so is an item without LevelScore.
		if (friendData.LevelScore > 0) {
			int index = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindIndex(f => f.Unique_Id == friendData.Unique_Id && f.LevelNo == friendData.LevelNo);
			
			if (index > -1) {
				// Keeps the higher score. An existing 1200 stays when 900 arrives, but becomes
				// 1500 when 1500 arrives.
				if (Singleton<FacebookManager>.Instance.lstFriendsLevelData[index].LevelScore < friendData.LevelScore) {
					Singleton<FacebookManager>.Instance.lstFriendsLevelData[index].LevelScore = friendData.LevelScore;
				}
			}
			else {
				// A new entry takes its id from the playing friend with the same uniqueId, so such
				// a friend must be in lstPlayingFriendsData.
				PlayingFriendsData playerName = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.Find(f => f.uniqueId == friendData.Unique_Id);
				Singleton<FacebookManager>.Instance.lstFriendsLevelData.Add(new FriendsLevelData(playerName.id, friendData.LevelNo, friendData.LevelScore, friendData.Unique_Id));
			}
		}
	}
	
	#endregion 

	#region USERS REVISIT
	
	// #2827 :: RE-INSTALL GAME FIX
	public void CheckIfUserWithAdIdExist(string AdId) {
		if (Constants.AWSSync && UserProfile.instance.isInternetAvailable()) {
			// Counts the launches of this install in prefs before looking for an earlier profile.
			int FirstTimeLaunch = PlayerPrefs.GetInt("FirstTimeLaunchAfterInstalled", 0);
			FirstTimeLaunch = FirstTimeLaunch + 1;
			PlayerPrefs.SetInt("FirstTimeLaunchAfterInstalled", FirstTimeLaunch);

			CheckIfUserWithAdIdExistHelper(new QueryRequest(), null, AdId);
		}
	}
	
	void CheckIfUserWithAdIdExistHelper(QueryRequest request, Dictionary<string, AttributeValue> lastkeyEvaluated, string AdId) {
		// Turns common sync on with a 15-second value for every page, not only the first.
		EnableCommonSync(true, 15f);

		request.TableName = UserProfileTableName;
		// Queries the AdvertisingId-index secondary index, because the ad id is not the table key.
		request.IndexName = "AdvertisingId-index";
		string filterExpression;
		Dictionary<string, AttributeValue> values = new Dictionary<string, AttributeValue>();
		
		filterExpression = "AdvertisingId = :v_id";
		values.Add(":v_id", new AttributeValue { S = AdId });
		
		request.KeyConditionExpression = filterExpression;
		request.ExpressionAttributeValues = values;
		request.ScanIndexForward = false;
		request.ExclusiveStartKey = lastkeyEvaluated;
		request.ReturnConsumedCapacity = ReturnConsumedCapacity.TOTAL;
		
		_client.QueryAsync (request, (AmazonServiceResult<QueryRequest, QueryResponse> result) => {
			if (result.Exception == null) {
				foreach (var item in result.Response.Items) {
					// Only Unique_Id, LastUnlockedLevel, Coin and FB_Id are copied; they are what
					// the sort and the selection below use.
					UsersProfileData profilePlayerData = new UsersProfileData();

					foreach (var subItem in item) {
						if (subItem.Key == "Unique_Id") {
							profilePlayerData.Unique_Id = subItem.Value.S;
						} else if (subItem.Key == "LastUnlockedLevel") {
							profilePlayerData.LastUnlockedLevel = subItem.Value.N.TryParseInt(0);
						} else if (subItem.Key == "Coin") {
							profilePlayerData.Coin = subItem.Value.N.TryParseInt(0);
						} else if (subItem.Key == "FB_Id") {
							profilePlayerData.FB_Id = subItem.Value.S;
						}
					}

					ProfileDatalist.Add(profilePlayerData);
				}

				// Re-sorted after each page so the best candidate is first: highest unlocked
				// level, then most coins.
				ProfileDatalist = ProfileDatalist.OrderByDescending(f => f.LastUnlockedLevel).ThenByDescending(f => f.Coin).ToList<UsersProfileData>();

				lastkeyEvaluated = result.Response.LastEvaluatedKey;
				if (lastkeyEvaluated != null && lastkeyEvaluated.Count > 0) {
					CheckIfUserWithAdIdExistHelper(request, result.Response.LastEvaluatedKey, AdId);
				}
				else {
					// #3010 >>
					if (ProfileDatalist.Count == 0) {
						GetUserProfileData(null);
					}
					else {
						if (ProfileDatalist[0].FB_Id == Singleton<FacebookManager>.Instance.DefaultId) {
							GetUserProfileData(ProfileDatalist[0].Unique_Id);
						}
						else {
							GetUserProfileData(null);
						}
					}
					// Cleared after selection so the next check starts from an empty list.
					ProfileDatalist.Clear();
				}
			}
			else {
				if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live) {
					DebugLogs("GetUserAdId retrived", result.Exception.Message);
				}
				// On a query error, sync is turned off and a fresh profile is loaded, as if no
				// match were found.
				DisableCommonSync(false);
				GetUserProfileData(null);
			}
		}, null);
	}
        
	
	/// <summary>
	/// Raised with a bool when the signed-in user differs from the stored one.
	/// </summary>
	public static event Action<bool> OnUserChanged;
	/// <summary>
	/// Waits for the user type the same way as the update, then starts the paged lookup from the
	/// first page, with a null start key.
	/// </summary>
	public void CheckIfUserProfileExist(string MeId, string previousFacebookId) {
		if (Constants.AWSSync && UserProfile.instance.isInternetAvailable()) {
			if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.None) {
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser((IpAddressManager.GameUser obj) => {
                    if (obj != IpAddressManager.GameUser.None) {
                        CheckIfUserProfileExist(MeId, previousFacebookId);
                    }
                }));
			}
			else {
				CheckIfUserProfileExistHelper(new QueryRequest(), null, MeId, previousFacebookId);
			}
		}
	}
	#endregion 
}
