/*
 * Handles what follows a completed in-app purchase, plus several profile-level helpers.
 * UpdateInappInAWS is the entry point. It stores the purchased SKU, grants remove-ads or coins,
 * then hands the SKU to the static ProcessInAppReward. That method adds power counts and
 * infinite-life time, refreshes power counters on screen, adds to the spend totals and, for
 * non-subscription SKUs, records purchase status through UpdatePurchaseStatus. The other members
 * load theme level records from XML into _ThemelevelDetails, rebuild the spot-ad list from and
 * into xdoc_SpotAd, choose between server and unbiased clocks, grant non-purchase rewards and
 * query an Android plugin. Success popups and the spot ad are started by method name through
 * Invoke, so those method names must not change.
 */
using LannoLin.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public partial class UserProfile : MonoBehaviour
{

    /// <summary>
    /// Both branches run the same reward flow and differ in a few steps. The Constants.AWSSync
    /// branch writes a different remove-ads key, fires RemoveAdsSuccess, refreshes the coin balance
    /// and saves the profile. It also raises the purchase-complete event before ProcessInAppReward,
    /// while the other branch raises it after. When isCalledFromAwake is true, no popup is
    /// scheduled and input is left untouched.
    /// </summary>
    public void UpdateInappInAWS(SkuData skuData, bool isCalledFromAwake)
    {
        // Stored before any branching, so it holds this SKU in both branches.
        purchasedSkuData = skuData;

        if (Constants.AWSSync)
        {
            // Matched by substring, so any SKU containing "removeads" takes this path and grants
            // no coins here.
            if (skuData.sku.Contains("removeads"))
            {
                PlayerPrefs.SetInt("RemoveAdsPref", 1);
                if (RemoveAdsSuccess != null)
                {
                    RemoveAdsSuccess(true);
                }
            }
            else
            {
                int rewardValueCoin = 0;
                // A coin SKU must carry an entry whose rewardtype is exactly "coins". Otherwise
                // Find returns null and reading rewardvalue throws before any reward is granted.
                rewardValueCoin = skuData.purchaserewardsdata.Find(f => f.rewardtype == "coins").rewardvalue;
                AddCoins(rewardValueCoin, false, "Purchased");

                UpdateCoinBalance();
            }

            // Runs after the coins are added but before ProcessInAppReward adds power counts and
            // infinite life.
            DataBaseManager.Instance.UpdateUserProfileData(false, null, false);
            InAppDataManager.Instance.CallPurchaseCompleteEvent(skuData.sku);
            ProcessInAppReward(skuData);
            if (skuData.sku.Contains("removeads"))
            {
                if (!isCalledFromAwake)
                {
                    // Input stays disabled until ShowRemoveAdsSuccess runs 0.5 seconds later and
                    // re-enables it. The Invoke string must match that method name exactly, or
                    // input is never re-enabled.
                    LannoLin.Controllers.InputController.Instance.DisableInput();
                    Invoke("ShowRemoveAdsSuccess", 0.5f);
                }
            }
            else if (!isCalledFromAwake)
            {
                LannoLin.Controllers.InputController.Instance.DisableInput();
                Invoke("ShowInappSuccess", 0.5f);
            }
            // Cleared after every purchase handled here, whether or not it came from Awake.
            InAppDataManager.Instance.CalledFromAwake = false;
        }
        else
        {
            if (skuData.sku.Contains("removeads"))
            {
                // This branch writes the "RemoveAds" key, while the synced branch writes
                // "RemoveAdsPref". Each branch sets only its own key.
                PlayerPrefs.SetInt("RemoveAds", 1);
            }
            else
            {
                int rewardValueCoin = 0;
                rewardValueCoin = skuData.purchaserewardsdata.Find(f => f.rewardtype == "coins").rewardvalue;
                AddCoins(rewardValueCoin, false, "Purchased");

            }
            // Here rewards are processed before the purchase-complete event, the reverse of the
            // synced branch's order.
            ProcessInAppReward(skuData);
            InAppDataManager.Instance.CallPurchaseCompleteEvent(skuData.sku);
            Debug.LogError("Sku====" + skuData.sku);
            if (skuData.sku.Contains("removeads"))
            {
                if (!isCalledFromAwake)
                {
                    LannoLin.Controllers.InputController.Instance.DisableInput();
                    Invoke("ShowRemoveAdsSuccess", 0.5f);
                }
            }
            else if (!isCalledFromAwake)
            {
                LannoLin.Controllers.InputController.Instance.DisableInput();
                Invoke("ShowInappSuccess", 0.5f);
            }
            InAppDataManager.Instance.CalledFromAwake = false;
        }
    }


    /// <summary>
    /// Target of the delayed Invoke in UpdateInappInAWS. It re-enables the input that was disabled
    /// before scheduling, then shows the generic purchase message.
    /// </summary>
    void ShowInappSuccess()
    {
        InputController.Instance.EnableInput();
        GameController.instance.SpawnUIScreen("CommonMessage", false, 1.75f);
    }

    /// <summary>
    /// Same pattern as ShowInappSuccess, but for remove-ads purchases.
    /// </summary>
    void ShowRemoveAdsSuccess()
    {
        InputController.Instance.EnableInput();
        GameController.instance.SpawnUIScreen("RemoveAdsSuccess", false, 1.75f);
    }
    /// <summary>
    /// Static, so every profile change goes through the static instance, which must be set before a
    /// purchase is processed. Every purchase clears the startup-offer availability flag, whatever
    /// the SKU.
    /// </summary>
    public static void ProcessInAppReward(SkuData skuData)
    {
        StartupOfferController.Instance.isStartupOfferAvailable = false;

        if (skuData.sku.Contains("spuseroffer"))
        {
            OfferController.Instance.UpdateOfferPurchaseCount();
        }

        bool isBundle = false;

        if (skuData.sku.Contains("spuseroffer"))
        {
            OfferController.Instance.UpdateOfferPurchaseCount();
            // isBundle is set only for these two offer names inside "spuseroffer" SKUs. It halves
            // the infinite-life time granted below.
            if (skuData.sku.Contains("spuserofferbundle1") || skuData.sku.Contains("spuserofferbundle2"))
            {
                isBundle = true;
            }
        }

        // Each reward entry is applied in turn. A type from "power-1" to "power-12" adds its value
        // to the power with that index through GetPowerCount and SetPowerCount. Unlisted types
        // fall through to default and do nothing.
        foreach (PurchaseRewards purchaseRewards in skuData.purchaserewardsdata)
        {
            string rewardType = purchaseRewards.rewardtype;
            int rewardValue = purchaseRewards.rewardvalue;

            Debug.LogError("Reward Value===" + rewardValue);

            switch (rewardType)
            {
                case "coin":
                    break;

                case "power-1":
                    instance.SetPowerCount(1, instance.GetPowerCount(1) + rewardValue);
                    break;

                case "power-2":
                    instance.SetPowerCount(2, instance.GetPowerCount(2) + rewardValue);
                    break;

                case "power-3":
                    instance.SetPowerCount(3, instance.GetPowerCount(3) + rewardValue);
                    break;

                case "power-4":
                    instance.SetPowerCount(4, instance.GetPowerCount(4) + rewardValue);
                    break;

                case "power-5":
                    instance.SetPowerCount(5, instance.GetPowerCount(5) + rewardValue);
                    break;

                case "power-6":
                    instance.SetPowerCount(6, instance.GetPowerCount(6) + rewardValue);
                    break;

                case "power-7":
                    instance.SetPowerCount(7, instance.GetPowerCount(7) + rewardValue);
                    break;

                case "power-8":
                    instance.SetPowerCount(8, instance.GetPowerCount(8) + rewardValue);
                    break;

                case "power-9":
                    instance.SetPowerCount(9, instance.GetPowerCount(9) + rewardValue);
                    break;

                case "power-10":
                    instance.SetPowerCount(10, instance.GetPowerCount(10) + rewardValue);
                    break;

                case "power-11":
                    instance.SetPowerCount(11, instance.GetPowerCount(11) + rewardValue);
                    break;

                case "power-12":
                    instance.SetPowerCount(12, instance.GetPowerCount(12) + rewardValue);
                    break;

                case "power-20":

                    if (!isBundle)
                    {
                        // The value is in hours. A value of 2 gives 7200 seconds, and the bundle
                        // branch gives 2 × 1800 = 3600 seconds.
                        Singleton<LifeController>.Instance.StartInfiniteTimer(purchaseRewards.rewardvalue * 3600);
                    }
                    else
                    {
                        Singleton<LifeController>.Instance.StartInfiniteTimer(purchaseRewards.rewardvalue * 1800);
                    }

                    break;
                default:
                    break;
            }
        }

        // Uses a broader test than isBundle: any SKU containing "bundle" refreshes the visible
        // power counters. The gameplay screen refreshes powers 4, 5 and 7, skipping 6, each in its
        // own coroutine. Otherwise the active "Boost" object reloads its power data.
        if (skuData.sku.Contains("bundle"))
        {
            if (GamePlay_UI.instance != null && GamePlay_UI.instance.gameObject.activeInHierarchy)
            {
                for (int i = 4; i <= 7; i++)
                {
                    if (i != 6)
                    {
                        GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.ReIntializePowerCount(i, instance.GetPowerCount(i)));
                    }
                }
            }
            else
            {
                // Located by object name, so renaming the "Boost" object in the scene stops this
                // refresh.
                GameObject boostObj = GameObject.Find("Boost");
                if (boostObj != null && boostObj.activeInHierarchy)
                {
                    boostObj.GetComponent<Boost>().UpdatePowerData();
                }
            }
        }

        // The lifetime spend is a running float in PlayerPrefs. With a stored total of 4.99 and a
        // baseprice of "1.99", the new total is 6.98, passed to UpdateSpentAmount.
        float _TotalSpentAmount = PlayerPrefs.GetFloat("TotalSpentAmount", 0);
        _TotalSpentAmount += ExtentionMethods.TryParseFloat(skuData.baseprice);
        UpdateSpentAmount(_TotalSpentAmount, true);
        // The session spend falls back to 0.99 when baseprice does not parse. The profile total
        // above uses the one-argument overload instead.
        Singleton<SessionManager>.Instance.UpdateSpentAmount(ExtentionMethods.TryParseFloat(skuData.baseprice, 0.99f));
        Singleton<SessionManager>.Instance.UpdatePurchaseCount();

        // If the purchase is offer, hide the icon in the map
        if (skuData.sku == "com.icecream.match.3.puzzle.specialoffer01" || skuData.sku == "com.icecream.match.3.puzzle.specialoffer02")
        {
            // When the offers manager is not loaded, the completion is only recorded in
            // PlayerPrefs under "offerFinishedFor".
            if (InAppoffersManager.Instance != null)
            {
                InAppoffersManager.Instance.OnOfferinappDone();
            }
            else
            {
                PlayerPrefs.SetInt("offerFinishedFor", 1);
            }
        }

        // Subscriptions are left out of purchase status and purchase-detail records. CoinBalance
        // is read after any coins from this purchase were added.
        if (!skuData.sku.Contains("subscription"))
        {
            instance.UpdatePurchaseStatus(skuData);
            instance.CreatePurchaseDetailsNode(skuData.sku, skuData.price, UserProfile.CoinBalance);
        }
    }

    /// <summary>
    /// To update total purchase status.
    /// </summary>
    /// <param name="skuData"></param>
    public void UpdatePurchaseStatus(SkuData skuData)
    {
        // Decides whether a purchase counts as paying. Samsung and Amazon always count. Google
        // counts only when the receipt id contains "GPA", and "Ios" only when it contains
        // "Manual-". Any other PlatForm value does not count. Local users still get the in-app
        // count raised and purchase details reread, but no analytics events are sent.
        bool update = false;
        if (PlatForm == "Google")
        {
            if (InAppDataManager.Instance.OrderReceiptId.Contains("GPA"))
            {
                update = true;
            }
        }
        else if (PlatForm == "Samsung")
        {
            update = true;
        }
        else if (PlatForm == "Amazon")
        {
            update = true;
        }
        else if (PlatForm == "Ios")
        {
            if (InAppDataManager.Instance.OrderReceiptId.Contains("Manual-"))
            {
                update = true;
            }
        }
        if (update || IpAddressManager.Instance.gameUserType == IpAddressManager.GameUser.Local)
        {
            UpdateTotalInAppCount();
            if (update)
            {
                Dictionary<string, object> userData = new Dictionary<string, object>();
                userData.Add("ProductSku", skuData.sku);
                userData.Add("InAppCount", GetTotalInAppCount());
                // Read after UpdateTotalInAppCount, so a first counted purchase (count 1) reports
                // "NonPaying" and a second one (count 2) reports "Paying".
                userData.Add("UserType", (GetTotalInAppCount() <= 1) ? "NonPaying" : "Paying");
                userData.Add("UniqueId", uniqueId);
                userData.Add("CampaignSource",CampaignManager.Instance.CampaignSource);

                // The price is scaled by 100, so a baseprice of "1.99" gives about 199. An
                // unparsable price gives 0.99 × 100 = 99.
                float amount = ExtentionMethods.TryParseFloat(skuData.baseprice, 0.99f) * 100;
                GameAnalyticsController.Instance.InAppTracking("coins", skuData.inappdescription, "ShopScreen", amount.ToString(), InAppDataManager.Instance.PurchaseReceipt, InAppDataManager.Instance.Signature);
                DataBaseManager.Instance.GA_InappUserType();
            }
            // Runs whenever the purchase was counted, including the local-user case that skips
            // analytics.
            ReadPurchaseDetails(true);
        }
    }
    public void OpenApplicationReviewPage()
    {
        // The rate-us flag is stored before the store page opens, so it is set even if the user
        // never leaves a rating.
        PlayerPrefs.SetInt("RateUsDone", 1);

        Application.OpenURL(RateUsURL);
    }

    /// <summary>
    /// Comments are sent only for non-local users, through the SendComment coroutine.
    /// </summary>
    public void CallCommnetFunc(string Comment, int PurchaseStatus)
    {
        if (IpAddressManager.Instance.gameUserType != IpAddressManager.GameUser.Local)
        {
            StartCoroutine(SendComment(Comment, PurchaseStatus));
        }
    }

    #region SERVER_COMMENTS

    /// <summary>
    /// Posts app version, OS, platform, device model, paying state and comment text as form fields.
    /// The response is awaited but not read.
    /// </summary>
    IEnumerator SendComment(string Comment, int PurchaseStatus)
    {
        string ServerUrl = "https://comments.example/serverdata/usercomments.php";
        string Version = AppVersion;
        string OperatingSystem = SystemInfo.operatingSystem;
        string DeviceModel = SystemInfo.deviceModel;
        // The paying field is 1 when any in-app purchase has been counted, otherwise 0.
        int purchaseStatus = GetTotalInAppCount() > 0 ? 1 : 0;

        WWWForm form = new WWWForm();
        form.AddField("AppVersion", Version);
        form.AddField("OS", OperatingSystem);
        form.AddField("platform", PlatForm);
        form.AddField("Model", DeviceModel);
        form.AddField("isPaying", purchaseStatus);
        form.AddField("Comment", Comment);

        // The using block disposes the request once the yield returns after it completes.
        using (WWW www = new WWW(ServerUrl, form))
        {
            yield return www;
        }
    }
    #endregion SERVER_COMMENTS

    /// <summary>
    /// Returns null when the file is absent. Otherwise it parses the file from persistent storage.
    /// </summary>
    public XDocument CheckIfLevelExists(string levelName, string directoryName)
    {
        XDocument levelXmlDoc = null;
        // The stored file name is the encrypted "<levelName>.xml" with every '/' replaced by '#',
        // since '/' would act as a path separator in a file name.
        string tempLevelName = DataEncryptor.Encrypt(levelName + ".xml").Replace('/', '#');

        if (XMLParser.FileExistsInDirectory(tempLevelName, directoryName))
        {
            levelXmlDoc = XMLParser.ParseXML(tempLevelName, XMLParser.FileLocation.PersistantResource, true, directoryName);
        }

        return levelXmlDoc;
    }

    public string GetEncryptedString(string FileName)
    {
        return DataEncryptor.GetEncryptedString(FileName);
    }

    /// <summary>
    /// Does nothing for an empty ProductId or an unknown SKU. It sets "PurchaseStatus" and, on the
    /// first counted purchase, stores an underscore-joined summary. For example, baseprice "1.99",
    /// reason 3, level 25 and 4 retries give "1.99_3_LN-25_Retry-4".
    /// </summary>
    public void FlurryForInapp_Old(string ProductId, string lastScreen, int FlurryInappreasonId)
    {
        if (ProductId != string.Empty)
        {
            SkuData skudata = InAppDataManager.Instance.GetSkuDataForKey(ProductId);
            if (skudata != null)
            {
                PlayerPrefs.SetInt("PurchaseStatus", 1);

                LevelData levelData = GetLevelData(LastUnlokedLevel, string.Empty);

                if (GetTotalInAppCount() == 1)
                {
                    if (levelData != null)
                    {
                        string str = "" + skudata.baseprice + "_" + FlurryInappreasonId + "_LN-" + LastUnlokedLevel + "_Retry-" + levelData.TotalLevelRetry;
                        PlayerPrefs.SetString("FirstInAppDetails", str);
                    }
                }
                else if (GetTotalInAppCount() == 2)
                {
                    int InAppPurchaseStatus = 0;
                    string strSecndInapp = string.Empty;
                    string str = PlayerPrefs.GetString("FirstInAppDetails", string.Empty);

                    // On the second purchase, the first segment of that summary is the earlier
                    // price. The new price is compared with it to pick a Less, More or Same label.
                    if (str != string.Empty)
                    {
                        float firstInAppValue = 0;
                        float.TryParse(str.Split('_')[0], out firstInAppValue);

                        // float.Parse throws when baseprice is not numeric, so this path needs a
                        // numeric price.
                        if (float.Parse(skudata.baseprice) < firstInAppValue)
                        {
                            InAppPurchaseStatus = -1;
                        }
                        else if (float.Parse(skudata.baseprice) > firstInAppValue)
                        {
                            InAppPurchaseStatus = 1;
                        }

                        if (InAppPurchaseStatus == 0)
                        {
                            strSecndInapp = "3_Second_In_App_Purchase_Same_Value";
                        }
                        else if (InAppPurchaseStatus == -1)
                        {
                            strSecndInapp = "2_Second_In_App_Purchase_Less_Value";
                        }
                        else if (InAppPurchaseStatus == 1)
                        {
                            strSecndInapp = "1_Second_In_App_Purchase_More_Value";
                        }
                    }
                }
            }
        }
    }

    public void InFinteLife(int seconds = 3600)
    {

    }

    public float CheckForThemeSaleTimer()
    {
        return -1;
    }

    /// <summary>
    /// Calls a static plugin method with the current Unity activity and a package name. It works
    /// only under the Android player with that plugin class present.
    /// </summary>
    public bool CheckForAppInstalled(string packageName = "com.lannolin.match3_balloon_puzzle_game")
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.lannolin.androidunityplugin.PluginUtilityCollection");
        AndroidJavaObject currentActivity;
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
        bool returnVal = cls.CallStatic<bool>("appInstalledOrNot", currentActivity, packageName);
        return returnVal;

    }

    /// <summary>
    /// Unlike CheckForAppInstalled, the plugin call here receives only the version number.
    /// </summary>
    public bool CheckOsVersion(int osVersion)
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.lannolin.androidunityplugin.PluginUtilityCollection");
        AndroidJavaObject currentActivity;
        AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity");
        return cls.CallStatic<bool>("checkOsVersion", osVersion);

    }

    /// <summary>
    /// The sum of consecutive differences telescopes to the last record's level minus the first
    /// record's level. For levels 10, 14 and 20 over 5 days, that is (4 + 6) / 5 = 2.0. With fewer
    /// than two records, the result is 0.
    /// </summary>
    public float GetDiffOfLevelsBwPurchase(int day)
    {
        float diffOfLevel = 0;
        if (PurchaseDetails.Count > 1)
        {
            for (int i = 0; i < PurchaseDetails.Count - 1; i++)
            {
                diffOfLevel += PurchaseDetails[i + 1].LastUnlockedLevel - PurchaseDetails[i].LastUnlockedLevel;
            }
        }
        else
        {
            diffOfLevel = 0;
        }

        return diffOfLevel / day;

    }


    /// <summary>
    /// To add the reward coins to coin balance
    /// To add the powerups and infinitelife
    /// 
    /// </summary>
    /// <param name="RewardId"></param>
    /// <param name="rewardvalue"></param>
    public void UpdateCollectedRewards(GameRewardType RewardId, int rewardvalue, bool IsFromDailyReward = false)
    {
        switch (RewardId)
        {
            case GameRewardType.OnFireFireBall:
                instance.SetPowerCount(1, instance.GetPowerCount(1) + rewardvalue);
                break;

            case GameRewardType.OnFireBomb:
                instance.SetPowerCount(2, instance.GetPowerCount(2) + rewardvalue);
                break;

            case GameRewardType.OnFireStripe:
                instance.SetPowerCount(3, instance.GetPowerCount(3) + rewardvalue);
                break;

            case GameRewardType.GamePlayRainbow:
                instance.SetPowerCount(4, instance.GetPowerCount(4) + rewardvalue);
                break;

            case GameRewardType.GamePlaySwap:
                instance.SetPowerCount(5, instance.GetPowerCount(5) + rewardvalue);
                break;

            case GameRewardType.RainbowBubbleFusion:
                instance.SetPowerCount(6, instance.GetPowerCount(6) + rewardvalue);
                break;

            case GameRewardType.GamePlayBigBomb:
                instance.SetPowerCount(7, instance.GetPowerCount(7) + rewardvalue);
                break;

            case GameRewardType.OnfirePowerPumper:
                instance.SetPowerCount(8, instance.GetPowerCount(8) + rewardvalue);
                break;

            case GameRewardType.SurpriseBubbleBlower:
                instance.SetPowerCount(9, instance.GetPowerCount(9) + rewardvalue);
                break;

            case GameRewardType.BossRollingPin:
                instance.SetPowerCount(10, instance.GetPowerCount(10) + rewardvalue);
                break;

            case GameRewardType.Coin:
                AddCoins(rewardvalue, true, "Free");
                break;

            case GameRewardType.InfiniteLife:
                if (IsFromDailyReward)
                {
                    Singleton<LifeController>.Instance.StartInfiniteTimer(rewardvalue * 1800);
                }
                else
                {
                    Singleton<LifeController>.Instance.StartInfiniteTimer(rewardvalue * 3600);
                }
                break;
        }
    }

    public void GetThemeLevelDetails(string Theme)
    {
        // The list is replaced on every call, not merged, so only the requested theme's levels
        // remain.
        _ThemelevelDetails = new List<LevelData>();

        List<XElement> themeLevels = new List<XElement>();

        // Checks for any "level" descendant, but the filter below reads only direct children of
        // the root.
        if (Theme_xdoc_levelData.Root.Descendants("level").ToList().Count > 0)
        {
            // Every direct "level" child must have a Theme attribute. The initializer below also
            // reads each listed attribute's Value, so a missing one throws.
            themeLevels = Theme_xdoc_levelData.Root.Elements("level").Where(e => e.Attribute("Theme").Value == Theme).ToList();
        }
        // When no level matches, a default node for level 1 is created under
        // GetCurrentRunningSpecialTheme(), not under the Theme argument.
        if (themeLevels == null || (themeLevels != null && themeLevels.Count <= 0))
        {
            CreatenodeWithDefaultValue(1, GetCurrentRunningSpecialTheme());
        }

        foreach (XElement level in themeLevels)
        {
            int levelNumber = ExtentionMethods.TryParseInt(level.Attribute("LevelNo").Value);
            // Entries whose LevelNo parses to 0 are skipped.
            if (levelNumber != 0)
            {
                LevelData levelDetails = new LevelData
                {
                    EpisodeNumber = GetEpisodeNumberFromLevelNumber(levelNumber, Theme),
                    Unique_Id = level.Attribute("Unique_Id").Value,
                    FB_Id = level.Attribute("FB_Id").Value,
                    CompTime = level.Attribute("CompTime").Value,
                    EndSession = ExtentionMethods.TryParseInt(level.Attribute("EndSession").Value),
                    LevelNo = levelNumber,
                    LevelScore = ExtentionMethods.TryParseInt(level.Attribute("LevelScore").Value),
                    LevelStar = ExtentionMethods.TryParseInt(level.Attribute("LevelStar").Value),
                    LevelType = level.Attribute("LevelType").Value,
                    RemainingMoves = ExtentionMethods.TryParseInt(level.Attribute("EndSession").Value),
                    RemainingObjectives = level.Attribute("RemainingObjectives").Value,
                    StartSession = ExtentionMethods.TryParseInt(level.Attribute("StartSession").Value),
                    StartTime = level.Attribute("StartTime").Value,
                    status = ExtentionMethods.TryParseInt(level.Attribute("Status").Value),
                    TotalSpentCoin = ExtentionMethods.TryParseInt(level.Attribute("TotalSpentCoin").Value),
                    BoostPowerUsed = ExtentionMethods.TryParseInt(level.Attribute("BoostPowerUsed").Value),
                    InGamePowerUsed = ExtentionMethods.TryParseInt(level.Attribute("InGamePowerUsed").Value),
                    TotalRescueCount = ExtentionMethods.TryParseInt(level.Attribute("TotalRescueCount").Value),
                    TotalMultiRescueCount = ExtentionMethods.TryParseInt(level.Attribute("TotalMultiRescueCount").Value),
                    MaxRescueCount = ExtentionMethods.TryParseInt(level.Attribute("MaxRescueCount").Value),
                    TotalLevelRetry = ExtentionMethods.TryParseInt(level.Attribute("TotalLevelRetry").Value),
                    ObjectiveType = level.Attribute("ObjectiveType").Value,
                    OnfireFireBall = level.Attribute("OnfireFireBall").Value,
                    OnfireBomb = level.Attribute("OnfireBomb").Value,
                    OnfireStripe = level.Attribute("OnfireStripe").Value,
                    RainbowPower = level.Attribute("RainbowPower").Value,
                    SwapPower = level.Attribute("SwapPower").Value,
                    BigBombPower = level.Attribute("BigBombPower").Value,
                    RainbowBubbleFusion = level.Attribute("RainbowBubbleFusion").Value,
                    OnfirePowerPumper = level.Attribute("OnfirePowerPumper").Value,
                    SurpriseBubbleBlower = level.Attribute("SurpriseBubbleBlower").Value,
                    LifeRefillCoins = ExtentionMethods.TryParseInt(level.Attribute("LifeRefillCoins").Value),
                    LevelSequence = ExtentionMethods.TryParseInt(level.Attribute("LevelSequence").Value),
                    TotalCoins = ExtentionMethods.TryParseInt(level.Attribute("TotalCoins").Value),
                    UserType = level.Attribute("UserType").Value,
                    PurchaseCount = ExtentionMethods.TryParseInt(level.Attribute("PurchaseCount").Value),
                    ShopOpenCount = ExtentionMethods.TryParseInt(level.Attribute("ShopOpenCount").Value),
                    DifficultyBy = ExtentionMethods.TryParseInt(level.Attribute("DifficultyBy").Value),
                    FreeCoins = ExtentionMethods.TryParseInt(level.Attribute("FreeCoins").Value),
                    FreeRescue = ExtentionMethods.TryParseInt(level.Attribute("FreeRescue").Value),
                    TotalAdSeen = ExtentionMethods.TryParseInt(level.Attribute("TotalAdSeen").Value),
                    FreePowers = ExtentionMethods.TryParseInt(level.Attribute("FreePowers").Value),
                    CrownEnabled = ExtentionMethods.TryParseInt(level.Attribute("CrownEnabled").Value),
                    CrownStatus = ExtentionMethods.TryParseInt(level.Attribute("CrownStatus").Value),
                    Theme = level.Attribute("Theme").Value,
                };
                _ThemelevelDetails.Add(levelDetails);
            }
        }
        // Sorted by level number so the list is in play order for callers.
        _ThemelevelDetails = _ThemelevelDetails.OrderBy(o => o.LevelNo).ToList();

        int UnlockedLevel = _ThemelevelDetails.Max(o => o.LevelNo);
        // The highest stored level is capped at TotalThemeLevles. With a maximum of 52 and a total
        // of 50, the last unlocked level is set to 50.
        UnlockedLevel = UnlockedLevel >= TotalThemeLevles ? TotalThemeLevles : UnlockedLevel;
        SetThemeLastUnlokedLevel(UnlockedLevel);

    }

    /// <summary>
    /// Returns 1 when no theme details are loaded. Otherwise it returns the highest level number
    /// stored for that theme.
    /// </summary>
    public int GetThemeLastLevel(string Theme)
    {
        if (_ThemelevelDetails != null && _ThemelevelDetails.Count > 0)
        {
            return _ThemelevelDetails.FindAll(o => o.Theme == Theme).Max(a => a.LevelNo);
        }
        return 1;
    }

    public DateTime GetEventCompletionTime(string event_ServerCompleteTime, string event_UnbiasedCompleteTime)
    {
        // Defaults to unbiased UTC time. The server-time path replaces it with the parsed
        // event_ServerCompleteTime string. The local path reads the time stored in PlayerPrefs
        // under event_UnbiasedCompleteTime, falling back to the current server time as text.
        DateTime completeTime = UnbiasedTime.Instance.Now().ToUniversalTime();

        if (!IpAddressManager.Instance.isLocalTimeUsed)
        {
            completeTime = IpAddressManager.Instance.GetCurrentServerTime();
            DateTime.TryParse(event_ServerCompleteTime, out completeTime);
        }
        else
        {
            DateTime.TryParse(PlayerPrefs.GetString(event_UnbiasedCompleteTime, IpAddressManager.Instance.GetCurrentServerTime().ToString()), out completeTime);
        }
        return completeTime;
    }

    public DateTime GetCurrentTime()
    {
        // Uses server time unless the address manager reports local time in use. Otherwise it uses
        // unbiased time converted to UTC.
        DateTime curTime = UnbiasedTime.Instance.Now().ToUniversalTime();

        if (!IpAddressManager.Instance.isLocalTimeUsed)
        {
            curTime = IpAddressManager.Instance.GetCurrentServerTime();
        }
        return curTime;
    }

    public void FillSpotAdPriorityList()
    {
        // Rebuilt from xdoc_SpotAd on each call. "Games" nodes whose ID parses to 0 are skipped.
        _SpotAdPriorityList = null;
        _SpotAdPriorityList = new List<OtherGamesBanner>();
        var list = UserProfile.instance.xdoc_SpotAd.Root.Descendants("Games").ToList();
        foreach (XElement dataNode in list)
        {
            int Id = ExtentionMethods.TryParseInt(dataNode.Attribute("ID").Value);
            if (Id != 0)
            {
                OtherGamesBanner gamesBanner = new OtherGamesBanner
                {
                    GameName = dataNode.Attribute("GameName").Value,
                    PackageName = dataNode.Attribute("PackageName").Value,
                    IosAppId = dataNode.Attribute("IosAppId").Value,
                    IconName = dataNode.Attribute("IconName").Value,
                    BannerName = dataNode.Attribute("BannerName").Value,
                    OtherGamePriority = dataNode.Attribute("OtherGamePriority").Value,
                    ID = Id,
                };
                _SpotAdPriorityList.Add(gamesBanner);
            }
        }
        CrossPromotionBannerManager.Instance.DownloadSpotAdbannerInfoFromFirebase();

        // Without internet, this counts how many image files the spot ads need and loads cached
        // sprites from the persistent "Banners" folder if it exists.
        if (!isInternetAvailable())
        {
            // Code to get the number of banners to be downloaded
            DataBaseManager.Instance.numberOfImagesToDownload = 0; // Resetting Total Images in spotad folder
            // Pass 0 counts comma-separated icon names and pass 1 counts banner names. Icons "a,b"
            // plus banner "c" add 3 for that game. An empty name still adds 1, since Split returns
            // one element.
            for (int index = 0; index < 2; index++)
            {
                foreach (OtherGamesBanner game in SpotAdPriorityList)
                {

                    if (index == 0)
                    {
                        List<string> iconNames = game.IconName.Split(',').ToList();
                        DataBaseManager.Instance.numberOfImagesToDownload += iconNames.Count;
                    }
                    else if (index == 1)
                    {
                        List<string> bannerNames = game.BannerName.Split(',').ToList();
                        DataBaseManager.Instance.numberOfImagesToDownload += bannerNames.Count;
                    }
                }
            }


            if (list.Count > 0)
            {
                var di = new System.IO.DirectoryInfo(Application.persistentDataPath + "/Banners");
                if (di.Exists)
                {
                    SpotAdsManager.Instance.FillSpotAdListData();
                    CrossPromotionBannerManager.Instance.LoadSpotAdSprites("Banners");
                }
            }
        }
    }

    /// <summary>
    /// Replaces every "Games" node and the in-memory list with priorityList, then saves the XML
    /// under spotAd_XML_Name. Fields are concatenated with string.Empty so a null field becomes an
    /// empty attribute instead of a null XAttribute value, which would throw.
    /// </summary>
    public void AddDataToSpotAdXML(List<OtherGamesBanner> priorityList)
    {
        _SpotAdPriorityList = null;
        _SpotAdPriorityList = new List<OtherGamesBanner>();
        xdoc_SpotAd.Descendants("Games").Remove();

        foreach (OtherGamesBanner game in priorityList)
        {
            _SpotAdPriorityList.Add(game);
            XElement gameNode = new XElement("Games", new XAttribute("ID", string.Empty + game.ID + string.Empty), new XAttribute("GameName", game.GameName + string.Empty), new XAttribute("PackageName", game.PackageName + string.Empty), new XAttribute("IosAppId", game.IosAppId + string.Empty), new XAttribute("IconName", game.IconName + string.Empty), new XAttribute("BannerName", game.BannerName + string.Empty), new XAttribute("OtherGamePriority", game.OtherGamePriority + string.Empty));
            xdoc_SpotAd.Root.Add(gameNode);
        }

        CrossPromotionBannerManager.Instance.DownloadSpotAdbannerInfoFromFirebase();

        XMLParser.SaveXML(xdoc_SpotAd, spotAd_XML_Name, true);
    }
    public void InitiateSpotAd(bool checkForCanada = false)
    {
        // The spot ad is scheduled only when no special theme is running, and starts 2 seconds
        // later through Invoke by name.
        if (instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            Invoke("EnableSpotAd", 2);
        }

    }

    private void EnableSpotAd()
    {
        // Every check must pass before the container is touched: level above 1, both screens
        // present, the container set and banners downloaded.
        if (LastUnlokedLevel > 1 && EpisodeScreen.instance != null && EpisodeScreen.instance.SpotAdContainer != null &&
            SpotAdsManager.Instance.IsBannerDownloaded &&
            EpisodeScreenManager.instance != null)
        {
            if (CrossPromotionBannerManager.Instance.CheckForBannerCount())
            {
                EpisodeScreen.instance.SpotAdContainer.SetActive(true);
                // The container is always activated, but its inner spot_ad child is shown only
                // while EpisodeScreen is the top screen. The child path must match the prefab
                // hierarchy, or Find returns null and .gameObject throws.
                if (GameController.instance.PeekScreen().name == "EpisodeScreen")
                {
                    EpisodeScreen.instance.SpotAdContainer.transform.Find("spot ad animation/tear_bg/ParticleParent/spot_ad").gameObject.SetActive(true);
                }
                else
                {
                    EpisodeScreen.instance.SpotAdContainer.transform.Find("spot ad animation/tear_bg/ParticleParent/spot_ad").gameObject.SetActive(false);
                }
                EpisodeScreen.instance.SetSpotAdPopup();
            }

        }
    }

    public void updateFreePowerInLevelXml()
    {
        // Looks up the current level in the running special theme. If no record is found, nothing
        // changes. Otherwise FreePowers on that record is incremented by one.
        LevelData levelData = UserProfile.instance.GetLevelData(CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
        if (levelData != null)
        {
            levelData.FreePowers++;
        }
    }

}
