/*
 * Merges the player's level progress from the cloud database with the local level XML, then
 * finishes the sync by refreshing game state and starting follow-up server checks.
 * CompareServerSelectedLevels walks the level numbers waiting in UploadLevelListFromPref and
 * matches each against the server rows already fetched into lstUserServerSelectedLevelsData and
 * the local rows in lstUserLocalLevelsData. It hands the merged list to GameDataManager, saves it,
 * uploads levels whose result friends should see, and updates the map and the friend leaderboard
 * cache. It then calls SyncCompleted, which clears the sync flags, sets completion and power-up
 * prefs, and triggers the tournament, purchase, analytics and profile calls. isTestDevice and
 * getLocalTestDeviceStatus cache a test-device flag in memory and in PlayerPrefs, and
 * GA_InappUserType buckets purchase count and spend into analytics dimensions.
 */
using UnityEngine;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using System.Xml.Linq;
using Amazon.CognitoIdentity;

/// <summary>
/// We will perform all the DataBase Operation from this script
/// </summary>
public partial class DataBaseManager : Singleton<DataBaseManager>
{
    /// <summary>
    /// Decides, for each pending level, whether the server or the local score wins. Levels where
    /// the server wins, or where only the server has the level, go into lstLevelForLocal and are
    /// written locally. Levels where local wins, or where a score was generated, go into
    /// lstLevelsForFriends and are uploaded. Levels that end up matching the server are removed
    /// from the pending prefs list. The server rows must already be loaded before this runs, and
    /// the method always ends by calling SyncCompleted.
    /// </summary>
    private void CompareServerSelectedLevels()
    {
        // This is a new sorted list, so Add and index replacement below do not change
        // lstUserLocalLevelsData itself until it is reassigned after the merge.
        List<LevelData> lstLocalLevelsData = lstUserLocalLevelsData.OrderBy(f => f.LevelNo).ToList<LevelData>();
        List<int> lstLevelsForFriends = new List<int>();
        List<int> lstLevelForLocal = new List<int>();
        List<int> lstLevelsUploadList = new List<int>();
        if (UserProfile.LevelDetails.Count > 0)
        {
            // Records the highest local level before merging, so the map refresh further down can
            // tell whether progress moved forward.
            lastUnlockedBeforeSync = UserProfile.LevelDetails.Max(o => o.LevelNo);
        }

        // The loop bound is taken once, before the loop; the loop only adds to
        // lstUserServerSelectedLevelsData and never changes UploadLevelListFromPref.
        int cnt = UploadLevelListFromPref.Count;
        for (int i = 0; i < cnt; i++)
        {
            int ServerIndex = 0;

            // Searching Server Level Index
            ServerIndex = lstUserServerSelectedLevelsData.FindIndex(f => f.LevelNo == UploadLevelListFromPref[i]);
            // The server has no row for this pending level, so a placeholder row is created and
            // added. Every later branch can then index the server list without a separate
            // missing-row case.
            if (ServerIndex < 0)
            {
                LevelData tempLevelsData = new LevelData
                {
                    EpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(UploadLevelListFromPref[i]),
                    Unique_Id = UserProfile.uniqueId,
                    FB_Id = FacebookManager.Instance.MeId,
                    LevelNo = UploadLevelListFromPref[i],
                    TotalCoins = UserProfile.CoinBalance
                };
                lstUserServerSelectedLevelsData.Add(tempLevelsData);
                // The index is looked up again because the placeholder was appended at the end of
                // the list.
                ServerIndex = lstUserServerSelectedLevelsData.FindIndex(f => f.LevelNo == UploadLevelListFromPref[i]);
            }

            //Searching Local Level Index
            int Localindex = lstLocalLevelsData.FindIndex(f => f.LevelNo == UploadLevelListFromPref[i]);
            // The level exists on both sides, so the scores are compared.
            if (Localindex > -1)
            {
                // Server score is higher: the server row replaces the local one. The level is also
                // queued for removal from the pending list, because the two sides now agree.
                if (lstUserServerSelectedLevelsData[ServerIndex].LevelScore > lstLocalLevelsData[Localindex].LevelScore)
                {
                    lstLevelForLocal.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                    lstLocalLevelsData[Localindex] = lstUserServerSelectedLevelsData[ServerIndex];
                    lstLevelsUploadList.Add(UploadLevelListFromPref[i]);
                }
                else if (lstUserServerSelectedLevelsData[ServerIndex].LevelScore == lstLocalLevelsData[Localindex].LevelScore)
                {
                    if (lstUserServerSelectedLevelsData[ServerIndex].LevelScore > 0)
                    {
                        lstLevelsUploadList.Add(UploadLevelListFromPref[i]);
                    }
                    else if (lstUserServerSelectedLevelsData[ServerIndex].LevelNo != UserProfile.LastUnlokedLevel &&
                        lstLocalLevelsData[Localindex].LevelNo <= UserProfile.TotalLevels &&
                        lstLocalLevelsData[Localindex].LevelNo < UserProfile.LastUnlokedLevel
                        )
                    {
                        XDocument xdoc = null;
                        // Level definitions are text assets named "Level-N" under Resources. A
                        // level with no asset is skipped and gets no generated score.
                        if (Resources.Load("Level-" + lstLocalLevelsData[Localindex].LevelNo) != null)
                        {
                            xdoc = XDocument.Parse(Resources.Load("Level-" + lstLocalLevelsData[Localindex].LevelNo).ToString());
                        }

                        if (xdoc != null)
                        {
                            var star = xdoc.Root.Element("Level-Main").Element("Stars").Value;

                            int[] arr = new int[3];
                            if (!string.IsNullOrEmpty(star))
                            {
                                // Stars holds comma-separated score thresholds for one, two and
                                // three stars. When the element is empty, the zero-filled
                                // three-item array is kept.
                                arr = (xdoc.Root.Element("Level-Main").Element("Stars").Value.Split(',').Select(s => s.TryParseInt(0))).ToArray();
                            }
                            int starCount = 1;
                            int randomStar = 0;
                            if (arr.Length > 0)
                                randomStar = UnityEngine.Random.Range(arr[0], arr[2]);
                            else
                                randomStar = 1;

                            // Levels 1 to 20 always get three stars. With thresholds 100,200,300,
                            // the score is drawn from 300 to 899, because the integer Range
                            // excludes 900.
                            if (lstUserServerSelectedLevelsData[ServerIndex].LevelNo <= 20)
                            {
                                if (arr.Length > 0)
                                {
                                    starCount = 3;
                                    randomStar = UnityEngine.Random.Range(arr[2], arr[2] * 3);
                                }
                                else
                                {
                                    starCount = 3;
                                    randomStar = 1;
                                }
                            }
                            else
                            {
                                if (arr.Length > 0)
                                {
                                    // arr[2] * 1.5f makes this the float overload of Random.Range,
                                    // and the cast truncates the result. With thresholds
                                    // 100,200,300, the score falls between 100 and 450. A score of
                                    // 300 or more gives three stars, 200 to 299 gives two, and
                                    // anything lower keeps the default of one.
                                    randomStar = (int)UnityEngine.Random.Range(arr[0], arr[2] * 1.5f);
                                    if (randomStar >= arr[2])
                                        starCount = 3;
                                    else if (randomStar >= arr[1])
                                        starCount = 2;
                                }
                                else
                                {
                                    randomStar = 1;
                                    starCount = 1;
                                }
                            }

                            // The generated score and stars are written to both the local and the
                            // server rows. The level is then stored locally and uploaded so
                            // friends see it.
                            lstLocalLevelsData[Localindex].LevelStar = starCount;
                            lstLocalLevelsData[Localindex].LevelScore = randomStar;
                            lstUserServerSelectedLevelsData[ServerIndex].LevelStar = starCount;
                            lstUserServerSelectedLevelsData[ServerIndex].LevelScore = randomStar;
                            lstLevelForLocal.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                            lstLevelsForFriends.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                        }
                    }
                }
                else
                {
                    lstLevelsForFriends.Add(lstLocalLevelsData[Localindex].LevelNo);
                }

            }
            else
            {
                // Levels at or below the last unlocked level are already reached locally. A zero
                // score on a passed level is replaced by a generated score, using the same rules
                // as above.
                if (lstUserServerSelectedLevelsData[ServerIndex].LevelNo <= UserProfile.LastUnlokedLevel)
                {
                    if (lstUserServerSelectedLevelsData[ServerIndex].LevelScore == 0 && lstUserServerSelectedLevelsData[ServerIndex].LevelNo != UserProfile.LastUnlokedLevel)
                    {
                        if (lstUserServerSelectedLevelsData[ServerIndex].LevelNo <= UserProfile.TotalLevels)
                        {
                            XDocument xdoc = null;
                            if (Resources.Load("Level-" + lstUserServerSelectedLevelsData[ServerIndex].LevelNo) != null)
                            {
                                xdoc = XDocument.Parse(Resources.Load("Level-" + lstUserServerSelectedLevelsData[ServerIndex].LevelNo).ToString());
                            }

                            if (xdoc != null)
                            {
                                var star = xdoc.Root.Element("Level-Main").Element("Stars").Value;

                                int[] arr = new int[3];
                                if (!string.IsNullOrEmpty(star))
                                {
                                    arr = (xdoc.Root.Element("Level-Main").Element("Stars").Value.Split(',').Select(s => s.TryParseInt(0))).ToArray();
                                }
                                int starCount = 1;
                                int randomStar = 0;
                                if (arr.Length > 0)
                                    randomStar = UnityEngine.Random.Range(arr[0], arr[2]);
                                else
                                    randomStar = 1;

                                if (lstUserServerSelectedLevelsData[ServerIndex].LevelNo <= 20)
                                {
                                    if (arr.Length > 0)
                                    {
                                        starCount = 3;
                                        randomStar = UnityEngine.Random.Range(arr[2], arr[2] * 3);
                                    }
                                    else
                                    {
                                        starCount = 3;
                                        randomStar = 1;
                                    }
                                }
                                else
                                {
                                    if (arr.Length > 0)
                                    {
                                        randomStar = (int)UnityEngine.Random.Range(arr[0], arr[2] * 1.5f);
                                        if (randomStar >= arr[2])
                                            starCount = 3;
                                        else if (randomStar >= arr[1])
                                            starCount = 2;
                                    }
                                    else
                                    {
                                        randomStar = 1;
                                        starCount = 1;
                                    }
                                }
                                // The generated score is written into the server row taken from
                                // the list, and that same row is then added to the local list.
                                LevelData tempLevelsData = lstUserServerSelectedLevelsData[ServerIndex];
                                tempLevelsData.LevelScore = randomStar;
                                tempLevelsData.LevelStar = starCount;
                                lstLocalLevelsData.Add(tempLevelsData);
                                lstLevelsForFriends.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                            }
                        }
                    }
                    else if (lstUserServerSelectedLevelsData[ServerIndex].LevelNo != UserProfile.LastUnlokedLevel)
                    {
                        lstLocalLevelsData.Add(lstUserServerSelectedLevelsData[ServerIndex]);
                    }
                    else
                    {
                        lstLocalLevelsData.Add(lstUserServerSelectedLevelsData[ServerIndex]);
                        int isExistsInFriend = lstLevelsForFriends.FindIndex(f => f == lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                        if (isExistsInFriend < 0)
                            lstLevelsForFriends.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                    }

                    // Every server-only level at or below the last unlocked level is written
                    // locally, whichever branch above ran.
                    lstLevelForLocal.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                }
                else
                {
                    // The server is ahead of local progress, so levels beyond the local last
                    // unlocked level are taken from the server.
                    lstLevelForLocal.Add(lstUserServerSelectedLevelsData[ServerIndex].LevelNo);
                    lstLocalLevelsData.Add(lstUserServerSelectedLevelsData[ServerIndex]);
                }
            }
        }
        // When the only pending level is the current last unlocked level, it is dropped, leaving
        // nothing to retry for the level still being played.
        if (UploadLevelListFromPref.Count == 1 && UploadLevelListFromPref[0] == UserProfile.LastUnlokedLevel)
        {
            UploadLevelListFromPref.RemoveAt(0);
        }
        // Both lists are sorted by level number before the local store is updated, because items
        // were appended out of order above.
        lstLevelForLocal = lstLevelForLocal.OrderBy(f => f).ToList();
        lstLocalLevelsData = lstLocalLevelsData.OrderBy(f => f.LevelNo).ToList();
        GameDataManager.Instance.Update_Level_Data(lstLevelForLocal, lstLocalLevelsData);


        // Persists the merged level data to the level XML.
        UserProfile.instance.SaveAllXML(UserProfile.XmlToSave.LevelXml);


        // GetLevelData is called with the count of LevelDetails, which picks the highest level
        // when levels are numbered from 1 without gaps.
        LevelData lastLevelData = UserProfile.instance.GetLevelData(UserProfile.LevelDetails.Count);
        // When the last unlocked level already has a score, it counts as cleared. It is queued for
        // upload if not already there, and a default node is created for the next level so that
        // level becomes unlocked.
        if ((UserProfile.LastUnlokedLevel == UserProfile.LevelDetails.Count) && lastLevelData.LevelScore > 0)
        {
            int isExistsInFriend = lstLevelsForFriends.FindIndex(f => f == lastLevelData.LevelNo);
            if (isExistsInFriend < 0)
                lstLevelsForFriends.Add(lastLevelData.LevelNo);

            isExistsInFriend = lstLocalLevelsData.FindIndex(f => f.LevelNo == lastLevelData.LevelNo);
            if (isExistsInFriend < 0)
                lstLocalLevelsData.Add(lastLevelData);

            UserProfile.instance.CreatenodeWithDefaultValue(UserProfile.LastUnlokedLevel + 1);
        }
        // Levels that now match the server are taken out of the pending prefs list; the others
        // stay for the next sync.
        for (int i = 0; i < lstLevelsUploadList.Count; i++)
        {
            UploadLevelListFromPref.Remove(lstLevelsUploadList[i]);
        }
        if (lstLevelsForFriends.Count > 0)
        {
            // The upload runs only when at least one level needs it. Duplicates are removed in
            // UploadUserLevelData.
            UploadUserLevelData(lstLevelsForFriends, lstLocalLevelsData);
        }
        int unlockedLvlNo = UserProfile.LevelDetails.Max(o => o.LevelNo);
        // The unlocked level is capped at TotalLevels. For example, with 500 levels and a highest
        // node of 501, the stored value is 500.
        unlockedLvlNo = (unlockedLvlNo >= UserProfile.TotalLevels) ? UserProfile.TotalLevels : unlockedLvlNo;
        UserProfile.SetLastUnlokedLevel(unlockedLvlNo);
        PlayerPrefs.SetInt("unlockedEpisode", UserProfile.instance.GetEpisodeNumberFromLevelNumber(unlockedLvlNo));
        UserProfile.instance.SetStoryBoardPrefs();
        // The episode map is rebuilt only when the account changed or progress did not go
        // backwards, and only while the episode screen is active.
        if ((FacebookManager.Instance.isUserChanged || unlockedLvlNo >= lastUnlockedBeforeSync) && EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.gameObject.activeInHierarchy)
        {
            bool isGamePlayVisible = GameController.instance != null && GamePlay_UI.instance != null && GamePlay_UI.instance.gameObject.activeSelf;
            // The map is not rebuilt while gameplay is on screen or while a special theme is
            // running; an empty theme string means no theme is running.
            if (!isGamePlayVisible && UserProfile.instance.GetCurrentRunningSpecialTheme() == "")
            {
                // Resetting the current episode number to 0 before restarting StateManager makes
                // the map state rebuild from the start with the synced progress.
                EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber = 0;
                EpisodeScreenManager.instance.isStateManagerCalledFromDataBase = true;
                EpisodeScreenManager.instance.StartCoroutine("StateManager");
                EpisodeScrollManager.Instance.SyncMapProgress(true);
                EpisodeScrollManager.Instance.SetcurrentUnlockParticle_sync();
            }
        }
        // Updates the player's own row in the playing-friends list so leaderboards show the synced
        // level.
        int friendIndex = FacebookManager.Instance.lstPlayingFriendsData.FindIndex(f => f.id == FacebookManager.Instance.MeId);
            if (friendIndex > -1)
        {
            FacebookManager.Instance.lstPlayingFriendsData[friendIndex].LastUnlockedLevel = UserProfile.LastUnlokedLevel;
        }
        // Reaching any level beyond 1 marks the first story step as done.
        if (unlockedLvlNo > 1)
        {
            PlayerPrefs.SetInt("StoryStep1Completed", 1);
        }
        // Reloads from UserProfile.LevelDetails, which now holds the merged data after
        // Update_Level_Data.
        lstUserLocalLevelsData = UserProfile.LevelDetails;
        int cnt1 = lstUserLocalLevelsData.Count;
        // Copies each of the player's own level scores into the friends level cache. Rows are
        // matched by Facebook id and level number, then added if missing or overwritten if
        // present.
        for (int i = 0; i < cnt1; i++)
        {
            int friendLevelIndex = FacebookManager.Instance.lstFriendsLevelData.FindIndex(f => f.FB_Id == FacebookManager.Instance.MeId && f.LevelNo == lstUserLocalLevelsData[i].LevelNo);
            if (friendLevelIndex == -1)
            {
                FacebookManager.Instance.lstFriendsLevelData.Add(new FriendsLevelData(FacebookManager.Instance.MeId, lstUserLocalLevelsData[i].LevelNo, lstUserLocalLevelsData[i].LevelScore, UserProfile.uniqueId));
            }
            else
            {
                FacebookManager.Instance.lstFriendsLevelData[friendLevelIndex].FB_Id = FacebookManager.Instance.MeId;
                FacebookManager.Instance.lstFriendsLevelData[friendLevelIndex].LevelNo = lstUserLocalLevelsData[i].LevelNo;
                FacebookManager.Instance.lstFriendsLevelData[friendLevelIndex].LevelScore = lstUserLocalLevelsData[i].LevelScore;
                FacebookManager.Instance.lstFriendsLevelData[friendLevelIndex].Unique_Id = UserProfile.uniqueId;
            }
        }
        PlayerPrefs.SetInt("NumberOfBrag", 1);
        // After an account change all listed power-up statuses are cleared. SyncCompleted then
        // unlocks some of them again based on the new last unlocked level.
        if (FacebookManager.Instance.isUserChanged)
        {
            PlayerPrefs.SetInt("Power_1_Status", 0);
            PlayerPrefs.SetInt("Power_2_Status", 0);
            PlayerPrefs.SetInt("Power_3_Status", 0);
            PlayerPrefs.SetInt("Power_4_Status", 0);
            PlayerPrefs.SetInt("Power_7_Status", 0);
            PlayerPrefs.SetInt("Power_9_Status", 0);
            PlayerPrefs.SetInt("Power_11_Status", 0);
            PlayerPrefs.SetInt("Power_12_Status", 0);
        }
        // The server rows are dropped and replaced with an empty list, so the next sync starts
        // without rows from this one.
        lstUserServerSelectedLevelsData.Clear();
        lstUserServerSelectedLevelsData = null;
        lstUserServerSelectedLevelsData = new List<LevelData>();
        // Must run last, because it reads the final last unlocked level and clears isUserChanged,
        // which the code above still checks.
        SyncCompleted();
    }

    /// <summary>
    /// Clears the sync flags and refreshes completion and power-up prefs from the final progress,
    /// then starts the follow-up checks. isUserChanged is reset only after ResetOfferData, so offer
    /// data is cleared once per account change.
    /// </summary>
    private void SyncCompleted()
    {
        if (FacebookManager.Instance.isUserChanged)
        {
            FacebookManager.Instance.isUserChanged = false;
            ResetOfferData();
        }
        isSyncInProgress = false;
        EnableSyncSuccessIcon();
        DisableCommonSync(false);
        isSyncBefore = true;
        PlayerPrefs.SetInt("BragLevel", UserProfile.LastUnlokedLevel);
        // The game counts as complete only when the last level is unlocked and has a score. If
        // that level has no node yet, a default one is created instead.
        if (UserProfile.LastUnlokedLevel == UserProfile.TotalLevels)
        {
            var LevelData = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel);
            if (LevelData != null)
            {
                if (LevelData.LevelScore > 0)
                {
                    PlayerPrefs.SetInt("gameComplete", UserProfile.TotalLevels);
                    PlayerPrefs.SetInt("LastLevelComplete_" + UserProfile.TotalLevels + "", 1);
                }
            }
            else
            {
                UserProfile.instance.CreatenodeWithDefaultValue(UserProfile.LastUnlokedLevel);
            }
        }
        else
        {
            PlayerPrefs.SetInt("gameComplete", 0);
        }
        // Power-ups unlock by progress: power 12 above level 25, power 4 above level 36 and power
        // 3 above level 50. This also restores them after the reset that an account change causes.
        if (UserProfile.LastUnlokedLevel > 25)
        {
            PlayerPrefs.SetInt("Power_12_Status", 1);
        }
        if (UserProfile.LastUnlokedLevel > 50)
        {
            PlayerPrefs.SetInt("Power_3_Status", 1);
        }
        if (UserProfile.LastUnlokedLevel > 36)
        {
            PlayerPrefs.SetInt("Power_4_Status", 1);
        }
        CheckIfNewLevelExists();
        GetUserSessionsData();
        CheckForTournaments();
        // Purchase details are requested only when the player has bought at least once.
        if (UserProfile.GetTotalInAppCount() > 0)
        {
            GetCurrentUserInapp();
        }
        UserProfile.instance.UpdateCurrentUserType();
        // Both analytics services get the same unique id, so their events can be matched.
        GameAnalyticsController.Instance.SetUserID(UserProfile.uniqueId);
        FirebaseController.analytics.SetUserId(UserProfile.uniqueId);
        // Coins added during the sync are pushed to the server profile before the final profile
        // update.
        if (isExtraCoinsAdded)
        {
            UpdateUserProfileCoins(false, null);
        }
        CalledFirstTime = false;
        UserProfile.instance.CheckIfOtherGameInstalled(true);
        CheckForSpotAdBanners();
        UpdateUserProfileData(false, null, false);
    }

