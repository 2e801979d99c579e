/*
 * Popup shown when the player is out of lives, offering a rewarded video, asking Facebook friends,
 * a refill for CoinValue coins, or the shop. OnEnable subscribes to life-timer, life-count,
 * coin-fetch and ad events, and OnDisable removes each handler again. Each button handler runs
 * only while InputController.canInput is true, blocks input for 0.5 s, plays the tap animation and
 * then starts its action, usually through a delayed Invoke by method name. OnDisable records in
 * LastScreen_Object whether the player left toward the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LannoLin.Controllers;

public class NoLifeLeft : MonoBehaviour
{
    /// <summary>
    /// txt_timer shows the time until the next life; txt_full is set to the "full" text once lives
    /// reach the maximum.
    /// </summary>
    [SerializeField]
    private Text txt_timer, txt_full;
    /// <summary>
    /// Price of one refill: shown on the reload button in Start, deducted in OnReload and added
    /// back in StartThresholdTimerForDeductCoins.
    /// </summary>
    private int CoinValue = 9;
    /// <summary>
    /// Set when the player heads to the shop; OnDisable reads it to pick the LastScreen_Object key.
    /// </summary>
    private bool ShopOpen;
    /// <summary>
    /// Keeps CheckCoinOnServer from sending a second request while one is pending;
    /// OnUserCoinReceived clears it and then runs OnReload.
    /// </summary>
    private bool isReloadClicked;

    /// <summary>
    /// Compared only with Updating; StartThresholdTimerForDeductCoins sets it to Cancelled, so a
    /// refund happens at most once per Updating state.
    /// </summary>
    private DataBaseManager.RequestStages lastRequestStage = DataBaseManager.RequestStages.NotDefined;

    void Start()
    {
        // The video button starts hidden and is shown only when an ad is ready, and the panel
        // spacing is changed to fit it.
        if (AdMobController.Instance.IsAdAvailable(AdMobController.AdPlacement.LifeScreen, AdMobController.AdType.Video))
        {
            // Transform.Find returns null when the path does not match the prefab hierarchy, so
            // these paths must follow the prefab.
            transform.Find("Main-Content/Board/Button_Panel/btn-videowatch").gameObject.SetActive(true);
            transform.Find("Main-Content/Board/Button_Panel").GetComponent<VerticalLayoutGroup>().spacing = 20;
        }

        transform.Find("Main-Content/Board/Button_Panel/btn-reload/CoinBG/txt").GetComponent<Text>().text = CoinValue.ToString();
    }

    /// <summary>
    /// Every subscription here needs its matching removal in OnDisable; static events would
    /// otherwise keep calling this object.
    /// </summary>
    private void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.nolife_screen.ToString());
        DataBaseManager.OnUserCoinDetailFetched += OnUserCoinReceived;
        GameController.instance.LastScreen_Object = string.Empty;
        LifeController.OnLifeTimerUpdateEvent += LifeController_OnLifeTimerUpdateEvent;
        LifeController.OnLifeCountUpdatedEvent += LifeController_OnLifeCountUpdatedEvent;
        AdMobController.OnAdVideoCompleted += AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed += AdMobController_OnAdVideoFailed;
        Invoke("StartAnimOfShopContent", 0.3f);
    }

    /// <summary>
    /// The reward coroutine is started on EpisodeScreenManager, so it is not tied to this popup,
    /// which closes 0.2 s later.
    /// </summary>
    private void AdMobController_OnAdVideoCompleted()
    {

        EpisodeScreenManager.instance.StartCoroutine("OnWatchVideoComplete");

        LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.LastUnlokedLevel, string.Empty);
        // The ad count is recorded against the last unlocked level, and skipped when no data
        // exists for it.
        if (levelData != null)
        {
            levelData.TotalAdSeen++;
            UserProfile.instance.UpdateLevelData(levelData, true, string.Empty);
        }
        Invoke("OnClose", 0.2f);

    }

    private void AdMobController_OnAdVideoFailed()
    {
    }

    private void StartAnimOfShopContent()
    {
        // Restarts the tween with id "0" on TotalCoin; the shop button restarts id "1".
        transform.Find("TotalCoin").GetComponent<DOTweenAnimation>().DORestartById("0");
    }

    public void OnWatchAddButton(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_type_1);
            Invoke("OnWatchAdd", 0.3f);
        }
    }

    /// <summary>
    /// When offline nothing happens, while input is unblocked again after 0.5 s.
    /// </summary>
    private void OnWatchAdd()
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            AdMobController.Instance.ShowRewardedVideo(AdMobController.AdPlacement.LifeScreen);
        }
    }

    public void OnAskFriendButton(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1);
            Invoke("OnAskFriend", 0.3f);
        }
    }
    /// <summary>
    /// Offline and logged-out users both get FacebookConnection; only the offline case sets the
    /// FBConnectionError flag first, which tells the two apart.
    /// </summary>
    void OnAskFriend()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            PlayerPrefs.SetInt("FBConnectionError", 1);
            GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
        }
        else if (FacebookManager.Instance.isUserLoggedIn())
        {
            // This popup closes first, then Facebook-Lives is spawned with its delays.
            OnClose();
            GameController.instance.SpawnUIScreenWithDealy("Facebook-Lives", 1f, 0.2f, false);
        }
        else
        {
            GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
        }
    }

    public void OnShopButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_Circle);
            // Set before DespawnUIScreen, so OnDisable sees it when the popup is disabled.
            ShopOpen = true;
            GameController.instance.DespawnUIScreen(true);
            GameController.instance.SpawnUIScreen("Shop_2", false, 1.75f);
            transform.Find("TotalCoin").GetComponent<DOTweenAnimation>().DORestartById("1");
        }
    }

    public void OnReloadForButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_Circle);
            // Runs OnReload at once, with no Invoke delay.
            OnReload();
        }
    }

    /// <summary>
    /// With AWS sync on and no request pending, it arms a timeout of
    /// UserProfile.DefaultThresoldTime seconds and asks for the full profile if never synced, or
    /// only the coins; the reply arrives through OnUserCoinDetailFetched into OnUserCoinReceived.
    /// </summary>
    private void CheckCoinOnServer()
    {
        if (Constants.AWSSync && !isReloadClicked)
        {
            isReloadClicked = true;
            Invoke("StartThresholdTimer", UserProfile.DefaultThresoldTime);
            DataBaseManager.Instance.EnableCommonSync(false, 0f);
            if (!DataBaseManager.Instance.isSyncBefore)
                DataBaseManager.Instance.GetUserProfileData(UserProfile.uniqueId);
            else
                DataBaseManager.Instance.GetUserCoin();
        }
        else
        {
            OnUserCoinReceived(true);
        }
    }

    /// <summary>
    /// Cancels the pending timeout and turns common sync off; the flag is cleared before OnReload.
    /// </summary>
    private void OnUserCoinReceived(bool isReceived)
    {
        DataBaseManager.Instance.DisableCommonSync(false);

        if (IsInvoking("StartThresholdTimer"))
            CancelInvoke("StartThresholdTimer");

        if (isReloadClicked)
        {
            isReloadClicked = false;
            OnReload();
        }
    }

    /// <summary>
    /// Fires only when no coin reply arrived in time, and shows the connection-error popup.
    /// </summary>
    private void StartThresholdTimer()
    {
        DataBaseManager.Instance.DisableCommonSync(false);
        GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
    }

    private void StartThresholdTimerForDeductCoins()
    {
        if (lastRequestStage == DataBaseManager.RequestStages.Updating)
        {
            lastRequestStage = DataBaseManager.RequestStages.Cancelled;
            UserProfile.AddCoins(CoinValue, false, "Purchased");
            UserProfile.UpdateCoinBalance();
            DataBaseManager.Instance.DisableCommonSync(false);
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
    }

    /// <summary>
    /// Example: balance 12, price 9 leaves 3, logs the spend, adds 9 to the current level's
    /// LifeRefillCoins, starts OnReloadLifeComplete with 5 and closes after 0.5 s. With balance 5
    /// the player is sent to the shop.
    /// </summary>
    void OnReload()
    {
        if (UserProfile.CoinBalance >= CoinValue)
        {
            GameController.instance.LastScreen_Object = string.Empty;
            UserProfile.DeductCoin(CoinValue, false);
            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.Life, CoinValue);
            UserProfile.UpdateCoinBalance();
            if (Constants.AWSSync)
            {
                LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, string.Empty);
                levelData.LifeRefillCoins += CoinValue;
                UserProfile.instance.UpdateLevelData(levelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());

                // Started on EpisodeScreenManager so it is not tied to this popup closing.
                EpisodeScreenManager.instance.StartCoroutine("OnReloadLifeComplete", 5);
                Invoke("OnClose", .5f);
            }
            else
            {
                LevelData levelData = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, string.Empty);
                levelData.LifeRefillCoins += CoinValue;
                UserProfile.instance.UpdateLevelData(levelData, true, UserProfile.instance.GetCurrentRunningSpecialTheme());

                EpisodeScreenManager.instance.StartCoroutine("OnReloadLifeComplete", 5);
                Invoke("OnClose", .5f);
            }
        }
        else
        {
            ShopOpen = true;
            GameController.instance.LastScreen_Object = "LifeScreen";
            OnClose();
            GameController.instance.OpenShopScreen(1f, 0.2f, false);
        }
    }

    void OpenSilverCoinShop()
    {
        // Opens the shop with no delay.
        GameController.instance.OpenShopScreen(1f, 0f, false);
    }

    void OpenShopScreen()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// The full-lives check reads LifeController.Instance's counts, not the livescount argument;
    /// with infinite lives or fewer than the maximum the timer is shown again.
    /// </summary>
    private void LifeController_OnLifeCountUpdatedEvent(int livescount, bool isInfiniteLives)
    {
        if (!isInfiniteLives)
        {
            if (LifeController.Instance.livesCount == LifeController.Instance.maxLivesCount)
            {
                txt_full.setTextWithID("txt_full");
                txt_timer.enabled = false;
                return;
            }
        }
        txt_timer.enabled = true;
    }

    private void LifeController_OnLifeTimerUpdateEvent(string remainingTime, bool isInfiniteLives)
    {

        // With infinite lives the timer text is left unchanged.
        if (!isInfiniteLives)
        {
            txt_timer.text = remainingTime;
        }
    }
    private void OnDisable()
    {
        // Leaving toward the shop stores "NoLifeLeft" for users above 13 and "NoLifeLeft-Age"
        // otherwise; any other exit stores an empty string.
        if (ShopOpen && Constants.isAgeAbove13)
            GameController.instance.LastScreen_Object = "NoLifeLeft";
        else if (ShopOpen && !Constants.isAgeAbove13)
            GameController.instance.LastScreen_Object = "NoLifeLeft-Age";
        else
            GameController.instance.LastScreen_Object = string.Empty;

        DataBaseManager.OnUserCoinDetailFetched -= OnUserCoinReceived;
        LifeController.OnLifeTimerUpdateEvent -= LifeController_OnLifeTimerUpdateEvent;
        LifeController.OnLifeCountUpdatedEvent -= LifeController_OnLifeCountUpdatedEvent;

        AdMobController.OnAdVideoCompleted -= AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed -= AdMobController_OnAdVideoFailed;

    }
    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
            // Closing waits only 0.1 s, shorter than the other actions.
            Invoke("OnClose", 0.1f);
        }
    }

    void OnClose()
    {
        // Cleared before despawning, so the controller does not see a stale previous screen.
        GameController.instance.LastScreen_Object = string.Empty;
        GameController.instance.DespawnUIScreen(true);
    }
}
