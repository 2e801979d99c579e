/*
 * Syncs a player's in-app purchase records, paying-player statistics, support messages and level
 * XML files between the game and AWS. Purchase rows arrive as DynamoDB attribute maps:
 * FillUserPurchaseData turns one into a UserPurchaseDetails, re-keys it in the cloud to a new
 * player id and stores it in local XML. GetCurrentUserInapp pages through the Unique_Id index to
 * rebuild lstUserIAPHistory and lstUserInAppTypes before an optional offer check.
 * CheckIfNewLevelExists queues S3 level files newer than the saved LastXmlVersion in
 * lstXmlVersions, and DownloadVersionLevelXML drains that queue, writing LastXmlVersion only once
 * it is empty. Every cloud call is asynchronous, and failures are only logged, and only for users
 * whose type is not Live.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Xml.Linq;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DataModel;
using Amazon.S3;
using Amazon.S3.IO;
using Amazon.S3.Model;
using Amazon.Runtime;
using Amazon.DynamoDBv2.Model;
using System.IO;
using Amazon.Runtime.SharedInterfaces;

/// <summary>
/// Simple singleton database manager.
/// </summary>
public partial class DataBaseManager : Singleton<DataBaseManager>
{
    /// <summary>
    /// Builds a UserPurchaseDetails from one raw DynamoDB item, matching attribute names exactly as
    /// they are stored, including Plateform and CurrancyCode. Attribute names that are not listed
    /// in the switch are ignored.
    /// </summary>
    public void FillUserPurchaseData(Dictionary<string, AttributeValue> attributeList, string newuniqueId)
    {

        UserPurchaseDetails oUserPurchase = new UserPurchaseDetails();
        foreach (KeyValuePair<string, AttributeValue> kvPair in attributeList)
        {
            string attributeName = kvPair.Key;

            AttributeValue value = kvPair.Value;
            // String attributes are read from value.S. Numeric ones are read from value.N, which
            // DynamoDB delivers as text, so they go through TryParseInt with 0 passed in.
            switch (attributeName)
            {
                case "Unique_Id":
                    oUserPurchase.Unique_Id = value.S;
                    break;
                case "Order_Id":
                    oUserPurchase.Order_Id =value.S;
                    break;
                case "price":
                    oUserPurchase.price =value.S;
                    break;
                case "CurrancyCode":
                    oUserPurchase.CurrancyCode = value.S;
                    break;
                case "PurchaseDate":
                    oUserPurchase.PurchaseDate = value.S;
                    break;
                case "PurchasedCoins":
                    oUserPurchase.PurchasedCoins = value.N.TryParseInt(0);
                    break;
                case "InAppType":
                    oUserPurchase.InAppType = value.S;
                    break;
                case "Plateform":
                    oUserPurchase.Plateform = value.S;
                    break;
                case "PlayingDay":
                    oUserPurchase.PlayingDay = value.N.TryParseInt(0);
                    break;
                case "ProcessComplete":
                    oUserPurchase.ProcessComplete = value.N.TryParseInt(0);
                    break;
                case "ProcessType":
                    oUserPurchase.ProcessType = value.S;
                    break;
                case "SessionCount":
                    oUserPurchase.SessionCount = value.N.TryParseInt(0);
                    break;
                case "ShopOpenCount":
                    oUserPurchase.ShopOpenCount = value.N.TryParseInt(0);
                    break;

                case "Verified":
                    oUserPurchase.Verified = value.N.TryParseInt(0);
                    break;

                case "LastUnlockedLevel":
                    oUserPurchase.LastUnlockedLevel = value.N.TryParseInt(0);
                    break;

                case "FBLogin":
                    oUserPurchase.FBLogin = value.N.TryParseInt(0);
                    break;

                case "LevelRetry":
                    oUserPurchase.LevelRetry = value.N.TryParseInt(0);
                    break;

                case "Baseprice":
                    oUserPurchase.Baseprice = value.S;
                    break;

                case "UpdatedDate":
                    oUserPurchase.UpdatedDate = value.S;
                    break;

                case "UpdatedDateTime":
                    oUserPurchase.UpdatedDateTime = value.S;
                    break;

                case "sku":
                    oUserPurchase.sku = value.S;
                    break;
            }
        }
        // The cloud update is only started here and finishes later, so the record is added to
        // local XML before the cloud save completes. The cloud path reloads its own copy by
        // Order_Id rather than saving this object.
        UpdateOldInAppWithNewId(oUserPurchase, newuniqueId);
        UserProfile.instance.AddOldPurchaseDeteilsInXML(oUserPurchase);
    }

    /// <summary>
    /// Moves one purchase row to a new owner. It reloads the stored row by Order_Id, which
    /// LoadAsync treats as the table's hash key, replaces Unique_Id and saves the whole row back,
    /// so every other attribute keeps its cloud value. Nothing happens when AWS sync is off or
    /// there is no connection.
    /// </summary>
    void UpdateOldInAppWithNewId(UserPurchaseDetails purchaseDetails, string newuniqueId)
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            // Internal users are not written directly. The user type is re-checked through
            // CheckForLocalUser, and the method calls itself again with the same arguments only
            // when the reported type is not Internal.
            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Internal)
            {
                UserPurchaseDetails fetchedUserPurchaseData = new UserPurchaseDetails();
                Context.LoadAsync<UserPurchaseDetails>(purchaseDetails.Order_Id, (result) =>
                {
                    // Exception may contain an exception if the operation failed.
                    if (result.Exception == null)
                    {
                        // Result contains the result of the operation i.e. if a scan operation it has .Results etc.
                        fetchedUserPurchaseData = result.Result;
                        // A null result means no row has that Order_Id, and the purchase then
                        // stays only in local XML.
                        if (fetchedUserPurchaseData != null)
                        {
                            fetchedUserPurchaseData.Unique_Id = newuniqueId;
                            // SaveAsync writes the full object, so the row keeps its Order_Id key
                            // and only Unique_Id changes.
                            Context.SaveAsync(fetchedUserPurchaseData, (res) => {

                                if (res.Exception != null)
                                {
                                    // Failures are not retried. They are logged only for users who
                                    // are not Live, so a Live player's failed save leaves no
                                    // trace.
                                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                        DebugLogs(methodName: "UpdateOldInAppWithNewId SaveAsync", message: res.Exception.Message);
                                }
                            });
                        }
                    }
                    else
                    {
                        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                            DebugLogs(methodName: "UpdateOldInAppWithNewId LoadAsync", message: result.Exception.Message);
                    }
                });
            }
            else
            {
                StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((type) =>
                {
                    if (type != IpAddressManager.GameUser.Internal)
                    {
                        UpdateOldInAppWithNewId(purchaseDetails, newuniqueId);
                    }
                }));
            }
        }
    }

    /// <summary>
    /// Rebuilds the in-app type list for the current uniqueId from the cloud. lstUserInAppTypes is
    /// cleared first because it is appended to only after the last page arrives. A fresh
    /// QueryRequest and a null start key begin the query at the first page.
    /// </summary>
    void GetCurrentUserInapp()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            lstUserInAppTypes.Clear();
            GetCurrentUserInappHelper(new QueryRequest(), null);
        }

    }

    /// <summary>
    /// Queries one page of the purchase table through Unique_Id-index and calls itself with the
    /// page's LastEvaluatedKey until DynamoDB returns none. It reuses the same request object, so
    /// the table, index and key condition stay fixed between pages. Items are appended to
    /// lstUserIAPHistory page by page, and only after the final page is the list sorted and the
    /// type list and offer check produced.
    /// </summary>
    void GetCurrentUserInappHelper(QueryRequest request, Dictionary<string, AttributeValue> lastKeyEvaluated)
    {
        request.TableName = UserPurchaseTableName;
        request.IndexName = "Unique_Id-index";
        // EQ on Unique_Id is the only key condition, so every purchase row tagged with the current
        // player's id is returned, across as many pages as needed.
        request.KeyConditions = new Dictionary<string, Condition>()
            {
                {
                    "Unique_Id", new Condition()
                    {
                        ComparisonOperator = "EQ",
                        AttributeValueList = new List<AttributeValue>()
                        {
                            new AttributeValue { S = UserProfile.uniqueId}
                        }
                    }
                }
            };
        // False asks for descending sort-key order. The final OrderBy on PurchaseDate sets the
        // order that is actually used, so page order does not matter.
        request.ScanIndexForward = false;
        // This is null on the first call, which starts from the beginning. On later calls it is
        // the key where the previous page stopped.
        request.ExclusiveStartKey = lastKeyEvaluated;
        // TOTAL makes the response report consumed read capacity. That figure is not read here.
        request.ReturnConsumedCapacity = "TOTAL";

        _client.QueryAsync(request, (result) =>
        {
            if (result.Exception == null)
            {
                if (result.Response.Items.Count > 0)
                {
                    foreach (Dictionary<string, AttributeValue> item in result.Response.Items)
                    {
                        FillPurchaseHistory(item);

                    }
                }

                // A null or empty LastEvaluatedKey marks the last page. If the rows come back in
                // three pages, there are three calls, and the sort and offer check run once, after
                // the third.
                lastKeyEvaluated = result.Response.LastEvaluatedKey;
                if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
                {
                    GetCurrentUserInappHelper(request, result.Response.LastEvaluatedKey);
                }
                else
                {
                    // Sorts ascending by PurchaseDate parsed with DateTime.Parse, so the oldest
                    // purchase type comes first in lstUserInAppTypes. Every row needs a
                    // PurchaseDate that DateTime.Parse accepts.
                    lstUserIAPHistory = lstUserIAPHistory.OrderBy(f => DateTime.Parse(f.PurchaseDate)).ToList();
                    foreach (var item in lstUserIAPHistory)
                    {
                        lstUserInAppTypes.Add(item.InAppType);
                    }
                    // When doCheckForOffer is set, CheckForOffer runs only once the full, sorted
                    // type list is in place.
                    if (doCheckForOffer)
                    {
                        UserProfile.instance.CheckForOffer();
                    }
                }
            }
            else
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                    DebugLogs(methodName: "GetCurrentUserInappHelper", message: result.Exception.Message);
            }
        });
    }

    /// <summary>
    /// Keeps only Unique_Id, InAppType and PurchaseDate from an item, which is all the history sort
    /// and type list use. The record is appended to lstUserIAPHistory without any duplicate check.
    /// </summary>
    public void FillPurchaseHistory(Dictionary<string, AttributeValue> attributeList)
    {
        UserPurchaseDetails oUserPurchase = new UserPurchaseDetails();
        foreach (KeyValuePair<string, AttributeValue> kvPair in attributeList)
        {
            string attributeName = kvPair.Key;

            AttributeValue value = kvPair.Value;
            switch (attributeName)
            {
                case "Unique_Id":
                    oUserPurchase.Unique_Id = value.S;
                    break;
                case "InAppType":
                    oUserPurchase.InAppType = value.S;
                    break;
                case "PurchaseDate":
                    oUserPurchase.PurchaseDate = value.S;
                    break;
            }
        }
        lstUserIAPHistory.Add(oUserPurchase);
    }

    /// <summary>
    /// Looks for level files newer than the last applied version. S3 keys are expected as
    /// common-levels/Version-N/FileName; for example, common-levels/Version-12/Level-45.xml gives
    /// version 12 and file name Level-45.xml. Live users read the bubble-shooter bucket and
    /// everyone else reads bubble-shooter-test. Internal users first go through CheckForLocalUser,
    /// and the method reruns only if the answer is not Internal.
    /// </summary>
    public void CheckIfNewLevelExists()
    {
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Internal)
        {
            ListObjectsRequest request = new ListObjectsRequest();
            if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live)
                request.BucketName = "bubble-shooter";
            else
                request.BucketName = "bubble-shooter-test";

            request.Prefix = "common-levels/";
            // The saved version is read once, before listing, and captured by the callback.
            // Constants.LastXMLVersion is used when no version has been saved yet.
            int currentversion = PlayerPrefs.GetInt("LastXmlVersion", Constants.LastXMLVersion);
            S3Client.ListObjectsAsync(request, (responseObject) =>
            {
                if (responseObject.Exception == null)
                {
                    responseObject.Response.S3Objects.ForEach((o) =>
                    {
                        // Both checks are substring tests, so only keys containing Level under the
                        // common-levels prefix are considered.
                        if (o.Key.Contains("Level") && o.Key.Contains("common-levels"))
                        {
                            int iser = 0;
                            // Split('/')[1] is the version folder, so removing Version- turns
                            // Version-12 into 12. If the remainder is not a number, TryParse
                            // leaves iser at 0.
                            int.TryParse(o.Key.Split('/')[1].Replace("Version-", string.Empty), out iser);
                            // Only versions above the saved one are queued. With LastXmlVersion
                            // 10, files in Version-11 and Version-12 are added and Version-10 is
                            // skipped. The third path segment is stored as the file name.
                            if (iser > currentversion)
                            {
                                lstXmlVersions.Add(new XmlVersionData(iser, o.Key.Split('/')[2]));
                            }
                        }
                    });
                    if (lstXmlVersions.Count > 0)
                    {
                        // maxVersion is the newest queued version, for example 12 for queued
                        // versions 11 and 12. LastXmlVersion takes this value once every queued
                        // file is handled.
                        int maxVersion = lstXmlVersions.Max(x => x.version);
                        // The loop walks a copy because DownloadVersionLevelXML can remove entries
                        // from lstXmlVersions synchronously, for levels below the last unlocked
                        // one. Removing from a List<T> inside its own foreach throws
                        // InvalidOperationException.
                        List<XmlVersionData> clonelstXmlVersions = new List<XmlVersionData>();
                        foreach (var item in lstXmlVersions)
                        {
                            clonelstXmlVersions.Add(item);
                        }
                        foreach (var item in clonelstXmlVersions)
                        {
                            // The bucket argument is a prefix; DownloadVersionLevelXML appends the
                            // version number to it.
                            if (IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Live)
                                DownloadVersionLevelXML(item.xmlname, "bubble-shooter/common-levels/Version-", item.version, maxVersion);
                            else
                                DownloadVersionLevelXML(item.xmlname, "bubble-shooter-test/common-levels/Version-", item.version, maxVersion);
                        }

                    }
                }
                else
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "CheckIfNewLevelExists", message: responseObject.Exception.Message);
                }
            });
        }
        else
        {
            StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((type) =>
            {
                if (type != IpAddressManager.GameUser.Internal)
                {
                    CheckIfNewLevelExists();
                }
            }));
        }

    }

    /// <summary>
    /// Downloads one queued level file if its level number is not below the player's last unlocked
    /// level. The level number comes from the file name: Level-45_2.xml loses .xml, Split('-')[1]
    /// gives 45_2 and Split('_')[0] gives 45. If parsing fails, TryParse sets ser to 0, overriding
    /// the initial 1.
    /// </summary>
    void DownloadVersionLevelXML(string levelnumber, string bucketname, int version, int maxVersion)
    {
        int ser = 1;
        int.TryParse(levelnumber.Replace(".xml", string.Empty).Split('-')[1].Split('_')[0], out ser);
        if (ser >= UserProfile.LastUnlokedLevel)
        {
            // The bucket is the prefix plus the version, so
            // bubble-shooter-test/common-levels/Version- with 12 becomes
            // bubble-shooter-test/common-levels/Version-12. The key is the bare file name.
            S3Client.GetObjectAsync(bucketname + version, levelnumber,
            (responseObj) =>
            {
                string data = null;
                var response = responseObj.Response;
                // A null stream counts as failure, and the entry stays in lstXmlVersions.
                // LastXmlVersion therefore does not advance in this run, and the same versions are
                // listed again on the next check.
                if (response.ResponseStream != null)
                {
                    using (StreamReader reader = new StreamReader(response.ResponseStream))
                    {
                        // The whole body is read as text and parsed with XDocument.Parse. Text
                        // that is not well-formed XML throws here, inside the callback, before
                        // anything is saved.
                        data = reader.ReadToEnd().Trim().ToString();
                        XDocument xDoc = XDocument.Parse(data);
                        // The stored name is the encrypted file name with every '/' replaced by
                        // '#', because '/' would act as a path separator in a file name.
                        string newXmlName = DataEncryptor.Encrypt(levelnumber).Replace('/', '#');
                        SaveXMLToDataPath(newXmlName, xDoc);
                        // The entry is removed only after the file is saved. When the last pending
                        // entry goes, LastXmlVersion is set to maxVersion; since downloads finish
                        // in any order, whichever completes last writes it.
                        int index = lstXmlVersions.FindIndex(f => f.xmlname == levelnumber);
                        if (index > -1)
                        {
                            lstXmlVersions.RemoveAt(index);
                        }
                        if (lstXmlVersions.Count == 0)
                        {
                            PlayerPrefs.SetInt("LastXmlVersion", maxVersion);
                        }

                    }
                }
                else
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "DownloadVersionLevelXML Exception", message: null);
                }
            }
            );
        }
        else
        {
            // Levels below the last unlocked one are not downloaded, but they still count as
            // handled, so they do not hold back the LastXmlVersion update.
            var index = lstXmlVersions.FindIndex(f => f.xmlname == levelnumber);
            if (index > -1)
            {
                lstXmlVersions.RemoveAt(index);
            }
            if (lstXmlVersions.Count == 0)
            {
                PlayerPrefs.SetInt("LastXmlVersion", maxVersion);
            }
        }
    }

    /// <summary>
    /// Common-version level files go to the CommonLevels directory, and paying-user files go to
    /// SpecialLevels, so the two sets never share a folder.
    /// </summary>
    void SaveXMLToDataPath(string xmlName, XDocument xDoc)
    {
        XMLParser.SaveXMLToPath(xDoc, xmlName, XMLParser.PersistantDirectory.CommonLevels.ToString(), true);
    }

    /// <summary>
    /// Fetches a level file for a paying user straight from the given bucket, with no version
    /// folder and no lstXmlVersions bookkeeping. levelnumber is the text between Level- and .xml;
    /// for example, 45_2 requests key Level-45_2.xml and gives level 45 for the unlocked-level
    /// check.
    /// </summary>
    public void DownloadPayingUserLevelXML(string levelnumber, string bucketname)
    {
        int ser = 1;
        int.TryParse(levelnumber.Split('_')[0], out ser);
        if (ser >= UserProfile.LastUnlokedLevel)
        {
            S3Client.GetObjectAsync(bucketname, "Level-" + levelnumber + ".xml",
            (responseObj) =>
            {
                string data = null;
                var response = responseObj.Response;
                if (response.ResponseStream != null)
                {
                    using (StreamReader reader = new StreamReader(response.ResponseStream))
                    {
                        data = reader.ReadToEnd().Trim().ToString();
                        XDocument xDoc = XDocument.Parse(data);
                        // The saved name is built from the full key, Level-45_2.xml in the
                        // example, then encrypted, with '/' swapped for '#'.
                        string newXmlName = DataEncryptor.Encrypt("Level-" + levelnumber + ".xml").Replace('/', '#');
                        SaveSpecialLevelXMLToDataPath(newXmlName, xDoc);
                    }
                }
                else
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "DownloadPayingUserLevelXML Exception", message: null);
                }
            }
            );
        }
        else
        {
            if (PlayerPrefs.GetInt("AssignedLevel_" + ser + "_Status", 0) == 0)
            {

            }
        }
    }

    void SaveSpecialLevelXMLToDataPath(string xmlName, XDocument xDoc)
    {
        XMLParser.SaveXMLToPath(xDoc, xmlName, XMLParser.PersistantDirectory.SpecialLevels.ToString(), true);
    }

    /// <summary>
    /// Creates a paying-player statistics row from local state and saves it with SaveAsync, which
    /// writes the whole item under the player's Unique_Id. It runs only with a connection and when
    /// PayingUserType is not Normal. UpdatePayingUserData calls it when no row exists yet.
    /// </summary>
    public void InsertPayingUserDara()
    {
        if (UserProfile.instance.isInternetAvailable() && UserProfile.instance.PayingUserType != "Normal")
        {
            // Each power field is the current count, an underscore, and the lifetime use count
            // from PlayerPrefs; for example, 3 in stock and 10 used gives 3_10, and power ids 1 to
            // 5 and 7 are sent. MaxSessionsForAnyLevel is the largest EndSession minus
            // StartSession over all levels, so a level started in session 4 and finished in 9
            // counts 5.
            PayingUserData odata = new PayingUserData()
            {
                Unique_Id = UserProfile.uniqueId,
                LastUnlockedLevel = UserProfile.LastUnlokedLevel,
                FireBallPower = UserProfile.instance.GetPowerCount(1) + "_" + PlayerPrefs.GetInt("TotalPower1Used", 0),
                BombPower = UserProfile.instance.GetPowerCount(2) + "_" + PlayerPrefs.GetInt("TotalPower2Used", 0),
                StripePower = UserProfile.instance.GetPowerCount(3) + "_" + PlayerPrefs.GetInt("TotalPower3Used", 0),
                RainbowPower = UserProfile.instance.GetPowerCount(4) + "_" + PlayerPrefs.GetInt("TotalPower4Used", 0),
                SwapPower = UserProfile.instance.GetPowerCount(5) + "_" + PlayerPrefs.GetInt("TotalPower5Used", 0),
                BigBombPower = UserProfile.instance.GetPowerCount(7) + "_" + PlayerPrefs.GetInt("TotalPower7Used", 0),
                TotalMultiRescueCount = UserProfile.LevelDetails.Sum(f => f.TotalMultiRescueCount),
                TotalRescueCount = UserProfile.LevelDetails.Sum(f => f.TotalRescueCount),
                UserType = UserProfile.instance.PayingUserType,
                FB_Id = FacebookManager.Instance.MeId,
                PlayingDay = UserProfile.instance.GetPlayingDay(),
                ShopOpenCount = UserProfile.GetShopOpenCount(),
                AdvertisingId = string.IsNullOrEmpty(AdvertIdController.Instance.AdvertisingId) ? "NA" : AdvertIdController.Instance.AdvertisingId,
                Version = UserProfile.instance.AppVersion,
                Session = SessionManager.Instance.SessionCount,
                DeviceInfo = UserProfile.instance.DeviceInfo,
                Platform = UserProfile.instance.PlatForm,
                MaxRetriesForAnyLevel = UserProfile.LevelDetails.Max(f => ((f.TotalLevelRetry))),
                MaxSessionsForAnyLevel = UserProfile.LevelDetails.Max(f => ((f.EndSession - f.StartSession))),
                LevelShopCount = UserProfile.LevelDetails.Find(f => f.LevelNo == UserProfile.LastUnlokedLevel).ShopOpenCount,
                LevelPurchaseCount = UserProfile.LevelDetails.Find(f => f.LevelNo == UserProfile.LastUnlokedLevel).PurchaseCount,
                TotalInAppCount = UserProfile.GetTotalInAppCount(),
                UpdatedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                UpdatedDateTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                OfferId = UserOfferId.ToString()
            };
            // The per-level fields describe the last unlocked level. LastLevelSession counts
            // sessions since that level started, so SessionCount 20 and StartSession 17 give 3. A
            // StartTime of "0" is treated as not recorded, and server time is used instead.
            LevelData lvdt = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel, string.Empty);
            if (lvdt != null)
            {
                odata.LastLevelRetry = lvdt.TotalLevelRetry;
                odata.LastLevelSession = SessionManager.Instance.SessionCount - lvdt.StartSession;
                if (lvdt.StartTime != "0")
                    odata.LastLevelStartDate = DateTime.Parse(lvdt.StartTime).ToString("yyyy-MM-dd HH':'mm':'ss");
                else
                    odata.LastLevelStartDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
            }
            else
            {
                // Without level data, the last-level fields fall back to zero counts and the
                // current server time.
                odata.LastLevelRetry = 0;
                odata.LastLevelSession = 0;
                // The colons in the time formats are quoted so they stay literal, because an
                // unquoted ':' in a custom format is the culture's time separator.
                odata.LastLevelStartDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
            }

            // Only the exception is checked; success is not reported to any caller.
            Context.SaveAsync(odata, (result) =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "InsertPayingUserData", message: result.Exception.Message);

                }
            });
        }
    }

    /// <summary>
    /// Refreshes the paying-player row. It loads the row by UserProfile.uniqueId, inserts a new one
    /// through InsertPayingUserDara when none exists, and otherwise overwrites the statistics on
    /// the loaded object and saves it. This guard excludes NonPayer while the insert excludes
    /// Normal, so a new row is created only when both tests pass.
    /// </summary>
    public void UpdatePayingUserData()
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable() && UserProfile.instance.PayingUserType != "NonPayer")
        {
            PayingUserData fetchedPayingUserData = new PayingUserData();
            Context.LoadAsync<PayingUserData>(UserProfile.uniqueId, (result) =>
            {
                // Exception may contain an exception if the operation failed.
                if (result.Exception == null)
                {
                    // Result contains the result of the operation i.e. if a scan operation it has .Results etc.
                    fetchedPayingUserData = result.Result;
                    if (fetchedPayingUserData == null)
                    {
                        InsertPayingUserDara();
                    }
                    else
                    {
                        // Fields are set on the loaded object rather than a new one, so any stored
                        // attribute not assigned below keeps its cloud value after the save.
                        fetchedPayingUserData.Unique_Id = UserProfile.uniqueId;
                        fetchedPayingUserData.LastUnlockedLevel = UserProfile.LastUnlokedLevel;
                        fetchedPayingUserData.FireBallPower = UserProfile.instance.GetPowerCount(1) + "_" + PlayerPrefs.GetInt("TotalPower1Used", 0);
                        fetchedPayingUserData.BombPower = UserProfile.instance.GetPowerCount(2) + "_" + PlayerPrefs.GetInt("TotalPower2Used", 0);
                        fetchedPayingUserData.StripePower = UserProfile.instance.GetPowerCount(3) + "_" + PlayerPrefs.GetInt("TotalPower3Used", 0);
                        fetchedPayingUserData.RainbowPower = UserProfile.instance.GetPowerCount(4) + "_" + PlayerPrefs.GetInt("TotalPower4Used", 0);
                        fetchedPayingUserData.SwapPower = UserProfile.instance.GetPowerCount(5) + "_" + PlayerPrefs.GetInt("TotalPower5Used", 0);
                        fetchedPayingUserData.BigBombPower = UserProfile.instance.GetPowerCount(7) + "_" + PlayerPrefs.GetInt("TotalPower7Used", 0);
                        fetchedPayingUserData.TotalMultiRescueCount = UserProfile.LevelDetails.Sum(f => f.TotalMultiRescueCount);
                        fetchedPayingUserData.TotalRescueCount = UserProfile.LevelDetails.Sum(f => f.TotalRescueCount);
                        fetchedPayingUserData.UserType = UserProfile.instance.PayingUserType;
                        fetchedPayingUserData.FB_Id = FacebookManager.Instance.MeId;
                        fetchedPayingUserData.PlayingDay = UserProfile.instance.GetPlayingDay();
                        fetchedPayingUserData.ShopOpenCount = UserProfile.GetShopOpenCount();
                        fetchedPayingUserData.AdvertisingId = string.IsNullOrEmpty(AdvertIdController.Instance.AdvertisingId) ? "NA" : AdvertIdController.Instance.AdvertisingId;
                        fetchedPayingUserData.Version = UserProfile.instance.AppVersion;
                        fetchedPayingUserData.Session = SessionManager.Instance.SessionCount;
                        fetchedPayingUserData.DeviceInfo = UserProfile.instance.DeviceInfo;
                        fetchedPayingUserData.Platform = UserProfile.instance.PlatForm;
                        fetchedPayingUserData.OfferId = UserOfferId.ToString();
                        fetchedPayingUserData.MaxRetriesForAnyLevel = UserProfile.LevelDetails.Max(f => ((f.TotalLevelRetry)));
                        fetchedPayingUserData.MaxSessionsForAnyLevel = UserProfile.LevelDetails.Max(f => ((f.EndSession - f.StartSession)));
                        fetchedPayingUserData.LevelPurchaseCount = UserProfile.LevelDetails.Find(f => f.LevelNo == UserProfile.LastUnlokedLevel).PurchaseCount;
                        fetchedPayingUserData.LevelShopCount = UserProfile.LevelDetails.Find(f => f.LevelNo == UserProfile.LastUnlokedLevel).ShopOpenCount;
                        fetchedPayingUserData.TotalInAppCount = UserProfile.GetTotalInAppCount();
                        fetchedPayingUserData.UpdatedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd");
                        fetchedPayingUserData.UpdatedDateTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                        // This follows the same last-level rules as the insert: sessions since the
                        // level started, and server time when StartTime is "0" or there is no
                        // level data.
                        LevelData lvdt = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel, string.Empty);
                        if (lvdt != null)
                        {
                            fetchedPayingUserData.LastLevelRetry = lvdt.TotalLevelRetry;
                            fetchedPayingUserData.LastLevelSession = SessionManager.Instance.SessionCount - lvdt.StartSession;
                            if (lvdt.StartTime != "0")
                                fetchedPayingUserData.LastLevelStartDate = DateTime.Parse(lvdt.StartTime).ToString("yyyy-MM-dd HH':'mm':'ss");
                            else
                                fetchedPayingUserData.LastLevelStartDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                        }
                        else
                        {
                            fetchedPayingUserData.LastLevelRetry = 0;
                            fetchedPayingUserData.LastLevelSession = 0;
                            fetchedPayingUserData.LastLevelStartDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss");
                        }
                        Context.SaveAsync(fetchedPayingUserData, (res) =>
                        {

                            if (res.Exception != null)
                            {
                                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                    DebugLogs(methodName: "UpdatePayingUserData SaveAsync", message: res.Exception.Message);
                            }
                        });
                    }
                }
                else
                {

                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "UpdatePayingUserData LoadAsync", message: result.Exception.Message);
                }
            }
            );
        }
    }

    /// <summary>
    /// Saves a support request carrying the player's contact details, device, coin balances and
    /// level. It then reports Success or Exception through callback once the save finishes. The
    /// callback is reached only from inside the save, so when AWS sync is off or there is no
    /// connection it is never called.
    /// </summary>
    public void InsertSupportData(string email, string queryType, string message, Action<RequestStatus> callback)
    {
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            // IsPaying is "1" only for more than one in-app purchase: a count of 2 gives "1" and a
            // count of 1 gives "0". AdvertisingId becomes "NA" when the controller has none.
            SupportData supportData = new SupportData()
            {
                Unique_Id = UserProfile.uniqueId,
                RegisterDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                Email = email,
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
                QueryType = queryType,
                UpdatedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd"),
                UpdatedDateTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss")
            };

            Context.SaveAsync(supportData, (result) =>
            {
                if (result.Exception != null)
                {
                    if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                        DebugLogs(methodName: "InsertSupportData", message: result.Exception.Message);

                    // callback may be null, so both branches check before calling it.
                    if (callback != null)
                    {
                        callback(RequestStatus.Exception);
                    }
                }
                else
                {
                    if (callback != null)
                    {
                        callback(RequestStatus.Success);
                    }
                }
            });
        }
    }

}
