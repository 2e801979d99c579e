/*
 * Drives the episode map screen: it shows or hides its side buttons, badges, offer, spot-ad and
 * tournament entry points from subscription, offer, tournament-timer, Facebook and locale state,
 * and routes taps to other screens. OnEnable sets every control's first state from the singletons
 * and subscribes to their static events. OnDisable removes each of those handlers again, so the
 * events only update the screen while it is active. Most tap handlers follow one pattern: they
 * check InputController.canInput, play the tap effect, pause input, then run the real action
 * through a delayed Invoke or coroutine.
 */
using LannoLin.Controllers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
/// <summary>
/// Implements INavigationController; OnBackButton is its only member here and always returns true.
/// </summary>
public class EpisodeScreen : MonoBehaviour, INavigationController
{

    /// <summary>
    /// Set from Awake by the first instance only; OnEnable and the spot-ad handlers call
    /// isDisplaySpotAds through this static rather than through this.
    /// </summary>
    public static EpisodeScreen instance;
    /// <summary>
    /// Facebook request badge; OnEnable and logout hide it, and onApprequestListReceived shows it
    /// only when the list is non-empty.
    /// </summary>
    public GameObject FBBadge;
    /// <summary>
    /// Spot-ad container; hidden whenever the spot-ad checks fail, always for players not above 13,
    /// and again on every OnDisable.
    /// </summary>
    public GameObject SpotAdContainer;
    /// <summary>
    /// Offer button container; every use checks it for null first.
    /// </summary>
    public GameObject OfferContainer;
    /// <summary>
    /// Regular tournament entry button, visible while TournamentTimerController has remaining time
    /// or after a successful data fetch.
    /// </summary>
    public GameObject btn_tournament;
    /// <summary>
    /// On-fire tournament entry button, driven by OnfireTournamentTimerController and the on-fire
    /// data event.
    /// </summary>
    public GameObject OnFireBtn_Tournamnet;
    /// <summary>
    /// Valentine tournament entry button, shown only while its timer has time left.
    /// </summary>
    public GameObject ValentineBtn_Tournamnet;
    /// <summary>
    /// Remove-ads button; hidden once the "RemoveAdsPref" PlayerPrefs flag is 1.
    /// </summary>
    [SerializeField]
    GameObject RemoveAds;
    /// <summary>
    /// Full-lives message that OpenLifeScreen turns off and on again when lives are already at the
    /// maximum.
    /// </summary>
    [SerializeField]
    Transform LivesFull_Text;
    /// <summary>
    /// VIP badge that mirrors whether a subscription is available.
    /// </summary>
    [SerializeField]
    Transform Img_Vip;

    #region MonoMethods
    void Awake()
    {
        // Only the first instance claims the static; a later one leaves it pointing at the first.
        if (instance == null)
        {
            instance = this;
        }
        // In video-capture mode, also activates the CreatorUI child found on the game canvas.
        if (Constants.isVideoCapture)
            GameController.instance.UICanvas.transform.Find("CreatorUI").gameObject.SetActive(true);
    }

    /// <summary>
    /// Restarts every child DOTween animation with id "EPI-1", the same step OnEnable and the
    /// popup-closed branch of the status handler run.
    /// </summary>
    public void EnableButtons()
    {
        DOTweenAnimation[] tarAnimations = this.gameObject.GetComponentsInChildren<DOTweenAnimation>();
        foreach (DOTweenAnimation tarAnimation in tarAnimations)
        {
            if (tarAnimation.id.Equals("EPI-1"))
            {
                tarAnimation.DORestartById("EPI-1");
            }
        }
    }

    /// <summary>
    /// Decides whether the remove-ads button shows; the parameter is not read, so only stored and
    /// live state count.
    /// </summary>
    void RemoveAdsEnableDisable(bool isSubAvail = false)
    {
        // A stored value of 1 means ads are already removed, so the button stays hidden regardless
        // of subscription or age.
        if (PlayerPrefs.GetInt("RemoveAdsPref", 0) == 1)
        {
            if (RemoveAds != null)
            {
                RemoveAds.SetActive(false);
            }
        }
        else  
        {
            if (RemoveAds != null)
            {
                // The button shows only when there is no subscription and the player is above 13;
                // for example, a subscriber or an under-13 player sees it hidden.
                if(!Singleton<SubscriptionController>.Instance.isSubscriptionAvailable && Constants.isAgeAbove13)
                   {                  
                    RemoveAds.SetActive(true);
                  }
                  else
                 {   
                    RemoveAds.SetActive(false);
                 }

                
            }
        }
    }
   
    /// <summary>
    /// Runs each time the screen becomes active; all event subscriptions below have a matching
    /// removal in OnDisable, so handlers do not stack across repeated enables.
    /// </summary>
    void OnEnable()
    {
        if (Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
        {
            Img_Vip.gameObject.SetActive(true);
        }
        else {
            Img_Vip.gameObject.SetActive(false);
        }

        RemoveAdsEnableDisable();
        LivesFull_Text.gameObject.SetActive(false);

         // Subscription events keep the VIP badge and remove-ads button in step while the screen
         // stays open.
         SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;
        CrossPromotionBannerManager.OnSpotAdBannerDownloaded += onSpotAdBannerDownloaded;
        LocaleManager.OnLocaleChangedEvent += OnLocaleChanged;
        FBBadge.SetActive(false);

        // Swaps the gameplay music for the episode screen music.
        GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);
        GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.EpisodeScreen);
        InAppoffersManager.InAppOfferStatus += inappOfferStatus;
        // CheckOffers runs after inappOfferStatus is subscribed, so a status it raises during the
        // call reaches this screen.
        Singleton<InAppoffersManager>.Instance.CheckOffers();
        GameController.EpisodeScreenStatusUpdateEvent += GameController_EpisodeScreenStatusUpdateEvent;
        OfferController.OnOfferCountDownCompleted += OfferController_OnOfferCountDownCompleted;
        OfferController.OnOfferCountDownStarted += OfferController_OnOfferCountDownStarted;
        OfferController.OnOfferStarted += OfferController_OnOfferStarted;
        // Both the countdown-completed and offer-completed events go to the same handler, which
        // hides the offer container.
        OfferController.OnOfferCompleted += OfferController_OnOfferCountDownCompleted;