    private void CheckForSubscription()
    {
        CheckForSubscriptionDetailsHelper(UserProfile.uniqueId);
    }

    /// <summary>
    /// Returns whether this device is a test device. The result is cached in isLocalTestDevice and
    /// in the "isLocalTestDevice" pref, where -1 means unknown, 1 means yes and 0 means no. Once
    /// stored as 0 or 1, the pref is reused and the server is not asked again.
    /// </summary>
    public bool isTestDevice()
    {
        if (isLocalTestDevice == -1)
        {
            int TestDevice_From_Pref = PlayerPrefs.GetInt("isLocalTestDevice", -1);
            if (TestDevice_From_Pref == -1)
            {
                // For live users the advertising id is requested asynchronously and checked
                // through getLocalTestDeviceStatus. This call therefore returns before an answer
                // arrives, while the cached value is still -1.
                if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live)
                {
                    Application.RequestAdvertisingIdentifierAsync
                    (
                        delegate (string advertisingId, bool trackingEnabled, string error)
                        {
                            if (string.IsNullOrEmpty(error))
                            {
                                getLocalTestDeviceStatus(advertisingId);
                            }
                        }
                    );
                }
                else if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                {
                    // Local users are always marked as test devices and the value is stored, so
                    // later calls read it straight from prefs.
                    PlayerPrefs.SetInt("isLocalTestDevice", 1);
                    isLocalTestDevice = 1;
                }
            }
            else
            {
                isLocalTestDevice = TestDevice_From_Pref;
            }
        }
        // While the status is still unknown, local users count as test devices and everyone else
        // does not.
        if (isLocalTestDevice == -1)
        {
            if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
                return true;
            return false;
        }
        else
        {
            return (isLocalTestDevice == 1) ? true : false;
        }
    }
    /// <summary>
    /// Queries the DevicesInfo table by AdvertiseId, its key. Any matching item marks the device as
    /// a test device, and no match marks it as not one. If the query fails, nothing is stored, so
    /// the status stays unknown and a later isTestDevice call asks again.
    /// </summary>
    void getLocalTestDeviceStatus(string AdvertisingId)
    {
        Dictionary<string, AttributeValue> attributeValues = new Dictionary<string, AttributeValue>();
        attributeValues.Add(":v_UniqueId", new AttributeValue { S = AdvertisingId });

        QueryRequest queryRequest = new QueryRequest
        {
            TableName = "DevicesInfo",
            KeyConditionExpression = "AdvertiseId = :v_UniqueId",
            ExpressionAttributeValues = attributeValues
        };

        _client.QueryAsync(queryRequest, (result) =>
        {
            if (result.Exception == null)
            {
                if (result.Response.Items.Count > 0)
                {
                    isLocalTestDevice = 1;
                    PlayerPrefs.SetInt("isLocalTestDevice", 1);
                }
                else
                {
                    isLocalTestDevice = 0;
                    PlayerPrefs.SetInt("isLocalTestDevice", 0);
                }
            }
        });
    }
    /// <summary>
    /// Starts each tournament check whose minimum level the player has passed; each threshold uses
    /// a strict greater-than. isTestDevice is called first only to start loading the cached flag,
    /// and its return value is not used here.
    /// </summary>
    public void CheckForTournaments()
    {
        isTestDevice();
        if (UserProfile.LastUnlokedLevel > Constants.GiftTournament_MinLevel)
        {
            // A completed gift event with no stored event levels is reported as finished;
            // otherwise the current event details are fetched.
            if (PlayerPrefs.GetInt("CompletedGifts", 0) > 0 && string.IsNullOrEmpty(PlayerPrefs.GetString("GiftEventLevels", string.Empty)))
            {
                UpdateGiftEventCompleteUser(PlayerPrefs.GetString("GiftEventId", "0"), true);
            }
            else
            {
                GetEpisodeLevelEventDetails();
            }
        }
        if (UserProfile.LastUnlokedLevel > Constants.LevelTournament_MinLevel)
        {
            // A level tournament already marked as completed is reported to the server instead of
            // fetching a new one.
            if (PlayerPrefs.GetInt("LevelTournamentCompleted", 0) == 1)
            {
                UpdateLevelTournamentCompleteUser(PlayerPrefs.GetString("LevelTournamentId", "0"), true);
            }
            else
                GetLevelTournamentDetails();
        }
        if (UserProfile.LastUnlokedLevel > Constants.CrownTournament_MinLevel)
        {
            GetCrownTournamentDetails();
        }
        // A stored OnFire tournament id means the player has already joined, so the existing slot
        // is checked; with no id, new details are fetched.
        bool isOnFireTournamentExists = PlayerPrefs.GetString("OnFireTournamentId", string.Empty).Equals(string.Empty) ? false : true;
        if (UserProfile.LastUnlokedLevel > Constants.OnFireTournament_MinLevel)
        {
            if (!isOnFireTournamentExists)
            {
                GetOnFireTournamentDetails();
            }
            else
            {
                CheckForOnFireTournamentSlotDetails(UserProfile.uniqueId, PlayerPrefs.GetString("OnFireTournamentId", "0").ToString());
            }
        }

        bool isValentineExists = string.IsNullOrEmpty(PlayerPrefs.GetString("Valent_TournamentId", string.Empty)) ? false : true;
        if (UserProfile.LastUnlokedLevel > Constants.ValentineTournament_MinLevel)
        {
            if (!isValentineExists)
            {
                GetValentineTournamentDetails();
            }
            else
            {
                // For a joined Valentine tournament the details are rebuilt from prefs. Each
                // reward falls back to a fixed list of item_amount pairs when its pref is missing.
                ValentineTournamentDetails valentData = new ValentineTournamentDetails
                {
                    Tournament_Id = PlayerPrefs.GetString("Valent_TournamentId", string.Empty),
                    StartDate = PlayerPrefs.GetString("Valent_TournamentStartTime", string.Empty),
                    EndDate = PlayerPrefs.GetString("Valent_TournamentEndTime", string.Empty),
                    Reward1 = PlayerPrefs.GetString("Valent_TournamentReward1", "UnlimitedLife_60,BubbleFusion_1,PowerPumper_1,BigBomb_1"),
                    Reward2 = PlayerPrefs.GetString("Valent_TournamentReward2", "UnlimitedLife_60,BubbleFusion_1,PowerPumper_1"),
                    Reward3 = PlayerPrefs.GetString("Valent_TournamentReward3", "UnlimitedLife_30,PowerPumper_1"),
                    Reward4 = PlayerPrefs.GetString("Valent_TournamentReward4", "UnlimitedLife_30,PowerPumper_1"),
                    Reward5 = PlayerPrefs.GetString("Valent_TournamentReward5", "PowerPumper_1")
                };
                CheckForValentineTournamentSlotDetails(valentData);
            }
        }
        if (UserProfile.LastUnlokedLevel > Constants.StarTournament_MinLevel)
        {
            TournamentController.Instance.InitTournament();
        }
        if (Singleton<LeaderBoardManager_LC>.Instance.isLeaderboardEneabled)
        {
            Singleton<LeaderBoardManager_LC>.Instance.isSyncCompleted = true;
            GetLeaderBoardScoreDetails();
        }
    }

    /// <summary>
    /// Sets two analytics dimensions from stored purchase data. Dimension 1 buckets the purchase
    /// count: for example, 60 purchases gives MP_Shark and 11 gives LP_Dolphin. Dimension 3 is set
    /// only for payers.
    /// </summary>
    public void GA_InappUserType()
    {
        int TotalInAppCount = PlayerPrefs.GetInt("TotalInAppCount", 0);
        if (TotalInAppCount >= 100)
        {
            GameAnalyticsController.Instance.UserCustomDimension(1, "BP_Whale");
        }
        else if (TotalInAppCount >= 50)
        {
            GameAnalyticsController.Instance.UserCustomDimension(1, "MP_Shark");
        }
        else if (TotalInAppCount >= 11)
        {
            GameAnalyticsController.Instance.UserCustomDimension(1, "LP_Dolphin");
        }
        else if (TotalInAppCount >= 1)
        {
            GameAnalyticsController.Instance.UserCustomDimension(1, "VLP_Star_Fish");
        }
        else
        {
            GameAnalyticsController.Instance.UserCustomDimension(1, "Non_Payers");
        }

        if (TotalInAppCount > 0)
        {
            // Reads total spend from the user XML, with 0.99 passed as the default. Each threshold
            // is exclusive, so a total of 45.50 maps to GT_39_99 and exactly 9.99 maps to LT_9_99.
            float totalAmountSpend = UserProfile.instance.xdoc_userData.Root.Element("TotalSpentAmount").Attribute("value").Value.TryParseFloat(0.99f);
            if (totalAmountSpend > 189.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_189_99");
            }
            else if (totalAmountSpend > 179.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_179_99");
            }
            else if (totalAmountSpend > 169.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_169_99");
            }
            else if (totalAmountSpend > 159.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_159_99");
            }
            else if (totalAmountSpend > 149.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_149_99");
            }
            else if (totalAmountSpend > 139.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_139_99");
            }
            else if (totalAmountSpend > 129.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_129_99");
            }
            else if (totalAmountSpend > 119.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_119_99");
            }
            else if (totalAmountSpend > 109.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_109_99");
            }
            else if (totalAmountSpend > 99.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_99_99");
            }
            else if (totalAmountSpend > 89.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_89_99");
            }
            else if (totalAmountSpend > 79.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_79_99");
            }
            else if (totalAmountSpend > 69.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_69_99");
            }
            else if (totalAmountSpend > 59.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_59_99");
            }
            else if (totalAmountSpend > 49.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_49_99");
            }
            else if (totalAmountSpend > 39.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_39_99");
            }
            else if (totalAmountSpend > 29.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_29_99");
            }
            else if (totalAmountSpend > 19.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_19_99");
            }
            else if (totalAmountSpend > 9.99f)
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "GT_9_99");
            }
            else
            {
                GameAnalyticsController.Instance.UserCustomDimension(3, "LT_9_99");
            }
        }
    }

    private void StartGame()
    {
    }

    //***************************** SYNC DATA WITH SERVER ***********************  

    private void UploadUserLevelData(List<int> lstserverLevelNo, List<LevelData> lstLocalData)
    {
        // Grouping by level number and taking the first of each group removes duplicate levels and
        // keeps first-seen order. For example, 5, 7, 5 becomes 5, 7.
        lstserverLevelNo = lstserverLevelNo.GroupBy(f => f).Select(f => f.FirstOrDefault()).ToList();
        UploadUserLevelDataHelper(lstserverLevelNo, lstLocalData);
    }
}
