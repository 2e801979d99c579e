/*
 * Runs a Unity in-app shop screen that fills its coin rows and an optional offer row from in-app
 * product data, starts purchases, and chooses which follow-up screen to show when it closes.
 * OnEnable subscribes to the offer, purchase, remove-ads and subscription events, fills the rows
 * through SetShopData and stamps the start time. OnDisable removes the subscriptions, walks a
 * priority chain of popup conditions and logs the visit. A purchase passes from
 * OnPurchaseButtonPressed through the OnPurchase coroutine to InAppDataManager, and the result
 * returns through OnPurchaseCompletedEvent, which sets didPurchase and purchaseType for OnDisable
 * to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;
using System;
using System.Globalization;

public class NewShopScreen : MonoBehaviour
{
    /// <summary>
    /// Parent that is searched for the "Content-Coin" and "Content-Bundle" offer rows filled by
    /// EnableOfferCoin and EnableOfferBundle.
    /// </summary>
    public Transform ShopContentRoot;
    /// <summary>
    /// Shown by ShowLoading and hidden by FinishLoading; both methods skip the change when it is
    /// unassigned.
    /// </summary>
    public Transform LoadingScreen;
    /// <summary>
    /// Activated and given a title only when OfferController reports an offer; SetShopData never
    /// deactivates it.
    /// </summary>
    public Transform OfferTitlePanel;
    /// <summary>
    /// Hidden on enable when the remove-ads preference is 1 or any subscription is active, and
    /// later when RemoveAdsSuccess fires with true.
    /// </summary>
    [SerializeField] GameObject RemoveAds;

    /// <summary>
    /// Coin rows in display order; each row not named "Coin-7" takes the next InAppData entry,
    /// starting at index 0 in list order.
    /// </summary>
    public List<Transform> lstShopTransforms = new List<Transform>();
    /// <summary>
    /// Pool of power icons, each matched by its object name to a bundle reward type and then
    /// re-parented into one of the bundle layouts.
    /// </summary>
    public List<RectTransform> lstBundlePowers = new List<RectTransform>();

    /// <summary>
    /// Holds the realtime stamp from OnEnable, is shifted forward by time spent unfocused, and is
    /// turned into elapsed whole seconds in OnDisable.
    /// </summary>
    float spentTime = 0f;
    /// <summary>
    /// Realtime, rounded up, at which the app last lost focus.
    /// </summary>
    float pauseStartTime = 0f;
    /// <summary>
    /// Set only by a successful purchase; it blocks the subscription popups in OnDisable, keeps the
    /// screen open when an offer completes, and is logged as 1 or 0.
    /// </summary>
    bool didPurchase = false;
    /// <summary>
    /// Descriptions of every product the player tried to buy while the screen was open, joined with
    /// ";". A separator is added only once the string holds more than one character, so "A" then
    /// "B" give "A;B".
    /// </summary>
    string clickedInApp = string.Empty;

    /// <summary>
    /// Set by CheckInAppPurchaseStatus after a successful purchase and passed to the offer table
    /// updates.
    /// </summary>
    DataBaseManager.PurchaseType purchaseType;

    /// <summary>
    /// Runs only while input is allowed, and blocks input for the same 0.5 seconds after which
    /// OnClose is invoked by name, so renaming OnClose breaks this delayed call.
    /// </summary>
    public void OnCloseButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button);
            Invoke("OnClose", 0.5f);
        }
    }
    /// <summary>
    /// Also called directly by OfferController_OnOfferCompleted when no purchase was made.
    /// </summary>
    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }
    void OnEnable()
    {
        // A live GamePlay instance means the shop was opened during play, so the gameplay screen
        // name is logged instead of the episode one.
        if (GamePlay.instance != null)
        {
            FirebaseController.analytics.LogScreenName(ScreenName.shop_coin_gameplay_offer.ToString());
        }
        else
        {
            FirebaseController.analytics.LogScreenName(ScreenName.shop_coin_episode_offer.ToString());
        }

        // Products are initialized before SetShopData, which reads InAppData by index.
        InAppDataManager.Instance.InitInAppProducts();
        OfferController.OnOfferCompleted += OfferController_OnOfferCompleted;
        InAppDataManager.OnPurchaseCompleted += OnPurchaseCompletedEvent;
        UserProfile.RemoveAdsSuccess += UserProfile_RemoveAdsSuccess;

        SetShopData();

        // EnableSubscriptionContent runs SetShopData a second time after turning on the VIP tags.
        if (SubscriptionController.Instance.isMonthlyRescueSubscriptionAvailable || SubscriptionController.Instance.isMonthlyOfferSubscriptionAvailable)
        {
            EnableSubscriptionContent();
        }
        if (PlayerPrefs.GetInt("RemoveAdsPref", 0) == 1 || SubscriptionController.Instance.isSubscriptionAvailable)
        {
            if (RemoveAds != null)
                RemoveAds.SetActive(false);
        }
        UserProfile.instance.UpdateShopOpenCount();

        // LifeScreen, both rescue values and powerPurchase1 to powerPurchase10 all set the same
        // flag to 1; EpisodeScreen and any unlisted value leave it untouched.
        switch (SilverCoinShopScreen2.lastScreen)
        {
            case "LifeScreen":
                PlayerPrefs.SetInt("NotEnoughConditionTriggerd", 1);
                break;
            case "Rescue":
            case "Rescue-Ad":
                PlayerPrefs.SetInt("NotEnoughConditionTriggerd", 1);
                break;
            case "powerPurchase1":
            case "powerPurchase2":
            case "powerPurchase3":
            case "powerPurchase4":
            case "powerPurchase5":
            case "powerPurchase6":
            case "powerPurchase7":
            case "powerPurchase8":
            case "powerPurchase9":
            case "powerPurchase10":
                PlayerPrefs.SetInt("NotEnoughConditionTriggerd", 1);
                break;
            case "EpisodeScreen":
                break;
        }
        spentTime = Time.realtimeSinceStartup;

        // Subscription events are added here and removed only at the very end of OnDisable.
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;
    }

    /// <summary>
    /// Blocks input for one second, then closes the screen unless a purchase has already succeeded.
    /// </summary>
    void OfferController_OnOfferCompleted()
    {
        InputController.Instance.DisableInputForDelay(1f);

        if (!didPurchase)
        {
            OnClose();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Only the first matching branch of the chain below runs, so the order of the conditions sets
    /// which popup has priority.
    /// </summary>
    void OnDisable()
    {
        string shopFrom = string.Empty;

        InAppDataManager.OnPurchaseCompleted -= OnPurchaseCompletedEvent;
        OfferController.OnOfferCompleted -= OfferController_OnOfferCompleted;
        UserProfile.RemoveAdsSuccess -= UserProfile_RemoveAdsSuccess;

        // The startup offer wins outright after more than 10 sessions; the same check without the
        // session limit comes again lower in the chain, below every subscription branch.
        if (StartupOfferController.Instance.isStartupOfferAvailable && StartupOfferController.Instance.doShowOnShopScreen && SessionManager.Instance.SessionCount > 10)
        {
            // Input stays disabled until AfterSpawnShopscreen either shows the offer or turns
            // input back on.
            InputController.Instance.DisableInput();
            Invoke("AfterSpawnShopscreen", 0f);
        }
        else if (!didPurchase && !SubscriptionController.Instance.isMonthlyOfferFreeTaken && !SubscriptionController.Instance.isSubscriptionAvailable && SubscriptionController.Instance.isShopFrom.Contains("episode") && SubscriptionController.Instance.doShowBlueSubscription && UserProfile.instance.isInternetAvailable())
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            SubscriptionController.Instance.doShowBlueSubscription = false;
            // A test value of 1 always shows SubscriptionBlue4. Otherwise the stored count
            // alternates: count 0 shows SubscriptionBlue1 and stores 1, then count 1 shows
            // SubscriptionBlue4 and stores 0; with test value 2 the count stays 0, so
            // SubscriptionBlue1 shows every time.
            if (FirebaseController.remoteConfig.sub_offer_freq_ab_test == 1)
            {
                GameController.instance.SpawnUIScreen("SubscriptionBlue4", false, 1.75f);
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.shop_close_other, SubscriptionScreenTypes.blue_white);
            }
            else if (PlayerPrefs.GetInt("SubscriptionBlueSpawnCount", 0) == 0)
            {
                if (FirebaseController.remoteConfig.sub_offer_freq_ab_test == 2)
                {
                    PlayerPrefs.SetInt("SubscriptionBlueSpawnCount", 0);
                }
                else
                {
                    PlayerPrefs.SetInt("SubscriptionBlueSpawnCount", 1);
                }
                GameController.instance.SpawnUIScreen("SubscriptionBlue1", false, 1.75f);
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.shop_close_other, SubscriptionScreenTypes.blue);
            }
            else if (PlayerPrefs.GetInt("SubscriptionBlueSpawnCount", 0) == 1)
            {
                PlayerPrefs.SetInt("SubscriptionBlueSpawnCount", 0);
                GameController.instance.SpawnUIScreen("SubscriptionBlue4", false, 1.75f);
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.shop_close_other, SubscriptionScreenTypes.blue_white);
            }
        }
        else if (!didPurchase && (!SubscriptionController.Instance.isMonthlyOfferWinbackTaken && SubscriptionController.Instance.isMonthlyOfferFreeTaken) && !SubscriptionController.Instance.isSubscriptionAvailable && SubscriptionController.Instance.isShopFrom.Contains("episode") && SubscriptionController.Instance.doShowBlueSubscription && UserProfile.instance.isInternetAvailable())
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            SubscriptionController.Instance.doShowBlueSubscription = false;
            if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 0)
            {
                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 1);
                GameController.instance.SpawnUIScreen("SubscriptionRedWinback", false, 1.75f);
            }
            else if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 1)
            {
                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 0);
                GameController.instance.SpawnUIScreen("SubscriptionRedWinback1", false, 1.75f);
            }
        }
        else if (!didPurchase && !SubscriptionController.Instance.isMonthlyOfferFreeTaken && !SubscriptionController.Instance.isSubscriptionAvailable && (SubscriptionController.Instance.isShopFrom.Contains("gameplay-power") || SubscriptionController.Instance.isShopFrom.Contains("gameplay-onfire")) && SubscriptionController.Instance.doShowRedSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            SubscriptionController.Instance.doShowRedSubscriptionInGame = false;
            if (PlayerPrefs.GetInt("SubscriptionBlueSpawnCount", 0) == 0)
            {
                PlayerPrefs.SetInt("SubscriptionBlueSpawnCount", 1);
                GameController.instance.SpawnUIScreen("SubscriptionBlue2", false, 1.75f);
            }
            else if (PlayerPrefs.GetInt("SubscriptionBlueSpawnCount", 0) == 1)
            {
                PlayerPrefs.SetInt("SubscriptionBlueSpawnCount", 0);
                GameController.instance.SpawnUIScreen("SubscriptionBlue3", false, 1.75f);
            }
            else if (PlayerPrefs.GetInt("SubscriptionBlueSpawnCount", 0) == 2)
            {
                PlayerPrefs.SetInt("SubscriptionBlueSpawnCount", 0);
                GameController.instance.SpawnUIScreen("SubscriptionBlue3", false, 1.75f);
            }
            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.shop_close_powers, SubscriptionScreenTypes.blue);
        }
        else if (!didPurchase && (!SubscriptionController.Instance.isMonthlyOfferWinbackTaken && SubscriptionController.Instance.isMonthlyOfferFreeTaken) && !SubscriptionController.Instance.isSubscriptionAvailable && (SubscriptionController.Instance.isShopFrom.Contains("gameplay-power") || SubscriptionController.Instance.isShopFrom.Contains("gameplay-onfire")) && SubscriptionController.Instance.doShowRedSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.Instance.doShowRedSubscriptionInGame = false;
            if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 0)
            {
                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 1);
                GameController.instance.SpawnUIScreen("SubscriptionRedWinback", false, 1.75f);
            }
            else if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 1)
            {
                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 0);
                GameController.instance.SpawnUIScreen("SubscriptionRedWinback1", false, 1.75f);
            }

        }
        else if (!didPurchase && !SubscriptionController.Instance.isMonthlyRescueFreeTaken && !SubscriptionController.Instance.isSubscriptionAvailable && (SubscriptionController.Instance.isShopFrom.Contains("rescue")) && SubscriptionController.Instance.doShowRescueSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.Instance.doShowRescueSubscriptionInGame = false;
            Invoke("CallSubscriptionRescue", 0f);
        }
        else if (!didPurchase && (!SubscriptionController.Instance.isMonthlyRescueWinbackTaken && SubscriptionController.Instance.isMonthlyRescueFreeTaken) && !SubscriptionController.Instance.isSubscriptionAvailable && (SubscriptionController.Instance.isShopFrom.Contains("rescue")) && SubscriptionController.Instance.doShowRescueSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.Instance.doShowRescueSubscriptionInGame = false;
            Invoke("CallSubscriptionRescueWinback", 0f);
        }
        else if (StartupOfferController.Instance.isStartupOfferAvailable && StartupOfferController.Instance.doShowOnShopScreen)
        {
            InputController.Instance.DisableInput();
            Invoke("AfterSpawnShopscreen", 0f);
        }
        else if (GameController.instance.LastScreen_Object != string.Empty)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameController.instance.SpawnUIScreen(GameController.instance.LastScreen_Object, false, 1.75f);

            if (GameController.instance.LastScreen_Object != "Rescue_New")
            {
                GameController.instance.LastScreen_Object = string.Empty;
            }
        }
        // Resets the source to "episode" after every close, so the next open counts as an episode
        // visit unless another screen sets it.
        SubscriptionController.Instance.isShopFrom = "episode";

        // Reads LastScreen_Object as the chain above left it, so when the last branch respawned
        // and cleared it, shopFrom stays empty.
        if (GameController.instance.LastScreen_Object == "Boost")
        {
            shopFrom = "BoostScreen";
        }
        else if (GameController.instance.LastScreen_Object == "Rescue_New")
        {
            shopFrom = "RescueScreen";
        }
        else if (GameController.instance.LastScreen_Object == "InGamePowerPurchase")
        {
            shopFrom = "InGamePowerPurchaseScreen";
        }
        else if (GameController.instance.LastScreen_Object == "LifeScreen")
        {
            shopFrom = "LifeScreen";
        }
        else if (GameController.instance.LastScreen_Object.Contains("SilverCoinShop_2"))
        {
            shopFrom = "EpisodeScreen";
        }

        // Turns the start stamp into whole seconds, for example opened at 10.2 and closed at 25.7
        // gives Ceil(15.5) = 16. A negative result is replaced with a random integer from 3 to 6.
        spentTime = Mathf.Ceil(Time.realtimeSinceStartup - spentTime);
        if (spentTime < 0f)
        {
            spentTime = UnityEngine.Random.Range(3, 7);
        }
        if (didPurchase)
        {
            UserProfile.instance.ResetShopCountOnPurchase();
        }
        // Shop visit details and the coin offer table updates are sent only when AWS sync is on.
        if (Constants.AWSSync)
        {
            DataBaseManager.Instance.InsertUserShopDetails(shopFrom, spentTime, clickedInApp, UserProfile.instance.GetShopCountBeforePurchase(), "Offer Shop Screen", didPurchase ? 1 : 0);
            if (didPurchase)
            {
                UserProfile.instance.ResetShopCountOnPurchase();
            }
            // Only coin purchases update the offer tables here; spuseroffer purchases already
            // updated them in OnPurchaseCompletedEvent.
            if (purchaseType == DataBaseManager.PurchaseType.Coins)
            {
                DataBaseManager.Instance.UpdateIndividualOfferTable(purchaseType, DataBaseManager.OfferPurchasedFrom.ShopScreen);
                DataBaseManager.Instance.UpdateAllUsersOfferTable(OfferController.Instance.GetOfferDynamoDbName(), purchaseType, DataBaseManager.OfferPurchasedFrom.ShopScreen);
            }
        }
        // Clears the source screen so the switch in the next OnEnable does not see a stale value.
        SilverCoinShopScreen2.lastScreen = String.Empty;

        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
    }

    /// <summary>
    /// Hides the remove-ads row only on a successful remove-ads event and when the row is assigned.
    /// </summary>
    private void UserProfile_RemoveAdsSuccess(bool obj)
    {
        if (obj && RemoveAds != null)
        {
            RemoveAds.SetActive(false);
        }
    }

    /// <summary>
    /// Cycles three rescue screens through a stored count, 0 to 1 to 2 and back to 0. Any other
    /// stored value spawns nothing but still logs the popup.
    /// </summary>
    void CallSubscriptionRescue()
    {
        if (PlayerPrefs.GetInt("SubscriptionRescueSpawnCount", 0) == 0)
        {
            PlayerPrefs.SetInt("SubscriptionRescueSpawnCount", 1);
            GameController.instance.SpawnUIScreen("SubscriptionRescue", false, 1.75f);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRescueSpawnCount", 0) == 1)
        {
            PlayerPrefs.SetInt("SubscriptionRescueSpawnCount", 2);
            GameController.instance.SpawnUIScreen("SubscriptionRescue2", false, 1.75f);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRescueSpawnCount", 0) == 2)
        {
            PlayerPrefs.SetInt("SubscriptionRescueSpawnCount", 0);
            GameController.instance.SpawnUIScreen("SubscriptionRescue3", false, 1.75f);
        }
        FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.shop_close_rescue, SubscriptionScreenTypes.blue);
    }
    /// <summary>
    /// Same three-step cycle as CallSubscriptionRescue with the winback screens and its own count,
    /// but without an analytics event.
    /// </summary>
    void CallSubscriptionRescueWinback()
    {
        if (PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount", 0) == 0)
        {
            PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount", 1);
            GameController.instance.SpawnUIScreen("SubscriptionRescueWinback", false, 1.75f);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount", 0) == 1)
        {
            PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount", 2);
            GameController.instance.SpawnUIScreen("SubscriptionRescueWinback1", false, 1.75f);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount", 0) == 2)
        {
            PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount", 0);
            GameController.instance.SpawnUIScreen("SubscriptionRescueWinback2", false, 1.75f);
        }
    }

    /// <summary>
    /// Checks the startup offer flags again when the deferred call runs; if they no longer hold,
    /// input is re-enabled so the UI is not left locked after OnDisable disabled it.
    /// </summary>
    void AfterSpawnShopscreen()
    {
        if (StartupOfferController.Instance.isStartupOfferAvailable && StartupOfferController.Instance.doShowOnShopScreen)
        {
            StartupOfferController.Instance.ShowStartupOffer(false);
        }
        else
        {
            InputController.Instance.EnableInput();
        }
    }
    void ShowLoading()
    {
        if (LoadingScreen != null)
        {
            LoadingScreen.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Adds the unfocused span to the start stamp, which keeps time spent outside the app out of
    /// the duration computed in OnDisable.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        if (isFocus)
        {
            spentTime += Mathf.Ceil(Time.realtimeSinceStartup) - pauseStartTime;
        }
        else
        {
            pauseStartTime = Mathf.Ceil(Time.realtimeSinceStartup);
        }
    }

    void FinishLoading()
    {
        if (LoadingScreen != null)
        {
            LoadingScreen.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills each coin row from InAppData, reorders the rows once any purchase exists, and fills
    /// the offer row; it runs again whenever EnableSubscriptionContent runs.
    /// </summary>
    void SetShopData()
    {
        int j = 0;

        foreach (Transform coinTransform in lstShopTransforms)
        {
            // Coin-7 shows product 27 only when remove-ads has not been bought and the age flag is
            // set; otherwise it takes the next sequential index like the other rows.
            if (coinTransform.name.Equals("Coin-7") && PlayerPrefs.GetInt("RemoveAdsPref", 0) == 0 && Constants.isAgeAbove13)
            {
                SkuData removeAdsData = InAppDataManager.Instance.InAppData[27];

                coinTransform.Find("Button/btn-buy").GetComponent<StoreSKU>().sku = removeAdsData.sku;
                coinTransform.Find("Button/btn-buy").GetComponent<StoreSKU>().isConsumable = removeAdsData.isconsumable == 1 ? true : false;
                // "##,#" with the invariant culture adds group commas, so 12500 becomes "12,500";
                // int.Parse throws if rewardtext is not an integer.
                coinTransform.Find("Text/Text").GetComponent<Text>().text = int.Parse(removeAdsData.rewardtext).ToString("##,#", CultureInfo.InvariantCulture);
                coinTransform.Find("Button/btn-buy").Find("Text").GetComponent<Text>().text = removeAdsData.price;
            }
            else
            {
                SkuData coinData = InAppDataManager.Instance.InAppData[j];

                coinTransform.Find("Button/btn-buy").GetComponent<StoreSKU>().sku = coinData.sku;
                coinTransform.Find("Button/btn-buy").GetComponent<StoreSKU>().isConsumable = coinData.isconsumable == 1 ? true : false;
                coinTransform.Find("Text/Text").GetComponent<Text>().text = int.Parse(coinData.rewardtext).ToString("##,#", CultureInfo.InvariantCulture);
                coinTransform.Find("Button/btn-buy").Find("Text").GetComponent<Text>().text = coinData.price;
                // Replaces the "###" placeholder in the localized "btnMore" text with 10.
                coinTransform.Find("Text/vip/txt-NoOfCoins (1)").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("btnMore").Replace("###", "10");

                j++;
            }
        }
        // Each non-Coin-7 row is moved to the front in list order, which reverses them: rows A
        // then B end as B, A. Coin-7 is moved to the end.
        if (UserProfile.GetTotalInAppCount() >= 1)
        {
            foreach (Transform coinTransform in lstShopTransforms)
            {
                if (coinTransform.name.Equals("Coin-7"))
                {
                    coinTransform.SetAsLastSibling();
                }
                else
                {
                    coinTransform.SetAsFirstSibling();
                }
            }
        }
        if (OfferController.Instance.isOfferAvailable)
        {
            OfferTitlePanel.gameObject.SetActive(true);

            // English shows the offer's own title; every other locale shows the generic localized
            // offer title.
            if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN")
            {
                OfferTitlePanel.Find("Text").GetComponent<Text>().text = OfferController.Instance.GetOfferTitle();
            }
            else
            {
                OfferTitlePanel.Find("Text").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txtOfferTitle");
            }

            // For "Both", the coin row uses SKU index 1 and the bundle uses index 0. The bundle is
            // enabled second, so its SetAsFirstSibling places it above the coin row.
            if (OfferController.Instance.GetOfferType() == "Both")
            {
                EnableOfferCoin(OfferController.Instance.OfferInAppSkus[1]);
                EnableOfferBundle(OfferController.Instance.OfferInAppSkus[0]);
            }
            else if (OfferController.Instance.GetOfferType() == "Bundle")
            {
                EnableOfferBundle(OfferController.Instance.OfferInAppSkus[0]);
            }
            else
            {
                EnableOfferCoin(OfferController.Instance.OfferInAppSkus[0]);
            }
        }
    }

    /// <summary>
    /// Unlike OnEnable, the weekly subscription also turns on the VIP tags here.
    /// </summary>
    void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
        if (SubscriptionController.Instance.isWeeklySubscriptionAvailable ||
            SubscriptionController.Instance.isMonthlyRescueSubscriptionAvailable ||
            SubscriptionController.Instance.isMonthlyOfferSubscriptionAvailable)
        {
            EnableSubscriptionContent();
        }
    }

    /// <summary>
    /// Hides the VIP tag on every active row, including Coin-7.
    /// </summary>
    void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
        EnableSubscriptionContent(false);
    }

    /// <summary>
    /// Enabling skips Coin-7, and only active rows change. It always finishes with SetShopData,
    /// which also reapplies the offer rows and the ordering.
    /// </summary>
    void EnableSubscriptionContent(bool isEnableTag = true)
    {
        Transform shopContent = transform.Find("Main-Content/ShopPanel/Panel/Shop-Content/Coin-Grid").transform;
        foreach (Transform trans in shopContent)
        {
            if (isEnableTag)
            {
                if (trans.gameObject.activeSelf && !trans.name.Equals("Coin-7"))
                {
                    trans.Find("Text/vip").gameObject.SetActive(true);
                }
            }
            else
            {
                if (trans.gameObject.activeSelf)
                {
                    trans.Find("Text/vip").gameObject.SetActive(false);
                }
            }
        }
        SetShopData();
    }

    /// <summary>
    /// Fills the coin offer row from the SKU and moves it to the top of its parent.
    /// </summary>
    void EnableOfferCoin(string sku)
    {
        SkuData skuData = Singleton<InAppDataManager>.Instance.GetSkuDataForKey(sku);

        Transform offerTransform = ShopContentRoot.Find("Content-Coin");

        string currentText = (int.Parse(skuData.rewardtext)).ToString("##,#", CultureInfo.InvariantCulture);

        currentText = Singleton<LocaleManager>.Instance.GetTextFromID("txt_coins_TB").Replace("###", currentText);
        offerTransform.Find("Left/Text").GetComponent<Text>().text = currentText;
        offerTransform.Find("Right/btn-buy").Find("Text").GetComponent<Text>().text = skuData.price;
        offerTransform.Find("Right/btn-buy").GetComponent<StoreSKU>().sku = skuData.sku;
        offerTransform.Find("Right/btn-buy").GetComponent<StoreSKU>().isConsumable = skuData.isconsumable == 1 ? true : false;

        int coinVal = int.Parse(skuData.rewardtext);
        // Coin image by reward: 150 shows Image-Coin-1, 75 shows Image-Coin-2, 20 shows
        // Image-Coin-3. Images turned on by an earlier call are not turned off.
        if (coinVal >= 100)
        {
            offerTransform.Find("Right/Image-Coin-1").gameObject.SetActive(true);
        }
        else if (coinVal >= 50)
        {
            offerTransform.Find("Right/Image-Coin-2").gameObject.SetActive(true);
        }
        else
        {
            offerTransform.Find("Right/Image-Coin-3").gameObject.SetActive(true);
        }
        offerTransform.Find("Right/btn-buy/Image-offer/Text").GetComponent<Text>().text = skuData.discount + "%";
        offerTransform.gameObject.SetActive(true);
        offerTransform.SetAsFirstSibling();
    }

    /// <summary>
    /// Fills the bundle offer row with one icon per nonzero reward and moves it to the top.
    /// </summary>
    void EnableOfferBundle(string sku)
    {
        SkuData skuData = Singleton<InAppDataManager>.Instance.GetSkuDataForKey(sku);

        bool dontShowPowersNames = false;
        // For spuserofferbundle1 and spuserofferbundle2, the "power-20" reward shows a fixed "30m"
        // instead of its value in hours.
        if (sku.Contains("spuseroffer"))
        {
            if (sku.Contains("spuserofferbundle1") || sku.Contains("spuserofferbundle2"))
            {
                dontShowPowersNames = true;
            }
        }
        Transform offerTransform = ShopContentRoot.Find("Content-Bundle");

        // Rewards with value 0 are dropped before layout, so positions count only nonzero rewards.
        List<PurchaseRewards> lstRewards = skuData.purchaserewardsdata.FindAll(f => f.rewardvalue != 0);
        for (int i = 0; i < lstRewards.Count; i++)
        {
            // Icons are matched by GameObject name equal to the reward type.
            RectTransform bundlePower = lstBundlePowers.Find(f => f.name == lstRewards[i].rewardtype);

            if (lstRewards[i].rewardtype == "power-20")
            {
                if (!dontShowPowersNames)
                {
                    bundlePower.transform.Find("Text").GetComponent<Text>().text = lstRewards[i].rewardvalue + "h";
                }
                else
                {
                    bundlePower.transform.Find("Text").GetComponent<Text>().text = "30m";
                }
            }
            else
            {
                bundlePower.transform.Find("Text").GetComponent<Text>().text = lstRewards[i].rewardvalue.ToString();
            }
            bundlePower.gameObject.SetActive(true);
            // Positions 0 to 2 go to Layout-1, 3 to 5 to Layout-2, and the rest to Layout-3; seven
            // rewards fill them as 3, 3 and 1.
            if (i <= 2)
            {
                bundlePower.SetParent(offerTransform.Find("Left/Powers-Content/Layout-1"));
            }
            else if (i <= 5)
            {
                bundlePower.SetParent(offerTransform.Find("Left/Powers-Content/Layout-2"));
            }
            else
            {
                bundlePower.SetParent(offerTransform.Find("Left/Powers-Content/Layout-3"));
            }
        }

        offerTransform.Find("Right/btn-buy").Find("Text").GetComponent<Text>().text = skuData.price;
        offerTransform.Find("Right/btn-buy").GetComponent<StoreSKU>().sku = skuData.sku;
        offerTransform.Find("Right/btn-buy").GetComponent<StoreSKU>().isConsumable = skuData.isconsumable == 1 ? true : false;

        offerTransform.Find("Right/btn-buy/Image-offer/Text").GetComponent<Text>().text = skuData.discount + "%";
        offerTransform.gameObject.SetActive(true);
        offerTransform.SetAsFirstSibling();
    }

    /// <summary>
    /// Disables input with no time limit; it is turned back on in OnPurchase or
    /// OnPurchaseCompletedEvent.
    /// </summary>
    public void OnPurchaseButtonPressed(Button btn)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInput();
            GameUIController.instance.OnButtonTap(btn.transform, GameUIController.ButtonType.Green_type_1);

            // Starts the coroutine by name with the button as its argument.
            StartCoroutine("OnPurchase", btn);
        }
    }

    /// <summary>
    /// After a 0.4 second wait, input is restored at once when there is no internet or the button
    /// has no StoreSKU; otherwise it stays off until the purchase callback.
    /// </summary>
    IEnumerator OnPurchase(Button btn)
    {
        yield return new WaitForSeconds(0.4f);
        if (!UserProfile.instance.isInternetAvailable())
        {
            InputController.Instance.EnableInput();
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else if (btn.transform.GetComponent<StoreSKU>() != null)
        {
            string productId = btn.transform.GetComponent<StoreSKU>().sku;
            bool isConsumable = btn.transform.GetComponent<StoreSKU>().isConsumable;

            // Adds the separator before the next description; descriptions are appended only for
            // SKUs known to InAppDataManager.
            if (clickedInApp.Length > 1)
            {
                clickedInApp = clickedInApp + ";";
            }
            SkuData data = InAppDataManager.Instance.GetSkuDataForKey(productId);
            if (data != null)
            {
                clickedInApp = clickedInApp + data.inappdescription;
            }
            InAppDataManager.Instance.PurchaseProduct(productId);
        }
        else
        {
            InputController.Instance.EnableInput();
        }
    }

    /// <summary>
    /// Input is re-enabled for both outcomes. On success the purchase is recorded, and spuseroffer
    /// SKUs update the offer tables under the composite name "Offer_" plus UserOfferId plus "_"
    /// plus the offer name.
    /// </summary>
    void OnPurchaseCompletedEvent(string ProductId, bool didSucceded)
    {
        InputController.Instance.EnableInput();
        if (didSucceded)
        {
            didPurchase = true;
            CheckInAppPurchaseStatus(ProductId);
            if (ProductId.Contains("spuseroffer"))
            {
                DataBaseManager.Instance.UpdateIndividualOfferTable(purchaseType, DataBaseManager.OfferPurchasedFrom.ShopScreen);
                DataBaseManager.Instance.UpdateAllUsersOfferTable("Offer_" + DataBaseManager.Instance.UserOfferId + "_" + OfferController.Instance.GetOfferDynamoDbName(), purchaseType, DataBaseManager.OfferPurchasedFrom.ShopScreen);
            }
        }
        else
        {
            // The failure message spawns only when the top screen's name contains
            // "SilverCoinShop_2".
            if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name.Contains("SilverCoinShop_2"))
            {
                GameController.instance.SpawnUIScreen("CommonMessage", false, 1.75f);
            }
        }
    }

    /// <summary>
    /// Any SKU containing "coin" counts as a coin purchase; every other SKU counts as a bundle.
    /// </summary>
    void CheckInAppPurchaseStatus(string sku)
    {
        if (sku.Contains("coin"))
        {
            purchaseType = DataBaseManager.PurchaseType.Coins;
        }
        else
        {
            purchaseType = DataBaseManager.PurchaseType.Bundle;
        }
    }
}