        OnfireTournamentController.OnFireTournamentDataFetched += OnFireTournamentController_OnOnFireTournamentDataFetched;
        TournamentController.OnTournamentDataFetched += TournamentController_OnTournamentDataFetched;
        ValentineTournamentController.ValentineTournamentDataFetched += ValentineTournamentController_ValentineTournamentDataFetched;
        UserProfile.RemoveAdsSuccess += UserProfile_RemoveAdsSuccess;

        DOTweenAnimation[] tarAnimations = this.gameObject.GetComponentsInChildren<DOTweenAnimation>();
        foreach (DOTweenAnimation tarAnimation in tarAnimations)
        {
            if (tarAnimation.id.Equals("EPI-1"))
            {
                tarAnimation.DORestartById("EPI-1");
            }
        }
        // Requests Facebook app requests 0.2 s later; the reply arrives through
        // onApprequestListReceived, subscribed further down.
        Invoke("UpdateFriendsdata", 0.2f);
        // A spot ad is considered only if its banner is downloaded, the episode manager exists and
        // no special theme (level tournament) is running; otherwise the container is hidden.
        if (Singleton<SpotAdsManager>.Instance.IsBannerDownloaded && EpisodeScreenManager.instance != null
            && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            bool displaySpotAds = instance.isDisplaySpotAds();
            if (displaySpotAds)
                UserProfile.instance.InitiateSpotAd();
        }
        else
        {
            SpotAdContainer.SetActive(false);
        }
        // Applied after the block above, so a player not above 13 never keeps the container
        // visible even if InitiateSpotAd ran.
        if (!Constants.isAgeAbove13)
        {
            SpotAdContainer.gameObject.SetActive(false);
        }

        FacebookManager.OnApprequestListReceived += onApprequestListReceived;
        FacebookManager.OnLogoutCompleted += HandleOnLogoutCompleted;

        // The offer button is shown 0.1 s later through SetAndEnableOfferButton, which re-reads
        // the offer state at that moment.
        if (Singleton<OfferController>.Instance.isOfferCountDownStarted || Singleton<OfferController>.Instance.isOfferAvailable)
        {
            if (OfferContainer != null)
                Invoke("SetAndEnableOfferButton", 0.1f);
        }
        else
        {
            if (OfferContainer != null)
                OfferContainer.SetActive(false);
        }

        // Each tournament button shows only while its own timer reports more than zero remaining
        // time.
        if (Singleton<TournamentTimerController>.Instance.TournamentRemainingTime > 0)
        {
            btn_tournament.SetActive(true);
        }
        else
        {
            btn_tournament.SetActive(false);
        }

        if (Singleton<OnfireTournamentTimerController>.Instance.TournamentRemainingTime > 0)
        {
            OnFireBtn_Tournamnet.SetActive(true);
        }
        else
        {
            OnFireBtn_Tournamnet.SetActive(false);
        }

        if (Singleton<ValentineTournamentTimerController>.Instance.TournamentRemainingTime > 0)
        {
            ValentineBtn_Tournamnet.SetActive(true);
        }
        else
        {
            ValentineBtn_Tournamnet.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the remove-ads button after a successful remove-ads purchase; a false result leaves it
    /// as it is.
    /// </summary>
    private void UserProfile_RemoveAdsSuccess(bool obj)
    {
        if(obj && RemoveAds != null)
        {
            RemoveAds.SetActive(false);
        }
    }

    /// <summary>
    /// Reacts to screens being spawned (isSpawned true) or closed (false) on top of the episode
    /// screen; arg2 is that screen's GameObject.
    /// </summary>
    void GameController_EpisodeScreenStatusUpdateEvent(bool isSpawned, GameObject arg2)
    {
        if (isSpawned && arg2 != null)
        {
            // Spawning any of these named popups restarts the "EPI-0" animations.
            if (arg2.name == "Boost" || arg2.name == "SilverCoinShop_2" || arg2.name == "NoLifeLeft" || arg2.name == "NoLifeLeft-Age" || arg2.name == "GetMoreLives" || arg2.name == "MoreLives" ||  arg2.name == "LevelTournament_5_Boost" || arg2.name == "LevelTournament_10_Boost")
            {
                DOTweenAnimation[] tarAnimations = this.gameObject.GetComponentsInChildren<DOTweenAnimation>();
                foreach (DOTweenAnimation tarAnimation in tarAnimations)
                {
                    if (tarAnimation.id.Equals("EPI-0"))
                    {
                        tarAnimation.DORestartById("EPI-0");
                    }
                }
            }
        }
        if (!isSpawned && arg2 != null)
        {
            // Closing these popups restarts the "EPI-1" animations; this list also includes the
            // two Facebook lives screens, which the spawn list does not.
            if (arg2.name == "Boost" || arg2.name == "SilverCoinShop_2" || arg2.name == "NoLifeLeft" || arg2.name == "Facebook-SendLives" || arg2.name == "Facebook-Lives" || arg2.name == "NoLifeLeft-Age" || arg2.name == "GetMoreLives" || arg2.name == "MoreLives" || arg2.name == "LevelTournament_5_Boost" || arg2.name == "LevelTournament_10_Boost")
            {
                DOTweenAnimation[] tarAnimations = this.gameObject.GetComponentsInChildren<DOTweenAnimation>();
                foreach (DOTweenAnimation tarAnimation in tarAnimations)
                {
                    if (tarAnimation.id.Equals("EPI-1"))
                    {
                        tarAnimation.DORestartById("EPI-1");
                    }

                }

            }
        }
        // The level-tournament close flow runs on any screen close while the flag is set, a
        // special theme is running and the level tournament timer has reached zero.
        if (!isSpawned && GameController.instance.DoCheckTournamentCloseFlow && UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty &&
            Singleton<LevelTournamentTimer>.Instance.RemainingTime <= 0)
        {
            GameObject screen = GameController.instance.PeekScreen();
            // Only when the episode screen itself is on top, so a close that reveals another popup
            // does not start the flow.
            if (screen != null && screen.name == transform.name)
            {
                Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
                EpisodeScreenManager.instance.LevelTournamentManager_OnTournamentStartEvent(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType, false);

                
                // Clearing the flag makes the flow run once per request even though later closes
                // keep raising this event.
                GameController.instance.DoCheckTournamentCloseFlow = false;
                // Avoids spawning a second LevelTournament_Closed screen when one is already on
                // top.
                if (!GameController.instance.PeekScreen().name.Equals("LevelTournament_Closed"))
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_Closed", false, 1.75f);
                }
            }
        }
    }

