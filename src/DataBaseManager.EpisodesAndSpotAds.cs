/*
 * Sends player data to a cloud database and fetches game content from cloud storage. It saves
 * feedback, shop visits, starter-offer views and conditional-offer results as database records
 * through the shared Context. It looks up the episode record for the current app version and
 * platform, and it downloads episode XML files from storage into the persistent episode folder. It
 * parses reward strings into reward lists. It also pages through the banner table, ranks the other
 * games by a priority string, and downloads their icons and banners. A shared counter makes sure
 * the banner list is filled and its sprites are loaded only once, after every image is on disk.
 */
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    #region Functions
    /// <summary>
    /// Builds one feedback record from the profile, the device and the server clock, then saves it
    /// asynchronously. The callback gets Exception or Success. When sync is off or there is no
    /// internet, nothing is saved and the callback is never called, so callers must not wait on it.
    /// </summary>
    public void InsertFeedbackData(string message, Action<RequestStatus> callback)
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            FeedbackData feedbackData = new FeedbackData
            {
                Unique_Id = UserProfile.uniqueId,
                RegisterDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                AppVersion = UserProfile.instance.AppVersion,
                OS = SystemInfo.operatingSystem,
                Platform = UserProfile.instance.PlatForm,
                Model = SystemInfo.deviceModel,
                IsPaying = UserProfile.GetTotalInAppCount() > 1 ? "1" : "0",
                Comment = message,
                FacebookId = FacebookManager.Instance.MeId,
                LastUnlockedLevel = UserProfile.LastUnlokedLevel.ToString(),
                Coin = UserProfile.CoinBalance.ToString(),
                PurchasedCoin = UserProfile.GetPurchasedCoin().ToString(),
                SpentCoin = UserProfile.GetSpentCoin().ToString(),
                FreeCoin = UserProfile.GetFreeCoin().ToString(),
                UserName = UserProfile.instance.GetUserName(),
                AdvertisingId = string.IsNullOrEmpty(AdvertIdController.Instance.AdvertisingId) ? "NA" : AdvertIdController.Instance.AdvertisingId,
                UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
            };

            // The callback runs when the save finishes, not before this method returns.
            Context.SaveAsync(feedbackData, result =>
            {
                if (result.Exception != null)
                {
                    // Error details are logged only for non-live users; live users get just the
                    // Exception status.
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("InsertFeedbackData", result.Exception.Message);
                    }
                    if (callback != null)
                        callback(RequestStatus.Exception);
                    return;
                }
                
                if(callback != null)
                    callback(RequestStatus.Success);
            });
        }
    }

    #region Episode Runtime
    /// <summary>
    /// Asks for episode data only after the player has passed the levels of all static episodes but
    /// the last one, and only when no request is already pending. With 40 levels per episode and
    /// staticEpisodes = 5, the threshold is (5 - 1) * 40 = 160, so level 161 is the first that
    /// triggers the check.
    /// </summary>
    public void CheckForUnlockedLevelAndEpsiodeSync()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable() && UserProfile.LastUnlokedLevel > ((UserProfile.instance.staticEpisodes - 1) * 40) && Status_RuntimeEpisode != "waiting")
        {
            // Set before the request goes out so that a second call made before the response
            // arrives sees "waiting" and skips.
            Status_RuntimeEpisode = "waiting";
            GetEpisodeUpdateData(UserProfile.instance.AppVersion, UserProfile.instance.PlatForm);
        }
    }

    /// <summary>
    /// Entry point for the episode lookup; the record is keyed by app version as hash key and
    /// platform as range key.
    /// </summary>
    public void GetEpisodeUpdateData(string appversion, string platform)
    {
        GetEpisodeUpdateDataHelper(new QueryRequest(), null, appversion, platform);
    }

    /// <summary>
    /// Loads the single episode record for this version and platform, and passes its TotalLevels to
    /// the update manager, which decides whether a new episode exists.
    /// </summary>
    private void GetEpisodeUpdateDataHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated, string appversion, string platform)
    {
        var episodeData = new EpisodeUpdateData();
        Context.LoadAsync<EpisodeUpdateData>(appversion, platform, result =>
        {
            // The status is cleared on every response, including errors, so a failed lookup can be
            // retried on the next call.
            Status_RuntimeEpisode = "GotResponse";
            CheckedForRuntimeEpisodeData = true;
            if (result.Exception == null)
            {
                episodeData = result.Result;
                // When no record exists for this version and platform, the result is null and no
                // episode check is made.
                if (episodeData != null)
                {
                    UpdateManager.Instance.CheckForNewEpisode(episodeData.TotalLevels);
                }
            }
            else
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetEpisodeUpdateDataHelper", result.Exception.Message);
                }
            }
        });
    }
    #endregion

    #region SharingData
    public void InsertSharingData(string sharingFrom, string sharingTo, bool isRewardGiven, bool isShareDone)
    {

    }

    #endregion SharingData

    #region Getting the Runtime Episodes from S3 and saving in Text file
    /// <summary>
    /// Raised once per batch, when the pending download count returns to zero; its arguments are
    /// the folder and the name of the file that finished last.
    /// </summary>
    public static event Action<string, string> OnEpisodeXMLDownloaded;

    /// <summary>
    /// Lists every object under the runtime-episodes prefix in the live or test bucket, then starts
    /// a download for each key that contains the given folder.
    /// </summary>
    public void GetEpisodesTotalXML(string episodebucket)
    {
        ListObjectsRequest request = new ListObjectsRequest();
        if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live)
        {
            request.BucketName = "bubble-shooter";
        }
        else
        {
            request.BucketName = "bubble-shooter-test";
        }
        request.Prefix = "runtime-episodes/";

        S3Client.ListObjectsAsync(request, responseObject =>
        {
            if (responseObject.Exception == null)
            {
                // Each matching file raises the pending count before its download starts, so the
                // count can reach zero only after every download started here has finished.
                responseObject.Response.S3Objects.ForEach((o) =>
                  {
                      if (o.Key.Contains(episodebucket))
                      {
                          // Strips the folder from the key: with folder "runtime-episodes/ep5",
                          // the key "runtime-episodes/ep5/a.xml" gives "a.xml".
                          string name = o.Key.Replace(episodebucket + "/", string.Empty);
                          // The folder's own key gives an empty name and is skipped, so it is
                          // neither counted nor downloaded.
                          if (!string.IsNullOrEmpty(name))
                          {
                              totalXMLToBeDownloaded++;
                              DownloadEpisodeXMLHelper(episodebucket, name);
                          }
                      }
                  });
            }
            else
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("UpdateManager GetEpisodesTotalXML Exception", null);
                }
            }
        }, null);
    }

    /// <summary>
    /// Downloads one named file; the count is raised first, so the completion event still waits on
    /// any batch downloads that are in flight.
    /// </summary>
    public void DownloadEpisodeXML(string episodebucket, string xmlname)
    {
        totalXMLToBeDownloaded++;
        DownloadEpisodeXMLHelper(episodebucket, xmlname);
    }

    /// <summary>
    /// Reads the XML from the folder in the live or test bucket, parses it, and saves it to the
    /// episode directory under an encrypted file name.
    /// </summary>
    void DownloadEpisodeXMLHelper(string episodebucket, string xmlname)
    {
        string bucketname = "bubble-shooter";
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
        {
            bucketname = "bubble-shooter-test";
        }

        // The folder is joined onto the bucket name, so the object key is only the file name.
        S3Client.GetObjectAsync(bucketname + "/" + episodebucket, xmlname, responseObj =>
        {
            string xmlText = null;


            GetObjectResponse response = responseObj.Response;

            if (responseObj.Exception == null && response.ResponseStream != null)
            {
                using (StreamReader reader = new StreamReader(response.ResponseStream))
                {
                    // Trim removes surrounding whitespace before parsing; XDocument.Parse throws
                    // on malformed XML, and then the count is never decremented.
                    xmlText = reader.ReadToEnd().Trim();
                    XDocument doc = XDocument.Parse(xmlText);
                    // Any '/' in the encrypted name is replaced with '#' so the name cannot be
                    // read as a subdirectory when the file is saved.
                    string name = DataEncryptor.Encrypt(xmlname).Replace('/', '#');
                    SaveXMLToDataPathForEpisode(name, doc);
                    totalXMLToBeDownloaded--;
                    // Fires only when the last outstanding file is saved; a failed file is counted
                    // off without firing.
                    if (totalXMLToBeDownloaded == 0 && OnEpisodeXMLDownloaded != null)
                        OnEpisodeXMLDownloaded(episodebucket, xmlname);
                }
            }
            else
            {
                // A failed download is no longer pending, so the files still in flight can end the
                // batch.
                totalXMLToBeDownloaded--;
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("UpdateManager DownloadEpisodeXML Exception", null);
                }
            }
        });
    }

    /// <summary>
    /// Saves the document into the persistent Episodelevels directory; the final true argument is
    /// passed through to XMLParser.SaveXMLToPath.
    /// </summary>
    private void SaveXMLToDataPathForEpisode(string xmlName, XDocument xDoc)
    {
        XMLParser.SaveXMLToPath(xDoc, xmlName, XMLParser.PersistantDirectory.Episodelevels.ToString(), true);
    }
    #endregion Getting the Runtime Episodes from S3 and saving in Text file

    #region ShopData

    /// <summary>
    /// Records one shop visit, but only after the shop has been opened more than twice. A missing
    /// clicked product is stored as "NA". Failures are logged for non-live users and otherwise
    /// dropped, because there is no callback.
    /// </summary>
    public void InsertUserShopDetails(string openFrom, float spentTime, string clickedInApp, int shopOpenBeforePurchase, string screenName, int purchaseStatus)
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable() && UserProfile.GetShopOpenCount() > 2)
        {
            UserShopDetails userShopDetails = new UserShopDetails
            {
                Unique_Id = UserProfile.uniqueId,
                TotalShopOpenCount = UserProfile.GetShopOpenCount(),
                SpentTime = spentTime,
                ClickedInApp = string.IsNullOrEmpty(clickedInApp) ? "NA" : clickedInApp,
                IsPaying = UserProfile.GetTotalInAppCount() > 0 ? 1 : 0,
                TotalInApp = UserProfile.GetTotalInAppCount(),
                OpenFrom = openFrom,
                OpenBeforePurchase = shopOpenBeforePurchase,
                LastUnlockedLevel = UserProfile.LastUnlokedLevel,
                OpenDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                ScreenName = screenName,
                PurchaseStatus = purchaseStatus,
                UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
            };
            // Saved with a default operation config, which has the same effect as the overload
            // without one.
            Context.SaveAsync(userShopDetails, new DynamoDBOperationConfig(), result =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("InsertUserShopDetails", result.Exception.Message);
                    }
                    return;
                }
            });
        }
    }

    #endregion ShopData

    #region Starter Offer
    /// <summary>
    /// Records one starter-offer showing together with the player's progress, session count and how
    /// many times the offer popup has been shown.
    /// </summary>
    public void InsertStarterOfferData(string offertype, int purchaseStatus)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            StarterOfferData starterOfferData = new StarterOfferData
            {
                UniqueId = UserProfile.uniqueId,
                LastUnlockedLevel = UserProfile.LastUnlokedLevel,
                PlayingDay = UserProfile.instance.GetPlayingDay(),
                Plateform = UserProfile.instance.PlatForm,
                AppVersion = UserProfile.instance.AppVersion,
                PopupViewed = StartupOfferController.Instance.GetOfferShowCount(),
                OfferType = offertype,
                SessionCount = SessionManager.Instance.SessionCount,
                OfferShownDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                PurchaseStatus = purchaseStatus,
                UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
            };
            // The retry count comes from the saved data of the player's last unlocked level; if
            // that level has no data, the retry count is 0.
            LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel, string.Empty);
            if (levelData != null)
            {
                starterOfferData.LastLevelRetry = levelData.TotalLevelRetry;
            }
            else
            {
                starterOfferData.LastLevelRetry = 0;
            }
            Context.SaveAsync(starterOfferData, result =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("InsertStarterOfferData", result.Exception.Message);
                    }
                    return;
                }
            });
        }
    }

    #endregion Starter Offer

    #region Conditional Offer
    /// <summary>
    /// Turns strings of the form "Type_Amount" into rewards. For example, "Coins_50" gives type
    /// Coins with amount 50 (if Coins is a member of GameRewardType), and an amount that is not a
    /// number falls back to 1 through TryParseInt. An unknown type makes Enum.Parse throw, and a
    /// string without '_' throws IndexOutOfRangeException.
    /// </summary>
    public List<RewardDetails> GetRewardsList(string[] rewards)
    {
        var rewardList = new List<RewardDetails>();

        foreach (string reward in rewards)
        {
            rewardList.Add(new RewardDetails((GameRewardType)Enum.Parse(typeof(GameRewardType), reward.Split('_')[0]), reward.Split('_')[1].TryParseInt(1)));
        }

        return rewardList;
    }

    /// <summary>
    /// Same as GetRewardsList, with a third '_' part parsed as the subscription type, so each
    /// string must have at least three parts.
    /// </summary>
    public List<SubscriptionRewardDetails> GetRewardsListSubscription(string[] rewards)
    {
        var rewardList = new List<SubscriptionRewardDetails>();

        foreach (string reward in rewards)
        {
            rewardList.Add(new SubscriptionRewardDetails((GameRewardType)Enum.Parse(typeof(GameRewardType), reward.Split('_')[0]), reward.Split('_')[1].TryParseInt(1), (SubscriptionController.SubscriptionTypes)Enum.Parse(typeof(SubscriptionController.SubscriptionTypes), reward.Split('_')[2])));
        }

        return rewardList;
    }

    /// <summary>
    /// Only the part before the first '_' is used, as the reward type; anything after it is
    /// ignored.
    /// </summary>
    public List<CrownRewardDetails> GetCrownRewardsList(string[] rewards)
    {
        var rewardList = new List<CrownRewardDetails>();

        foreach (string reward in rewards)
        {
            rewardList.Add(new CrownRewardDetails((GameRewardType)Enum.Parse(typeof(GameRewardType), reward.Split('_')[0])));
        }

        return rewardList;
    }

    /// <summary>
    /// Keeps one offer record per user and date. It loads the record for the stored range-key date,
    /// waits for the offer-time check, creates a new record when none exists or the old one is
    /// older than the repeat interval, and saves. After a successful save it updates the user
    /// profile.
    /// </summary>
    public void UpdateConditionalOfferData(int offerId, int totalIap, float percentage, float maxIap, int lastTransactionsCount, bool isMaxIapInLast, string conditionId, string offerGiven)
    {
        if (UserProfile.instance.isInternetAvailable() && Constants.AWSSync)
        {
            // The range-key date is fixed the first time it is needed (or when it is "NA"), so
            // later calls keep using the same record.
            if (string.IsNullOrEmpty(DateForOfferTableRangeKey) || DateForOfferTableRangeKey == "NA")
            {
                DateForOfferTableRangeKey = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
            }
            Context.LoadAsync<ConditionalOfferData>(UserProfile.uniqueId, DateForOfferTableRangeKey, result =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("UpdateConditionalOfferData LoadAsyc", result.Exception.Message);
                    }
                    return;
                }
                // Nothing is saved unless CheckOfferTime returns a non-empty server time.
                StartCoroutine(CheckOfferTime(servertime =>
                {
                    if (!string.IsNullOrEmpty(servertime))
                    {
                        ConditionalOfferData conditionalOfferData = result.Result;

                        if (conditionalOfferData != null)
                        {
                            DateTime date = Singleton<IpAddressManager>.Instance.GetCurrentServerTime();
                            // If OfferDate cannot be parsed, TryParse sets the date to
                            // DateTime.MinValue, so the age check below passes and the record is
                            // replaced.
                            DateTime.TryParse(conditionalOfferData.OfferDate, out date);

                            // With a repeat interval of 7, a record dated 10 days ago (10 > 7) is
                            // replaced with fresh values; a record dated 3 days ago is saved again
                            // unchanged.
                            if ((Singleton<IpAddressManager>.Instance.GetCurrentServerTime() - date).TotalDays > FirebaseController.remoteConfig.limited_time_offer_repeat_day)
                            {
                                conditionalOfferData = new ConditionalOfferData
                                {
                                    UniqueId = UserProfile.uniqueId,
                                    Condition_Id = conditionId,
                                    Offer_Id = offerId,
                                    OfferDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                                    Max_IAP = maxIap,
                                    TotalPurchases = totalIap,
                                    TransactionsPercentage = percentage,
                                    TransactionsToCheck = lastTransactionsCount,
                                    MaxIAPInLastTransactions = isMaxIapInLast ? "Yes" : "No",
                                    AppVersion = UserProfile.instance.AppVersion,
                                    Platform = UserProfile.instance.PlatForm,
                                    OfferGiven = offerGiven,
                                    OfferByModule = 1,
                                    UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                                    UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                                };
                            }
                        }
                        else
                        {
                            // The first record for this key also sets UniqueId, which supplies its
                            // hash key.
                            conditionalOfferData = new ConditionalOfferData
                            {
                                UniqueId = UserProfile.uniqueId,
                                Offer_Id = offerId,
                                Condition_Id = conditionId,
                                OfferDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                                Max_IAP = maxIap,
                                TotalPurchases = totalIap,
                                TransactionsPercentage = percentage,
                                TransactionsToCheck = lastTransactionsCount,
                                MaxIAPInLastTransactions = isMaxIapInLast ? "Yes" : "No",
                                AppVersion = UserProfile.instance.AppVersion,
                                Platform = UserProfile.instance.PlatForm,
                                OfferGiven = offerGiven,
                                OfferByModule = 1,
                                UpdatedDate = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                                UpdatedDateTime = Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                            };
                        }

                        Context.SaveAsync(conditionalOfferData, result1 =>
                        {
                            if (result1.Exception != null)
                            {
                                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                {
                                    DebugLogs("UpdateConditionalOfferData SaveAsyc", result1.Exception.Message);
                                }
                                return;
                            }
                            else
                            {
                                // Runs only after the offer record has been saved successfully.
                                UpdateUserProfileData(false, null, false);
                            }
                        });
                    }
                }));
            });
        }
    }
    #endregion Conditional Offer

    #region Spot ad

    /// <summary>
    /// Decides whether to query the banner table again or to reuse the cached list. On the first
    /// run it deletes all saved banner images once, guarded by a PlayerPrefs flag. After that it
    /// queries when no query time is stored or when the stored interval has passed. Otherwise it
    /// counts the expected images and either loads them from disk or downloads them.
    /// </summary>
    void CheckForSpotAdBanners()
    {
        if (PlayerPrefs.GetInt("ImagesDeleteManually", 0) == 0)
        {
            DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Banners");
            if (dir.Exists)
            {
                foreach (FileInfo file in dir.GetFiles())
                {
                    File.Delete(Application.persistentDataPath + "/Banners/" + file.Name);
                }
            }
            // Clearing the last query time forces a fresh query below, so the deleted images are
            // fetched again.
            PlayerPrefs.SetString("LastQueryForSpotAd", string.Empty);
            PlayerPrefs.SetInt("ImagesDeleteManually", 1);
        }
        if (PlayerPrefs.GetString("LastQueryForSpotAd", string.Empty) == string.Empty)
        {
            // The query interval is taken from temporaryTimeForQuery and saved together with the
            // query time, so later checks compare against it.
            PlayerPrefs.SetInt("TimeForQuery", temporaryTimeForQuery);
            PlayerPrefs.SetString("LastQueryForSpotAd", DateTime.UtcNow.ToString("yyyy-MM-dd HH':'mm':'ss"));
            GetSpotAddData();
        }
        else
        {
            UserProfile.instance.FillSpotAdPriorityList();
            // The stored time is UTC text in a fixed format, and it is compared with UtcNow. With
            // an interval of 24 and a last query 10 hours ago, 10 < 24, so the cached list is
            // used.
            DateTime savedDateTime = DateTime.Parse(PlayerPrefs.GetString("LastQueryForSpotAd", DateTime.UtcNow.ToString("yyyy-MM-dd HH':'mm':'ss")));
            TimeSpan timeDifference = DateTime.UtcNow - savedDateTime;
            double hoursDifference = timeDifference.TotalHours;
            if (hoursDifference >= PlayerPrefs.GetInt("TimeForQuery", 0))
            {
                // The list is replaced before the query, because FillSpotAdBannerData adds to it
                // for every row.
                spotAdPriorityList = null;
                spotAdPriorityList = new List<OtherGamesBanner>();
                PlayerPrefs.SetInt("TimeForQuery", temporaryTimeForQuery);
                PlayerPrefs.SetString("LastQueryForSpotAd", DateTime.UtcNow.ToString("yyyy-MM-dd HH':'mm':'ss"));
                GetSpotAddData();
            }
            else
            {
                // Counts every comma-separated icon and banner name. For example, icons "a,b" and
                // banner "c" count as 3. A completion step in DownloadSpotAdBanners waits for this
                // total.
                numberOfImagesToDownload = 0;
                for (int i = 0; i < 2; i++)
                {
                    foreach (OtherGamesBanner bannerDetails in UserProfile.SpotAdPriorityList)
                    {
                        if (i == 0)
                        {
                            List<string> iconnames = bannerDetails.IconName.Split(',').ToList<string>();
                            numberOfImagesToDownload += iconnames.Count;
                        }
                        else if (i == 1)
                        {
                            List<string> bannerNames = bannerDetails.BannerName.Split(',').ToList<string>();
                            numberOfImagesToDownload += bannerNames.Count;
                        }
                    }
                }

                // If the Banners folder exists, its images are assumed to be present and are
                // loaded directly; otherwise every image is downloaded again.
                DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath + "/Banners");
                if (dir.Exists)
                {
                    SpotAdsManager.Instance.FillSpotAdListData();
                    CrossPromotionBannerManager.Instance.LoadSpotAdSprites("Banners");
                }
                else
                {
                    for (int i = 0; i < 2; i++)
                    {
                        foreach (OtherGamesBanner bannerDetails in UserProfile.SpotAdPriorityList)
                        {
                            if (i == 0)
                            {
                                List<string> iconnames = bannerDetails.IconName.Split(',').ToList<string>();
                                foreach (string _icon in iconnames)
                                {
                                    DownloadSpotAdBanners(_icon);
                                }
                            }
                            else if (i == 1)
                            {
                                List<string> bannerNames = bannerDetails.BannerName.Split(',').ToList<string>();
                                foreach (string _banner in bannerNames)
                                {
                                    DownloadSpotAdBanners(_banner);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queries the banner table only after the user type is known. The default value means the type
    /// is not known yet, so a coroutine resolves it and this method runs again. If the type is
    /// still the default, nothing is queried.
    /// </summary>
    public void GetSpotAddData()
    {
        if (IpAddressManager.Instance.gameUserType != default(IpAddressManager.GameUser))
        {
            GetSpotAddDataHelper(null);
        }
        else
        {
            StartCoroutine(IpAddressManager.Instance.CheckForLocalUser(obj =>
            {
                if (obj != default(IpAddressManager.GameUser))
                {
                    GetSpotAddData();
                }
            }));
        }
    }

    /// <summary>
    /// Scans the banner table one page at a time. Each page passes its LastEvaluatedKey to the next
    /// call, until a page returns no key. Only then are the collected games ranked, stored and
    /// their images downloaded.
    /// </summary>
    void GetSpotAddDataHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        ScanRequest request = new ScanRequest
        {
            TableName = "other_game_bannernew",
            ExclusiveStartKey = lastKeyEvaluated
        };

        _client.ScanAsync(request, result =>
        {
            if (result.Exception == null)
            {
                foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                {
                    FillSpotAdBannerData(item);
                }

                lastKeyEvaluated = result.Response.LastEvaluatedKey;

                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetSpotAddDataHelper(result.Response.LastEvaluatedKey);
                }
                else
                {
                    // The priority string comes from this game's own row, which
                    // FillSpotAdBannerData stores in PlayerPrefs while the scan runs.
                    tempSpotAdPriorityList = null;
                    tempSpotAdPriorityList = new List<OtherGamesBanner>();
                    string priority = PlayerPrefs.GetString("SpotAdPriority", string.Empty);
                    for (int i = 0; i < spotAdPriorityList.Count; i++)
                    {
                        // This is a substring test, so a game name is kept if it appears anywhere
                        // inside the priority string.
                        if (priority.Contains(spotAdPriorityList[i].GameName))
                        {
                            tempSpotAdPriorityList.Add(spotAdPriorityList[i]);
                        }
                    }
                    int id = 0;
                    List<string> list = new List<string>();
                    if (priority != null)
                    {
                        list = priority.Split(',').ToList();
                    }
                    // Each game gets its 1-based position in the comma-separated priority. With
                    // "A,B,C", game C gets ID 3. Sorting by ID then puts the games in the order of
                    // the priority string.
                    foreach (string s in list)
                    {
                        id++;
                        for (int i = 0; i < tempSpotAdPriorityList.Count; i++)
                        {
                            if (tempSpotAdPriorityList[i].GameName == s)
                            {
                                tempSpotAdPriorityList[i].ID = id;
                                break;
                            }
                        }
                    }
                    tempSpotAdPriorityList = tempSpotAdPriorityList.OrderBy(f => f.ID).ToList();
                    UserProfile.instance.AddDataToSpotAdXML(tempSpotAdPriorityList);
                    // Same counting as in CheckForSpotAdBanners, done before any download starts,
                    // so the completion check has the full total.
                    numberOfImagesToDownload = 0;
                    for (int i = 0; i < 2; i++)
                    {
                        foreach (OtherGamesBanner bannerDetails in tempSpotAdPriorityList)
                        {
                            if (i == 0)
                            {
                                List<string> iconnames = bannerDetails.IconName.Split(',').ToList<string>();
                                numberOfImagesToDownload += iconnames.Count;
                            }
                            else if (i == 1)
                            {
                                List<string> bannerNames = bannerDetails.BannerName.Split(',').ToList<string>();
                                numberOfImagesToDownload += bannerNames.Count;
                            }
                        }
                    }

                    for (int i = 0; i < 2; i++)
                    {
                        foreach (OtherGamesBanner bannerDetails in tempSpotAdPriorityList)
                        {
                            if (i == 0)
                            {
                                List<string> iconnames = bannerDetails.IconName.Split(',').ToList<string>();
                                foreach (string _icon in iconnames)
                                {
                                    DownloadSpotAdBanners(_icon);
                                }
                            }
                            else if (i == 1)
                            {
                                List<string> bannerNames = bannerDetails.BannerName.Split(',').ToList<string>();
                                foreach (string _banner in bannerNames)
                                {
                                    DownloadSpotAdBanners(_banner);
                                }
                            }
                        }
                    }
                }
            }
        }, null);
    }

    /// <summary>
    /// Maps one table row to a banner entry by attribute name and reads only string values; unknown
    /// attributes are ignored. The row for this game is not added to the list; only its priority
    /// string is saved.
    /// </summary>
    public void FillSpotAdBannerData(Dictionary<string, AttributeValue> attributeList)
    {
        OtherGamesBanner otherGamesData = new OtherGamesBanner();
        foreach (KeyValuePair<string, AttributeValue> kvp in attributeList)
        {
            switch (kvp.Key.ToString())
            {
                case "GameName":
                    otherGamesData.GameName = kvp.Value.S;
                    break;
                case "PackageName":
                    otherGamesData.PackageName = kvp.Value.S;
                    break;
                case "IosAppId":
                    otherGamesData.IosAppId = kvp.Value.S;
                    break;
                case "IconName":
                    otherGamesData.IconName = kvp.Value.S;
                    break;
                case "BannerName":
                    otherGamesData.BannerName = kvp.Value.S;
                    break;
                case "OtherGamePriority":
                    otherGamesData.OtherGamePriority = kvp.Value.S;
                    break;
            }
        }
        if (otherGamesData.GameName != Constants.ShortGameName)
        {
            spotAdPriorityList.Add(otherGamesData);
        }
        else
        {
            PlayerPrefs.SetString("SpotAdPriority", otherGamesData.OtherGamePriority);
        }
    }

    /// <summary>
    /// Gets one image for the banner list. The storage folder depends on whether the user is live
    /// and whether the name contains "Icon". An image already on disk is only counted. When
    /// downloaded plus already-saved images reach the expected total, the list is filled and the
    /// sprites are loaded.
    /// </summary>
    public void DownloadSpotAdBanners(string bannerName)
    {
        string bucketName = "spotadbanner/banners&icons";

        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
        {
            bucketName = "spotadbanner-test1/banners&icons";
        }
        if (bannerName.Contains("Icon"))
        {
            bucketName = "spotadbanner/banners&iconsnew";
            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
            {
                bucketName = "spotadbanner-test1/FCBSpotAdBottomCornerIcon";
            }
        }
        if (!CrossPromotionBannerManager.Instance.CheckIfBannerExists(bannerName))
        {
            S3Client.GetObjectAsync(bucketName, bannerName, responseObj =>
            {
                // A failed download is not counted, so the completion step for this batch does not
                // run.
                if (responseObj.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("DownloadBanner ", responseObj.Exception.ToString());
                    }
                    return;
                }
                else
                {
                    byte[] data = null;
                    GetObjectResponse response = responseObj.Response;

                    Stream responseStream = response.ResponseStream;
                    if (responseStream != null)
                    {
                        using (StreamReader reader = new StreamReader(response.ResponseStream))
                        {
                            using (MemoryStream memory = new MemoryStream())
                            {
                                // Copies the response into memory in 512-byte chunks until Read
                                // returns 0, which gives the full image bytes.
                                var buffer = new byte[512];
                                var bytesRead = default(int);
                                while ((bytesRead = reader.BaseStream.Read(buffer, 0, buffer.Length)) > 0)
                                    memory.Write(buffer, 0, bytesRead);
                                data = memory.ToArray();
                            }
                        }

                        // The bytes are converted to a texture and saved under the banner's own
                        // name, so CheckIfBannerExists can find it next time.
                        CrossPromotionBannerManager.Instance.SaveBannerToPath(bytesToTexture2D(data), bannerName);
                        totalDownloadedBanners++;
                        if (totalDownloadedBanners + totalSavedBanners == numberOfImagesToDownload)
                        {
                            SpotAdsManager.Instance.FillSpotAdListData();
                            CrossPromotionBannerManager.Instance.LoadSpotAdSprites("Banners");
                        }
                    }
                }
            });
        }
        else
        {
            totalSavedBanners++;
            if (totalDownloadedBanners + totalSavedBanners == numberOfImagesToDownload)
            {
                SpotAdsManager.Instance.FillSpotAdListData();
                CrossPromotionBannerManager.Instance.LoadSpotAdSprites("Banners");
            }
        }
    }
    #endregion Spot ad
    #endregion Functions
}
