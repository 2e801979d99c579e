/*
 * Loads the player's profile record from DynamoDB through the shared Context and merges it into
 * the local UserProfile and PlayerPrefs. When no record exists, it builds one from the device's
 * current state and saves it. GetUserProfileDataHelper compares last unlocked levels to decide
 * which side's progress and coins are kept. It then applies the server's coin adjustment and
 * restores power-up counts, offer state, ad flag, installed games and next-level difficulty,
 * starts special level downloads, and hands off to one of two level-data fetches.
 * InsertUserProfileData is reached from that path when the lookup finds nothing, and after a
 * successful save it also fetches level data. Shared fields of the partial class, such as
 * shouldUpdateInAppData and isExtraCoinsAdded, guard some steps so they run only once while those
 * flags stay set.
 */
using Amazon.CognitoIdentity;
using System;
using Amazon;
using Amazon.DynamoDBv2.DataModel;
using System.Linq;
using Amazon.Runtime;
using Facebook.Unity;
using Amazon.S3.Model;
using Amazon.S3;
using Amazon.DynamoDBv2;
using Amazon.DynamoDBv2.DocumentModel;
using DG.Tweening;
using UnityEngine;

public partial class DataBaseManager : Singleton<DataBaseManager>
{
    /// <summary>
    /// Returns at once, and all reconciliation runs later inside the LoadAsync callback, so callers
    /// learn the outcome only through OnUserCoinDetailFetched and the level fetches started at the
    /// end.
    /// </summary>
    void GetUserProfileDataHelper(string uniqueId)
    {
        int PreviosLastUnlock = 0;
        // Snapshot of the local level taken before any merge, so the final branch can tell whether
        // the server record moved the player forward.
        PreviosLastUnlock = UserProfile.LastUnlokedLevel;
        UsersProfileData profileData = new UsersProfileData();

        Context.LoadAsync<UsersProfileData>(uniqueId, (AmazonDynamoDBResult<UsersProfileData> result) =>
        {
            // A failed load stops here: no local value changes and no insert or level fetch
            // starts. The message is logged only for user types other than Live.
            if (!object.ReferenceEquals(result.Exception, null))
            {
                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                {
                    DebugLogs("GetUserProfileDataHelper", result.Exception.Message);
                }
            }
            else
            {
                profileData = result.Result;
                // A successful load with no record means this id was never saved, so a fresh
                // record is built from local data instead of merging.
                if (profileData == null)
                {
                    InsertUserProfileData();
                }
                else
                {
                    bool isLastUnlockedUpdated = false;
                    // Set only on the first load after a default login and only when the server id
                    // differs from the local id. In that case coins bought under the local id are
                    // carried into the merged totals.
                    bool consisderNewPurchase = false;
                    
                    // While the same user stays signed in, the side that has reached the higher
                    // level is treated as primary. After a user change, the server record replaces
                    // local coins and profile values outright.
                    if (!FacebookManager.Instance.isUserChanged)
                    {
                        int PurchasedDifferenceCoin = 0;
                        // IsDefaultLogin moves from 1 to 2 here, so this check fires once. Stored
                        // values 0 or 2 skip it.
                        if (PlayerPrefs.GetInt("IsDefaultLogin", 0) == 1)
                        {
                            PlayerPrefs.SetInt("IsDefaultLogin", 2);
                            if (profileData.Unique_Id != UserProfile.uniqueId)
                            {
                                consisderNewPurchase = true;
                            }
                        }
                        // Server ahead: the server id, Facebook id and totals are adopted.
                        // Example: server at level 40, local at 25, local purchased 500 and spent
                        // 200 with consisderNewPurchase set. The difference of 300 is added to the
                        // server Coin, purchased becomes server+500 and spent becomes server+200.
                        if (profileData.LastUnlockedLevel > UserProfile.LastUnlokedLevel)
                        {
                            // The two branches swap the ids passed to GetOldInAppData: the id that
                            // is not kept goes first and the id that is kept goes second. The flag
                            // makes the call happen only once while it stays false.
                            if (shouldUpdateInAppData)
                            {
                                shouldUpdateInAppData = false;
                                GetOldInAppData(UserProfile.uniqueId, profileData.Unique_Id);
                            }
                            UserProfile.uniqueId = profileData.Unique_Id;
                            PlayerPrefs.SetString("UserUniqueId", UserProfile.uniqueId);
                            FacebookManager.Instance.MeId = profileData.FB_Id;

                            // The difference must be taken before ResetPurchasedCoin and
                            // ResetSpentCoin below change the local totals it reads.
                            if (consisderNewPurchase && UserProfile.GetPurchasedCoin() > 0)
                            {
                                PurchasedDifferenceCoin = UserProfile.GetPurchasedCoin() - UserProfile.GetSpentCoin();
                            }

                            UserProfile.instance.SetUserName(profileData.UserName);
                            // Coin takes the server balance plus carried local purchases. Free
                            // coins come from the server alone, while purchased and spent totals
                            // are summed from both sides.
                            UserProfile.ResetCoin(profileData.Coin + PurchasedDifferenceCoin);
                            UserProfile.ResetFreeCoin(profileData.FreeCoin);
                            UserProfile.ResetPurchasedCoin(profileData.PurchasedCoin + UserProfile.GetPurchasedCoin());
                            UserProfile.ResetSpentCoin(profileData.SpentCoin + UserProfile.GetSpentCoin());
                            UserProfile.UpdateActiveDaysPrefs(profileData.LastPlayedDate, profileData.ActivePlayingDays, true);
                            UserProfile.UpdateSpentAmount(profileData.TotalSpentAmount);
                            isLastUnlockedUpdated = true;
                        }
                        else if (profileData.LastUnlockedLevel < UserProfile.LastUnlokedLevel)
                        {
                            // Local ahead: local id and progress are kept, and
                            // isLastUnlockedUpdated stays false. With consisderNewPurchase set and
                            // server purchased 300, spent 100, the difference is 200 > 0, so local
                            // purchased grows by 300 and spent by 100.
                            if (shouldUpdateInAppData)
                            {
                                shouldUpdateInAppData = false;
                                GetOldInAppData(profileData.Unique_Id, UserProfile.uniqueId);
                            }

                            if (consisderNewPurchase && profileData.PurchasedCoin>0)
                            {
                                PurchasedDifferenceCoin = profileData.PurchasedCoin - profileData.SpentCoin;
                                if (PurchasedDifferenceCoin > 0)
                                {
                                    UserProfile.ResetPurchasedCoin(profileData.PurchasedCoin + UserProfile.GetPurchasedCoin());
                                    UserProfile.ResetSpentCoin(profileData.SpentCoin + UserProfile.GetSpentCoin());
                                }
                            }
                        }
                        else
                        {
                            // Equal levels: only the server id and Facebook id are adopted. Coins
                            // and level stay local, and power and shop counts are not restored.
                            UserProfile.uniqueId = profileData.Unique_Id;
                            PlayerPrefs.SetString("UserUniqueId", UserProfile.uniqueId);
                            FacebookManager.Instance.MeId = profileData.FB_Id;
                        }
                    }
                    else
                    {
                        // After a user change, every coin total is replaced by the server value
                        // and episode reward prefs are cleared, so nothing from the previous user
                        // survives.
                        UserProfile.instance.SetUserName(profileData.UserName);
                        UserProfile.ResetCoin(profileData.Coin);
                        UserProfile.ResetFreeCoin(profileData.FreeCoin);
                        UserProfile.ResetSpentCoin(profileData.SpentCoin);
                        UserProfile.ResetPurchasedCoin(profileData.PurchasedCoin);
                        UserProfile.UpdateActiveDaysPrefs(profileData.LastPlayedDate, profileData.ActivePlayingDays, true);
                        UserProfile.UpdateSpentAmount(profileData.TotalSpentAmount);
                        isLastUnlockedUpdated = true;

                        UserProfile.instance.ResetEpisodeRewardPrefs();
                    }

                    // CoinsToAdd is a server-side adjustment applied at most once while
                    // isExtraCoinsAdded stays true. A positive value also raises the in-app count,
                    // a negative value deducts coins, and zero leaves the flag false so later
                    // loads check again.
                    if (!isExtraCoinsAdded)
                    {
                        extraCoinsToAdd = profileData.CoinsToAdd;
                        if (extraCoinsToAdd > 0)
                        {
                            UserProfile.AddCoins(extraCoinsToAdd, false, "Purchased");
                            extraCoinsToAdd = 0;
                            isExtraCoinsAdded = true;
                            UserProfile.instance.UpdateTotalInAppCount();
                        }
                        else if (extraCoinsToAdd<0)
                        {
                            UserProfile.AddCoins(extraCoinsToAdd, false, "Purchased");
                            extraCoinsToAdd = 0;
                            isExtraCoinsAdded = true;
                        }
                    }

                    // Shop, in-app, first-day, level and power counts are restored only when the
                    // server record was adopted, meaning the server was ahead or the user changed.
                    if (isLastUnlockedUpdated)
                    {
                        PlayerPrefs.SetInt("ShopOpenCount", profileData.ShopOpenCount);
                        PlayerPrefs.SetInt("TotalInAppCount", profileData.TotalInAppCount);
                        UserProfile.instance.SetPlayingDay(profileData.FirstPlayingDay);
                        UserProfile.SetLastUnlokedLevel(profileData.LastUnlockedLevel);


                        // Powers 1 to 3 are stored as plain counts. Powers 4 to 10 use the
                        // "count_used" form written by InsertUserProfileData, so the part after
                        // the underscore is the usage count. "3_12" stores 12, and a value without
                        // an underscore stores 0.
                        PlayerPrefs.SetInt("TotalPower1Used", profileData.OnfireFireBall.TryParseInt(0));
                        PlayerPrefs.SetInt("TotalPower2Used", profileData.OnfireBomb.TryParseInt(0));
                        PlayerPrefs.SetInt("TotalPower3Used", profileData.OnfireStripe.TryParseInt(0));
                        PlayerPrefs.SetInt("TotalPower4Used", profileData.RainbowPower.Contains("_") ? profileData.RainbowPower.Split('_')[1].TryParseInt(0) : 0);
                        PlayerPrefs.SetInt("TotalPower5Used", profileData.SwapPower.Contains("_") ? profileData.SwapPower.Split('_')[1].TryParseInt(0) : 0);
                        PlayerPrefs.SetInt("TotalPower6Used", profileData.RainbowBubbleFusion.Contains("_") ? profileData.RainbowBubbleFusion.Split('_')[1].TryParseInt(0) : 0);
                        PlayerPrefs.SetInt("TotalPower7Used", profileData.BigBombPower.Contains("_") ? profileData.BigBombPower.Split('_')[1].TryParseInt(0) : 0);
                        PlayerPrefs.SetInt("TotalPower8Used", profileData.OnfirePowerPumper.Contains("_") ? profileData.OnfirePowerPumper.Split('_')[1].TryParseInt(0) : 0);
                        PlayerPrefs.SetInt("TotalPower9Used", profileData.SurpriseBubbleBlower.Contains("_") ? profileData.SurpriseBubbleBlower.Split('_')[1].TryParseInt(0) : 0);
                        PlayerPrefs.SetInt("TotalPower10Used", profileData.BossRollingPin.Contains("_") ? profileData.BossRollingPin.Split('_')[1].TryParseInt(0) : 0);
                    }
                    // Offer state is copied even when no offer is active. Ids 1 to 99 mean a
                    // running offer whose data is fetched with the start date as range key.
                    UserOfferId = profileData.UserOfferId;
                    DateForOfferTableRangeKey = profileData.UserOfferStartDate;

                    if (UserOfferId > 0 && UserOfferId < 100)
                    {
                        DateForOfferTableRangeKey = profileData.UserOfferStartDate;
                        isFetchingOfferData = true;
                        GetUserOfferData();
                    }
                    else if (string.IsNullOrEmpty(profileData.UserOfferStartDate) ||
                            profileData.UserOfferStartDate == "NA")
                    {
                        // No recorded start date lets the offer check run right away.
                        doCheckForOffer = true;
                    }
                    else
                    {
                        DateTime PreviousOfferEndDate = IpAddressManager.Instance.GetCurrentServerTime();
                        // DateTime.TryParse overwrites the out value with DateTime.MinValue on
                        // failure, so an unparsable date yields a huge gap and allows the check.
                        // With a repeat limit of 7 and a start 10 days ago, 10 > 7 allows it.
                        DateTime.TryParse(profileData.UserOfferStartDate, out PreviousOfferEndDate);

                        if ((IpAddressManager.Instance.GetCurrentServerTime() - PreviousOfferEndDate).TotalDays >
                            FirebaseController.remoteConfig.limited_time_offer_repeat_day)
                        {
                            doCheckForOffer = true;
                        }
                        else
                        {
                            doCheckForOffer = false;
                        }
                    }

                    // Saves after all merged values are set, so the user XML holds the reconciled
                    // coins and level.
                    UserProfile.instance.SaveAllXML(UserProfile.XmlToSave.UserXml);
                    // Only a stored value of 1 enables ads, and any other number disables them.
                    AdMobController.Instance.IsAdvertEnabledFromServer = profileData.IsAdEnabledFromServer == 1 ? true : false;

                    if (profileData.InstalledGames != null)
                    {
                        // InstalledGames is a comma-separated list, and each entry is added on its
                        // own.
                        var Games = profileData.InstalledGames.Split(',');
                        foreach (var game in Games)
                        {
                            UserProfile.instance.AddInstalledGames(game);
                        }
                    }

                    if (!string.IsNullOrEmpty(profileData.NextLevelWithDifficulty) && profileData.NextLevelWithDifficulty != "NA")
                    {
                        // The value has the form level_difficulty and is compared with the merged
                        // last unlocked level. At level 25, an entry whose first part is 26 is
                        // kept, and one whose first part is 25 or lower is cleared.
                        string[] LevelDiff = profileData.NextLevelWithDifficulty.Split('_');
                        if (LevelDiff[0].TryParseInt(0) > UserProfile.LastUnlokedLevel)
                        {
                            PlayerPrefs.SetString("NextLevelDifficulty", profileData.NextLevelWithDifficulty);
                        }
                        else
                        {
                            PlayerPrefs.SetString("NextLevelDifficulty", string.Empty);
                        }
                    }


                    if (profileData.XmlName != null && profileData.XmlName != "NA")
                    {
                        // XmlName is a comma-separated list of special level files, and each one
                        // is downloaded. The folder depends on whether the user type is Live.
                        payingusersLevelXmls = (profileData.XmlName.Trim()).Split(',');
                        if (payingusersLevelXmls != null && payingusersLevelXmls.Length > 0)
                        {
                            foreach (var xmlName in payingusersLevelXmls)
                            {
                                if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                                {
                                    DownloadPayingUserLevelXML(xmlName, "bubble-shooter-test/special-levels");
                                }
                                else
                                {                                    
                                    DownloadPayingUserLevelXML(xmlName, "bubble-shooter/special-levels");
                                }
                            }
                        }
                    }

                    if (OnUserCoinDetailFetched != null)
                    {
                        // Coin listeners are told before any level data is fetched, so they see
                        // merged coins while levels may still be loading.
                        OnUserCoinDetailFetched.Invoke(true);
                    }
                    // Counts levels with at least one star. Consistent local data has a last
                    // unlocked level exactly one above this count.
                    int completedLevel = UserProfile.LevelDetails.FindAll(s => s.LevelStar > 0).Count();

                    if (FacebookManager.Instance.isUserChanged)
                    {
                        // Clearing the flag makes later loads also take the full fetch until it is
                        // set to a nonzero value.
                        PlayerPrefs.SetInt("FirstTimeUserDataUpdate", 0);
                    }

                    // The full per-level fetch runs when the user changed, the sync option is off,
                    // or local level data is inconsistent. It also runs when the server moved past
                    // the pre-merge level or no first-time update is recorded. Example: 24 starred
                    // levels, last unlocked 25, 25 entries, server unchanged and flag set takes
                    // the batch path from index 0.
                    if (FacebookManager.Instance.isUserChanged ||
                        !FirebaseController.remoteConfig.islevelsyncopt ||
                        UserProfile.LastUnlokedLevel != (completedLevel + 1)
 ||
                        PreviosLastUnlock < profileData.LastUnlockedLevel
 ||
                        UserProfile.LastUnlokedLevel != UserProfile.LevelDetails.Count
  ||
                        PlayerPrefs.GetInt("FirstTimeUserDataUpdate", 0) == 0)
                    {
                        GetUserLevelsData(uniqueId);
                    }
                    else
                    {
                        GetUserLevelDataHelperWithBatchGetItemRequest(uniqueId, 0);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Runs only with AWS sync enabled and the internet reachable, and otherwise does nothing, not
    /// even the callback. shouldUpdateRequest is only passed on when the save is retried.
    /// </summary>
    public void InsertUserProfileData(bool shouldUpdateRequest=false,Action<RequestStatus> callback=null)
    {
        int PreviosLastUnlock = 0;

        PreviosLastUnlock = UserProfile.LastUnlokedLevel;
        if (Constants.AWSSync && UserProfile.instance.isInternetAvailable())
        {
            if (FacebookManager.Instance.isUserLoggedIn() || UserProfile.instance.isInternetAvailable())
            {
                // A gameUserType of 0 defers the save until CheckForLocalUser reports a type.
                if (IpAddressManager.Instance.gameUserType != 0)
                {
                    // The record is built from current local state with offer fields reset:
                    // UserOfferId 0, start "NA", CoinsToAdd 0 and XmlName "NA". On the next load
                    // this lets an offer check run and schedules no special levels. Power fields 4
                    // to 10 use "count_used", matching the parsing in GetUserProfileDataHelper.
                    UsersProfileData UserData = new UsersProfileData()
                    {
                        Unique_Id = UserProfile.uniqueId,
                        FB_Id = FacebookManager.Instance.MeId,
                        LastUnlockedLevel = UserProfile.LastUnlokedLevel,
                        Coin = UserProfile.CoinBalance,
                        FreeCoin = UserProfile.GetFreeCoin(),
                        PurchasedCoin = UserProfile.GetPurchasedCoin(),
                        SpentCoin = UserProfile.GetSpentCoin(),
                        SellType = "0",
                        UserType = UserProfile.instance.currentUserType.ToString(),
                        OnfireFireBall = PlayerPrefs.GetInt("TotalPower1Used", 0).ToString(),
                        OnfireBomb = PlayerPrefs.GetInt("TotalPower2Used", 0).ToString(),
                        OnfireStripe = PlayerPrefs.GetInt("TotalPower3Used", 0).ToString(),
                        RainbowPower = UserProfile.instance.GetPowerCount(4) + "_" + PlayerPrefs.GetInt("TotalPower4Used", 0),
                        BigBombPower = UserProfile.instance.GetPowerCount(7) + "_" + PlayerPrefs.GetInt("TotalPower7Used", 0),

                        SwapPower = UserProfile.instance.GetPowerCount(5) + "_" + PlayerPrefs.GetInt("TotalPower5Used", 0),
                        RainbowBubbleFusion = UserProfile.instance.GetPowerCount(6) + "_" + PlayerPrefs.GetInt("TotalPower6Used", 0),
                        OnfirePowerPumper = UserProfile.instance.GetPowerCount(8) + "_" + PlayerPrefs.GetInt("TotalPower8Used", 0),
                        
                        SurpriseBubbleBlower = UserProfile.instance.GetPowerCount(9) + "_" + PlayerPrefs.GetInt("TotalPower9Used", 0),
                        BossRollingPin = UserProfile.instance.GetPowerCount(10) + "_" + PlayerPrefs.GetInt("TotalPower10Used", 0),

                        FirstPlayingDay = UserProfile.firstPlayingDay.ToString("yyyy-MM-dd HH':'mm':'ss"),
                        ShopOpenCount = UserProfile.GetShopOpenCount(),
                        UserName = UserProfile.instance.GetUserName(),
                        TotalSpentAmount = (UserProfile.instance.xdoc_userData.Root.Element("TotalSpentAmount").Attribute("value").Value).TryParseInt(0),
                        AdvertisingId = string.IsNullOrEmpty(AdvertIdController.Instance.AdvertisingId) ? "NA" : AdvertIdController.Instance.AdvertisingId,
                        TotalInAppCount = UserProfile.GetTotalInAppCount(),
                        Version = UserProfile.instance.AppVersion,
                        PlatForm = UserProfile.instance.PlatForm,
                        EmailId = UserProfile.UserEmailId,
                        LastPlayedDate = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                        DeviceInfo = UserProfile.instance.DeviceInfo,
                        LanguageCode = LocaleManager.Instance.GetCurrentLocale().languageLocale,
                        InstalledGames = UserProfile.instance.OtherInstalledGames,

                        TotalMultiRescueCount = UserProfile.LevelDetails.Sum(f => f.TotalMultiRescueCount),
                        TotalRescueCount = UserProfile.LevelDetails.Sum(f => f.TotalRescueCount),
                        ShowAds = AdMobController.Instance.CheckIfAdsToBeServed() ? 1 : 0,
                        IsAdEnabledFromServer = AdMobController.Instance.IsAdvertEnabledFromServer ? 1 : 0,
                        UserOfferId = 0,
                        CoinsToAdd = 0,
                        UserOfferStartDate = "NA",
                        TotalPlayingDays = 1f,
                        ActivePlayingDays = 1,
                        MaxSessionPerDay = 0f,
                        DeviceRam = SystemInfo.systemMemorySize,
                        DeviceModel = SystemInfo.deviceModel,
                        DeviceOS = SystemInfo.operatingSystem,
                        OneSignalUserId = "NA",
                        GameLoadingTime = UserProfile.instance.GameLoadingTime,
                        UpdatedDateTime = IpAddressManager.Instance.GetCurrentServerTime().ToString("yyyy-MM-dd HH':'mm':'ss"),
                        FBGender = FacebookManager.Instance.MeGender,
                        FBAge_Range = FacebookManager.Instance.MeAge_Range,

                        IpAddress = IpAddressManager.Instance.IpAddress,
                        CountryCode = InAppDataManager.Instance.CurrancyCode,
                        FBEmailId = string.IsNullOrEmpty(FacebookManager.Instance.FBEmailId) ? "NA" : FacebookManager.Instance.FBEmailId,
                        InstalledVersion = UserProfile.instance.AppVersion,
                        TotalAdsShown = UserProfile.LevelDetails.Sum(f => f.TotalAdSeen),
                        XmlName = "NA",
                        AvatarId = UserProfile.avatarId,
                    };

                    // An untouched start is stored as level 0: either level 1 with no retries and
                    // no score, or level 1 with no level data. A device that has reached level 1
                    // or more then counts as ahead of this record when it compares levels.
                    LevelData lastLevelData = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel);
                    if (lastLevelData!=null)
                    {
                        UserData.LastLevelRetry = lastLevelData.TotalLevelRetry;

                        if (lastLevelData.TotalLevelRetry == 0 && lastLevelData.LevelScore == 0 && UserProfile.LastUnlokedLevel == 1)
                        {
                            UserData.LastUnlockedLevel = 0;
                        }
                    }
                    else
                    {
                        UserData.LastLevelRetry = 0;

                        if (UserProfile.LastUnlokedLevel == 1)
                        {
                            UserData.LastUnlockedLevel = 0;
                        }
                    }

                    // The save runs asynchronously, and the level fetch depends on it finishing
                    // without an exception.
                    Context.SaveAsync(UserData, (AmazonDynamoDBResult result) =>
                    {

                        if (!object.ReferenceEquals(result.Exception, null))
                        {
                            if (callback != null)
                            {
                                callback(RequestStatus.Exception);
                            }
                            // The save error is logged only for user types other than Live.
                            if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Live)
                            {
                                DebugLogs("InsertUserProfileData PutItemAsync", result.Exception.Message);
                            }
                        }
                        else
                        {
                            // After a successful save the callback runs first, then level data for
                            // the saved id is fetched.
                            if (callback != null)
                            {
                                callback(RequestStatus.Success);
                            }
                            GetUserLevelsData(UserProfile.uniqueId);
                        }

                    }, null);
                }
                else
                {
                    // Once CheckForLocalUser reports a nonzero type, the save is retried with the
                    // same arguments. A zero result drops the request without calling the
                    // callback.
                    StartCoroutine(IpAddressManager.Instance.CheckForLocalUser((type)=> {

                        if (type != 0)
                        {
                            InsertUserProfileData(shouldUpdateRequest, callback);
                        }
                    }));
                }
            }
        }
    }
}