    /// <summary>
    /// On a successful fetch, opens the leaderboard straight away with isOnSync true unless the
    /// controller wants its start screen, then shows the button; a failed fetch hides it.
    /// </summary>
    private void TournamentController_OnTournamentDataFetched(bool status)
    {
        if (status)
        {
            if (!Singleton<TournamentController>.Instance.doShowStartScreen)
            {
                OnTournamentLeaderboardOnLaunch(true);
            }
            btn_tournament.SetActive(true);
        }
        else
        {
            btn_tournament.SetActive(false);
        }
    }

    /// <summary>
    /// Same flow as the regular tournament handler, using the on-fire controller and button.
    /// </summary>
    private void OnFireTournamentController_OnOnFireTournamentDataFetched(bool status)
    {
        if (status)
        {
            if (!Singleton<OnfireTournamentController>.Instance.DoShowStartScreen)
            {
                OnFireTournamentLeaderBoardOnLaunch(true);

            }
            OnFireBtn_Tournamnet.SetActive(true);
        }
        else
        {
            OnFireBtn_Tournamnet.SetActive(false);
        }
    }

    /// <summary>
    /// Like the other fetch handlers, but the button is shown only while the Valentine timer has
    /// time left; a success with no time left leaves the button unchanged.
    /// </summary>
    private void ValentineTournamentController_ValentineTournamentDataFetched(bool status)
    {
        if (status)
        {
            if (!Singleton<ValentineTournamentController>.Instance.DoShowStartScreen)
            {
                ValentineTournamentLeaderBoardOnLaunch(true);

            }
            if(Singleton<ValentineTournamentTimerController>.Instance != null && Singleton<ValentineTournamentTimerController>.Instance.TournamentRemainingTime > 0)
            {
                ValentineBtn_Tournamnet.SetActive(true);
            }
        }
        else
        {
            ValentineBtn_Tournamnet.SetActive(false);
        }
    }

    #endregion
    /// <summary>
    /// Shows the offer container while an offer is available or its countdown has started, and
    /// hides it otherwise.
    /// </summary>
    public void SetAndEnableOfferButton()
    {
        if (Singleton<OfferController>.Instance.isOfferAvailable || Singleton<OfferController>.Instance.isOfferCountDownStarted)
        {
            OfferContainer.SetActive(true);
        }
        else
        {
            OfferContainer.SetActive(false);
        }
    }

    /// <summary>
    /// When a countdown starts, the button is refreshed and OnOfferClick runs at once;
    /// isOfferClicked is normally false here, so it counts as an automatic show.
    /// </summary>
    private void OfferController_OnOfferCountDownStarted()
    {
        if (OfferContainer != null)
        {
            SetAndEnableOfferButton();
            OnOfferClick();
        }
    }

    /// <summary>
    /// The button is refreshed only after an earlier countdown has completed; the offer popup
    /// request is made in every case.
    /// </summary>
    private void OfferController_OnOfferStarted()
    {
        if (OfferContainer != null && Singleton<OfferController>.Instance.OfferCountdownCompleted)
        {
            SetAndEnableOfferButton();
        }
        EpisodeScreenManager.instance.DisplayOfferPopup("EpisodeScreen");
    }

    /// <summary>
    /// Both branches end in the same state: the container, when present, is hidden, and
    /// OfferCountdownCompleted is set to true.
    /// </summary>
    private void OfferController_OnOfferCountDownCompleted()
    {
        if (OfferContainer != null && !Singleton<OfferController>.Instance.OfferCountdownCompleted)
        {
            OfferContainer.SetActive(false);
            Singleton<OfferController>.Instance.OfferCountdownCompleted = true;
        }
        else
        {
            if (OfferContainer != null)
                OfferContainer.SetActive(false);

            Singleton<OfferController>.Instance.OfferCountdownCompleted = true;
        }


    }

