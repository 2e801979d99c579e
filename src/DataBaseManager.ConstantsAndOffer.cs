/*
 * Keeps the game's cloud-side state in step with the player: popup and banner counters for each
 * player, tuning constants, promo banner images and a personal timed offer. The counter methods
 * load the player's DynamoDB row by UserProfile.uniqueId. If the row exists, they add 1 to a
 * column named after the popup or banner. If it does not, they create the row first and then
 * return through the same update methods. Constants are read by a paged table scan and written
 * into PlayerPrefs or fields one item at a time. The offer flow runs SetUserOfferId, then
 * GetUserOfferData (which fills OfferController and InAppDataManager), then a countdown whose
 * expiry goes through ResetOfferData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Facebook.MiniJSON;
using Firebase;
using Firebase.Analytics;
using Firebase.RemoteConfig;
using Amazon.Runtime;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.CognitoIdentity;
using Amazon.CognitoIdentity.Model;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    #region GET CROSS PROMOTION DATA

    #region Spot Ad

    /// <summary>
    /// Creates the player's spot-ad row with both stored counters at 0. Once the save succeeds, it
    /// counts the popup view and, when a banner name was given, the banner click through the update
    /// methods below. The update methods call this when their load finds no row, so a first view of
    /// popup "P" runs update, then insert, then update, and ends with P = 1. A failed save ends the
    /// chain with nothing counted.
    /// </summary>
    public void InsertIndividualDataForSpotAd(string popupName, string clickedBannerName)
    {
        // Counting needs AWSSync and a live connection; otherwise the call is dropped without any
        // message.
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            SpotAdIndividualData myDetails = new SpotAdIndividualData();
            myDetails.UniqueId = UserProfile.uniqueId;
            myDetails.PopupViewedFromLC = 0;
            myDetails.PopupViewedFromEpisode = 0;
            // The lambda runs only when the save completes, so the follow-up updates start after
            // the row exists and their load can find it.
            Context.SaveAsync(myDetails, (result) =>
            {
                if (result.Exception == null)
                {
                    UpdateIndividualDataForSpotAdPopupViewed(popupName, clickedBannerName);
                    if (clickedBannerName != string.Empty || !string.IsNullOrEmpty(clickedBannerName))
                    {
                        UpdateIndividualDataForSpotAdBannerClicked(popupName, clickedBannerName);
                    }
                }
                else
                {
                    // Save errors are logged only for users who are not GameUser.Live; Live
                    // players get no message.
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("InsertIndividualDataForSpotAd PutItemAsync", result.Exception.Message);
                    }
                }
            });
        }
    }

    /// <summary>
    /// Counts one view of popupName for the current player, but only once the user type is no
    /// longer Loading. When the row exists it sends an ADD of 1 to the column named popupName.
    /// DynamoDB treats a missing numeric column as 0, so the first ADD leaves it at 1, and a column
    /// at 3 becomes 4. clickedBannerName is passed on only when the row has to be created.
    /// </summary>
    public void UpdateIndividualDataForSpotAdPopupViewed(string popupName, string clickedBannerName = "")
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Loading)
                {
                    SpotAdIndividualData myDetails = new SpotAdIndividualData();
                    // The load uses the same UniqueId hash key as the update request below, so
                    // both address the single row kept for each player.
                    Context.LoadAsync<SpotAdIndividualData>(UserProfile.uniqueId, (result) =>
                    {
                        if (result.Exception == null)
                        {
                            myDetails = result.Result;

                            // A missing row sends control to InsertIndividualDataForSpotAd, which
                            // saves the row and calls back into this method. A load error ends the
                            // call here without logging.
                            if (myDetails == null)
                            {
                                InsertIndividualDataForSpotAd(popupName, clickedBannerName);
                            }
                            else
                            {
                                // ADD increments on the server, so two devices counting at the
                                // same time do not overwrite each other the way a load-modify-save
                                // would. The popup name enters through the #a placeholder, so
                                // names with spaces, dots or reserved words still work as column
                                // names.
                                var request = new UpdateItemRequest
                                {
                                    TableName = spotAdIndividualDataTableName,
                                    Key = new Dictionary<string, AttributeValue>() { { "UniqueId", new AttributeValue { S = UserProfile.uniqueId } } },
                                    UpdateExpression = "ADD #a :val",
                                    ExpressionAttributeNames = new Dictionary<string, string>()
                                {
                                    {"#a", popupName },
                                },
                                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                                {
                                    {":val",new AttributeValue {
                                        N =  "1"
                                    }}
                                }
                                };
                                // _client is the low-level DynamoDB client. Only a failure is
                                // acted on, and it is logged for users who are not Live.
                                _client.UpdateItemAsync(request, (result1) =>
                                {
                                    if (result1.Exception != null)
                                    {

                                        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                        {
                                            DebugLogs("UpdateIndividualDataForSpotAd", result1.Exception.Message);
                                        }
                                    }
                                });
                            }
                        }

                    });
                }
                else
                {
                    // While the user type is Loading, CheckForLocalUser runs as a coroutine and
                    // its callback calls UpdateUserProfileData once the type resolves. This popup
                    // view is not retried on that path.
                    StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((type) =>
                    {
                        if (type != IpAddressManager.GameUser.Loading)
                        {
                            UpdateUserProfileData();
                        }
                    }));
                }

            }
        }
    }

    /// <summary>
    /// Counts one click on the banner column clickedBannerName, with the same gating and ADD-by-1
    /// update as the popup-view method. popupName is used only when no row exists: the insert path
    /// then counts a view of popupName as well as this click.
    /// </summary>
    public void UpdateIndividualDataForSpotAdBannerClicked(string popupName, string clickedBannerName = "")
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Loading)
                {
                    SpotAdIndividualData myDetails = new SpotAdIndividualData();
                    Context.LoadAsync<SpotAdIndividualData>(UserProfile.uniqueId, (result) =>
                    {
                        if (result.Exception == null)
                        {
                            myDetails = result.Result;

                            if (myDetails == null)
                            {
                                InsertIndividualDataForSpotAd(popupName, clickedBannerName);
                            }
                            else
                            {
                                // Identical to the popup-view request except that the #a
                                // placeholder maps to clickedBannerName, so each banner gets its
                                // own counter column.
                                var request = new UpdateItemRequest
                                {
                                    TableName = spotAdIndividualDataTableName,
                                    Key = new Dictionary<string, AttributeValue>() { { "UniqueId", new AttributeValue { S = UserProfile.uniqueId } } },
                                    UpdateExpression = "ADD #a :val",
                                    ExpressionAttributeNames = new Dictionary<string, string>()
                                {
                                    {"#a", clickedBannerName },
                                },
                                    ExpressionAttributeValues = new Dictionary<string, AttributeValue>()
                                {
                                    {":val",new AttributeValue {
                                        N =  "1"
                                    }}
                                }
                                };
                                _client.UpdateItemAsync(request, (result1) =>
                                {
                                    if (result1.Exception != null)
                                    {

                                        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                        {
                                            DebugLogs("UpdateIndividualDataForSpotAd", result1.Exception.Message);
                                        }
                                    }
                                });
                            }
                        }

                    });
                }
                else
                {
                    // Same deferral as the popup-view method: the click is not counted on this
                    // path, and only UpdateUserProfileData runs once the user type resolves.
                    StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((type) =>
                    {
                        if (type != IpAddressManager.GameUser.Loading)
                        {
                            UpdateUserProfileData();
                        }
                    }));
                }

            }
        }
    }

    #endregion

    #region AmazonServerConstants
    /// <summary>
    /// Starts reading the constants table from its first page, but only once the user type has left
    /// Loading. Before that, the call does nothing and has to be made again later.
    /// </summary>
    public void GetAllConstantsValues()
    {
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Loading)
        {
            GetAllConstantsValuesHelper(null);
        }
    }

    /// <summary>
    /// Scans one page of the bubble_constants table, starting after lastKeyEvaluated (null means
    /// the first page), and hands each item to FillBubbleConstantsData. It then calls itself with
    /// the page's LastEvaluatedKey while DynamoDB reports more data. A table read in three pages
    /// therefore runs three scans, and each page's items are applied before the next request goes
    /// out. A failed page is logged and stops the walk; constants already applied are kept.
    /// </summary>
    public void GetAllConstantsValuesHelper(Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
            ScanRequest scanRequest = new ScanRequest
        {
            TableName = "bubble_constants",
            ExclusiveStartKey = lastKeyEvaluated
        };

            _client.ScanAsync(scanRequest, (result) =>
            {
                if (result.Exception == null)
                {
                    foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                    {
                        FillBubbleConstantsData(item);
                    }

                    lastKeyEvaluated = result.Response.LastEvaluatedKey;

                    // On the last page DynamoDB returns no key or an empty one, and either ends
                    // the recursion.
                    if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                    {
                        GetAllConstantsValuesHelper(result.Response.LastEvaluatedKey);
                    }
                }
                else
                {
                    DebugLogs("GetAllConstantsValuesHelper", result.Exception.Message);
                }
            });
    }

    /// <summary>
    /// Reads the item's ConstantName and ConstantValue strings, ignores every other attribute, and
    /// applies the value according to which BubbleConstants name it carries. An item without
    /// ConstantName matches nothing and changes nothing.
    /// </summary>
    public void FillBubbleConstantsData(Dictionary<string, AttributeValue> attributeList)
    {
        BubbleConstantsData databaseConstantsData = new BubbleConstantsData();
        foreach (KeyValuePair<string, AttributeValue> valuePair in attributeList)
        {
            string attributeName = valuePair.Key;
            AttributeValue value = valuePair.Value;

            switch (attributeName)
            {
                case "ConstantName":
                    databaseConstantsData.ConstantName = value.S;
                    break;
                case "ConstantValue":
                    databaseConstantsData.ConstantValue = value.S;
                    break;
            }
        }

        // The version check is a separate if, outside the chain below, and hands the raw value
        // string to CheckForGameUpdate.
        if (databaseConstantsData.ConstantName == BubbleConstants.Google_Update_Version.ToString())
        {
            CheckForGameUpdate(databaseConstantsData.ConstantValue);
        }

        if (databaseConstantsData.ConstantName == BubbleConstants.SpotAdQueryTime.ToString())
        {
            // SpotAdQueryTime goes into the temporaryTimeForQuery field rather than PlayerPrefs,
            // so it lasts only for this session or until the next scan.
            temporaryTimeForQuery = databaseConstantsData.ConstantValue.TryParseInt();
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.LimitedOfferCapLimit.ToString())
        {
            // Each remaining constant is parsed with TryParseInt and stored as an int in
            // PlayerPrefs under its own key. The number passed along differs by key: 14 here, 2
            // for the first retry key.
            PlayerPrefs.SetInt("LimitedOfferCapLimit", databaseConstantsData.ConstantValue.TryParseInt(14));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_20.ToString())
        {
            // Retry constants use their enum name as the PlayerPrefs key, so readers must look up
            // "Level_Retry_Upto_20" and the like by exactly those strings.
            PlayerPrefs.SetInt("Level_Retry_Upto_20", databaseConstantsData.ConstantValue.TryParseInt(2));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_30.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_30", databaseConstantsData.ConstantValue.TryParseInt(3));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_40.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_40", databaseConstantsData.ConstantValue.TryParseInt(4));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_60.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_60", databaseConstantsData.ConstantValue.TryParseInt(5));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_80.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_80", databaseConstantsData.ConstantValue.TryParseInt(5));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_100.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_100", databaseConstantsData.ConstantValue.TryParseInt(7));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_120.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_120", databaseConstantsData.ConstantValue.TryParseInt(7));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_140.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_140", databaseConstantsData.ConstantValue.TryParseInt(10));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_160.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_160", databaseConstantsData.ConstantValue.TryParseInt(10));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_180.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_180", databaseConstantsData.ConstantValue.TryParseInt(13));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.Level_Retry_Upto_200.ToString())
        {
            PlayerPrefs.SetInt("Level_Retry_Upto_200", databaseConstantsData.ConstantValue.TryParseInt(10));
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.LCLeaderBoardLevelSlot.ToString()) 
        {
            // The three leaderboard constants are stored under LeaderBoard_ keys rather than their
            // enum names, and TryParseInt gets no second argument for them.
            PlayerPrefs.SetInt("LeaderBoard_LevelSlot", databaseConstantsData.ConstantValue.TryParseInt());
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.LCLeaderBoardDays.ToString()) 
        {
            PlayerPrefs.SetInt("LeaderBoard_Days", databaseConstantsData.ConstantValue.TryParseInt());
        }
        else if (databaseConstantsData.ConstantName == BubbleConstants.LCLeaderBoardUserCount.ToString()) 
        {
            PlayerPrefs.SetInt("LeaderBoard_UserCount", databaseConstantsData.ConstantValue.TryParseInt());
        }
    }
    #endregion
    #region FireBaseServerConstants

    /// <summary>
    /// Requests get_pp_constants.php under FBDatabaseURL and walks the JSON: a "data" list of
    /// objects whose fields are themselves objects. Each inner value is converted to a string and
    /// stored as ConstantName or ConstantValue. When an inner object has several entries, each one
    /// overwrites the previous, so the last one read is kept. The casts throw if the response has
    /// any other shape.
    /// </summary>
    IEnumerator FBGetAllConstantsValuesHelper()
    {
        string url = FBDatabaseURL + "get_pp_constants.php";

        var www = new WWW(url);

        yield return www;

        if (www.error == null)
        {

            var dict = Json.Deserialize(www.text) as Dictionary<string, object>;
            if (dict.ContainsKey("data"))
            {
                List<object> gemsData = (List<object>)dict["data"];

                foreach (Dictionary<string, object> dict2 in gemsData)
                {
                    BubbleConstantsData individualData = new BubbleConstantsData();
                    foreach (KeyValuePair<string, object> dict3 in dict2)
                    {
                        Dictionary<string, object> d4 = (Dictionary<string, object>)dict3.Value;
                        foreach (KeyValuePair<string, object> k in d4)
                        {
                            switch (dict3.Key)
                            {
                                case "ConstantName":
                                    individualData.ConstantName = k.Value.ToString();
                                    break;
                                case "ConstantValue":
                                    individualData.ConstantValue = k.Value.ToString();
                                    break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            DebugLogs("get constant data error = " + www.error);
        }
    }
    #endregion

    /// <summary>
    /// Compares versions part by part as integers: "2.1.4" beats a current "2.1.3", and "2.10.0"
    /// beats a current "2.9.9". A newer remote version is stored in
    /// AvailableAppVersion, UpdateAvailable is set to 1, and the update screen is requested. None
    /// of these flags is cleared here when the versions are equal.
    /// </summary>
    void CheckForGameUpdate(string retrievedVersion)
    {
        if (retrievedVersion != null)
        {
            if (CompareVersionParts(UserProfile.instance.AppVersion, retrievedVersion) < 0)
            {
                PlayerPrefs.SetString("AvailableAppVersion", retrievedVersion);
                    PlayerPrefs.SetInt("UpdateAvailable", 1);
                    UserProfile.instance.doShowUpdateScreen = true;
            }
        }
    }

    private int CompareVersionParts(string a, string b)
    {
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            int x = 0, y = 0;
            if (i < pa.Length) int.TryParse(pa[i], out x);
            if (i < pb.Length) int.TryParse(pb[i], out y);
            if (x != y) return x.CompareTo(y);
        }
        return 0;
    }

    #endregion

    /// <summary>
    /// Fetches a promo banner image from S3 only when CrossPromotionBannerManager has no saved
    /// copy. It decodes the image to a texture and hands it back to be saved under the same name.
    /// Failures are logged for users who are not Live and leave nothing saved, so a later call
    /// tries again.
    /// </summary>
    void DownloadBanner(string bannerName)
    {
        if (!CrossPromotionBannerManager.Instance.CheckIfBannerExists(bannerName))
        {
            string pathForData = "bubble-shooter/other-games-banners";

            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
            {
                pathForData = "bubble-shooter/other-games-banners";
            }
            pathForData = "bubble-shooter/other-games-banners";

            // The first argument is the S3 bucket path and bannerName is the object key, so the
            // banner must be stored in S3 under exactly the name used locally.
            S3Client.GetObjectAsync(pathForData, bannerName, (responseObj) =>
            {
                // Process response.
                if (responseObj.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    {
                        DebugLogs("DownloadBanner ", responseObj.Exception.ToString());
                    }
                }
                else
                {
                    byte[] imageByteArray = null;
                    var Obj = responseObj.Response;

                    Stream stream = Obj.ResponseStream;
                    if (stream != null)
                    {
                        // The whole body is read in one ReadBytes call sized from the stream's
                        // Length. Disposing the reader also closes the response stream.
                        using (var memoryStream = new BinaryReader(Obj.ResponseStream))
                        {
                            imageByteArray = memoryStream.ReadBytes((int)Obj.ResponseStream.Length);

                        }
                        
                        CrossPromotionBannerManager.Instance.SaveBannerToPath(bytesToTexture2D(imageByteArray), bannerName);

                    }
                }

            });
        }
    }

    /// <summary>
    /// Builds a texture from encoded image bytes. The 4×4 RGBA32 size is only a starting point,
    /// because Texture2D.LoadImage replaces the size and format with those of the decoded PNG or
    /// JPG data.
    /// </summary>
    public Texture2D bytesToTexture2D(byte[] imageBytes)
    {
        Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        tex.LoadImage(imageBytes);
        return tex;
    }

    #region Offer

    /// <summary>
    /// Records the player's offer id. A positive id also marks a fetch as running, stores today's
    /// server date as "yyyy-MM-dd" in DateForOfferTableRangeKey, and starts GetUserOfferData. An id
    /// of 0 or less is stored without any fetch. When AWSSync is off, the method does nothing.
    /// </summary>
    public void SetUserOfferId(int offerId)
    {
        if (Constants.AWSSync)
        {
            if (offerId > 0)
            {
                UserOfferId = offerId;
                isFetchingOfferData = true;
                // The date comes from IpAddressManager's server time, not the device clock.
                DateForOfferTableRangeKey = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
                GetUserOfferData();
            }
            else
            {
                UserOfferId = offerId;
            }
        }
    }

    /// <summary>
    /// Loads the DynamicOfferDetails row keyed by UserOfferId and copies its title, type, SKUs and
    /// discount into OfferController. It then rewrites each matching InAppData entry with this
    /// offer's rewards and discount, and finally passes Hours and CountdownHours to
    /// LoadUserOfferData. If no row exists, nothing changes and isFetchingOfferData stays as
    /// SetUserOfferId set it.
    /// </summary>
    public void GetUserOfferData()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
                    DynamicOfferDetails dynamicOfferData = new DynamicOfferDetails();
                    Context.LoadAsync<DynamicOfferDetails>(UserOfferId, (AmazonDynamoDBResult<DynamicOfferDetails> result) =>
                    {
                        if (result.Exception == null)
                        {
                            dynamicOfferData = result.Result;

                            if (dynamicOfferData != null)
                            {
                                OfferController.Instance.OfferTitle = dynamicOfferData.Title;
                                OfferController.Instance.OfferDynamoDBName = dynamicOfferData.DynamoDBName;
                                OfferController.Instance.OfferPurchaseType = dynamicOfferData.Type;

                                // Sku is a comma-separated list whose pieces are not trimmed, so
                                // each piece must match an InAppData sku exactly, spaces included.
                                OfferController.Instance.OfferInAppSkus = dynamicOfferData.Sku.Split(',');
                                OfferController.Instance.OfferDiscount = dynamicOfferData.DiscountValue;
                                foreach (var sku in OfferController.Instance.OfferInAppSkus)
                                {

                                    List<PurchaseRewards> purchaseRewards = new List<PurchaseRewards>();

                                    int rewardText = 0;
                                    int discountVal = 0;
                                    // The granted coin amount comes from the fixed SKU table,
                                    // while the displayed rewardText uses the row's BundleCoins or
                                    // Coins. For example, a SKU ending in spuserofferbundle2 with
                                    // BundleCoins 40 shows "40" but grants a coins reward of 30.
                                    // An unlisted SKU adds a coins reward of 0.
                                    int newCoinValues = GetNewCoinValuesFromSKU(sku);
                                    // SKUs containing "bundle" (case-sensitive) get coins plus
                                    // every power-up whose count is above 0, and the offer's
                                    // DiscountValue. All other SKUs get coins only, with
                                    // CoinDiscountValue.
                                    if (sku.Contains("bundle"))
                                    {
                                        if (dynamicOfferData.BundleCoins > 0)
                                        {
                                            rewardText = dynamicOfferData.BundleCoins;
                                            purchaseRewards.Add(new PurchaseRewards("coins", newCoinValues));
                                        }

                                        if (dynamicOfferData.GamePlayRainbow > 0)
                                        {
                                            // Power-ups are identified by fixed "power-N" ids; a
                                            // count of 0 leaves that power-up out of the bundle.
                                            purchaseRewards.Add(new PurchaseRewards("power-4", dynamicOfferData.GamePlayRainbow));
                                        }
                                        if (dynamicOfferData.GamePlaySwap > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-5", dynamicOfferData.GamePlaySwap));
                                        }
                                        if (dynamicOfferData.RainbowBubbleFusion > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-6", dynamicOfferData.RainbowBubbleFusion));
                                        }
                                        if (dynamicOfferData.GamePlayBigBomb > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-7", dynamicOfferData.GamePlayBigBomb));
                                        }
                                        if (dynamicOfferData.OnfirePowerPumper > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-8", dynamicOfferData.OnfirePowerPumper));
                                        }
                                        if (dynamicOfferData.SurpriseBubbleBlower > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-9", dynamicOfferData.SurpriseBubbleBlower));
                                        }
                                        if (dynamicOfferData.BossRollingPin > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-10", dynamicOfferData.BossRollingPin));
                                        }
                                        if (dynamicOfferData.InfiniteLife > 0)
                                        {
                                            purchaseRewards.Add(new PurchaseRewards("power-20", dynamicOfferData.InfiniteLife));
                                        }
                                        discountVal = dynamicOfferData.DiscountValue;
                                    }
                                    else
                                    {
                                        if (dynamicOfferData.Coins > 0)
                                        {
                                            rewardText = dynamicOfferData.Coins;
                                            purchaseRewards.Add(new PurchaseRewards("coins", newCoinValues));
                                        }
                                        // GemsOfferDiscount is reassigned for every non-bundle
                                        // SKU, each time with the same row value.
                                        OfferController.Instance.GemsOfferDiscount = dynamicOfferData.CoinDiscountValue;
                                        discountVal = dynamicOfferData.CoinDiscountValue;
                                    }

                                    // SKUs with no InAppData entry are skipped. A matching entry
                                    // gets the reward text, the reward list, the discount, and an
                                    // actualprice built by RemoveCurrenncySymbol from its price
                                    // and the discount.
                                    int index = InAppDataManager.Instance.InAppData.FindIndex(f => f.sku == sku);
                                    if (index > -1)
                                    {
                                        InAppDataManager.Instance.InAppData[index].rewardtext = rewardText.ToString();
                                        InAppDataManager.Instance.InAppData[index].purchaserewardsdata = purchaseRewards;
                                        InAppDataManager.Instance.InAppData[index].discount = discountVal;
                                        InAppDataManager.Instance.InAppData[index].actualprice = InAppDataManager.Instance.RemoveCurrenncySymbol(InAppDataManager.Instance.InAppData[index].price, (discountVal).ToString());
                                    }
                                    if (purchaseRewards != null)
                                        purchaseRewards = null;
                                }

                                // OfferHours is set only after every SKU has been applied, so the
                                // countdown starts with the prices already updated.
                                OfferController.Instance.OfferHours = dynamicOfferData.Hours;
                                LoadUserOfferData(dynamicOfferData.Hours, dynamicOfferData.CountdownHours);
                            }
                        }
                        else
                        {
                            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                            {
                                DebugLogs("GetUserOfferData LoadAsync", result.Exception.Message);
                            }
                        }
                    });

        }
    }

    /// <summary>
    /// Maps each offer SKU to the fixed coin amount used in its coins reward; any SKU not listed
    /// returns 0.
    /// </summary>
    int GetNewCoinValuesFromSKU(string sku)
    {
        switch (sku)
        {
            #region Coin
            case "com.lannolin.bubble.pop.spuseroffercoins1":
                return 25;
            case "com.lannolin.bubble.pop.spuseroffercoins2":
                return 70;
            case "com.lannolin.bubble.pop.spuseroffercoins3":
                return 150;
                #endregion
                #region Bundle
            case "com.lannolin.bubble.pop.spuserofferbundle1":
                return 10;
            case "com.lannolin.bubble.pop.spuserofferbundle2":
                return 30;
            case "com.lannolin.bubble.pop.spuserofferbundle3":
                return 65;
            case "com.lannolin.bubble.pop.spuserofferbundle4":
                return 100;
            case "com.lannolin.bubble.pop.spuserofferbundle5":
                return 225;
            case "com.lannolin.bubble.pop.spuserofferbundle6":
                return 300;
            case "com.lannolin.bubble.pop.spuserofferbundle7":
                return 500;
            case "com.lannolin.bubble.pop.spuserofferbundle8":
                return 750;
            case "com.lannolin.bubble.pop.spuserofferbundle9":
                return 880;
        }
            #endregion
        return 0;
    }

    /// <summary>
    /// Fetches the server time as text and reports it through callback exactly once. On success it
    /// passes the parsed time re-formatted with DateTime.ToString; when the request fails or the
    /// text does not parse, it passes an empty string.
    /// </summary>
    IEnumerator CheckOfferTime(Action<string> callback)
    {
        string url = "https://offers.example/live/GetServerTime.php";
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
        {
            url = "https://offers.example/dev/GetServerTime.php";
        }

        var www = new WWW(url);

        yield return www;

        if (www.error == null)
        {
            // TryParse leaves DateTime.MinValue on failure, which is what the check below tests.
            DateTime serverTime = DateTime.MinValue;
            DateTime.TryParse(www.text, out serverTime);
            if(serverTime != DateTime.MinValue)
            {
                callback(serverTime.ToString());
            }
            else
            {
                callback(string.Empty);
            }
        }
        else
        {
            callback(string.Empty);
            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
            {
                DebugLogs("OfferTag CheckOfferTime www.error: " + www.error);
            }
        }
    }

    /// <summary>
    /// Starts the offer timer from offerStartDate, optionally shifted by hours, measured against
    /// serverTime. For example, a start of 10:00 with hours 24, doAddHours true and server time
    /// 20:00 ends at 10:00 the next day, leaving 50400 seconds. A positive remainder is set on the
    /// timer, the timer is started, and callback receives Success. An unparsable start, or an end
    /// already passed, goes to ResetOfferData and callback is never called. serverTime must parse,
    /// because DateTime.Parse throws otherwise.
    /// </summary>
    void SetOfferCountdown(string offerStartDate, string serverTime, float hours, bool doAddHours, Action<RequestStatus> callback)
    {        
        // An existing TimerController in the scene is reused, so a repeat call restarts that
        // timer. Only when none exists does the else branch run the same calculation on a new
        // "OfferTimerController" object.
        TimerController offerTime = FindObjectOfType(typeof(TimerController)) as TimerController;
        if (offerTime != null)
        {
            DateTime offerDate = DateTime.MinValue;
            DateTime.TryParse(offerStartDate, out offerDate);

            if (offerDate != DateTime.MinValue)
            {
                if (doAddHours)
                    offerDate = offerDate.AddHours(hours);

                DateTime serverDateTime = DateTime.Parse(serverTime);                
                if ((offerDate - serverDateTime).TotalSeconds > 0)
                {
                    offerTime.OfferRemainingTime = (offerDate - serverDateTime).TotalSeconds;

                    offerTime.StartTimer();
                    if (callback != null)
                        callback(RequestStatus.Success);
                }
                else
                {
                    ResetOfferData();
                }
            }
            else
            {
                ResetOfferData();
            }
        }
        else
        {
            DateTime offerDate = DateTime.MinValue;
            DateTime.TryParse(offerStartDate, out offerDate);

            if (offerDate != DateTime.MinValue)
            {
                if (doAddHours)
                    offerDate = offerDate.AddHours(hours);

                DateTime serverDateTime = DateTime.Parse(serverTime);

                if ((offerDate - serverDateTime).TotalSeconds > 0)
                {
                    GameObject timerControllerGo = new GameObject("OfferTimerController");
                    TimerController tempOfferTimerController = timerControllerGo.AddComponent<TimerController>();
                    tempOfferTimerController.OfferRemainingTime = (offerDate - serverDateTime).TotalSeconds;

                    tempOfferTimerController.StartTimer();
                    if (callback != null)
                        callback(RequestStatus.Success);
                }
                else
                {
                    ResetOfferData();
                }
            }
            else
            {
                ResetOfferData();
            }
        }
    }

    /// <summary>
    /// Ends the current offer phase. If the countdown was running, it raises the
    /// countdown-completed event and starts a fresh countdown half a second later. Otherwise it
    /// raises the offer-completed event and clears isFetchingOfferData.
    /// </summary>
    public void ResetOfferData()
    {
        if (OfferController.Instance.isOfferCountDownStarted)
        {
            OfferController.Instance.CallOfferCountDownCompletedEvent();
            StartCoroutine(SetOfferTimeWithDelay());
        }
        else
        {
            OfferController.Instance.CallOfferCompletedEvent();
            isFetchingOfferData = false;
        }
    }

    /// <summary>
    /// Restarts the countdown with OfferStartDate as both the start and the server time, so with
    /// doAddHours the remainder is exactly OfferHours: 24 hours gives 86400 seconds. Success raises
    /// OfferController's started event.
    /// </summary>
    IEnumerator SetOfferTimeWithDelay()
    {
        // The restart waits 0.5 seconds, so it runs after the countdown-completed event instead of
        // within the same call.
        yield return new WaitForSeconds(0.5f);
        SetOfferCountdown(OfferController.Instance.OfferStartDate, OfferController.Instance.OfferStartDate, OfferController.Instance.OfferHours, true, (status) =>
        {
            if (status == RequestStatus.Success)
            {
                OfferController.Instance.CallOfferStartedEvent();
            }
        });

    }
    #endregion
}
