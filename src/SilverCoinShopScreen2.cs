/*
 * Runs a coin shop screen that fills its purchase rows from the in-app product table, starts store
 * purchases and, when no subscription is active, may show a subscription offer panel above the
 * rows. OnEnable chooses between the taller subscription layout and the plain layout, fills texts
 * and prices, and subscribes to purchase, subscription and remove-ads events. OnDisable removes
 * those same handlers and then picks at most one follow-up screen: a startup offer, a rotating
 * subscription popup, or the screen recorded in GameController.LastScreen_Object. Purchase taps
 * pass through a short delayed coroutine and an internet check before reaching InAppDataManager,
 * whose completion event re-enables input and sets didPurchase. That flag suppresses the closing
 * subscription popups and is sent with the time spent in the shop.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Globalization;
using LannoLin.Controllers;
using static LannoLin.Controllers.GameUIController;
using static SubscriptionController;

public class SilverCoinShopScreen2 : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake only; a later copy of the screen does not replace it.
    /// </summary>
    public static SilverCoinShopScreen2 instance;
    /// <summary>
    /// Read by FlurryInappreasonId to map the screen the shop was opened from to a numeric reason.
    /// </summary>
    public static string lastScreen = string.Empty;
    /// <summary>
    /// Holds "SilverCoinShop_2" while this screen is enabled and is cleared again in OnDisable.
    /// </summary>
    public static string LastObject = string.Empty;
    public static int CoinValue;
    /// <summary>
    /// Accumulates the descriptions of products tapped during one visit, joined with ";", and is
    /// sent with the shop record in OnDisable.
    /// </summary>
    string clickedInApp = "NA";
    public static bool IsAnySilverCoinPurchase;
    public Transform LoadingScreen;
    /// <summary>
    /// spentTime gathers the seconds the app was unfocused while the shop was open; pauseStartTime
    /// holds the rounded-up moment focus was lost.
    /// </summary>
    float spentTime, pauseStartTime;
    /// <summary>
    /// Set only by a successful purchase callback; it blocks the closing subscription popups and
    /// resets the shop-open count.
    /// </summary>
    bool didPurchase = false;
    /// <summary>
    /// VipCoinValue and PowerCount are substituted for "###" in the coin and power-up reward labels
    /// of the subscription panel.
    /// </summary>
    [SerializeField] int VipCoinValue;
    [SerializeField] int PowerCount;

    [SerializeField] Text txtCoin, TxtPower, VipTitletxt;

    public Transform VipFreeCoin, VipFreePower, VipFreeRescue;
    [SerializeField] AudioClip VipFreeCoinSound;

    [SerializeField] Transform HandObj;
    SubscriptionEvents currentEvent;

    /// <summary>
    /// Prices inserted into the localized subscription description for every locale other than
    /// "EN", which gets a fixed text instead.
    /// </summary>
    [SerializeField] string subscriptionRescuePrice, subscriptionBluePrice;
    [SerializeField] Text subscriptiontxt;
    [SerializeField] Transform SubscriptionShop;
    [SerializeField] GameObject RemoveAds1, RemoveAds2;
    /// <summary>
    /// Rows filled in order by SetShopData: the row at index i takes InAppData[i].
    /// </summary>
    public List<Transform> lstShopTransforms = new List<Transform>();
    private void OnEnable()
    {
        // For "EN" the description is fixed text chosen by whether isShopFrom mentions "rescue";
        // other locales take the localized template with the matching price in place of "###".
        if (LocaleManager.instance.currentLocale.languageLocale == "EN")
        {
            if (SubscriptionController.instance.isShopFrom.Contains("rescue"))
            {
                subscriptiontxt.text = "Subscription is <color=#b3c6ff>$29.99 per month</color>.You can begin with a<color=#b3c6ff> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
            }
            else
            {
                subscriptiontxt.text = "Subscription is <color=#b3c6ff>$24.99 per month</color>.You can begin with a<color=#b3c6ff> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";

            }
        }
        else if (subscriptiontxt != null)
        {
            if (SubscriptionController.instance.isShopFrom.Contains("rescue"))
            {
                subscriptiontxt.text = LocaleManager.instance.GetTextFromID("txtSubscriptionDesc").Replace("###", subscriptionRescuePrice);
            }
            else
            {
                subscriptiontxt.text = LocaleManager.instance.GetTextFromID("txtSubscriptionDesc").Replace("###", subscriptionBluePrice);
            }
        }

        // The reward labels are looked up here again on every enable, before their templates are
        // filled below.
        txtCoin = SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1/reward1/Text").GetComponent<Text>();
        TxtPower = SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1/reward2/Text").GetComponent<Text>();

        txtCoin.text = LocaleManager.instance.GetTextFromID("txtCoins").Replace("###", VipCoinValue.ToString());
        TxtPower.text = LocaleManager.instance.GetTextFromID("txtPowerups").Replace("###", PowerCount.ToString());
        // A stored RemoveAdsPref of 1 hides both remove-ads objects; either may be unassigned, so
        // each is null-checked.
        if (PlayerPrefs.GetInt("RemoveAdsPref", 0) == 1)
        {
            if (RemoveAds1 != null)
            {
                RemoveAds1.SetActive(false);
            }
            if (RemoveAds2 != null)
            {
                RemoveAds2.SetActive(false);
            }
        }
        // The order of these checks matters: doShowAllSubscription can turn the panel on, and the
        // free-trial and offline checks after it can turn it off again, so the last matching rule
        // decides.
        if (SubscriptionController.instance.doShowAllSubscription)
        {
            SubscriptionController.instance.doShowOnShopScreen = true;
        }
        if (SubscriptionController.instance.isMonthlyRescueFreeTaken&&SubscriptionController.instance.isShopFrom.Contains("rescue"))
        {
            SubscriptionController.instance.doShowOnShopScreen = false;
        }else if (SubscriptionController.instance.isMonthlyOfferFreeTaken&&!SubscriptionController.instance.isShopFrom.Contains("rescue"))
        {
            SubscriptionController.instance.doShowOnShopScreen = false;
        }
        if (!UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.instance.doShowOnShopScreen = false;
        }
        // The subscription panel appears only when no subscription is active and
        // doShowOnShopScreen is still true; this branch also grows the main content and moves the
        // coin counter to make room.
        if (!SubscriptionController.instance.isSubscriptionAvailable && SubscriptionController.instance.doShowOnShopScreen)
        {

            EnableDisableRemoveAds(transform.Find("Main-Content/Purchasecontent/Bg-Contain"));
            SubscriptionShop.gameObject.SetActive(true);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(594, 1000f);
            transform.Find("Main-Content/Purchasecontent").GetComponent<RectTransform>().sizeDelta = new Vector2(560f, 900f);
            transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, -100);
            transform.Find("Coins").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 105, 0);
            // The offer shown follows isShopFrom: "rescue" shows the free-rescue offer,
            // "gameplay-power" the free-powers offer, and anything else the free-coins offer; each
            // logs its own popup-open analytics event.
            if (SubscriptionController.instance.isShopFrom.Contains("rescue"))
            {
                VipTitletxt.GetComponent<Text>().setTextWithID("txtGetFreeRescue");
                // Started by name, so renaming SetVipdata breaks this call without a compile
                // error; the string form passes one argument to the coroutine.
                StartCoroutine("SetVipdata", VipFreeRescue);
                VipFreeRescue.parent.Find("Center-Content/btn-buy_rescue").gameObject.SetActive(true);
                SubscriptionShop.Find("Main-Content/Center-Content/RescueBundle-Content").gameObject.SetActive(false);
                SubscriptionShop.Find("Main-Content/Center-Content/RescueBundle-Content1").gameObject.SetActive(true);
                if (LocaleManager.instance.currentLocale.languageLocale == "EN")
                {
                    subscriptiontxt.text = "Subscription is <color=#b3c6ff>$29.99 per month</color>.You can begin with a<color=#b3c6ff> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
                }
                else if (subscriptiontxt != null)
                {
                    subscriptiontxt.text = LocaleManager.instance.GetTextFromID("txtSubscriptionDesc").Replace("###", subscriptionRescuePrice);
                }
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.free_rescue, SubscriptionScreenTypes.shop);
            }
            else if (SubscriptionController.instance.isShopFrom.Contains("gameplay-power"))
            {
                VipTitletxt.GetComponent<Text>().setTextWithID("txtGetFreePowers");
                StartCoroutine("SetVipdata", VipFreePower);
                VipFreePower.parent.Find("Center-Content/btn-buy_offer").gameObject.SetActive(true);
                VipFreePower.parent.Find("Center-Content/Bundle-Content").gameObject.SetActive(true);
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.free_powers, SubscriptionScreenTypes.shop);
                SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content").gameObject.SetActive(false);
                SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1").gameObject.SetActive(true);
                // The reward labels are looked up again after Bundle-Content1 is switched on, so
                // the fields point at the visible bundle.
                txtCoin = SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1/reward1/Text").GetComponent<Text>();
                TxtPower = SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1/reward2/Text").GetComponent<Text>();
            }
            else
            {
                VipTitletxt.GetComponent<Text>().setTextWithID("txtGetFreeCoins");
                StartCoroutine("SetVipdata", VipFreeCoin);
                VipFreeCoin.parent.Find("Center-Content/btn-buy_offer").gameObject.SetActive(true);
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.free_coins, SubscriptionScreenTypes.shop);
                SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content").gameObject.SetActive(false);
                SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1").gameObject.SetActive(true);
                txtCoin = SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1/reward1/Text").GetComponent<Text>();
                TxtPower = SubscriptionShop.Find("Main-Content/Center-Content/Bundle-Content1/reward2/Text").GetComponent<Text>();
            }
        }
        else
        {
            // The plain layout restores the default sizes, hides the RemoveAds entry inside the
            // purchase list and uses the one under Main-Content, which EnableDisableRemoveAds may
            // then hide again.
            transform.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(594, 900);
            transform.Find("Main-Content/Purchasecontent").GetComponent<RectTransform>().sizeDelta = new Vector2(560f, 795f);
            transform.Find("Main-Content/Purchasecontent/Bg-Contain/RemoveAds").gameObject.SetActive(false);
            transform.Find("Main-Content/RemoveAds").gameObject.SetActive(true);
            EnableDisableRemoveAds(transform.Find("Main-Content"));
            // The total-coin animation is scheduled only in the plain layout; Invoke finds
            // StartTotalCoinAnim by name.
            Invoke("StartTotalCoinAnim", 0.3f);
        }
        // Shows the "vip" tag on each active row when a monthly subscription is already running.
        if (SubscriptionController.instance.isMonthlyRescueSubscriptionAvailable || SubscriptionController.instance.isMonthlyOfferSubscriptionAvailable)
        {
            EnableSubscriptionContent();
        }
        LastObject = "SilverCoinShop_2";
        PurchaseButtonAnimation();

        // Asks for the product list when none has been received yet; SetShopData below still reads
        // InAppData as it stands.
        if (InAppDataManager.instance.ProductListReceived <= 0)
            InAppDataManager.instance.InitInAppProducts();
        // Every handler added here is removed in OnDisable; without that pairing, each new opening
        // of the shop would add another copy of each handler.
        InAppDataManager.OnPurchaseCompleted += InAppDataManager_OnPurchaseCompleted;
        SetShopData();
        UserProfile.instance.UpdateShopOpenCount();
        // The analytics screen name depends on whether a GamePlay instance exists, separating shop
        // visits from gameplay and from the episode screen.
        if (GamePlay.instance != null)
        {
            FirebaseController.analytics.LogScreenName(ScreenName.shop_coin_gameplay.ToString());
        }
        else
        {
            FirebaseController.analytics.LogScreenName(ScreenName.shop_coin_episode.ToString());
        }
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;
        UserProfile.RemoveAdsSuccess += UserProfile_RemoveAdsSuccess;
    }
    /// <summary>
    /// Shows HandObj only while the subscription panel is active; an unassigned HandObj is ignored.
    /// </summary>
    void handObjAnim()
    {
        if (HandObj != null)
        {
            if (SubscriptionShop.gameObject.activeSelf)
            {
                HandObj.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Handler for UserProfile.RemoveAdsSuccess; only a true result hides the two remove-ads
    /// objects, and a false result changes nothing.
    /// </summary>
    private void UserProfile_RemoveAdsSuccess(bool obj)
    {
        if (obj)
        {
            if (RemoveAds1 != null)
            {
                RemoveAds1.SetActive(false);
            }
            if (RemoveAds2 != null)
            {
                RemoveAds2.SetActive(false);
            }

        }
    }
    /// <summary>
    /// Acts only when RemoveAdsParent has a "RemoveAds" child; that child is shown and priced only
    /// with no active subscription, RemoveAdsPref still 0 and Constants.isAgeAbove13 set, and is
    /// hidden otherwise.
    /// </summary>
    void EnableDisableRemoveAds(Transform RemoveAdsParent)
    {
        if (RemoveAdsParent.transform.Find("RemoveAds"))
        {
            if (!SubscriptionController.instance.isSubscriptionAvailable && PlayerPrefs.GetInt("RemoveAdsPref", 0) == 0 && Constants.isAgeAbove13)
            {
                Transform RemoveAdsChild = RemoveAdsParent.transform.Find("RemoveAds");
                RemoveAdsChild.gameObject.SetActive(true);
                // The remove-ads row always reads product entry 27, so InAppData must hold at
                // least 28 entries when this runs.
                SkuData skata = InAppDataManager.instance.InAppData[27];

                Debug.LogError("inappdata count : " + skata.baseprice);
                RemoveAdsChild.GetComponent<StoreSKU>().sku = skata.sku;
                RemoveAdsChild.GetComponent<StoreSKU>().isConsumable = skata.isconsumable == 1 ? true : false;
                RemoveAdsChild.Find("btn-BuyCoin").Find("txt-price").GetComponent<Text>().text = skata.price;
                RemoveAdsChild.transform.Find("btn-BuyCoin").gameObject.SetActive(true);
                // The buy button animates in after a 0.6 second delay.
                RemoveAdsChild.transform.Find("btn-BuyCoin").GetComponent<ButtonUIState>().initDelay = 0.6f;
                RemoveAdsChild.transform.Find("btn-BuyCoin").GetComponent<ButtonUIState>().StartAnimationAfterDelay();
            }
            else
            {

                RemoveAdsParent.transform.Find("RemoveAds").gameObject.SetActive(false);
            }
        }
    }
    public void onPrivacyPolicyClicked()
    {
        // Opens the privacy policy page 0.3 seconds after the tap, called by name through Invoke.
        Invoke("OpenURL", 0.3f);
    }

    void OpenURL()
    {
        Application.OpenURL("https://www.gamestudio.example/privacypolicy.html");
    }
    /// <summary>
    /// Reached through Invoke from OnDisable after input was disabled, so the fallback path must
    /// re-enable input; the startup offer path leaves that to ShowStartupOffer.
    /// </summary>
    void AfterSpawnShopscreen()
    {
        if (StartupOfferController.instance.isStartupOfferAvailable && StartupOfferController.instance.doShowOnShopScreen)
        {
            StartupOfferController.instance.ShowStartupOffer(false);
        }
        else
        {
            InputController.instance.EnableInput();
        }
    }
    #region VIP_Offer button on shopScreen
    /// <summary>
    /// Waits 0.3 seconds, shows the chosen offer object, and plays the offer sound when sound is
    /// enabled and a clip is assigned.
    /// </summary>
    IEnumerator SetVipdata(Transform VipObj)
    {
        yield return new WaitForSeconds(0.3f);
        VipObj.gameObject.SetActive(true);

        if (AudioManager.isSoundEnabled && VipFreeCoinSound != null)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(VipFreeCoinSound);
        }
    }

    #endregion
    /// <summary>
    /// Copies SKU, consumable flag, reward amount and price from InAppData[i] into row i, so
    /// lstShopTransforms must not hold more rows than InAppData has entries.
    /// </summary>
    void SetShopData()
    {
        int i = 0;
        foreach(Transform TR in lstShopTransforms)
        {
            SkuData skata = InAppDataManager.instance.InAppData[i];

            Debug.LogError("inappdata count : " + skata.baseprice);
            TR.GetComponent<StoreSKU>().sku = skata.sku;
            TR.GetComponent<StoreSKU>().isConsumable = skata.isconsumable == 1 ? true : false;
            // The reward text must parse as an integer or int.Parse throws and the rows after it
            // stay unfilled; "##,#" with the invariant culture turns 12500 into "12,500".
            TR.Find("txt-NoOfCoins").GetComponent<Text>().text = int.Parse(skata.rewardtext).ToString("##,#", CultureInfo.InvariantCulture);
            TR.Find("btn-BuyCoin").Find("txt-price").GetComponent<Text>().text = skata.price;
            // The "vip" tag text is the btnMore template with "###" replaced by 10.
            TR.Find("vip/txt-NoOfCoins (1)").GetComponent<Text>().text = LocaleManager.instance.GetTextFromID("btnMore").Replace("###", "10");
            i++;
        }
    }
    #region InApp_purchase
    /// <summary>
    /// Raised by InAppDataManager when a store purchase ends; input is re-enabled either way, since
    /// the tap only disabled it for a short delay.
    /// </summary>
    private void InAppDataManager_OnPurchaseCompleted(string ProductId, bool didSucceded)
    {
        InputController.instance.EnableInput();
        if (didSucceded)
        {
            didPurchase = true;
            SkuData data = InAppDataManager.instance.GetSkuDataForKey(ProductId);
        }else if ((GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name.Contains("SilverCoinShop_2")))
        {
            GameController.instance.SpawnUIScreen("CommonMessage", false, 1.75f);
        }
    }
    #endregion
    /// <summary>
    /// Animates buy buttons on children 1 to 6 of Bg-Contain, skipping child 0; child i uses delay
    /// buttonAnimTime[i - 1], so child 1 starts at 0.25 s and child 6 at 0.55 s.
    /// </summary>
    void PurchaseButtonAnimation()
    {
        List<float> buttonAnimTime = new List<float>();
        buttonAnimTime.Add(0.25f);
        buttonAnimTime.Add(0.35f);
        buttonAnimTime.Add(0.4f);
        buttonAnimTime.Add(0.45f);
        buttonAnimTime.Add(0.5f);
        buttonAnimTime.Add(0.55f);
        for (int i = 1; i <= 6; i++)
        {
            // GetChild throws when Bg-Contain has fewer than seven children; a child without a
            // "btn-BuyCoin" is skipped.
            Transform btnPurchase = transform.Find("Main-Content/Purchasecontent/Bg-Contain").GetChild(i).Find("btn-BuyCoin");
            if (btnPurchase != null)
            {
                btnPurchase.gameObject.SetActive(true);
                btnPurchase.GetComponent<ButtonUIState>().initDelay = buttonAnimTime[i - 1];
                btnPurchase.GetComponent<ButtonUIState>().StartAnimationAfterDelay();
            }
        }
    }
    void PlaySound()
    {
        if (AudioManager.isSoundEnabled && VipFreeCoinSound != null)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(VipFreeCoinSound);
        }
    }

    void StartTotalCoinAnim()
    {
        // Restarts the DOTween animation with id "0" on the Coins object.
        transform.Find("Coins").gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

    }
    /// <summary>
    /// Input is blocked for 0.5 s and the screen is despawned 0.3 s later, inside that block, so a
    /// second tap cannot close it twice.
    /// </summary>
    public void OnCloseButtonPressed(Button button)
    {


        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            Invoke("OnClose", 0.3f);
        }



    }
    void OnClose()
    {
        GameController.instance.DespawnUIScreen();

    }

    /// <summary>
    /// The purchase itself starts in the OnPurchase coroutine, started by name, which waits 0.4 s
    /// first.
    /// </summary>
    public void OnPurchaseButtonPressed(Button btn)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(btn, GameUIController.ButtonType.Green_type_1);
            StartCoroutine("OnPurchase", btn);
        }
    }
    /// <summary>
    /// The free-trial analytics event is chosen from isShopFrom in the same order as OnEnable's
    /// offer choice and is logged when the tap is accepted, before the internet check.
    /// </summary>
    public void OnPurchaseSubscriptionButtonPressed(Button btn)
    {

        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(btn, GameUIController.ButtonType.Green_type_1);
            StartCoroutine("OnPurchaseSubscription", btn);
            if (SubscriptionController.instance.isShopFrom.Contains("rescue"))
            {
                FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.shop_freerescue);

            }
            else if (SubscriptionController.instance.isShopFrom.Contains("gameplay-power"))
            {
                FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.shop_freepowers);

            }
            else
            {
                FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.shop_freecoins);

            }

        }
    }
    /// <summary>
    /// Offline taps show NoInternetAvailable; otherwise the SKU comes from a StoreSKU on the
    /// button's parent row, and when no such component exists input is re-enabled and nothing is
    /// bought.
    /// </summary>
    IEnumerator OnPurchase(Button btn)
    {
        yield return new WaitForSeconds(0.4f);
        if (!UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else if (btn.transform.parent.GetComponent<StoreSKU>() != null)
        {
            string productId = btn.transform.parent.GetComponent<StoreSKU>().sku;
            SkuData purchasedProductData = InAppDataManager.instance.GetSkuDataForKey(productId);

            if (purchasedProductData != null)
            {
                // clickedInApp starts as "NA", whose length is 2, so the first tap gives "NA;"
                // plus the description, and each later tap appends ";" and its description.
                clickedInApp = clickedInApp + ((clickedInApp.Length > 1) ? ";" : string.Empty) + purchasedProductData.inappdescription;
            }
            // The purchase runs asynchronously; its result arrives through
            // InAppDataManager_OnPurchaseCompleted.
            InAppDataManager.instance.PurchaseProduct(productId);
        }else
        {
            Singleton<InputController>.Instance.EnableInput();
        }
    }
    /// <summary>
    /// Like OnPurchase, except the StoreSKU is read from the button itself rather than its parent
    /// row.
    /// </summary>
    IEnumerator OnPurchaseSubscription(Button btn)
    {
        yield return new WaitForSeconds(0.4f);
        if (!UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else if (btn.GetComponent<StoreSKU>() != null)
        {
            string productId = btn.GetComponent<StoreSKU>().sku;
            SkuData purchasedProductData = InAppDataManager.instance.GetSkuDataForKey(productId);

            InAppDataManager.instance.PurchaseProduct(productId);
        }
        else
        {
            Singleton<InputController>.Instance.EnableInput();
        }
    }
    /// <summary>
    /// Maps lastScreen to a reason number: "Rescue" gives 1, "powerPurchase1" to "powerPurchase6"
    /// give 2 to 7, "LifeScreen" 9, "BoostScreen" 10; "EpisodeScreen" and any unknown value give 8.
    /// </summary>
    int FlurryInappreasonId()
    {
        int reasonId = 8;
        switch (lastScreen)
        {
            case "Rescue":
                reasonId = 1;
                break;
            case "powerPurchase1":
                reasonId = 2;
                break;
            case "powerPurchase2":
                reasonId = 3;
                break;
            case "powerPurchase3":
                reasonId = 4;
                break;
            case "powerPurchase4":
                reasonId = 5;
                break;
            case "powerPurchase5":
                reasonId = 6;
                break;
            case "powerPurchase6":
                reasonId = 7;
                break;
            case "EpisodeScreen":
                reasonId = 8;
                break;
            case "LifeScreen":
                reasonId = 9;
                break;
            case "BoostScreen":
                reasonId = 10;
                break;
        }
        return reasonId;
    }

    /// <summary>
    /// Both loading helpers toggle LoadingScreen and do nothing when it is unassigned.
    /// </summary>
    void ShowLoading()
    {
        if (LoadingScreen != null)
        {
            LoadingScreen.gameObject.SetActive(true);
        }
    }
    void FinishLoading()
    {
        if (LoadingScreen != null)
        {
            LoadingScreen.gameObject.SetActive(false);
        }
    }
    #region On Disable
    /// <summary>
    /// The branches below are tried in order and only the first match runs, so at most one
    /// follow-up screen is spawned when the shop closes.
    /// </summary>
    void OnDisable()
    {
        int minCoins = FirebaseController.remoteConfig.sub_offer_blue_mincoin;
        LastObject = string.Empty;
        Debug.LogError("isfrom : " + SubscriptionController.instance.isShopFrom + " : " + SubscriptionController.instance.doShowBlueSubscription +" red: "+SubscriptionController.instance.doShowRedSubscriptionInGame+ "wintaken : " + SubscriptionController.instance.isMonthlyOfferWinbackTaken);
        Debug.LogError("session count : " + SessionManager.instance.SessionCount);
        // With more than 10 sessions the startup offer comes before every subscription popup; with
        // fewer it is only tried after them, further down.
        if (StartupOfferController.instance.isStartupOfferAvailable && StartupOfferController.instance.doShowOnShopScreen && SessionManager.instance.SessionCount > 10)
        {
            InputController.instance.DisableInput();

            Invoke("AfterSpawnShopscreen", 0f);
        }
        else if (!didPurchase && !SubscriptionController.instance.isMonthlyOfferFreeTaken && !SubscriptionController.instance.isSubscriptionAvailable && SubscriptionController.instance.isShopFrom.Contains("episode") && SubscriptionController.instance.doShowBlueSubscription && UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            SubscriptionController.instance.doShowBlueSubscription = false;
            // With sub_offer_freq_ab_test equal to 1 this always shows SubscriptionBlue4;
            // otherwise SubscriptionBlueSpawnCount alternates Blue1 and Blue4, except that a test
            // value of 2 keeps the counter at 0 so Blue1 repeats.
            if(FirebaseController.remoteConfig.sub_offer_freq_ab_test == 1)
            {
                GameController.instance.SpawnUIScreen("SubscriptionBlue4", false, 1.75f);
                FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.shop_close_other, SubscriptionScreenTypes.blue_white);
            }
            else if (PlayerPrefs.GetInt("SubscriptionBlueSpawnCount", 0) == 0)
            {
                if(FirebaseController.remoteConfig.sub_offer_freq_ab_test == 2)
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
        else if (!didPurchase && !SubscriptionController.instance.isMonthlyOfferWinbackTaken&&SubscriptionController.instance.isMonthlyOfferFreeTaken && !SubscriptionController.instance.isSubscriptionAvailable && SubscriptionController.instance.isShopFrom.Contains("episode") && SubscriptionController.instance.doShowBlueSubscription && UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            SubscriptionController.instance.doShowBlueSubscription = false;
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
        else if (!didPurchase && !SubscriptionController.instance.isMonthlyOfferFreeTaken && !SubscriptionController.instance.isSubscriptionAvailable && (SubscriptionController.instance.isShopFrom.Contains("gameplay-power")|| SubscriptionController.instance.isShopFrom.Contains("gameplay-onfire")) && SubscriptionController.instance.doShowRedSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            SubscriptionController.instance.doShowRedSubscriptionInGame = false;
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
        else if (!didPurchase && !SubscriptionController.instance.isMonthlyOfferWinbackTaken && !SubscriptionController.instance.isSubscriptionAvailable && (SubscriptionController.instance.isShopFrom.Contains("gameplay-power")|| SubscriptionController.instance.isShopFrom.Contains("gameplay-onfire")) && SubscriptionController.instance.doShowRedSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.instance.doShowRedSubscriptionInGame = false;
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
        else if (!didPurchase && !SubscriptionController.instance.isMonthlyRescueFreeTaken && !SubscriptionController.instance.isSubscriptionAvailable && SubscriptionController.instance.isShopFrom.Contains("rescue") && SubscriptionController.instance.doShowRescueSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.instance.doShowRescueSubscriptionInGame = false;
            Invoke("CallSubscriptionRescue", 0f);
        }
        else if (!didPurchase && !SubscriptionController.instance.isMonthlyRescueWinbackTaken && !SubscriptionController.instance.isSubscriptionAvailable && SubscriptionController.instance.isShopFrom.Contains("rescue") && SubscriptionController.instance.doShowRescueSubscriptionInGame && UserProfile.instance.isInternetAvailable())
        {
            SubscriptionController.instance.doShowRescueSubscriptionInGame = false;
            Invoke("CallSubscriptionRescueWinback", 0f);
        }
        else if (StartupOfferController.instance.isStartupOfferAvailable && StartupOfferController.instance.doShowOnShopScreen)
        {
            InputController.instance.DisableInput();
            Invoke("AfterSpawnShopscreen", 0f);
        }
        else if (GameController.instance.LastScreen_Object != string.Empty)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameController.instance.SpawnUIScreen(GameController.instance.LastScreen_Object, false, 1.75f);

            if (GameController.instance.LastScreen_Object != "Rescue_New")
            {
                GameController.instance.LastScreen_Object = string.Empty;
            }
        }

        // Resets the entry point, so the next opening counts as an episode visit unless a caller
        // sets isShopFrom again first.
        SubscriptionController.instance.isShopFrom = "episode";

        // Runs after the branch above, which may already have cleared LastScreen_Object, so the
        // label reflects whatever value remains here.
        string lastScreen1 = string.Empty;
        if (GameController.instance.LastScreen_Object == "Boost")
        {
            lastScreen1 = "BoostScreen";
        }
        else if (GameController.instance.LastScreen_Object == "Rescue_New")
        {
            lastScreen1 = "RescueScreen";

        }
        else if (GameController.instance.LastScreen_Object == "InGamePowerPurchase")
        {
            lastScreen1 = "InGamePowerPurchaseScreen";
        }
        else if (GameController.instance.LastScreen_Object == "LifeScreen")
        {
            lastScreen1 = "LifeScreen";
        }
        else if (GameController.instance.LastScreen_Object.Contains("SilverCoinShop_2"))
        {
            lastScreen1 = "EpisodeScreen";
        }

        // The elapsed value is Time.realtimeSinceStartup minus spentTime, rounded up; a negative
        // result is replaced with a random whole number from 3 to 6, as the int Range excludes its
        // upper bound.
        spentTime = Mathf.Ceil(Time.realtimeSinceStartup - spentTime);
        if (spentTime < 0)
        {
            spentTime = UnityEngine.Random.Range(3, 7);
        }
        // The shop record carries the label, time, tapped products, shop-open count before
        // purchase and a 1 or 0 purchase flag.
        if (Constants.AWSSync)
            DataBaseManager.instance.InsertUserShopDetails(lastScreen1, spentTime, clickedInApp, UserProfile.instance.GetShopCountBeforePurchase(), "Coins Shop", didPurchase ? 1 : 0);

        if (didPurchase)
            UserProfile.instance.ResetShopCountOnPurchase();

        // Removes the handlers added in OnEnable so a closed shop stops reacting to purchase,
        // subscription and remove-ads events.
        InAppDataManager.OnPurchaseCompleted -= InAppDataManager_OnPurchaseCompleted;
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
        UserProfile.RemoveAdsSuccess -= UserProfile_RemoveAdsSuccess;
    }
    /// <summary>
    /// SubscriptionRescueSpawnCount cycles 0, 1, 2 and back to 0, showing SubscriptionRescue,
    /// SubscriptionRescue2 and SubscriptionRescue3 in turn; the analytics event is logged after any
    /// of them.
    /// </summary>
    private void CallSubscriptionRescue()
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
    /// Same three-step cycle with its own SubscriptionRescueWinbackSpawnCount key, without an
    /// analytics event.
    /// </summary>
    private void CallSubscriptionRescueWinback()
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
    #endregion
    /// <summary>
    /// Losing focus stores the rounded-up time; regaining it adds the gap, so focus lost at 100.3 s
    /// and regained at 140.2 s adds 141 - 101 = 40 seconds.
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
    #region Mysterybox_shop
    /// <summary>
    /// Closes only the subscription panel and shrinks and moves the purchase content back up; the
    /// shop itself stays open.
    /// </summary>
    public void OnVipCloseButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button);
            SubscriptionShop.gameObject.SetActive(false);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(594, 881.6f);
            transform.Find("Main-Content/Purchasecontent").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -65f);
            transform.Find("Main-Content/Purchasecontent").GetComponent<RectTransform>().sizeDelta = new Vector2(560f, 800f);
        }
    }
    /// <summary>
    /// After the tap feedback this schedules the SubscriptionSuccess1 screen through
    /// SpawnUIScreenWithDealy.
    /// </summary>
    public void OnVipBuyButtonPressed(Transform clicked)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clicked.transform, GameUIController.ButtonType.Green_type_1);
            int subScriptionType = 1;
            if (subScriptionType == 1)
            {
                GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess1", 1f, 0.5f);
            }
            else
            {
                GameController.instance.SpawnUIScreenWithDealy("SubscriptionSuccess2", 1f, 0.5f);
            }
        }
    }
    #endregion

    /// <summary>
    /// Handler for OnSubscriptionStarted: hides the offer panel, restores the plain layout sizes,
    /// and shows the "vip" tags when a weekly or monthly subscription is active.
    /// </summary>
    void OnSubscriptionStart(SubscriptionTypes type)
    {
        SubscriptionShop.gameObject.SetActive(false);
        transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(594, 900);
        transform.Find("Main-Content/Purchasecontent").GetComponent<RectTransform>().sizeDelta = new Vector2(560f, 795f);
        if (SubscriptionController.instance.isWeeklySubscriptionAvailable || SubscriptionController.instance.isMonthlyRescueSubscriptionAvailable || SubscriptionController.instance.isMonthlyOfferSubscriptionAvailable)
        {
            EnableSubscriptionContent();
        }
    }
    /// <summary>
    /// Handler for OnSubscriptionCompleted; it hides the "vip" tags on the rows.
    /// </summary>
    void OnSubscriptionExpired(SubscriptionTypes type)
    {
        EnableSubscriptionContent(false);
    }
    /// <summary>
    /// Toggles the "vip" child of each active row under Bg-Contain, leaving inactive rows
    /// untouched, then refills every row through SetShopData.
    /// </summary>
    void EnableSubscriptionContent(bool isEnableTag = true)
    {
        Transform tran = transform.Find("Main-Content/Purchasecontent/Bg-Contain").transform;
        foreach (Transform child in tran)
        {
            if (isEnableTag)
            {
                if (child.gameObject.activeSelf && child.Find("vip"))
                {
                    child.Find("vip").gameObject.SetActive(true);
                }
            }
            else
            {
                if (child.gameObject.activeSelf && child.Find("vip"))
                {
                    child.Find("vip").gameObject.SetActive(false);
                }
            }

        }
        SetShopData();
    }

    /// <summary>
    /// Shows the SubscriptionPolicyNote screen while input is blocked for one second.
    /// </summary>
    public void OnPolicyButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button);
            GameController.instance.SpawnUIScreen("SubscriptionPolicyNote", false, 1.75f);

        }
    }
}