    /// <summary>
    /// Ignores both arguments and hides the sale container in the left panel whenever an in-app
    /// offer status arrives.
    /// </summary>
    void inappOfferStatus(bool arg1, int arg2)
    {
        transform.Find("left-side-panel/sale-container").gameObject.SetActive(false);

    }
    /// <summary>
    /// Called by name through Invoke from OnEnable, so renaming it breaks that call without a
    /// compile error.
    /// </summary>
    void UpdateFriendsdata()
    {
        Singleton<FacebookManager>.Instance.GetAppRequestData();
    }

    private void HandleOnLogoutCompleted(bool obj)
    {
        FBBadge.SetActive(false);
    }

    /// <summary>
    /// The badge starts hidden and is shown only for a non-empty list, with the count as its text;
    /// for example, three requests display "3".
    /// </summary>
    void onApprequestListReceived(List<AppRequestsData> lstAppRequestsData)
    {
        FBBadge.SetActive(false);

        if (lstAppRequestsData != null)
        {
            if (lstAppRequestsData.Count > 0)
            {
                FBBadge.SetActive(true);
                FBBadge.transform.Find("txt-badge").GetComponent<Text>().text = lstAppRequestsData.Count.ToString();
            }
            else
            {
                FBBadge.SetActive(false);
            }
        }
        else
        {
            FBBadge.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the spot-ad container and re-activates its nested spot_ad object so the container is
    /// complete the next time it is shown.
    /// </summary>
    void OnDisable()
    {
        SpotAdContainer.SetActive(false);
        SpotAdContainer.transform.Find("spot ad animation/tear_bg/ParticleParent/spot_ad").gameObject.SetActive(true);
        CrossPromotionBannerManager.OnSpotAdBannerDownloaded -= onSpotAdBannerDownloaded;
        GameController.EpisodeScreenStatusUpdateEvent -= GameController_EpisodeScreenStatusUpdateEvent;
        OfferController.OnOfferCountDownCompleted -= OfferController_OnOfferCountDownCompleted;
        OfferController.OnOfferCompleted -= OfferController_OnOfferCountDownCompleted;
        OfferController.OnOfferCountDownStarted -= OfferController_OnOfferCountDownStarted;
        OfferController.OnOfferStarted -= OfferController_OnOfferStarted;
        TournamentController.OnTournamentDataFetched -= TournamentController_OnTournamentDataFetched;
        OnfireTournamentController.OnFireTournamentDataFetched -= OnFireTournamentController_OnOnFireTournamentDataFetched;
        ValentineTournamentController.ValentineTournamentDataFetched -= ValentineTournamentController_ValentineTournamentDataFetched;
        LocaleManager.OnLocaleChangedEvent -= OnLocaleChanged;
        InAppoffersManager.InAppOfferStatus -= inappOfferStatus;
        FacebookManager.OnApprequestListReceived -= onApprequestListReceived;
        FacebookManager.OnLogoutCompleted -= HandleOnLogoutCompleted;
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
        UserProfile.RemoveAdsSuccess -= UserProfile_RemoveAdsSuccess;
    }

    /// <summary>
    /// Shows the VIP badge and, if ads have not been removed by purchase (pref 0), hides the
    /// remove-ads button.
    /// </summary>
    private void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
        Img_Vip.gameObject.SetActive(true);
        if (PlayerPrefs.GetInt("RemoveAdsPref", 0) == 0 && RemoveAds != null)
        {
            RemoveAds.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the VIP badge and brings back the remove-ads button when ads have not been removed by
    /// purchase.
    /// </summary>
    private void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
        Img_Vip.gameObject.SetActive(false);
        if (PlayerPrefs.GetInt("RemoveAdsPref", 0) == 0 && RemoveAds != null)
        {
            RemoveAds.SetActive(true);
        }
    }

    /// <summary>
    /// Repeats OnEnable's spot-ad decision when a banner finishes downloading after the screen is
    /// already open.
    /// </summary>
    void onSpotAdBannerDownloaded()
    {
        if (Singleton<SpotAdsManager>.Instance.IsBannerDownloaded && EpisodeScreenManager.instance != null &&
            UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            bool isDisplaySpotAads = instance.isDisplaySpotAds();
            if (isDisplaySpotAads)
                UserProfile.instance.InitiateSpotAd();
        }
        else
        {
            SpotAdContainer.SetActive(false);
        }

    }

    /// <summary>
    /// Re-checks spot ads on a locale change because isDisplaySpotAds uses a different level
    /// threshold for JA and KO; a failed check leaves the container as it is.
    /// </summary>
    void OnLocaleChanged(Locale locale)
    {
        if (Singleton<SpotAdsManager>.Instance.IsBannerDownloaded && !EpisodeScreenManager.instance.isEventLevel)
        {
            bool isDisplaySpotAads = instance.isDisplaySpotAds();
            if (isDisplaySpotAads)
                UserProfile.instance.InitiateSpotAd();
        }
    }

    /// <summary>
    /// Returns true only for players above 13 whose last unlocked level passes the locale threshold
    /// and whose banner-count check passes.
    /// </summary>
    public bool isDisplaySpotAds()
    {
        bool IsDisplaySpotAds = false;

        if (Constants.isAgeAbove13)
        {
            //Special checking for ad images < 10 -should not show below 10
            if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "JA" || Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "KO")
            {
                // JA and KO need the last unlocked level above 10; for example, level 8 gives
                // false in "JA" but can give true in "EN", where the threshold is above 3.
                if (UserProfile.LastUnlokedLevel > 10 && Singleton<CrossPromotionBannerManager>.Instance.CheckForBannerCount())
                {
                    IsDisplaySpotAds = true;
                }

            }
            else if (UserProfile.LastUnlokedLevel > 3 && Singleton<CrossPromotionBannerManager>.Instance.CheckForBannerCount())
            {
                IsDisplaySpotAds = true;
            }
        }

        return IsDisplaySpotAds;
    }

    /// <summary>
    /// Picks the popup sprite and text colour from the remote config value, compared in lower case;
    /// yellow gets dark red text and red gets white text.
    /// </summary>
    public void SetSpotAdPopup()
    {
        Sprite popupSprite = null;

        if (FirebaseController.remoteConfig.spotad_icon_popupcolor.ToLower() == "yellow")
        {
            popupSprite = SpotAdContainer.transform.Find("spot ad animation/tear_bg/Ad_sprite").GetComponent<SpotAdButton>().popupYellow;
            SpotAdContainer.transform.Find("new_game_popup/popup/Text").GetComponent<Text>().color = new Color32(110, 4, 4, 255);
        }
        else if (FirebaseController.remoteConfig.spotad_icon_popupcolor.ToLower() == "red")
        {
            popupSprite = SpotAdContainer.transform.Find("spot ad animation/tear_bg/Ad_sprite").GetComponent<SpotAdButton>().popupRed;
            SpotAdContainer.transform.Find("new_game_popup/popup/Text").GetComponent<Text>().color = new Color32(255, 255, 255, 255);
        }

        // For any colour other than yellow or red, popupSprite is still null when it is assigned
        // here.
        SpotAdContainer.transform.Find("new_game_popup/popup").GetComponent<Image>().sprite = popupSprite;
    }

    /// <summary>
    /// Zeroes the on-fire timer, and the regular tournament timer when the TournamentController
    /// singleton exists.
    /// </summary>
    public void OnTournamentButtonPressed()
    {
        Singleton<OnfireTournamentTimerController>.Instance.TournamentRemainingTime = 0;
        if (Singleton<TournamentController>.Instance != null)
        {
            Singleton<TournamentTimerController>.Instance.TournamentRemainingTime = 0;
        }
    }

    /// <summary>
    /// Taps are taken only while input is allowed; the delayed SpotAdClick runs 0.5 s later, the
    /// same length as the input pause.
    /// </summary>
    public void OnSpotAdPressed(Button clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_Circle);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Invoke("SpotAdClick", 0.5f);
        }
    }

    void SpotAdClick()
    {
    }

    /// <summary>
    /// The 0.4 s Invoke fires inside the 0.5 s DisableInputForDelay window; Invoke uses the method
    /// name as a string, so it must match OnTournament.
    /// </summary>
    public void OnTournamentPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);

            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Invoke("OnTournament", 0.4f);
        }
    }


    /// <summary>
    /// Same tap pattern, opening the on-fire leaderboard 0.4 s later.
    /// </summary>
    public void OnFireTournamentLeaderBoardPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);

            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Invoke("OnFireTournamentLeaderBoard", 0.4f);
        }
    }
    /// <summary>
    /// Same tap pattern, opening the Valentine leaderboard 0.4 s later.
    /// </summary>
    public void ValentineTournamentLeaderBoardPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);

            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Invoke("ValentineTournamentLeaderBoard", 0.4f);
        }
    }

    /// <summary>
    /// Without internet it shows NoInternetAvailable instead of the leaderboard.
    /// </summary>
    private void ValentineTournamentLeaderBoard()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else
        {
            GameController.instance.SpawnUIScreen("ValentineTournamentLeaderBoard", false, 1.75f);
        }
    }

    /// <summary>
    /// With internet, the Tournament screen opens only if the episode screen is still on top when
    /// the delayed call runs.
    /// </summary>
    void OnTournament()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else if (GameController.instance.PeekScreen() != null)
        {
            if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen"))
            {
                GameController.instance.SpawnUIScreen("Tournament", false, 1.75f);
            }
        }
    }

    /// <summary>
    /// Opens Tournament screen on launch if Tournament is on else skip. [isOnSync == true] for onsync tournament to be triggered from episode screen . 
    /// [isLeaderboardDisplay = false] to hack for particular job 
    /// </summary>
    public void OnTournamentLeaderboardOnLaunch(bool isOnSync = false)
    {
        // Does nothing without internet or when another screen is on top.
        if ((UserProfile.instance.isInternetAvailable()) && GameController.instance.PeekScreen() != null)
        {
            if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen"))
            {
                // An ordinary launch (isOnSync false) clears isLeaderBoardDisplay before the
                // screen opens; the fetch handlers pass true and leave it set.
                if (!isOnSync)
                {
                    Singleton<TournamentController>.Instance.isLeaderBoardDisplay = false;
                }
                GameController.instance.SpawnUIScreen("Tournament", false, 1.75f);
            }
        }
    }

    /// <summary>
    /// Without internet it shows NoInternetAvailable instead of the on-fire leaderboard.
    /// </summary>
    void OnFireTournamentLeaderBoard()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else
        {
            GameController.instance.SpawnUIScreen("OnFireTournamentLeaderBoard", false, 1.75f);
        }
    }

    /// <summary>
    /// Tapping the level tournament button either reopens a saved rematch or starts the tournament
    /// after a delay.
    /// </summary>
    public void OnLevelTournamentPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);

            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            // A saved "RepeatTournament_LevelTournamentDetails" key sends the player to the
            // rematch screen instead of a new start.
            if (PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails"))
            {
                GameController.instance.SpawnUIScreenWithDealy("LevelTournament_5_Rematch", 1.0f, 0.3f, false);
            }
            else
            {
                Invoke("OnLevelTournament", 0.4f);
            }
        }
    }

    /// <summary>
    /// When the leaderboard cannot open (no internet or another screen on top), tells the episode
    /// manager to close the free-coins popup instead.
    /// </summary>
    public void OnFireTournamentLeaderBoardOnLaunch(bool isOnSync = false)
    {
        if ((UserProfile.instance.isInternetAvailable()) && GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name.Equals("EpisodeScreen"))
        {
            if (!isOnSync)
            {
                Singleton<OnfireTournamentController>.Instance.isLeaderBoardDisplay = false;
            }
            GameController.instance.SpawnUIScreen("OnFireTournamentLeaderBoard", false, 1.75f);
        }
        else
        {
            if (EpisodeScreenManager.instance != null)
            {
                EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
            }
        }
    }
    /// <summary>
    /// Mirrors the on-fire launch method for the Valentine tournament, including the free-coins
    /// fallback.
    /// </summary>
    public void ValentineTournamentLeaderBoardOnLaunch(bool isOnSync = false)
    {
        if ((UserProfile.instance.isInternetAvailable()) && GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name.Equals("EpisodeScreen"))
        {
            if (!isOnSync)
            {
                Singleton<ValentineTournamentController>.Instance.isLeaderBoardDisplay = false;
            }
            GameController.instance.SpawnUIScreen("ValentineTournamentLeaderBoard", false, 1.75f);
        }
        else
        {
            if (EpisodeScreenManager.instance != null)
            {
                EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
            }
        }
    }

    /// <summary>
    /// Set to true when the crown tournament button is tapped; nothing in this class clears it.
    /// </summary>
    public bool IsCrownTournamentButtonPress;
    /// <summary>
    /// Acts only while the episode screen is on top, then opens CrownTournamentStatus through the
    /// delayed spawn.
    /// </summary>
    public void OnCrownTournamentPressed(Transform clickedButton)
    {
        if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name.Equals("EpisodeScreen") )
        {
            if (InputController.canInput)
            {
                GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);

                Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
                IsCrownTournamentButtonPress = true;
                GameController.instance.SpawnUIScreenWithDealy("CrownTournamentStatus", 1.0f, 0.2f, false);
            }
        }
    }

    /// <summary>
    /// Records the click with the saved "LevelTournamentId" (default "0"), starts the tournament
    /// levels, reruns the manager's StateManager coroutine by name and shows a 1.5 s loading
    /// screen.
    /// </summary>
    void OnLevelTournament()
    {
        if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name == transform.name)
        {
            Singleton<DataBaseManager>.Instance.UpdateLevelTournamenrtButtonClick(PlayerPrefs.GetString("LevelTournamentId", "0"));
            Singleton<LevelTournamentManager>.Instance.StartTournamentLevels();
            EpisodeScreenManager.instance.StartCoroutine("StateManager");
            GameUIController.instance.ShowLoadingScreen(1.5f);
        }
    }

    /// <summary>
    /// Always returns true and does nothing else.
    /// </summary>
    public bool OnBackButton()
    {    
        return true;
    }

    /// <summary>
    /// Level buttons are named with a six-character prefix before the number, such as "Level-12",
    /// which Remove(0, 6) turns into "12".
    /// </summary>
    public void OnLevelButtonPressed(Transform levelButton)
    {

        int val = 0;
        // A name without a number leaves val at 0, and the val check below then ignores the tap.
        int.TryParse((levelButton.name.Remove(0, 6).ToString()), out val);
        bool islevelTournament = UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty ? false : true;
        // With no special theme any level may be tapped; during a level tournament only the
        // current progress level counts, and only while the episode screen is on top or an
        // inactive LevelTournament_5_Boost screen is the top entry.
        if (InputController.canInput && (!islevelTournament || (islevelTournament && val == Singleton<LevelTournamentManager>.Instance.CurrentLevelProgress &&
            (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") || ((GameController.instance.PeekScreen().name.Equals("LevelTournament_5_Boost"))) 
            && !GameController.instance.PeekScreen().gameObject.activeSelf ))))
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            if (val != 0)
            {
                GameUIController.instance.OnButtonTap(levelButton, GameUIController.ButtonType.Blue_Circle);
                // With lives, the tapped level becomes current before the boost screen opens; with
                // none, the life screen opens instead.
                if (Singleton<LifeController>.Instance.livesCount > 0)
                {
                    UserProfile.SetCurrentLevel(val);
                    OpenBoostScreen(val);

                }
                else
                {
                    OpenLifeScreen();
                }
            }

        }
    }

    /// <summary>
    /// Ignores the tapped button and scrolls the map to the last unlocked level.
    /// </summary>
    public void OnFramePressedUpdate(Transform ClickedButton)
    {

        EpisodeScrollManager.Instance.MoveEpisodeToLevel1(UserProfile.LastUnlokedLevel);
    }

    /// <summary>
    /// Centres the map on the last unlocked level's button within the current episode, picking the
    /// third argument from how far the content has scrolled.
    /// </summary>
    public void OnFramePressed(Transform ClickedButton)
    {
        int _maxLevelsPerEpisode = UserProfile.EpisodeTotalLevels;
        // First level of the current episode; with 40 levels per episode, episode 3 gives 3*40 -
        // 39 = 81.
        int _levelStart = (EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber * _maxLevelsPerEpisode) - (_maxLevelsPerEpisode - 1);
        // Button index inside the episode; with a first level of 81, last unlocked level 95 looks
        // up "Level-15".
        Transform _lastLevelLock = EpisodeScreenManager.instance._container_episodeLevel.Find("Level-" + (UserProfile.LastUnlokedLevel - (_levelStart - 1)));

        // Vertical offset of the content from EpisodeContentCurrentPos.
        float localpos = EpisodeScrollManager.Instance.episodeContent.transform.
            GetComponent<RectTransform>().anchoredPosition3D.y - EpisodeScrollManager.Instance.EpisodeContentCurrentPos.y;
        // Above -9000 passes 1.2; between -22500 and -9000 passes 2; from -45000 up to -22500, and
        // exactly -9000, passes 5; below -45000 passes 1.5.
        if (Mathf.Round(localpos) > -9000)
        {
            EpisodeScreenManager.instance.BringThisLevelToCenter(_lastLevelLock, true, 1.2f);
        }
        else if (Mathf.Round(localpos) > -22500 && Mathf.Round(localpos) < -9000)
        {
            EpisodeScreenManager.instance.BringThisLevelToCenter(_lastLevelLock, true, 2f);
        }
        else if (Mathf.Round(localpos) >= -45000) //Double the numbers to reach faster
        {
            EpisodeScreenManager.instance.BringThisLevelToCenter(_lastLevelLock, true, 5f);
        }
        else
        {
            EpisodeScreenManager.instance.BringThisLevelToCenter(_lastLevelLock, true, 1.5f);
        }

    }

    public void OnNextbuttonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_type_1);

            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Invoke("onnextButton", 0.5f);
        }
    }

    /// <summary>
    /// Stops at the last episode, InGameEpisodes; otherwise it moves one episode forward and
    /// rebuilds the map through StateManager.
    /// </summary>
    void onnextButton()
    {
        if (EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber == UserProfile.instance.InGameEpisodes)
        {
            return;
        }

        EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber++;
        EpisodeScreenManager.instance.StartCoroutine("StateManager");
        

    }

    public void OnPreviousbuttonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_type_1);

            Invoke("onpreviousButton", 0.4f);
        }
    }

    void onpreviousButton()
    {
        // During a special theme, the back button leaves the tournament instead: it clears the
        // running flag, shows a loading screen, rebuilds the map and resets the current level to
        // the last unlocked one.
        if(UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
        {
            Singleton<TournamentManager>.Instance.IsTournamentLevelRunning = false;
            GameUIController.instance.ShowLoadingScreen(1.4f);
            EpisodeScreenManager.instance.StartCoroutine("StateManager");
            UserProfile.SetCurrentLevel(UserProfile.LastUnlokedLevel);

            return;
        }

        // Episode numbers are clamped at 1, so pressing back on the first episode changes nothing.
        if (EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber <= 1)
        {
            EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber = 1;
            return;

        }

        // Only the episode number is decremented here; StateManager is not started in this path.
        --EpisodeScreenManager.instance.EpisodeData._currentEpisodeNumber;
    }

    /// <summary>
    /// Assumes 40 levels per episode; episode 3 gives (3-1)*40+1 = 81, and the map scrolls there
    /// after half a second.
    /// </summary>
    public IEnumerator UpdateMapPosition(int EpisodeNumber)
    {
        int levelNumber = (EpisodeNumber - 1) * 40 + 1;
        yield return new WaitForSeconds(0.5f);
        EpisodeScrollManager.Instance.MoveEpisodeToLevel1(levelNumber);
    }


    /// <summary>
    /// Plays the button's "Pressed" trigger when it has an Animator, then opens the life screen 0.3
    /// s later.
    /// </summary>
    public void OnLifeButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_Circle);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            if (clickedButton.GetComponent<Animator>())
            {
                clickedButton.GetComponent<Animator>().SetTrigger("Pressed");
            }
            Invoke("OpenLifeScreen", 0.3f);
        }
    }

    /// <summary>
    /// Same as the life button, but opens the coin shop 0.3 s later.
    /// </summary>
    public void OnCoinsButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_Circle);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            if (clickedButton.GetComponent<Animator>())
            {
                clickedButton.GetComponent<Animator>().SetTrigger("Pressed");
            }
            Invoke("OpenCoinsShop", 0.3f);
        }
    }

    /// <summary>
    /// Marks the offer as tapped by the player before the delayed OnOfferClick runs.
    /// </summary>
    public void OnOfferButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_type_1);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            isOfferClicked = true;
            Invoke("OnOfferClick", 0.4f);
        }
    }

    bool isOfferClicked = false;
    /// <summary>
    /// Acts only when this screen is on top; a started countdown takes priority over an available
    /// offer.
    /// </summary>
    public void OnOfferClick()
    {
        if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name == name)
        {
            if (Singleton<OfferController>.Instance.isOfferCountDownStarted)
            {
                GameController.instance.SpawnUIScreen("PreviousOfferScreen", false, 1.75f).GetComponent<PreviousOfferScreen>().isPopupClicked = isOfferClicked;
            }

            else if (Singleton<OfferController>.Instance.isOfferAvailable)
            {
                EpisodeScreenManager.instance.DisplayOfferPopup("EpisodeScreen", true, isOfferClicked);
            }

        }
        // Reset after every call so later automatic calls, such as from the countdown-started
        // event, report false.
        isOfferClicked = false;
    }

    /// <summary>
    /// Opens the theme sale only while this theme's stored sale count is below
    /// TotalRequiredSalesCount; otherwise the tapped button is hidden.
    /// </summary>
    public void OnThemeSaleButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_type_1);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            if (PlayerPrefs.GetInt("ThemeSpecialSale_" + UserProfile.CurrentTheme + string.Empty, 0) < UserProfile.instance.TotalRequiredSalesCount)
            {
                Invoke("OnThemeSale", 0.4f);
            }
            else
            {
                clickedButton.gameObject.SetActive(false);
            }

        }
    }

    void OnThemeSale()
    {
    }

    /// <summary>
    /// Without a special theme, a current level above the last unlocked one is clamped back; for
    /// example, 57 with 52 unlocked becomes 52.
    /// </summary>
    public void OpenBoostScreen(int level)
    {
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && UserProfile.CurrentLevel > UserProfile.LastUnlokedLevel)
        {
            UserProfile.SetCurrentLevel(UserProfile.LastUnlokedLevel);
        }

        if (Singleton<LifeController>.Instance.livesCount > 0)
        {
            // During a tournament level, the Level_5 boost screen is used when that tournament is
            // active, and the Level_10 one otherwise.
            if (Singleton<TournamentManager>.Instance.IsTournamentLevelRunning)
            {
                Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

                if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_5_Boost");
                }
                else
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_10_Boost");
                }
            }
            else
            {
                GameController.instance.SpawnUIScreen("Boost");
            }
        }
        else
        {
            OpenLifeScreen();
        }
    }

    /// <summary>
    /// Full lives only flash the full-lives text; otherwise the screen depends on the lives count,
    /// age and Facebook availability.
    /// </summary>
    void OpenLifeScreen()
    {
        if (Singleton<LifeController>.Instance.livesCount == Singleton<LifeController>.Instance.maxLivesCount)
        {
            // Turning the text off before on makes it go through disable and enable again even
            // when it was already showing.
            LivesFull_Text.gameObject.SetActive(false);
            LivesFull_Text.gameObject.SetActive(true);
        }
        else if (Singleton<LifeController>.Instance.livesCount > 0)
        {
            if (Constants.isAgeAbove13 || Constants.isFacebookAvaiable)
            {

                GameController.instance.SpawnUIScreen("GetMoreLives");

            }
            else
            {
                GameController.instance.SpawnUIScreen("GetMoreLives-Age");
            }
        }
        else
        {
            // With no lives, players not above 13 and without Facebook see NoLifeLeft only when a
            // life-screen video ad is available, and NoLifeLeft-Age otherwise.
            if (Constants.isAgeAbove13 || Constants.isFacebookAvaiable)
            {
                GameController.instance.SpawnUIScreen("NoLifeLeft");
            }
            else
            {                
                if (Singleton<AdMobController>.Instance.IsAdAvailable(AdMobController.AdPlacement.LifeScreen, AdMobController.AdType.Video))
                {
                    GameController.instance.SpawnUIScreen("NoLifeLeft");
                }
                else
                {
                    GameController.instance.SpawnUIScreen("NoLifeLeft-Age");
                }
                
            }
            
        }
    }

    /// <summary>
    /// Waits 0.6 s, pauses input, sets FirstLaunchLevelPlay to 2 and then spends one life.
    /// </summary>
    IEnumerator StartGame(int level)
    {
        OnBackButton();
        yield return new WaitForSeconds(0.6f);
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

        PlayerPrefs.SetInt("FirstLaunchLevelPlay", 2);
        Singleton<LifeController>.Instance.ReduceLife(1);
    }

    /// <summary>
    /// Starts AfterStoryBoard by its string name, so the two names must stay in step.
    /// </summary>
    public void CallAfterStoryBoard()
    {
        StartCoroutine("AfterStoryBoard");
    }

    /// <summary>
    /// Spends the life before the 0.6 s wait, unlike StartGame, which spends it after.
    /// </summary>
    public IEnumerator AfterStoryBoard()
    {
        Singleton<LifeController>.Instance.ReduceLife(1);
        OnBackButton();


        yield return new WaitForSeconds(0.6f);
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        PlayerPrefs.SetInt("FirstLaunchLevelPlay", 2);
    }

    public void OnRemoveAdsButtonPressed(Transform pressedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(pressedButton, GameUIController.ButtonType.Blue_type_1);
            StartCoroutine("OnRemoveAdsButton", pressedButton);
        }
    }

    /// <summary>
    /// After a 0.3 s pause, re-enables input and shows NoInternetAvailable when offline; otherwise
    /// it buys the StoreSKU on the button, and a button without one does nothing.
    /// </summary>
    IEnumerator OnRemoveAdsButton(Transform pressedButton)
    {
        yield return new WaitForSeconds(0.3f);

        if (!UserProfile.instance.isInternetAvailable())
        {
            Singleton<InputController>.Instance.EnableInput();

            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
        else if (pressedButton.GetComponent<StoreSKU>() != null)
        {
            Singleton<InAppDataManager>.Instance.PurchaseProduct(pressedButton.GetComponent<StoreSKU>().sku);
        }
    }

    /// <summary>
    /// Opens the shop screen with the arguments 1f, 0f and false.
    /// </summary>
    void OpenCoinsShop()
    {
        GameController.instance.OpenShopScreen(1f, 0f, false);
    }

    /// <summary>
    /// Restores both side panels; GoToLastUnlock, hidden by DisableButtonForTournament, is not
    /// restored here.
    /// </summary>
    public void enableButtonsAfterTournament()
    {
        transform.Find("left-side-panel").gameObject.SetActive(true);
        transform.Find("right-side-panel-main").gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides both side panels and the manager's GoToLastUnlock button during a tournament.
    /// </summary>
    public void DisableButtonForTournament()
    {
        transform.Find("left-side-panel").gameObject.SetActive(false);
        transform.Find("right-side-panel-main").gameObject.SetActive(false);
        EpisodeScreenManager.instance.GoToLastUnlock.gameObject.SetActive(false);
    }
}
