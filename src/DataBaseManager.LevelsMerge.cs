	/*
	 * Uploads one level's result to the "bubble_leveldata" DynamoDB table and, at login, merges
	 * the server's level rows with the local ones. UpdateUserLevelData first makes sure the user
	 * type and unique id are known, calling itself again once each is resolved. It adds the level
	 * number to UploadLevelListFromPref and removes it only when the put succeeds.
	 * CompareServerLevels needs lstUserLocalLevelsData and lstUserServerLevelsData to be filled
	 * before it is called. It walks levels 1 to LastUnlokedLevel, keeps the higher score and fills
	 * zero-score earlier levels with generated scores, then hands the result to GameDataManager
	 * and uploads the levels that changed. Finally it updates the map, the player's friend
	 * leaderboard entries and PlayerPrefs, then empties the server list.
	 */
	using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using Amazon.DynamoDBv2.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Xml.Linq;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
	/// <summary>
	/// Does nothing when Constants.AWSSync is false. Each retry re-enters from the top, so every
	/// check runs again on the later call.
	/// </summary>
	public void UpdateUserLevelData(LevelData updatedLevelData)
	{
		if (Constants.AWSSync)
		{
			// While the user type is still None, the check runs as a coroutine and the upload is
			// retried only if a real type comes back. The return happens before the level is added
			// to the queue, so a call that never resolves leaves nothing pending.
			if (Singleton<IpAddressManager>.Instance.gameUserType == IpAddressManager.GameUser.None)
			{
				StartCoroutine(Singleton<IpAddressManager>.Instance.CheckForLocalUser(delegate (IpAddressManager.GameUser obj)
				{
					if (obj != IpAddressManager.GameUser.None)
					{
						UpdateUserLevelData(updatedLevelData);
					}
				}));
				return;
			}

			// The level is queued before any network attempt, so it stays pending when offline or
			// when the put fails. The Contains check keeps at most one entry per level.
			if (!UploadLevelListFromPref.Contains(updatedLevelData.LevelNo))
			{
				UploadLevelListFromPref.Add(updatedLevelData.LevelNo);
			}


			// With neither a Facebook login nor internet, nothing is sent and the level only stays
			// queued.
			if (Singleton<FacebookManager>.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
			{
				// An empty uniqueId would leave Unique_Id blank, so the Cognito id is fetched
				// first and the upload retried only on Success. A failed fetch leaves the level
				// queued.
				if (!string.IsNullOrEmpty(UserProfile.uniqueId))
				{
					// Numeric attributes (N) are the values' ToString text. Some string attributes
					// get "0" or "NA" when null or empty, while the power-up strings and
					// ObjectiveType are passed as they are. TotalCoins is the current coin
					// balance, not the level's. UpdatedDateTime is server time in yyyy-MM-dd
					// HH:mm:ss form.
					var item = new Dictionary<string, AttributeValue> {
				{ "Unique_Id", new AttributeValue { S = UserProfile.uniqueId.ToString() } },
				{ "LevelNo", new AttributeValue { N = updatedLevelData.LevelNo.ToString()} },
				{ "LevelScore", new AttributeValue { N = updatedLevelData.LevelScore.ToString()  } },
				{ "LevelStar", new AttributeValue { N = updatedLevelData.LevelStar.ToString()  } },
				{ "StartTime", new AttributeValue { S = String.IsNullOrEmpty(updatedLevelData.StartTime) ? "0" : updatedLevelData.StartTime.ToString()  } },
				{ "CompTime", new AttributeValue { S = String.IsNullOrEmpty(updatedLevelData.CompTime) ? "0" : updatedLevelData.CompTime.ToString()  } },
				{ "RemainingObjectives", new AttributeValue { S = String.IsNullOrEmpty(updatedLevelData.RemainingObjectives) ? "NA" : updatedLevelData.RemainingObjectives} },
				{ "LevelType", new AttributeValue { S = String.IsNullOrEmpty(updatedLevelData.LevelType) ? "NA" : updatedLevelData.LevelType.ToString()  } },
				{ "RemainingMoves", new AttributeValue { S = String.IsNullOrEmpty(updatedLevelData.RemainingObjectives) ? "NA" : updatedLevelData.RemainingObjectives} },
				{ "StartSession", new AttributeValue { N = updatedLevelData.StartSession.ToString()  } },
				{ "EndSession", new AttributeValue { N = updatedLevelData.EndSession.ToString()  } },
				{ "TotalSpentCoin", new AttributeValue { N = updatedLevelData.TotalSpentCoin.ToString()  } },
				{ "BoostPowerUsed", new AttributeValue { N = updatedLevelData.BoostPowerUsed.ToString()  } },
				{ "InGamePowerUsed", new AttributeValue { N = updatedLevelData.InGamePowerUsed.ToString()  } },
				{ "TotalRescueCount", new AttributeValue { N = updatedLevelData.TotalRescueCount.ToString()  } },
				{ "TotalMultiRescueCount", new AttributeValue { N = updatedLevelData.TotalMultiRescueCount.ToString()  } },
				{ "MaxRescueCount", new AttributeValue { N = updatedLevelData.MaxRescueCount.ToString()  } },
				{ "TotalLevelRetry", new AttributeValue { N = updatedLevelData.TotalLevelRetry.ToString()  } },
				{ "ObjectiveType", new AttributeValue { S = updatedLevelData.ObjectiveType  } },
				{ "OnfireFireBall", new AttributeValue { S = updatedLevelData.OnfireFireBall } },
				{ "OnfireBomb", new AttributeValue { S = updatedLevelData.OnfireBomb } },
				{ "OnfireStripe", new AttributeValue { S = updatedLevelData.OnfireStripe } },
				{ "RainbowPower", new AttributeValue { S = updatedLevelData.RainbowPower } },
				{ "SwapPower", new AttributeValue { S = updatedLevelData.SwapPower } },
				{ "BigBombPower", new AttributeValue { S = updatedLevelData.BigBombPower } },
				{ "RainbowBubbleFusion", new AttributeValue { S = updatedLevelData.RainbowBubbleFusion } },
				{ "OnfirePowerPumper", new AttributeValue { S = updatedLevelData.OnfirePowerPumper } },
				{ "SurpriseBubbleBlower", new AttributeValue { S = updatedLevelData.SurpriseBubbleBlower } },
				{ "BossRollingPin", new AttributeValue { S = updatedLevelData.BigBombPower } },
				{ "LifeRefillCoins", new AttributeValue { N = updatedLevelData.LifeRefillCoins.ToString()  } },
				{ "TotalCoins", new AttributeValue { N = UserProfile.CoinBalance.ToString()  } },
				{ "FreeCoins", new AttributeValue { N = updatedLevelData.FreeCoins.ToString()  } },
				{ "FreeRescue", new AttributeValue { N = updatedLevelData.FreeRescue.ToString()  } },
				{ "TotalAdSeen", new AttributeValue { N = updatedLevelData.TotalAdSeen.ToString()  } },
				{ "FreePowers", new AttributeValue { N = updatedLevelData.FreePowers.ToString()  } },
				{ "CrownEnabled", new AttributeValue { N = updatedLevelData.CrownEnabled.ToString()  } },
								   { "CrownStatus", new AttributeValue { N = updatedLevelData.CrownStatus.ToString()  } },
								   { "PurchaseCount", new AttributeValue { N = updatedLevelData.PurchaseCount.ToString()  } },
								   { "ShopOpenCount", new AttributeValue { N = updatedLevelData.ShopOpenCount.ToString()  } },
								   { "DifficultyBy", new AttributeValue { N = updatedLevelData.DifficultyBy.ToString()  } },
				{ "UpdatedDateTime", new AttributeValue { S = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss")  } },
				{ "UserType", new AttributeValue { S = UserProfile.instance.currentUserType.ToString()  } },
				{ "LevelSequence", new AttributeValue { N = UserProfile.GetLevelSequence().ToString()  } },
				{ "EpisodeNumber", new AttributeValue { N = updatedLevelData.EpisodeNumber.ToString()  } },
								{ "Theme", new AttributeValue { N = updatedLevelData.Theme.ToString()} },
								{ "status", new AttributeValue { N = updatedLevelData.status.ToString()} },
								{ "FB_Id", new AttributeValue { N = updatedLevelData.FB_Id.ToString()} },}
					;
					// PutItem replaces any existing item with the same primary key as a whole, so
					// uploading a level again overwrites its row rather than adding one.
					PutItemRequest request = new PutItemRequest
					{
						Item = item,
						TableName = "bubble_leveldata"
					};

					// The callback runs after the request finishes. On success the single queued
					// entry is removed, which is enough because adds are de-duplicated. On failure
					// the entry stays for a later upload, and the error is logged only for users
					// who are not Live.
					_client.PutItemAsync(request, result =>
					{
						if (result.Exception == null)
						{
							int index = UploadLevelListFromPref.IndexOf(updatedLevelData.LevelNo);
							if (index > -1)
							{
								UploadLevelListFromPref.RemoveAt(index);
							}
						}
						else
						{
							if (Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
							{
								DebugLogs("UpdateUserLevelData SaveAsync", result.Exception.Message);
							}
						}
					});
				}
				else
				{
					FetchUserCognitoId(delegate (RequestStatus obj)
					{
						if (obj == RequestStatus.Success)
						{
							UpdateUserLevelData(updatedLevelData);
						}
					});
				}
			}
		}
	}

	//Compare data for login flow
	public void CompareServerLevels()
	{
		// The queue is rebuilt from this merge's results, so entries left from earlier failed
		// uploads are discarded here.
		UploadLevelListFromPref.Clear();

		// OrderBy and ToList build new lists that hold the same LevelData objects, so changing a
		// field on an element, as at the star and score writes below, changes the caller's objects
		// too.
		List<LevelData> lstOriginalMainList = lstUserLocalLevelsData.OrderBy(f => f.LevelNo).ToList();
		List<LevelData> lstFetchedServerData = lstUserServerLevelsData.OrderBy(f => f.LevelNo).ToList();
		// Keeps the highest level held before the merge, for the map-refresh test after the merge.
		// With no level details the earlier value is kept.
		if (UserProfile.LevelDetails.Count > 0)
		{
			lastUnlockedBeforeSync = UserProfile.LevelDetails.Max(o => o.LevelNo);
		}
		#region goldenlogic
		// Levels whose merged values come from the server or were generated; Update_Level_Data
		// receives these numbers.
		List<int> lstServerLevelNumber = new List<int>();
		// Levels whose merged local values must be pushed to the server.
		List<int> lstToUploadLevelNumber = new List<int>();
		// Only levels 1 to LastUnlokedLevel inclusive are compared.
		for (int i = 1; i <= UserProfile.LastUnlokedLevel; i++)
		{
			int ServerIndex = -1;

			ServerIndex = lstFetchedServerData.FindIndex(f => f.LevelNo == i);
			// A missing server row gets a placeholder with only ids, episode, level and coins set,
			// so it goes through the same checks as a real server row. It is appended at the end,
			// so its index is looked up again.
			if (ServerIndex < 0)
			{
				LevelData LevelDataServerCreationList = new LevelData
				{
					EpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(i),
					Unique_Id = UserProfile.uniqueId,
					FB_Id = Singleton<FacebookManager>.Instance.MeId,
					LevelNo = i,
					TotalCoins = UserProfile.CoinBalance,
				};
				lstFetchedServerData.Add(LevelDataServerCreationList);
				ServerIndex = lstFetchedServerData.FindIndex(f => f.LevelNo == i);
			}

			int LocalIndex = lstOriginalMainList.FindIndex(f => f.LevelNo == lstFetchedServerData[ServerIndex].LevelNo);

			if (LocalIndex > -1)
			{
				// Higher server score wins: the whole local object is replaced by the server
				// object, and the level is marked as server-sourced but not uploaded.
				if (lstFetchedServerData[ServerIndex].LevelScore > lstOriginalMainList[LocalIndex].LevelScore)
				{
					lstServerLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
					lstOriginalMainList[LocalIndex] = lstFetchedServerData[ServerIndex];
				}
				else if (lstFetchedServerData[ServerIndex].LevelScore == lstOriginalMainList[LocalIndex].LevelScore)
				{
					// Equal non-zero scores mean both sides already agree, so nothing changes.
					if (lstFetchedServerData[ServerIndex].LevelScore > 0)
					{

					}//server and local data is sync
					else
					{
						// Both scores are zero: a score is generated only for levels inside
						// TotalLevels and below the last unlocked level. The last unlocked level
						// stays at zero because it is still unplayed.
						if (lstFetchedServerData[ServerIndex].LevelNo != UserProfile.LastUnlokedLevel &&
							lstOriginalMainList[LocalIndex].LevelNo <= UserProfile.TotalLevels &&
							lstOriginalMainList[LocalIndex].LevelNo< UserProfile.LastUnlokedLevel)
						{
							XDocument LevelDocument = null;

							// The level definition is the Resources asset "Level-<n>", parsed as
							// XML. Without it no score is generated and the level keeps zero.
							if (Resources.Load("Level-" + lstOriginalMainList[LocalIndex].LevelNo) != null)
							{
								LevelDocument = XDocument.Parse(Resources.Load("Level-" + lstOriginalMainList[LocalIndex].LevelNo).ToString());
							}

							if (LevelDocument != null)
							{
								string strStarVal = LevelDocument.Root.Element("Level-Main").Element("Stars").Value;

								//Getting star value
								int[] StarArray = new int[0];
								if (!string.IsNullOrEmpty(strStarVal))
								{
									// Stars holds comma-separated thresholds read as the 1, 2 and
									// 3-star scores. StarArray[2] is read, so at least three
									// values are needed. Empty text leaves the array empty.
									StarArray = LevelDocument.Root.Element("Level-Main").Element("Stars").Value.Split(',')
										.Select(s => s.TryParseInt()).ToArray();
								}

								//Setting star and score according to star (default value)
								int star = 1;
								int score = 0;
								if (StarArray.Length > 0)
								{
									// The integer Random.Range excludes its maximum. For
									// "1000,2000,3000" this default is 1000 to 2999, and both
									// branches below replace it when thresholds exist.
									score = UnityEngine.Random.Range(StarArray[0], StarArray[2]);
								}
								else //condition for boss level
								{
									score = 1;
								}

								// Levels 1 to 20 always get 3 stars. With thresholds
								// 1000,2000,3000 the score is Range(3000, 9000), so 3000 to 8999.
								if (lstFetchedServerData[ServerIndex].LevelNo <= 20)
								{
									if (StarArray.Length > 0)
									{
										star = 3;
										score = UnityEngine.Random.Range(StarArray[2], StarArray[2] * 3);
									}
									else //condition for boss level
									{
										star = 3;
										score = 1;
									}
								}
								else
								{
									if (StarArray.Length > 0)
									{
										// A float bound selects the float overload, and the result
										// is truncated. For 1000,2000,3000 the range is 1000 to
										// 4500: 3600 gives 3 stars, 2500 gives 2, and 1500 keeps
										// 1.
										score = (int)UnityEngine.Random.Range(StarArray[0], (StarArray[2] * 1.5f));
										if (score >= StarArray[2])
										{
											star = 3;
										}
										else if (score >= StarArray[1])
										{
											star = 2;
										}
									}
									else
									{
										score = 1;
										star = 1;
									}
								}

								// The generated values go into both the local object and the
								// server copy. The level is marked as server-sourced so they are
								// applied, and queued so the server receives the row.
								lstOriginalMainList[LocalIndex].LevelStar = star;
								lstOriginalMainList[LocalIndex].LevelScore = score;

								lstFetchedServerData[ServerIndex].LevelStar = star;
								lstFetchedServerData[ServerIndex].LevelScore = score;
								lstServerLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
								lstToUploadLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
							}
						}
					}
				}
				else
				{
					// A higher local score wins and is queued to overwrite the server row.
					lstToUploadLevelNumber.Add(lstOriginalMainList[LocalIndex].LevelNo);
				}
			}
			else
			{
				// No local row exists for this level, so the merged list takes a server row or a
				// generated one.
				if (lstFetchedServerData[ServerIndex].LevelNo <= UserProfile.LastUnlokedLevel)
				{
					// A zero-score server row below the last unlocked level gets a generated
					// score, using the same rules as the local-row case.
					if (lstFetchedServerData[ServerIndex].LevelScore == 0 && lstFetchedServerData[ServerIndex].LevelNo != UserProfile.LastUnlokedLevel)
					{
						if (lstFetchedServerData[ServerIndex].LevelNo <= UserProfile.TotalLevels)
						{
							XDocument LevelDocument = null;

							if (Resources.Load("Level-" + lstFetchedServerData[ServerIndex].LevelNo) != null)
							{
								LevelDocument = XDocument.Parse(Resources.Load("Level-" + lstFetchedServerData[ServerIndex].LevelNo).ToString());
							}

							if (LevelDocument != null)
							{
								string strStarVal = LevelDocument.Root.Element("Level-Main").Element("Stars").Value;

								//Getting star value
								int[] StarArray = new int[0];
								if (!string.IsNullOrEmpty(strStarVal))
								{
									StarArray = LevelDocument.Root.Element("Level-Main").Element("Stars").Value.Split(',')
										.Select(s => s.TryParseInt()).ToArray();
								}


								//Setting star and score according to star (default value)
								int star = 1;
								int score = 0;
								if (StarArray.Length > 0)
								{
									score = UnityEngine.Random.Range(StarArray[0], StarArray[2]);
								}
								else //condition for boss level
								{
									score = 1;
								}

								if (lstFetchedServerData[ServerIndex].LevelNo <= 20)
								{
									if (StarArray.Length > 0)
									{
										star = 3;
										score = UnityEngine.Random.Range(StarArray[2], StarArray[2] * 3);
									}
									else //condition for boss level
									{
										star = 3;
										score = 1;
									}
								}
								else
								{
									if (StarArray.Length > 0)
									{
										score = (int)UnityEngine.Random.Range(StarArray[0], (StarArray[2] * 1.5f));
										if (score >= StarArray[2])
										{
											star = 3;
										}
										else if (score >= StarArray[1])
										{
											star = 2;
										}
									}
									else
									{
										score = 1;
										star = 1;
									}
								}

								// The server object is changed in place and that same object is
								// added to the merged list and queued.
								LevelData LevelDataServerCreationList = lstFetchedServerData[ServerIndex];
								LevelDataServerCreationList.LevelScore = score;
								LevelDataServerCreationList.LevelStar = star;
								lstOriginalMainList.Add(LevelDataServerCreationList);
								lstToUploadLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
							}
						}
					}
					else if (lstFetchedServerData[ServerIndex].LevelNo != UserProfile.LastUnlokedLevel)
					{
						// A scored server row below the last unlocked level is adopted without
						// uploading.
						lstOriginalMainList.Add(lstFetchedServerData[ServerIndex]);
					}
					else
					{
						// The last unlocked level is adopted from the server and always queued, at
						// most once.
						lstOriginalMainList.Add(lstFetchedServerData[ServerIndex]);
						int FindIndex = lstToUploadLevelNumber.FindIndex(f => f == lstFetchedServerData[ServerIndex].LevelNo);
						if (FindIndex < 0)
						{
							lstToUploadLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
						}

					}
					// Recorded as server-sourced even when generation was skipped for lack of an
					// asset, in which case no row was added to the merged list.
					lstServerLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
				}
				else
				{
					// Levels above the last unlocked one are taken from the server as they are and
					// never queued.
					lstServerLevelNumber.Add(lstFetchedServerData[ServerIndex].LevelNo);
					lstOriginalMainList.Add(lstFetchedServerData[ServerIndex]);
				}
			}
		}

		lstServerLevelNumber = lstServerLevelNumber.OrderBy(f => f).ToList();

		lstOriginalMainList = lstOriginalMainList.OrderBy(f => f.LevelNo).ToList();

		// The merge's upload list is copied into the persistent queue without duplicates.
		for (int i = 0; i < lstToUploadLevelNumber.Count; i++)
		{
			if (!UploadLevelListFromPref.Contains(lstToUploadLevelNumber[i]))
			{
				UploadLevelListFromPref.Add(lstToUploadLevelNumber[i]);
			}
		}
		// The merged list and the server-sourced numbers are applied, then the level XML is saved.
		Singleton<GameDataManager>.Instance.Update_Level_Data(lstServerLevelNumber, lstOriginalMainList);
		UserProfile.instance.SaveAllXML(UserProfile.XmlToSave.LevelXml);
		#endregion




		#region last_unlocked_level
		// Looks up the level whose number equals the count of stored level entries.
		LevelData lastLevelData = UserProfile.instance.GetLevelData(UserProfile.LevelDetails.Count);

		// When the last unlocked level already has a score, it is queued and a default node is
		// created for the next level. This add comes after the queue was filled, so it reaches the
		// server only through the upload call below.
		if (UserProfile.LastUnlokedLevel == UserProfile.LevelDetails.Count && lastLevelData.LevelScore > 0)
		{
			int FindIndex = lstToUploadLevelNumber.FindIndex(f => f == lastLevelData.LevelNo);
			if (FindIndex < 0)
			{
				lstToUploadLevelNumber.Add(lastLevelData.LevelNo);
			}


			int FindIndex1 = lstOriginalMainList.FindIndex(f => f.LevelNo == lastLevelData.LevelNo);
			if (FindIndex1 < 0)
			{
				lstOriginalMainList.Add(lastLevelData);
			}

			UserProfile.instance.CreatenodeWithDefaultValue(UserProfile.LastUnlokedLevel + 1);
		}
		#endregion

		// Uploads run only when at least one level changed.
		if (lstToUploadLevelNumber.Count > 0)
		{
			UploadUserLevelData(lstToUploadLevelNumber, lstOriginalMainList);
		}

		// The highest stored level, capped at TotalLevels, becomes the new last unlocked level.
		// For example, with TotalLevels 50, a node created for level 51 still gives 50.
		int temp = UserProfile.LevelDetails.Max(o => o.LevelNo);
		temp = temp >= UserProfile.TotalLevels ? UserProfile.TotalLevels : temp;
		UserProfile.SetLastUnlokedLevel(temp);
		PlayerPrefs.SetInt("unlockedEpisode", UserProfile.instance.GetEpisodeNumberFromLevelNumber(temp));

		UserProfile.instance.SetStoryBoardPrefs();

		// The map refreshes after a user change or when progress did not go backward. It is
		// skipped while the gameplay UI is active or a special theme is running. StateManager is
		// started by name, with the episode reset to 0 and a flag marking the call as coming from
		// the database.
		if (Singleton<FacebookManager>.Instance.isUserChanged || temp >= lastUnlockedBeforeSync)
		{
			if (EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.gameObject.activeInHierarchy)
			{
				if (GameController.instance != null && GamePlay_UI.instance != null && GamePlay_UI.instance.gameObject.activeSelf)
				{

				}
				else
				{
					if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
					{
						EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber = 0;
						EpisodeScreenManager.instance.isStateManagerCalledFromDataBase = true;
						EpisodeScreenManager.instance.StartCoroutine("StateManager");
						EpisodeScrollManager.Instance.SyncMapProgress(true);
						EpisodeScrollManager.Instance.SetcurrentUnlockParticle_sync();
					}
				}
			}
		}

		// Keeps the player's own friends-list entry in step with the new last unlocked level.
		int FriendListUserIndex = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f => f.id == Singleton<FacebookManager>.Instance.MeId);
		if (FriendListUserIndex > -1)
		{
			Singleton<FacebookManager>.Instance.lstPlayingFriendsData[FriendListUserIndex].LastUnlockedLevel = UserProfile.LastUnlokedLevel;
		}
		//Check story_board_one
		if (temp > 1)
		{
			// Progress past level 1 marks the first storyboard step done.
			PlayerPrefs.SetInt("StoryStep1Completed", 1);
		}

		// From here lstUserLocalLevelsData refers to UserProfile.LevelDetails itself. Each level
		// then adds or refreshes one leaderboard entry keyed by the player's FB id and level
		// number.
		lstUserLocalLevelsData = UserProfile.LevelDetails;
		for (int testCount = 0; testCount < lstUserLocalLevelsData.Count; testCount++)
		{
			int ServerIndex = Singleton<FacebookManager>.Instance.lstFriendsLevelData.FindIndex(f => f.FB_Id == Singleton<FacebookManager>.Instance.MeId
																									 && f.LevelNo == lstUserLocalLevelsData[testCount].LevelNo);
			if (ServerIndex == -1)
			{
				Singleton<FacebookManager>.Instance.lstFriendsLevelData.Add(new FriendsLevelData(Singleton<FacebookManager>.Instance.MeId
												, lstUserLocalLevelsData[testCount].LevelNo
												, lstUserLocalLevelsData[testCount].LevelScore
												, UserProfile.uniqueId));
			}
			else
			{
				// The FB_Id and LevelNo writes repeat the match keys, and only the score and
				// unique id change.
				Singleton<FacebookManager>.Instance.lstFriendsLevelData[ServerIndex].FB_Id = Singleton<FacebookManager>.Instance.MeId;
				Singleton<FacebookManager>.Instance.lstFriendsLevelData[ServerIndex].LevelNo = lstUserLocalLevelsData[testCount].LevelNo;
				Singleton<FacebookManager>.Instance.lstFriendsLevelData[ServerIndex].LevelScore = lstUserLocalLevelsData[testCount].LevelScore;
				Singleton<FacebookManager>.Instance.lstFriendsLevelData[ServerIndex].Unique_Id = UserProfile.uniqueId;
			}
		}

		//Create NumberOfBrag key = 1 to hide default popup start.
		PlayerPrefs.SetInt("NumberOfBrag", 1);
		//Create NumberOfBrag key = 1 to hide default popup end.

		if (Singleton<FacebookManager>.Instance.isUserChanged)
		{
			// A different logged-in user gets every listed power status reset to 0.
			PlayerPrefs.SetInt("Power_1_Status", 0);
			PlayerPrefs.SetInt("Power_2_Status", 0);
			PlayerPrefs.SetInt("Power_3_Status", 0);
			PlayerPrefs.SetInt("Power_4_Status", 0);
			PlayerPrefs.SetInt("Power_7_Status", 0);
			PlayerPrefs.SetInt("Power_9_Status", 0);
			PlayerPrefs.SetInt("Power_11_Status", 0);
			PlayerPrefs.SetInt("Power_12_Status", 0);
		}

		// A new empty list replaces the server data, so the next login fetch starts clean before
		// SyncCompleted runs.
		lstUserServerLevelsData.Clear();
		lstUserServerLevelsData = null;
		lstUserServerLevelsData = new List<LevelData>();
		SyncCompleted();

		// Written only after SyncCompleted returns.
		PlayerPrefs.SetInt("FirstTimeUserDataUpdate", 1);
	}
}
