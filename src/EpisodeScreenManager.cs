/*
 * Runs the scrolling episode screen: Awake and OnEnable set up state and event handlers, then
 * OnEnable starts the StateManager coroutine. StateManager loads level data, loads or swaps the
 * content prefab, settles the moving frame on the last unlocked level, places free gift and
 * level-gift boxes, and then hands off to a popup route. Two priority chains pick follow-up
 * popups: OnCallBoostEnable when a boost screen is pending after a level, and OtherPopupCode
 * otherwise. Both read the shared EpisodeData flags, which Resetdata clears. Tournament (event)
 * levels take their own path, which can rewind progress level by level before reaching the same
 * chains. Input is disabled when StateManager starts and stays off until a later branch enables it
 * or spawns a popup with a timed block.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Purchasing;

/// <summary>
/// MonoBehaviour reached through the static instance. Several of its own methods also go through
/// instance rather than this, so they act on the first registered copy.
/// </summary>
public class EpisodeScreenManager : MonoBehaviour
{

    /// <summary>
    /// Set once the first-episode intro has been handled or judged unnecessary in StateManager. It
    /// lives only as long as this component; the lasting record is the introDone_Episode
    /// preference.
    /// </summary>
    private bool IntroDone = false;

    /// <summary>
    /// Per-visit flags plus the current episode number (_callBoostScreen, _unlockLevel,
    /// _unlockEpisode, _swapEpisode, _ShowTreasureAnim). They steer which animations and popups
    /// StateManager and the popup chains run. Awake replaces the object, and LoadEpisodeDataIfNull
    /// replaces it again whenever level data must be loaded.
    /// </summary>
    public EpisodeLevelData EpisodeData;

    /// <summary>
    /// Assigned by the first Awake only; a later copy leaves the existing instance in place.
    /// </summary>
    public static EpisodeScreenManager instance;

    /// <summary>
    /// Level node container (EpisodeContainer/LevelContainer) inside the current content prefab.
    /// SetRefrencesForEpsiodeContainer assigns it, and code searches it by name for Level-N nodes.
    /// </summary>
    [HideInInspector]
    public Transform _container_episodeLevel;
    /// <summary>
    /// Root of the instantiated content prefab. It is null until the first SetEpisodeEnvironment,
    /// then replaced or destroyed whenever SwapEpisodes changes containers. Its name, with the
    /// (Clone) suffix removed, tells which episode or tournament layout it holds.
    /// </summary>
    public Transform _container_episodeContent;
    /// <summary>
    /// MovingObject child of the level container that travels between level nodes. It is found in
    /// SetRefrencesForEpsiodeContainer, so it is unset or stale until that has run for the current
    /// container.
    /// </summary>
    [HideInInspector]
    public EpisodeScreenFrameMove _movingObject;
    /// <summary>
    /// Scene object hidden on disable, for tournament levels, during story animations, and when the
    /// shown episode differs from the last unlocked level's episode.
    /// </summary>
    public Transform MovingObject_Episode;

    /// <summary>
    /// Public flag on the screen's state; code elsewhere sets it to mark arrival from a finished
    /// level.
    /// </summary>
    public bool isFromLevelComplete = false;
    public bool isSpotAdVisible = false;
    /// <summary>
    /// When true, the next StateManager run skips EpisodeScreen.EnableButtons once and clears the
    /// flag.
    /// </summary>
    public bool isStateManagerCalledFromDataBase = false;

    /// <summary>
    /// Scroll view of the current content: the root's ScrollRect for regular episodes, the first
    /// child's ScrollRect for tournament content.
    /// </summary>
    private ScrollRect currentScrollrect;
    /// <summary>
    /// Transform tweened by MoveEpisodeContainer; OnDisable kills any tween on it.
    /// </summary>
    private Transform CurrentScrollContent;

    /// <summary>
    /// Filled once with six entries in OnEnable.
    /// </summary>
    List<int> FirstPhase = new List<int>();

    /// <summary>
    /// True while a level tournament is running, copied from TournamentManager in StateManager. It
    /// switches data loading, container lookups and popup gating to the event path.
    /// </summary>
    public bool isEventLevel = false;
    public GameObject btn_5LevelTournament;
    public GameObject btn_10LevelTournament;
    public GameObject CrownTournamentButtom;

    /// <summary>
    /// True while SetLevelGiftboxesWithDelay places boxes. The three tournament status handlers do
    /// nothing while it is set.
    /// </summary>
    private bool isGiftAnimationRunning;

    /// <summary>
    /// Number of tournament levels to rewind. Any positive value sends an event-level StateManager
    /// run into ResetLevelProgressForEvent, and AfterResetLevelProgress sets it back to 0.
    /// </summary>
    public int ResetEventProgress = 0;

    /// <summary>
    /// Must be true for either crown popup branch in OnCallBoostEnable or OtherPopupCode to fire.
    /// Those branches clear it after spawning, Awake sets it false, and the crown start handler
    /// skips its popup while it is true.
    /// </summary>
    public bool IsCrownTournamentPopup = false;

    /// <summary>
    /// Required by the leaderboard-on-launch branches of both popup chains, together with the
    /// tournament controller's own leaderboard flag.
    /// </summary>
    public bool IsLeaderBoardDisplayOnLaunch = false;
    /// <summary>
    /// Lets CheckForTournamentPopup show the crown status once per component lifetime, even if the
    /// CrownTournamentPopup preference is already set. That method clears it at the end of its
    /// first pass on the episode screen.
    /// </summary>
    bool IsCrownPopupOnLaunch = true;

    public AudioClip EventCheckMarkLevelAudio;
    public AudioClip ResetProgressSound;
    public AudioClip LifeParticleSound;
    public AudioClip LifeParticleSound_1;
    public AudioClip GiftBoxOpen;

    [SerializeField] AudioClip CointAndSplash;

    [SerializeField] Sprite Level5Sprite;
    [SerializeField] Sprite Level10Sprite;

    [SerializeField] Sprite Level5RepeatSprite;
    [SerializeField] Sprite Level10RepeatSprite;

    /// <summary>
    /// Regular episode container kept hidden while a tournament container is shown. SwapEpisodes
    /// can then reactivate it instead of instantiating a new one.
    /// </summary>
    GameObject RegularEpisode;
    [SerializeField] AudioClip FreeCoinBoxSound;

    public GameObject btnStarTournament;
    public GameObject TournamentStarPrefab;

    /// <summary>
    /// Level-gift box objects created by SetLevelGiftboxesWithDelay. SetLevelGiftboxes destroys
    /// each listed object before placing a new set.
    /// </summary>
    List<GameObject> levelGiftBoxes = new List<GameObject>();

    /// <summary>
    /// Level numbers at which the RateUs popup may appear, checked with Contains against
    /// CurrentLevel. They are replaced from remote config key rate_popup_freq_lc when that service
    /// is ready.
    /// </summary>
    private List<int> RateUsPopupFrequency = new List<int> { 23, 56, 92, 145, 205, 248, 290, 332, 379, 430, 471, 541, 625, 692 };
    /// <summary>
    /// Level numbers at which the ConnectToFacebook popup may appear. They are replaced from remote
    /// config key fb_popup_freq_lc.
    /// </summary>
    private List<int> FacebookPopupFrequency = new List<int> { 22, 51, 76, 106, 133, 164, 217, 259, 326, 363, 406, 447 };
    private bool DisplayEpisodePopup = true;
    public bool doShowRateusOnLastLevel = false;

    /// <summary>
    /// Parsed from remote config on every popup-chain call. The subscription branches read indexes
    /// 0 and 1, so the remote value needs at least two comma-separated entries.
    /// </summary>
    List<int> sub_offer_red_minlevel = new List<int>();

    /// <summary>
    /// Set by OtherPopupCode when it opens DailyRewards while _unlockLevel is true.
    /// </summary>
    public bool CallBoostAfterDailyReward = false;

    /// <summary>
    /// Object hidden by SwapEpisodes whenever the displayed regular episode actually changes.
    /// </summary>
    public Transform GoToLastUnlock;

    private void Awake()
    {
        // Keeps the first registered instance. A second component does not replace it, but it
        // still runs the rest of Awake on its own fields.
        if (instance == null)
        {
            instance = this;
        }

        // Fresh flags each time the component wakes. The crown and leaderboard launch flags are
        // reset so their first-show logic can run again.
        EpisodeData = new EpisodeLevelData();
        IsCrownTournamentPopup = false;
        IsCrownPopupOnLaunch = true;
        IsLeaderBoardDisplayOnLaunch = false;
    }

    private void OnEnable()
    {
        // Logs the screen view on every enable, not only on first launch.
        FirebaseController.analytics.LogScreenName(ScreenName.episode_screen.ToString());
        // Reset on each enable, so a value left true by an earlier visit cannot keep the
        // tournament status handlers idle.
        isGiftAnimationRunning = false;

        // Every handler added here, including the remote-config one below, has a matching removal
        // in OnDisable. A new subscription needs its removal there too, or a disabled screen would
        // keep reacting to events.
        TournamentController.OnTournamentScreenStatus += TournamentController_OnTournamentScreenStatus;
        LevelGiftEventController.OnLevelGiftEventStarted += LevelGiftEventController_OnLevelGiftEventStarted;
        LevelGiftEventController.OnLevelGiftEventCompleted += HandleOnLevelGiftEventCompleted;
        LevelTournamentManager.OnTournamentStartEvent += LevelTournamentManager_OnTournamentStartEvent;
        CrownTournamentManager.OnCrownTournamentStartEvent += CrownTournament_OnCrownTournamentStartEvent;
        OnfireTournamentController.OnFireTournamentScreenStatus += OnFireTournamentController_OnFireTournamentScreenStatus;
        ValentineTournamentController.ValentineTournamentScreenStatus += ValentineTournamentController_ValentineTournamentScreenStatus;

        // If remote config is already ready, both popup level lists are loaded now; otherwise
        // OnFirebaseRemoteConfigServiceReadyEvent loads them later. Each comma-separated piece is
        // converted with TryParseInt(0).
        if (FirebaseController.remoteConfig.isServiceReady)
        {
            string RateUsPopupFrequencyFB = "23,56,92,145,205,248,290,332,379,430,471,541,625,692";
            string FacebookPopupFrequencyFB = "22,51,76,106,133,164,217,259,326,363,406,447";
            RateUsPopupFrequency = FirebaseController.remoteConfig.GetStringValue("rate_popup_freq_lc", RateUsPopupFrequencyFB).Split(',').Select(o => o.TryParseInt(0)).ToList();
            FacebookPopupFrequency = FirebaseController.remoteConfig.GetStringValue("fb_popup_freq_lc", FacebookPopupFrequencyFB).Split(',').Select(o => o.TryParseInt(0)).ToList();

        }
        
        // Started by name. callStatemanager and AfterUnlockAnimation start the same coroutine
        // again later, so it may run more than once per visit.
        StartCoroutine("StateManager");
        // Guarded by Count, so re-enabling the screen does not append another six entries.
        if (FirstPhase.Count == 0)
        {
            FirstPhase.Add(0);
            FirstPhase.Add(1);
            FirstPhase.Add(1);
            FirstPhase.Add(0);
            FirstPhase.Add(0);
            FirstPhase.Add(1);
        }

        // Level tournament buttons are shown when a tournament is active with time left, or when
        // repeat-tournament details are saved. Unlike the matching block in StateManager, this one
        // does not hide the button of the other type.
        if ((TournamentManager.Instance.CurrentActiveTournaments.Count > 0 && LevelTournamentTimer.Instance.RemainingTime > 0) || PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails"))
        {
            if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5) || PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_5"))
            {
                LevelTournamentIconChange();
                btn_5LevelTournament.gameObject.SetActive(true);
            }
            else if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10) || PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_10"))
            {
                LevelTournamentIconChange();
                btn_10LevelTournament.gameObject.SetActive(true);
            }
        }
        else
        {
            // With no running or repeat level tournament, each button is hidden unless its
            // tournament type is still in the active list.
            if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5)) {
                btn_5LevelTournament.gameObject.SetActive(false);
            }
            if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10)) {
                btn_10LevelTournament.gameObject.SetActive(false);
            }
        }
        if (CrownTournamentManager.Instance != null)
        {
            // Syncs the crown button to the current running state straight away instead of waiting
            // for the next start event. It may also open the crown status popup if that handler's
            // gates pass.
            CrownTournament_OnCrownTournamentStartEvent(CrownTournamentManager.IsCrownTournamentRunning);
        }
        FirebaseController.OnFirebaseRemoteConfigServiceReady += OnFirebaseRemoteConfigServiceReadyEvent;
        // Grants the update coin reward once per version change: only when a version was stored
        // earlier and differs from AppVersion. The new version is stored afterwards. With nothing
        // stored, no coins are given and nothing is written here.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString("Game_Version_Name")) && !PlayerPrefs.GetString("Game_Version_Name").Equals(UserProfile.instance.AppVersion))
        {
            UserProfile.AddCoins(FirebaseController.remoteConfig.gameupdate_coin, true, "free");
            PlayerPrefs.SetString("Game_Version_Name", UserProfile.instance.AppVersion);
        }

        GameController.instance.SubscriptionTimerCheckOnLaunch();
    }

    /// <summary>
    /// Reloads both popup level lists when remote config becomes ready after OnEnable. The
    /// fallbacks used for a missing key differ from the ones in OnEnable: the rate list has an
    /// extra leading value and the Facebook list is shorter.
    /// </summary>
    void OnFirebaseRemoteConfigServiceReadyEvent()
    {
        string RateUsPopupFrequencyFB = "9,23,56,92,145,205,248,290,332,379,430,471,541,625,692";
        string FacebookPopupFrequencyFB = "22,51,76,106,133,164,217,259";
        RateUsPopupFrequency = FirebaseController.remoteConfig.GetStringValue("rate_popup_freq_lc", RateUsPopupFrequencyFB).Split(',').Select(o => o.TryParseInt(0)).ToList();
        FacebookPopupFrequency = FirebaseController.remoteConfig.GetStringValue("fb_popup_freq_lc", FacebookPopupFrequencyFB).Split(',').Select(o => o.TryParseInt(0)).ToList();

    }

    /// <summary>
    /// Opens the gift-event close popup only when the episode screen is on top of the screen stack,
    /// no tournament level is running and no boost screen is pending. Input is blocked for 1 s
    /// around the spawn.
    /// </summary>
    private void HandleOnLevelGiftEventCompleted()
    {
        if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name == "EpisodeScreen" &&
            !isEventLevel && !EpisodeData._callBoostScreen)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            GameController.instance.SpawnUIScreen("LevelGiftEventClose");
        }
    }

    /// <summary>
    /// Start counterpart of HandleOnLevelGiftEventCompleted with the same gating. Here input is
    /// re-enabled before the start popup is spawned.
    /// </summary>
    private void LevelGiftEventController_OnLevelGiftEventStarted()
    {
        if (GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name == "EpisodeScreen" &&
            !isEventLevel && !EpisodeData._callBoostScreen)
        {
            LannoLin.Controllers.InputController.Instance.EnableInput();
            GameController.instance.SpawnUIScreen("LevelGiftEventStart");
        }
    }

    /// <summary>
    /// Called when the free coins popup closes. It continues with the boost path if a boost screen
    /// is pending, otherwise with the general popup chain. Resetdata runs only after either chain,
    /// so the flags the chain reads are still set while it decides.
    /// </summary>
    public void OnFreeCoinsPopupClose()
    {
        if (EpisodeData._callBoostScreen)
        {
            OnCallBoostEnable();
        }
        else
        {
            OtherPopupCode();
        }
        Resetdata();
    }

    /// <summary>
    /// Pulses the star tournament button: scale to 1.25 over 0.25 s with an elastic ease, then back
    /// to 1 with a bounce. It goes through the static instance rather than this object.
    /// </summary>
    public void StarButtonAnimation()
    {
        instance.btnStarTournament.transform.DOScale(Vector3.one * 1.25f, 0.25f).SetEase(Ease.InElastic).OnComplete(() =>
        {
            instance.btnStarTournament.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBounce);
        });
    }
    /// <summary>
    /// Clamps the scroll position: y into 0..1 and x to 0. Example: (0.3, 1.2) becomes (0, 1),
    /// while (0, 0.5) is left untouched.
    /// </summary>
    private void CheckNormalizedPosition()
    {
        Vector2 v = currentScrollrect.normalizedPosition;
        if (v.y < 0f || v.y > 1f || v.x != 0f)
        {
            currentScrollrect.normalizedPosition = new Vector2(0f, v.y < 0f ? 0f : v.y >= 1f ? 1f : v.y);
        }
    }

    /// <summary>
    /// Opens the daily reward popup only with internet and while input is currently allowed. Input
    /// is blocked for 0.5 s first, so an immediate second trigger finds input off.
    /// </summary>
    private void DailyBonusAvailable(int obj)
    {
        if (UserProfile.instance.isInternetAvailable() && LannoLin.Controllers.InputController.canInput)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(0.5f);
            callDailyrewardspopup();
        }
    }

    /// <summary>
    /// Stops any scroll tween, clears the pending boost flag, hides the content container and
    /// moving object, and removes every handler added in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        if (CurrentScrollContent != null && DOTween.IsTweening(CurrentScrollContent))
        {
            DOTween.Kill(CurrentScrollContent);
        }
        EpisodeData._callBoostScreen = false;

        if (_container_episodeContent != null)
        {
            _container_episodeContent.gameObject.SetActive(false);
        }

        MovingObject_Episode.gameObject.SetActive(false);

        TournamentController.OnTournamentScreenStatus -= TournamentController_OnTournamentScreenStatus;
        CrownTournamentManager.OnCrownTournamentStartEvent -= CrownTournament_OnCrownTournamentStartEvent;
        LevelTournamentManager.OnTournamentStartEvent -= LevelTournamentManager_OnTournamentStartEvent;
        LevelGiftEventController.OnLevelGiftEventStarted -= LevelGiftEventController_OnLevelGiftEventStarted;
        ValentineTournamentController.ValentineTournamentScreenStatus -= ValentineTournamentController_ValentineTournamentScreenStatus;
        LevelGiftEventController.OnLevelGiftEventCompleted -= HandleOnLevelGiftEventCompleted;
        OnfireTournamentController.OnFireTournamentScreenStatus -= OnFireTournamentController_OnFireTournamentScreenStatus;
        FirebaseController.OnFirebaseRemoteConfigServiceReady -= OnFirebaseRemoteConfigServiceReadyEvent;
    }

    /// <summary>
    /// Acts only when no story animation, tournament level, pending boost, gift animation or
    /// special theme is active. It hides the spot ad container, then opens the start, close or
    /// leaderboard screen that matches the status.
    /// </summary>
    private void TournamentController_OnTournamentScreenStatus(TournamentController.TournamentScreen screen)
    {
        if (!EpisodeScrollManager.isStoryAnim && !isEventLevel && !EpisodeData._callBoostScreen && !isGiftAnimationRunning && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            // Hidden before any branch is tested, so a status with no matching branch still hides
            // the spot ad container.
            EpisodeScreen.instance.SpotAdContainer.SetActive(false);

            if (screen == TournamentController.TournamentScreen.Start)
            {
                ShowTournamentStartScreen();
            }
            else if (screen == TournamentController.TournamentScreen.Close)
            {
                ShowTournamentCloseScreen();
            }
            else if (screen == TournamentController.TournamentScreen.Win)
            {
                EpisodeScreen.instance.OnTournamentLeaderboardOnLaunch(false);
            }
        }
    }

    /// <summary>
    /// Same gating and dispatch as the tournament handler, for the on-fire tournament.
    /// </summary>
    private void OnFireTournamentController_OnFireTournamentScreenStatus(OnfireTournamentController.OnFireTournamentScreen screen)
    {
        if (!EpisodeScrollManager.isStoryAnim && !isEventLevel && !EpisodeData._callBoostScreen && !isGiftAnimationRunning && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            EpisodeScreen.instance.SpotAdContainer.SetActive(false);

            if (screen == OnfireTournamentController.OnFireTournamentScreen.Start)
            {
                ShowOnFireTournamentStartScreen();
            }
            else if (screen == OnfireTournamentController.OnFireTournamentScreen.Close)
            {
                ShowOnFireTournamentCloseScreen();
            }
            else if (screen == OnfireTournamentController.OnFireTournamentScreen.Win)
            {
                EpisodeScreen.instance.OnFireTournamentLeaderBoardOnLaunch(false);
            }
        }
    }

    /// <summary>
    /// Same gating and dispatch for the valentine tournament. It also writes an error-level log
    /// line each time the gate passes.
    /// </summary>
    private void ValentineTournamentController_ValentineTournamentScreenStatus(ValentineTournamentController.ValentineTournamentScreen screen)
    {
        if (!EpisodeScrollManager.isStoryAnim && !isEventLevel && !EpisodeData._callBoostScreen && !isGiftAnimationRunning && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            Debug.LogError("ValentineTournamentController_ValentineTournamentScreenStatus////");
            EpisodeScreen.instance.SpotAdContainer.SetActive(false);

            if (screen == ValentineTournamentController.ValentineTournamentScreen.Start)
            {
                ShowValentineTournamentStartScreen();
            }
            else if (screen == ValentineTournamentController.ValentineTournamentScreen.Close)
            {
                ShowValentineTournamentCloseScreen();
            }
            else if (screen == ValentineTournamentController.ValentineTournamentScreen.Win)
            {
                EpisodeScreen.instance.ValentineTournamentLeaderBoardOnLaunch(false);
            }
        }
    }

    /// <summary>
    /// Winner popup, shown only with no episode unlock in progress, no special theme and the
    /// episode screen on top. isRewardpopupViewed is reset before spawning. PeekScreen must return
    /// a screen here, since its name is read without a null check.
    /// </summary>
    public void ShowTournamentCompleteScreen()
    {
        if (!EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            TournamentController.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("Tournament_Winner");
        }
    }

    /// <summary>
    /// On-fire counterpart of ShowTournamentCompleteScreen, with the same gates.
    /// </summary>
    public void ShowOnFireTournamentCompleteScreen()
    {
        if (!EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            OnfireTournamentController.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("OnFireTournament_Winner");
        }
    }

    /// <summary>
    /// Valentine counterpart of ShowTournamentCompleteScreen, with the same gates.
    /// </summary>
    public void ShowValentineTournamentCompleteScreen()
    {
        if (!EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            ValentineTournamentController.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("ValentineTournament_Winner");
        }
    }

    /// <summary>
    /// Start popup. Besides the winner-popup gates, it needs no story animation and a tournament
    /// timer above zero.
    /// </summary>
    public void ShowTournamentStartScreen()
    {
        if(!EpisodeScrollManager.isStoryAnim && !EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && TournamentTimerController.Instance.TournamentRemainingTime > 0
           && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            GameController.instance.SpawnUIScreen("TournamentStartScreen");
        }
    }

    /// <summary>
    /// On-fire start popup with the same gates, using the on-fire timer.
    /// </summary>
    public void ShowOnFireTournamentStartScreen()
    {
        if (!EpisodeScrollManager.isStoryAnim && !EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && OnfireTournamentTimerController.Instance.TournamentRemainingTime > 0
           && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            GameController.instance.SpawnUIScreen("OnFireTournamentStartScreen");
        }
    }

    /// <summary>
    /// Valentine start popup with the same gates, using the valentine timer.
    /// </summary>
    public void ShowValentineTournamentStartScreen()
    {
        if (!EpisodeScrollManager.isStoryAnim && !EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && ValentineTournamentTimerController.Instance.TournamentRemainingTime > 0
           && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            GameController.instance.SpawnUIScreen("ValentineTournamentStartScreen");
        }
    }

    /// <summary>
    /// Closed popup. It has the same gating as the winner popup and also resets
    /// isRewardpopupViewed, so a leaderboard branch that needs it true will not fire until it is
    /// set again.
    /// </summary>
    public void ShowTournamentCloseScreen()
    {
        if (!EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            TournamentController.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("TournamentClosedScreen");
        }
    }

    /// <summary>
    /// On-fire counterpart of ShowTournamentCloseScreen.
    /// </summary>
    public void ShowOnFireTournamentCloseScreen()
    {
        if (!EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            OnfireTournamentController.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("OnFireTournamentCloseScreen");
        }
    }

    /// <summary>
    /// Valentine counterpart of ShowTournamentCloseScreen.
    /// </summary>
    public void ShowValentineTournamentCloseScreen()
    {
        if (!EpisodeData._unlockEpisode && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            ValentineTournamentController.Instance.isRewardpopupViewed = false;
            GameController.instance.SpawnUIScreen("ValentineTournamentCloseScreen");
        }
    }

    /// <summary>
    /// Looks up the child right-side-panel-main and, if it exists, calls SyncCompleted on its
    /// RightSide_Panel.
    /// </summary>
    public void RemoveRightPanel()
    {
        if (transform.Find("right-side-panel-main")) {
            transform.Find("right-side-panel-main").GetComponent
                <RightSide_Panel>().SyncCompleted();
        }
    }

    /// <summary>
    /// Picks the level tournament button art. Saved repeat details give the repeat sprite with the
    /// effect hidden; otherwise the normal sprite is used with the effect shown. The replay badge
    /// appears only when RepeatTournamentCount is above 0, no repeat details are saved and
    /// Tournament_LevelCompleted is 0.
    /// </summary>
    public void LevelTournamentIconChange()
    {
        // Level_5 is chosen from the active list or the saved repeat type; every other case falls
        // to the Level_10 branch.
        if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5) || PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_5"))
        {
            if (PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails"))
            {
                btn_5LevelTournament.transform.Find("btn-offer").GetComponent<Image>().sprite = Level5RepeatSprite;
                btn_5LevelTournament.transform.Find("tournament_icon_effect").gameObject.SetActive(false);
            }
            else
            {
                btn_5LevelTournament.transform.Find("btn-offer").GetComponent<Image>().sprite = Level5Sprite;
                btn_5LevelTournament.transform.Find("tournament_icon_effect").gameObject.SetActive(true);
            }

            if (PlayerPrefs.GetInt("RepeatTournamentCount") > 0 && !PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails") && PlayerPrefs.GetInt("Tournament_LevelCompleted")==0)
            {
                btn_5LevelTournament.transform.Find("replay_icon").gameObject.SetActive(true);
            }
            else
            {
                btn_5LevelTournament.transform.Find("replay_icon").gameObject.SetActive(false);
            }
        }
        else
        {
            // In the Level_10 branch the sprite changes only when repeat details exist or the
            // saved repeat type is Level_10. The replay badge is updated either way.
            if (PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails") || PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_10"))
            {
                if (PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails"))
                {
                    btn_10LevelTournament.transform.Find("btn-offer").GetComponent<Image>().sprite = Level10RepeatSprite;
                    btn_10LevelTournament.transform.Find("tournament_icon_effect").gameObject.SetActive(false);
                }
                else
                {
                    btn_10LevelTournament.transform.Find("btn-offer").GetComponent<Image>().sprite = Level10Sprite;
                    btn_10LevelTournament.transform.Find("tournament_icon_effect").gameObject.SetActive(true);
                }
            }

            if (PlayerPrefs.GetInt("RepeatTournamentCount") > 0 && !PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails") && PlayerPrefs.GetInt("Tournament_LevelCompleted") == 0)
            {
                btn_10LevelTournament.transform.Find("replay_icon").gameObject.SetActive(true);
            }
            else
            {
                btn_10LevelTournament.transform.Find("replay_icon").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Main setup coroutine, whose order matters: input off, tournament buttons, data load,
    /// container setup, intro decision, then gift boxes, frame animation and one of several popup
    /// routes. Input stays disabled until a later branch enables it or spawns a popup with a timed
    /// block.
    /// </summary>
    IEnumerator StateManager()
    {
        LannoLin.Controllers.InputController.Instance.DisableInput();
        // Restores normal background music pitch on entry to the screen.
        LannoLin.Controllers.GameUIController.instance.UIBGMusic.GetComponent<AudioSource>().pitch = 1f;


        // Spot ads are offered only outside special themes, with a downloaded banner, and when
        // EpisodeScreen exists and reports they may be shown. Otherwise the spot ad container is
        // hidden.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && SpotAdsManager.Instance.IsBannerDownloaded && EpisodeScreen.instance != null)
        {
            bool status = EpisodeScreen.instance.isDisplaySpotAds();
            if (status)
            {
                UserProfile.instance.InitiateSpotAd(false);
            }
        }
        else
        {
            if (EpisodeScreen.instance != null)
            {
                EpisodeScreen.instance.SpotAdContainer.SetActive(false);
            }
        }

        // Same tournament button logic as OnEnable, except that here the button of the other type
        // is hidden explicitly, so at most one is visible.
        if ((TournamentManager.Instance.CurrentActiveTournaments.Count > 0 && LevelTournamentTimer.Instance.RemainingTime > 0) || PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails"))
        {
            if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5) || PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_5"))
            {
                LevelTournamentIconChange();
                btn_5LevelTournament.gameObject.SetActive(true);
                btn_10LevelTournament.gameObject.SetActive(false);
            }
            else if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10) || PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_10"))
            {
                LevelTournamentIconChange();
                btn_10LevelTournament.gameObject.SetActive(true);
                btn_5LevelTournament.gameObject.SetActive(false);
            }
        }
        else
        {
            // With no running or repeat tournament, a button is also hidden when its type is
            // active but the timer has run out.
            if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5) || LevelTournamentTimer.Instance.RemainingTime <= 0) {
                btn_5LevelTournament.gameObject.SetActive(false);
            }
            if (!TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10) || LevelTournamentTimer.Instance.RemainingTime <= 0) {
                btn_10LevelTournament.gameObject.SetActive(false);
            }
        }


        // Read before LoadEpisodeDataIfNull and SetEpisodeEnvironment, because both branch on
        // isEventLevel.
        isEventLevel = TournamentManager.Instance.IsTournamentLevelRunning;
        // Called before data is loaded and before the content container is built or swapped.
        UserProfile.instance.ReleaseAllMemeory();
        // Waits until level data exists; regular play may load it from storage here.
        yield return StartCoroutine("LoadEpisodeDataIfNull");
        if (!isStateManagerCalledFromDataBase)
        {
            EpisodeScreen.instance.EnableButtons();
        }
        else
        {
            isStateManagerCalledFromDataBase = false;
        }

        // Buttons are disabled for tournament levels and restored otherwise. This runs after the
        // database-triggered skip above.
        if (isEventLevel)
        {
            EpisodeScreen.instance.DisableButtonForTournament();
        }
        else
        {
            EpisodeScreen.instance.enableButtonsAfterTournament();
        }
        // For a special theme, the tournament counts as completed when both the last unlocked
        // theme level and the count of this theme's finished, positively scored levels reach the
        // tournament total. Example: totalLevels 5, Theme_LastUnlokedLevel 5 and five scored
        // levels give true; four scored levels give false.
        bool TournamentCompleted = false;

        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
        {
            int CurrentLevelProgress = UserProfile.ThemelevelDetails.FindAll(o => o.status == 1 && o.LevelScore > 0 && o.Theme == UserProfile.instance.GetCurrentRunningSpecialTheme()).Count;
            int TournamentLevels = LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels;
            if (UserProfile.Theme_LastUnlokedLevel >= TournamentLevels && CurrentLevelProgress >= TournamentLevels)
            {
                TournamentCompleted = true;
            }
        }

        // Loads or swaps the content prefab before any Level-N lookup below.
        yield return StartCoroutine(SetEpisodeEnvironment(EpisodeData._currentEpisodeNumber));

        // The intro runs only on a visit where the last unlocked level is in episode 1 and
        // introDone_Episode is still 0. A later episode, the stored flag, or a last unlocked level
        // above 12 marks the intro done without playing it. Tournament levels never play it.
        bool doIntroAnim = false;
        if (!IntroDone && UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, "") == 1 && PlayerPrefs.GetInt("introDone_Episode", 0) == 0)
        {
            doIntroAnim = true;
        }
        else if (EpisodeData._currentEpisodeNumber > 1 || PlayerPrefs.GetInt("introDone_Episode", 0) == 1 || UserProfile.LastUnlokedLevel > 12)
        {
            IntroDone = true;
            doIntroAnim = false;
        }

        if (isEventLevel)
        {
            IntroDone = true;
            doIntroAnim = false;
        }

        // Regular play always enters; tournament play enters only with time left or the tournament
        // completed. Inside, a positive ResetEventProgress on a tournament level takes the rewind
        // branch instead of the normal flow.
        if (!isEventLevel || (isEventLevel && (LevelTournamentTimer.Instance.RemainingTime > 0 || TournamentCompleted)))
        {
            if (!isEventLevel || (isEventLevel && ResetEventProgress <= 0))
            {
                // Normal flow runs only when no episode unlock is in progress; otherwise input is
                // just re-enabled below.
                if (!EpisodeData._unlockEpisode)
                {
                    if (doIntroAnim)
                    {
                        // The intro flag is stored before the level animation, so an interrupted
                        // visit does not replay the intro.
                        PlayerPrefs.SetInt("introDone_Episode", 1);
                        IntroDone = true;
                    }
                    // Finds the node of the last unlocked level and its position in
                    // GiftPowerFrequency. IndexOf returns -1 when that level is not a gift level,
                    // so the preference keys below then read FreeCoins-1Given or FreePower-1Given.
                    Transform levelobj = EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel);
                    int index = EpisodeScrollManager.Instance.GiftPowerFrequency.IndexOf(UserProfile.LastUnlokedLevel);
                    // Places a free gift box on each gift level still ahead, except on the
                    // first-unlock pass. A box is added when the player is below level 4 with
                    // fewer than two coin gifts given, or below that gift level with the coin
                    // counter for index under 2. checkForGiftBox skips nodes that already have a
                    // box.
                    for (int i = 0; i < EpisodeScrollManager.Instance.GiftPowerFrequency.ToArray().Count(); i++)
                    {
                        if (levelobj != null)
                        {
                            if (!GameController.IsfirstLevelUnlock)
                            {
                                if ((UserProfile.LastUnlokedLevel < 4 && PlayerPrefs.GetInt("FreeCoinsGiven", 0) < 2) || (UserProfile.LastUnlokedLevel < EpisodeScrollManager.Instance.GiftPowerFrequency[i] && PlayerPrefs.GetInt("FreeCoins" + index + "Given", 0) < 2))
                                {
                                    yield return StartCoroutine("checkForGiftBox", EpisodeScrollManager.Instance.GiftPowerFrequency[i]);
                                }
                            }
                        }
                    }

                    // Removes the box from the current level node when past level 4 or while fewer
                    // than two coin gifts have been given. It also removes the raycaster and
                    // canvas that checkForGiftBox added to the node's label.
                    if (UserProfile.LastUnlokedLevel > 4 || PlayerPrefs.GetInt("FreeCoinsGiven", 0) < 2)
                    {
                        Transform levelobj1;
                        levelobj1 = EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel);
                        if (levelobj1 != null && levelobj1.Find("FreeGiftBox") != null)
                        {
                            Destroy(levelobj1.Find("FreeGiftBox").gameObject);
                            if (levelobj1.Find("Level-Content/txt-level").gameObject.GetComponent<GraphicRaycaster>() != null)
                            {
                                Destroy(levelobj1.Find("Level-Content/txt-level").gameObject.GetComponent<GraphicRaycaster>());
                                Destroy(levelobj1.Find("Level-Content/txt-level").gameObject.GetComponent<Canvas>());
                            }
                        }
                    }

                    // Same cleanup on the current level node, gated by the FreePower counter for
                    // index being under 2 or by the GiftPowerFrequency test.
                    if ((EpisodeScrollManager.Instance.GiftPowerFrequency.Contains(UserProfile.LastUnlokedLevel) && UserProfile.LastUnlokedLevel > EpisodeScrollManager.Instance.GiftPowerFrequency[index]) || PlayerPrefs.GetInt("FreePower" + index + "Given", 0) < 2)
                    {
                        Transform levelobj2;
                        levelobj2 = EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-" + UserProfile.LastUnlokedLevel);
                        if (levelobj2 != null && levelobj2.Find("FreeGiftBox") != null)
                        {
                            Destroy(levelobj2.Find("FreeGiftBox").gameObject);
                            if (levelobj2.Find("Level-Content/txt-level").gameObject.GetComponent<GraphicRaycaster>() != null)
                            {
                                Destroy(levelobj2.Find("Level-Content/txt-level").gameObject.GetComponent<GraphicRaycaster>());
                                Destroy(levelobj2.Find("Level-Content/txt-level").gameObject.GetComponent<Canvas>());
                            }
                        }
                    }

                    // Clears boxes from every gift level the player has already passed. Their
                    // label canvas components are left in place.
                    for (int i = 0; i < EpisodeScrollManager.Instance.GiftPowerFrequency.ToArray().Count(); i++)
                    {
                        if (UserProfile.LastUnlokedLevel > EpisodeScrollManager.Instance.GiftPowerFrequency[i])
                        {
                            Transform levelobj3;
                            levelobj3 = EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-" + EpisodeScrollManager.Instance.GiftPowerFrequency[i]);
                            if (levelobj3 != null && levelobj3.Find("FreeGiftBox") != null)
                            {
                                Destroy(levelobj3.Find("FreeGiftBox").gameObject);
                            }
                        }
                    }
                    // Waited on, so the popups below open only after the frame and the level node
                    // have reached their final state.
                    yield return StartCoroutine("LevelUnlockAnimation");

                    // When the tournament is completed, the completion sequence replaces the gift
                    // and popup logic.
                    if (!TournamentCompleted)
                    {
                        // At level 4 with fewer than two coin gifts, the free gift reward popup
                        // opens, the box on Level-4 is removed, and input is blocked for 3 s.
                        if (UserProfile.LastUnlokedLevel == 4 && PlayerPrefs.GetInt("FreeCoinsGiven", 0) < 2)
                        {
                            Transform levelobj2 = EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-4");

                            GameController.instance.SpawnUIScreen("FreeGiftRewardPopup");
                            if (levelobj2 != null && levelobj2.Find("FreeGiftBox") != null)
                            {
                                Destroy(levelobj2.Find("FreeGiftBox").gameObject);
                            }
                            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(3f);
                        }
                        else if (UserProfile.LastUnlokedLevel != 4 &&
                            (EpisodeScrollManager.Instance.GiftPowerFrequency.Contains(UserProfile.LastUnlokedLevel) && UserProfile.LastUnlokedLevel == EpisodeScrollManager.Instance.GiftPowerFrequency[index]
                            && PlayerPrefs.GetInt("FreePower" + index + "Given", 0) < 2))
                        {
                            // A gift level reached exactly, with its power counter under 2, also
                            // opens the reward popup with a 3 s input block.
                            GameController.instance.SpawnUIScreen("FreeGiftRewardPopup");
                            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(3f);
                        }
                        else
                        {

                            // With no gift to hand out, the flow continues to the boost path or
                            // the general popup chain. Only the general chain is followed here by
                            // Resetdata.
                            if (EpisodeData._callBoostScreen)
                            {
                                OnCallBoostEnable();
                            }
                            else
                            {
                                OtherPopupCode();
                                Resetdata();
                            }
                        }
                    }
                    else
                    {
                        // Started without waiting, so the Facebook and gift box steps below run
                        // while the completion sequence plays.
                        StartCoroutine("CallLevelTournamentCompletePopup");
                    }
                }
                else
                {
                    // During an episode unlock, input is simply re-enabled and no popup chain
                    // runs.
                    LannoLin.Controllers.InputController.Instance.EnableInput();
                }

                // Friends' data on the level nodes is shown only for regular play when Facebook is
                // available.
                if (Constants.isFacebookAvaiable && !isEventLevel)
                {
                    GetComponent<FacebookEpisodeFriendsData>().ShowFriendsData();
                }


                if (!isEventLevel)
                {
                    // Level-gift boxes are placed half a second later without the drop animation.
                    // That coroutine ends by checking tournament popups.
                    SetLevelGiftboxes(0.5f, false);
                }
            }
            else if (isEventLevel)
            {
                // Rewind path: container references are set, the levels are stepped back one by
                // one, and then AfterResetLevelProgress runs the post-rewind popups.
                yield return StartCoroutine("SetRefrencesForEpsiodeContainer", true);
                yield return StartCoroutine("ResetLevelProgressForEvent");
                StartCoroutine("AfterResetLevelProgress", TournamentCompleted);
            }
        }
        else if (isEventLevel && LevelTournamentTimer.Instance.RemainingTime <= 0)
        {
            // Tournament time has run out. The content is shown behind a closed popup, which is
            // spawned only if it is not already on top.
            if (_container_episodeContent != null)
            {
                _container_episodeContent.gameObject.SetActive(true);
            }

            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            if (!GameController.instance.PeekScreen().name.Equals("LevelTournament_Closed"))
            {
                GameController.instance.SpawnUIScreen("LevelTournament_Closed");
            }
        }
    }

    /// <summary>
    /// Adds a free gift box under Level-levelno if that node exists and has none. During a story
    /// animation the box drops from 600 units above the node to y 18 over 0.5 s, with a sound at
    /// the end; otherwise it appears at y 18 at once.
    /// </summary>
    public IEnumerator checkForGiftBox(int levelno)
    {
        Transform levelobj = EpisodeScrollManager.Instance.levelContainer.transform.Find("Level-" + levelno);
        if (levelobj != null && levelobj.Find("FreeGiftBox") == null)
        {
            GameObject FreeGiftBox = ((GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/FreeGiftBox")));
            FreeGiftBox.name = "FreeGiftBox";
            FreeGiftBox.gameObject.SetActive(false);
            FreeGiftBox.transform.SetParent(levelobj);
            FreeGiftBox.transform.localScale = Vector3.one * 1;
            if (EpisodeScrollManager.isStoryAnim)
            {
                FreeGiftBox.transform.GetComponent<RectTransform>().anchoredPosition3D =
                    new Vector3(0, levelobj.GetComponent<RectTransform>().anchoredPosition3D.y + 600, 0);
                FreeGiftBox.SetActive(true);
                FreeGiftBox.transform.GetComponent<RectTransform>().DOAnchorPosY(18f, 0.5f).SetDelay(0).SetEase(Ease.Linear).OnComplete(() =>
                {
                    if (FreeCoinBoxSound != null && LannoLin.Controllers.AudioManager.isSoundEnabled)
                    {
                        LannoLin.Controllers.GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(FreeCoinBoxSound);
                    }
                });
            }
            else
            {
                FreeGiftBox.SetActive(true);
                FreeGiftBox.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 18, 0);
            }
            yield return new WaitForSeconds(0.5f);
            // After 0.5 s the level label gets a GraphicRaycaster, which brings a required Canvas
            // with it. That canvas is given override sorting at order 1, and the box becomes the
            // last sibling so it draws above the node's other children.
            levelobj.Find("Level-Content/txt-level").gameObject.AddComponent<GraphicRaycaster>();
            levelobj.Find("Level-Content/txt-level").gameObject.GetComponent<Canvas>().overrideSorting = true;
            levelobj.Find("Level-Content/txt-level").gameObject.GetComponent<Canvas>().sortingOrder = 1;
            FreeGiftBox.transform.SetAsLastSibling();
            yield return new WaitForSeconds(0);
        }
    }

    /// <summary>
    /// Tournament completed. After 1 s the moving frame plays OnEventComplete for the tournament's
    /// total levels. Then the flash for the 5- or 10-level layout and a coin sound play, and 1 s
    /// later the matching completion popup opens.
    /// </summary>
    IEnumerator CallLevelTournamentCompletePopup()
    {
        yield return new WaitForSeconds(1f);
        yield return _movingObject.StartCoroutine("OnEventComplete", LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels);

        if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            _container_episodeContent.transform.Find("EpisodeContainer/LevelContainer/GameObject/tournament_5_flash").gameObject.SetActive(true);
            if (LannoLin.Controllers.AudioManager.isSoundEnabled)
            {
                LannoLin.Controllers.GameUIController.instance.gameObject.GetComponent<AudioSource>().PlayOneShot(CointAndSplash);
            }
        }
        else
        {
            _container_episodeContent.transform.Find("EpisodeContainer/LevelContainer/GameObject/tournament_10_flash").gameObject.SetActive(true);
            if (LannoLin.Controllers.AudioManager.isSoundEnabled)
            {
                LannoLin.Controllers.GameUIController.instance.gameObject.GetComponent<AudioSource>().PlayOneShot(CointAndSplash);
            }
        }

        // Blocks input for 1.8 s to cover the wait before the completion popup spawns.
        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1.8f);
        yield return new WaitForSeconds(1f);

        if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            GameController.instance.SpawnUIScreen("LevelTournament_5_Complete");
        }
        else
        {
            GameController.instance.SpawnUIScreen("LevelTournament_10_Complete");
        }
    }

    /// <summary>
    /// Rewinds tournament progress from ResetEventProgress down to level 1. Each level above 1 is
    /// greyed out, its stars hidden, the deactivation particle moved onto it, and the frame sent to
    /// the level below, one step per second. Level 1 is then restyled as the current level.
    /// Example: ResetEventProgress 3 resets levels 3 and 2 over about 2 s, then restyles level 1.
    /// </summary>
    IEnumerator ResetLevelProgressForEvent()
    {
        yield return new WaitForSeconds(1.5f);
        // Seconds per rewind step. It is also set on the frame's EpisodeFrameCurve, which is
        // restored to 1.5 after the loop.
        float delay = 1f;
        _movingObject.gameObject.SetActive(true);
        _movingObject.GetComponent<EpisodeFrameCurve>().delay = delay;

        RectTransform deactivePaticle = (RectTransform)_container_episodeLevel.Find("level_disactive");
        // The current-level particle is hidden during the rewind; at level 1
        // SetCurrentLevelParticle places it again.
        EpisodeScrollManager_Event.Instance.CurrentLevelParticle.gameObject.SetActive(false);

        for (int i = ResetEventProgress; i >= 1; i--)
        {
            Transform LevelObject = _container_episodeLevel.Find("Level-" + i);
            if (i != 1)
            {
                if (deactivePaticle != null)
                {
                    deactivePaticle.gameObject.SetActive(false);
                    deactivePaticle.transform.SetParent(LevelObject);
                    deactivePaticle.anchoredPosition = Vector2.zero;
                    deactivePaticle.gameObject.SetActive(true);
                }

                LevelObject.Find("Level-Content/disable").gameObject.SetActive(true);
                LevelObject.Find("Level-Content/enable").gameObject.SetActive(false);

                LevelObject.Find("Level-Content/enable").Find("star/star-1").gameObject.SetActive(false);
                LevelObject.Find("Level-Content/enable").Find("star/star-2").gameObject.SetActive(false);
                LevelObject.Find("Level-Content/enable").Find("star/star-3").gameObject.SetActive(false);

                // Outline colours are written in 0..255 and divided by 255; for example 95 becomes
                // about 0.373.
                LevelObject.Find("Level-Content/txt-level").GetComponent<Outline>().effectColor = new Color(95, 95, 95, 255) / 255f;

                Transform NextLevelObject = _container_episodeLevel.Find("Level-" + (i - 1));
                // Moves the frame to the next lower node, so after the loop it rests on Level-1.
                _movingObject.TransitObject(NextLevelObject.gameObject);
                if (LannoLin.Controllers.AudioManager.isSoundEnabled && _container_episodeContent.GetComponent<AudioSource>() != null)
                {
                    _container_episodeContent.transform.GetComponent<AudioSource>().PlayOneShot(ResetProgressSound);
                }
                yield return new WaitForSeconds(delay);
            }
            else
            {

                LevelObject.Find("Level-Content/enable").Find("star/star-1").gameObject.SetActive(false);
                LevelObject.Find("Level-Content/enable").Find("star/star-2").gameObject.SetActive(false);
                LevelObject.Find("Level-Content/enable").Find("star/star-3").gameObject.SetActive(false);

                // Level 1 gets the hard-level sprite and outline when it is listed in
                // HardThemeLevelList; otherwise it gets the normal current-level look.
                if (SetHardLevelData.instance.HardThemeLevelList.Contains(i))
                {
                    LevelObject.Find("Level-Content/enable").GetComponent<Image>().sprite = EpisodeScrollManager_Event.Instance.GetHardLevelSprite;
                    LevelObject.Find("Level-Content/txt-level").GetComponent<Outline>().effectColor = new Color(52, 0, 108, 255) / 255f;
                }
                else
                {
                    LevelObject.Find("Level-Content/enable").GetComponent<Image>().sprite = EpisodeScrollManager_Event.Instance.GetlastUnlockLevelSprite;
                    LevelObject.Find("Level-Content/txt-level").GetComponent<Outline>().effectColor = new Color(57, 103, 0, 255) / 255f;
                }
                EpisodeScrollManager_Event.Instance.SetCurrentLevelParticle(LevelObject);
            }
        }

        // After the rewind, the current level is 1, the particle goes back under the level
        // container hidden, and a boost screen is requested for AfterResetLevelProgress.
        UserProfile.SetCurrentLevel(1);
        deactivePaticle.transform.SetParent(_container_episodeLevel);
        deactivePaticle.gameObject.SetActive(false);
        _movingObject.GetComponent<EpisodeFrameCurve>().delay = 1.5f;
        EpisodeData._callBoostScreen = true;

        // Counts each rewind in TournamentRetries and sends the new count to the database.
        int retryCount = PlayerPrefs.GetInt("TournamentRetries", 0);
        retryCount++;
        PlayerPrefs.SetInt("TournamentRetries", retryCount);
        DataBaseManager.Instance.UpdateUserTournamentRetries();

        yield return null;
    }

    /// <summary>
    /// Clears ResetEventProgress first, so a later StateManager run does not rewind again. After
    /// one frame it runs the boost path or the general chain (followed by Resetdata), or during an
    /// episode unlock only re-enables input.
    /// </summary>
    IEnumerator AfterResetLevelProgress(bool TournamentCompleted)
    {
        ResetEventProgress = 0;
        yield return 0;

        if (!EpisodeData._unlockEpisode)
        {
            if (EpisodeData._callBoostScreen)
            {
                OnCallBoostEnable();
            }
            else
            {
                OtherPopupCode();
                Resetdata();
            }
        }
        else
        {
            LannoLin.Controllers.InputController.Instance.EnableInput();
        }

        // Unlike the regular path, friends' data is shown here without checking isEventLevel.
        if (Constants.isFacebookAvaiable)
        {
            GetComponent<FacebookEpisodeFriendsData>().ShowFriendsData();
        }
    }

    /// <summary>
    /// Destroys the boxes from the previous call, then places the current set after delay seconds.
    /// </summary>
    public void SetLevelGiftboxes(float delay, bool doAnimateBoxes = false)
    {
        if (levelGiftBoxes.Count > 0)
        {
            foreach (GameObject item in levelGiftBoxes)
            {
                Destroy(item);
            }
        }

        StartCoroutine(SetLevelGiftboxesWithDelay(delay, doAnimateBoxes));
    }

    /// <summary>
    /// Places one level-gift box per reward, only for regular play with rewards present, no start
    /// screen pending, time left on the event timer and a level container present. Input is off and
    /// isGiftAnimationRunning is true while boxes are placed. It always finishes with
    /// CheckForTournamentPopup, even when nothing was placed.
    /// </summary>
    public IEnumerator SetLevelGiftboxesWithDelay(float delay, bool doAnimateBoxes)
    {
        yield return new WaitForSeconds(delay);
        if (!isEventLevel &&
            LevelGiftEventController.Instance.lstLevelGiftDetails.Count > 0 &&
            !LevelGiftEventController.Instance.doShowStartScreen &&
            LevelGiftEventTimerController.Instance.RemainingTime > 0 &&
            _container_episodeLevel != null)
        {
            LannoLin.Controllers.InputController.Instance.DisableInput();
            isGiftAnimationRunning = true;
            if (doAnimateBoxes)
            {
                _container_episodeContent.GetComponent<ScrollRect>().enabled = false;
            }

            foreach (LevelGiftEventRewards data in LevelGiftEventController.Instance.lstLevelGiftDetails)
            {
                // Turns the reward's absolute level into a node number in the current episode.
                // Example: with EpisodeTotalLevels 20 in episode 2, Level 25 becomes 5. The box
                // goes on the following node, Level-6, and nothing is placed if that node does not
                // exist.
                int LevelCont = 1;
                if (data.Level > UserProfile.EpisodeTotalLevels)
                {
                    LevelCont = data.Level - UserProfile.EpisodeTotalLevels * (EpisodeData._currentEpisodeNumber - 1);
                }
                else
                {
                    LevelCont = data.Level;
                }

                if (_container_episodeLevel.transform.Find("Level-" + (LevelCont + 1)) != null)
                {
                    GameObject giftBox = GameController.instance.LoadUIScreen("LevelGiftBox_" + data.GiftType);
                    // The prefab name gets the absolute level appended, for example -25.
                    giftBox.name += "-" + data.Level;
                    giftBox.transform.SetParent(_container_episodeLevel.transform.Find("Level-" + (LevelCont + 1)));
                    giftBox.transform.localScale = new Vector3(1.15f, 1.15f, 1.15f);
                    Vector3 pos = new Vector3(0, -20f, 0);
                    giftBox.GetComponent<RectTransform>().anchoredPosition3D = pos;

                    // Animated mode: each box falls 2500 units into place after 0.1 s, the list
                    // scrolls to its level, and the loop waits 1 s per box. Scrolling is switched
                    // off before the loop and back on after it.
                    if (doAnimateBoxes)
                    {
                        giftBox.transform.DOLocalMoveY(pos.y + 2500, 0.5f).From().SetDelay(0.1f).OnComplete(() =>
                        {
                            giftBox.GetComponent<LevelGiftButton>().OnFallDownComplete();
                        });

                        EpisodeScrollManager.Instance.MoveEpisodeToLevel1(LevelCont + 1);
                        yield return new WaitForSeconds(1f);
                    }
                    else
                    {
                        // Non-animated boxes start their idle animation right away.
                        giftBox.GetComponent<LevelGiftButton>().SetIdleAnimation();
                    }
                    
                    levelGiftBoxes.Add(giftBox);
                    giftBox = null;

                }
            }
            // After the animation, the view recentres on the last unlocked level when the shown
            // episode is the one that level belongs to.
            if (doAnimateBoxes)
            {
                _container_episodeContent.GetComponent<ScrollRect>().enabled = true;
                int LevelNumber = 0;
                if (instance.EpisodeData._currentEpisodeNumber == 1)
                {
                    LevelNumber = UserProfile.LastUnlokedLevel;
                }

                if (instance.EpisodeData._currentEpisodeNumber == UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, ""))
                {
                    BringThisLevelToCenter(instance._container_episodeLevel.Find("Level-" + LevelNumber), true, 1f);
                }
                
            }

            // Input and the gift flag are restored, and the moving frame becomes the last sibling
            // so it draws above the new boxes.
            LannoLin.Controllers.InputController.Instance.EnableInput();
            isGiftAnimationRunning = false;
            _movingObject.transform.SetAsLastSibling();
        }
        CheckForTournamentPopup();
    }

    /// <summary>
    /// Makes sure level data and EpisodeData are usable before the screen is built. Tournament play
    /// resets EpisodeData to episode 1 as a special episode when no theme data exists, and fetches
    /// theme details when fewer are loaded than the current progress. Regular play loads level data
    /// when none is present and picks the episode of the last unlocked level, capped at
    /// InGameEpisodes.
    /// </summary>
    IEnumerator LoadEpisodeDataIfNull()
    {
        if (isEventLevel)
        {
            if (UserProfile.ThemelevelDetails == null || UserProfile.ThemelevelDetails.Count == 0)
            {
                instance.EpisodeData = new EpisodeLevelData();
                instance.EpisodeData._currentEpisodeNumber = 1;
                EpisodeData._isSpecialEpisode = true;
            }
            if (LevelTournamentManager.Instance.CurrentLevelProgress <= LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels)
            {
                if (UserProfile.ThemelevelDetails == null || UserProfile.ThemelevelDetails.FindAll(o => o.Theme == UserProfile.instance.GetCurrentRunningSpecialTheme()).Count < LevelTournamentManager.Instance.CurrentLevelProgress)
                {
                    UserProfile.instance.GetThemeLevelDetails(UserProfile.instance.GetCurrentRunningSpecialTheme());
                }
            }
        }
        else if (UserProfile.LevelDetails == null || UserProfile.LevelDetails.Count == 0)
        {
            // Waits for the load to finish, then builds a new EpisodeData, dropping any flags the
            // previous one held.
            yield return UserProfile.instance.LoadLevelData();
            instance.EpisodeData = new EpisodeLevelData();
            instance.EpisodeData._currentEpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, "");
            if (EpisodeData._currentEpisodeNumber > UserProfile.instance.InGameEpisodes)
            {
                EpisodeData._currentEpisodeNumber = UserProfile.instance.InGameEpisodes;
            }
        }

        // First-launch setup runs when the flag is 0 or 1 (0 is the default) and the last unlocked
        // level is 2. Storing 2 keeps it from running again.
        if (PlayerPrefs.GetInt("FirstLevelOnLaunch", 0) <= 1 && UserProfile.LastUnlokedLevel == 2)
        {
            PlayerPrefs.SetInt("FirstLevelOnLaunch", 2);
            SetReferencesForEpisodeOnFirstLaunch();
        }
        
        

        // Fallback when no episode number has been set: episode 1 for tournaments, otherwise the
        // episode of the last unlocked level under the running theme.
        if (EpisodeData == null || EpisodeData._currentEpisodeNumber == 0)
        {
            if (isEventLevel)
            {
                EpisodeData = new EpisodeLevelData();
                EpisodeData._currentEpisodeNumber = 1;
                EpisodeData._isSpecialEpisode = true;
            }
            else
            {
                EpisodeData = new EpisodeLevelData();
                EpisodeData._currentEpisodeNumber = UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
            }
        }
    }

    /// <summary>
    /// Runs after level-gift boxes are placed, and only when the episode screen is on top. The
    /// first match wins: tournament, on-fire and valentine start screens, level tournament start
    /// (until LevelTournamentPopup is stored), gift-event start, gift-event reward, crown status.
    /// If none matches, input is re-enabled unless a story animation is running.
    /// </summary>
    public void CheckForTournamentPopup()
    {
        if (GameController.instance.PeekScreen().name == "EpisodeScreen")
        {
            if (!EpisodeScrollManager.isStoryAnim)
            {
                // A short timed block covers the popup spawn; during story animations input is
                // left as it is.
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1.5f);
            }
            if ( TournamentController.Instance.doShowStartScreen && !isEventLevel)
            {
                ShowTournamentStartScreen();
            }

            else if (OnfireTournamentController.Instance.DoShowStartScreen && !isEventLevel)
            {
                ShowOnFireTournamentStartScreen();
            }
            else if (ValentineTournamentController.Instance.DoShowStartScreen && !isEventLevel)
            {
                ShowValentineTournamentStartScreen();
            }

            else if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") && 
                !PlayerPrefs.HasKey("LevelTournamentPopup") && TournamentManager.Instance.GetCurrentRunningLevelTournamentName() != string.Empty && LevelTournamentTimer.Instance.RemainingTime > 0)
            {
                if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_5_Start");
                }
                else
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_10_Start");
                }
            }
            else if (LevelGiftEventController.Instance.doShowStartScreen && !isEventLevel)
            {
                // Gift-event screens cancel any pending boost screen before opening.
                EpisodeData._callBoostScreen = false;
                LannoLin.Controllers.InputController.Instance.EnableInput();
                GameController.instance.SpawnUIScreen("LevelGiftEventStart");
            }
            else if (LevelGiftEventController.Instance.doShowRewardScreen && !isEventLevel)
            {
                EpisodeData._callBoostScreen = false;
                LannoLin.Controllers.InputController.Instance.EnableInput();
                LevelGiftEventController.Instance.doShowRewardScreen = false;
                GameController.instance.SpawnUIScreen("LevelGiftEventWinner");
            }
            else if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen")
                && (PlayerPrefs.GetInt("CrownTournamentPopup", 0) == 0 || IsCrownPopupOnLaunch) && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                // Crown status opens when the preference is unset or on the first check after
                // enable. It stores CrownTournamentPopup, so later checks need the launch flag
                // again.
                if (CrownTournamentManager.IsCrownTournamentRunning)
                {
                    LannoLin.Controllers.InputController.Instance.EnableInput();
                    GameController.instance.SpawnUIScreen("CrownTournamentStatus");
                    IsCrownTournamentPopup = false;
                    IsCrownPopupOnLaunch = false;
                    PlayerPrefs.SetInt("CrownTournamentPopup", 1);
                }
                else
                {
                    if (!EpisodeScrollManager.isStoryAnim)
                    {
                        LannoLin.Controllers.InputController.Instance.EnableInput();
                    }
                }
            }
            else
            {
                if (!EpisodeScrollManager.isStoryAnim)
                {
                    LannoLin.Controllers.InputController.Instance.EnableInput();
                }
            }
            // Cleared after the first pass on the episode screen, whichever branch ran.
            IsCrownPopupOnLaunch = false;
        }     
    }

    /// <summary>
    /// On level tournament start or stop, shows the button for the active type, using the replay
    /// badge rule from LevelTournamentIconChange, or hides both buttons. Then, if this screen is on
    /// top and the start popup was never recorded, it opens the start popup for the active type.
    /// </summary>
    public void LevelTournamentManager_OnTournamentStartEvent(TournamentTypes arg1, bool status)
    {
        if (TournamentManager.Instance.GetCurrentRunningLevelTournamentName() != string.Empty)
        {
            if (status)
            {
                if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                {
                    btn_5LevelTournament.gameObject.SetActive(true);
                    if (PlayerPrefs.GetInt("RepeatTournamentCount") > 0 && !PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails") && PlayerPrefs.GetInt("Tournament_LevelCompleted") == 0)
                    {
                        btn_5LevelTournament.transform.Find("replay_icon").gameObject.SetActive(true);
                    }
                    else
                    {
                        btn_5LevelTournament.transform.Find("replay_icon").gameObject.SetActive(false);
                    }
                }
                else if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
                {
                    btn_10LevelTournament.gameObject.SetActive(true);
                    if (PlayerPrefs.GetInt("RepeatTournamentCount") > 0 && !PlayerPrefs.HasKey("RepeatTournament_LevelTournamentDetails") && PlayerPrefs.GetInt("Tournament_LevelCompleted") == 0)
                    {
                        btn_10LevelTournament.transform.Find("replay_icon").gameObject.SetActive(true);
                    }
                    else
                    {
                        btn_10LevelTournament.transform.Find("replay_icon").gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                btn_5LevelTournament.gameObject.SetActive(false);
                btn_10LevelTournament.gameObject.SetActive(false);
            }
        }
        else
        {
            btn_5LevelTournament.gameObject.SetActive(false);
            btn_10LevelTournament.gameObject.SetActive(false);
        }

        // Input is blocked for 0.5 s, extended to 1 s when the popup is spawned.
        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(0.5f);
        if (GameController.instance.PeekScreen() != null &&
            GameController.instance.PeekScreen().name == transform.name &&
            !PlayerPrefs.HasKey("LevelTournamentPopup") && TournamentManager.Instance.GetCurrentRunningLevelTournamentName() != string.Empty)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                GameController.instance.SpawnUIScreen("LevelTournament_5_Start");
            }
            else
            {
                GameController.instance.SpawnUIScreen("LevelTournament_10_Start");
            }
        }
    }

    /// <summary>
    /// On crown tournament start or stop, the button is shown only when the event says started and
    /// the manager reports it running, and hidden on stop. The status popup opens once, recorded in
    /// CrownTournamentPopup. It needs IsCrownTournamentPopup false, no special theme and this
    /// screen on top.
    /// </summary>
    public void CrownTournament_OnCrownTournamentStartEvent(bool Status)
    {
        if (Status)
        {
            if (CrownTournamentManager.IsCrownTournamentRunning)
            {
                CrownTournamentButtom.SetActive(true);
            }
        }
        else { CrownTournamentButtom.SetActive(false); }

        if (GameController.instance.PeekScreen() != null &&
            !IsCrownTournamentPopup && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && 
            GameController.instance.PeekScreen().name == transform.name &&
            !PlayerPrefs.HasKey("CrownTournamentPopup") && CrownTournamentManager.IsCrownTournamentRunning)
        {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                GameController.instance.SpawnUIScreen("CrownTournamentStatus");
                PlayerPrefs.SetInt("CrownTournamentPopup", 1);     
        }
    }

    /// <summary>
    /// Makes sure the right content prefab is loaded before any lookups. Tournament play loads one
    /// if none exists, or swaps when the current container's name does not end with the tournament
    /// type, and hides the moving object. Regular play loads, swaps or reuses the container, or on
    /// a pending episode unlock plays EpisodeUnlockAnimation on the current one.
    /// </summary>
    IEnumerator SetEpisodeEnvironment(int EpisodeNumber)
    {
        if (isEventLevel)
        {
            if (_container_episodeContent == null)
            {
                _container_episodeContent = LoadEpisodeObject(EpisodeNumber).transform;
                // The call runs immediately; yielding its bool result then pauses the coroutine
                // for one frame.
                yield return SetRefrencesForEpsiodeContainer();
            }
            else if (!_container_episodeContent.name.EndsWith(LevelTournamentManager.Instance.CurrentTournamentDetails.tournamentType.ToString()))
            {
                yield return StartCoroutine(SwapEpisodes(_container_episodeContent.gameObject, 1, true));
            }

            MovingObject_Episode.gameObject.SetActive(false);
        }
        else
        {
            // An unlock flagged for an episode already stored as unlocked is consumed here. When
            // the last level was the one completed, lastlevelCompleted keeps the unlock path
            // running below.
            bool lastlevelCompleted = false;
            if (PlayerPrefs.GetInt("unlockedEpisode", 1) >= EpisodeData._currentEpisodeNumber)
            {
                if (EpisodeData._unlockEpisode)
                {
                    if (UserProfile.LastUnlokedLevel == UserProfile.TotalLevels)
                    {
                        lastlevelCompleted = true;
                    }
                    EpisodeData._unlockEpisode = false;
                }
            }

            if (!EpisodeData._unlockEpisode && !lastlevelCompleted)
            {
                if (_container_episodeContent == null)
                {
                    _container_episodeContent = LoadEpisodeObject(EpisodeNumber).transform;
                    yield return SetRefrencesForEpsiodeContainer();
                }
                else
                {
                    int CurrentEpisodeContainer = 0;
                    int.TryParse("inside if " + _container_episodeContent.name.Split('-')[2], out CurrentEpisodeContainer);
                    if (CurrentEpisodeContainer != EpisodeNumber)
                    {
                        yield return StartCoroutine(SwapEpisodes(_container_episodeContent.gameObject, EpisodeNumber));
                    }
                    else
                    {
                        yield return SetRefrencesForEpsiodeContainer();
                    }

                }
            }
            else
            {
                // References are set first because EpisodeUnlockAnimation reads
                // _container_episodeLevel. The unlock flags are cleared afterwards unless the last
                // level was completed.
                yield return SetRefrencesForEpsiodeContainer();
                yield return StartCoroutine("EpisodeUnlockAnimation", UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, ""));
                if (!lastlevelCompleted)
                {
                    EpisodeData._unlockLevel = false;
                    EpisodeData._unlockEpisode = false;
                }
            }

            // The moving object is hidden when the episode on screen is not the one holding the
            // last unlocked level, and during story animations.
            if (EpisodeNumber != UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel, ""))
            {
                MovingObject_Episode.gameObject.SetActive(false);
            }

            if (EpisodeScrollManager.isStoryAnim)
            {
                MovingObject_Episode.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Points the container's canvas at the UI camera, makes it the first sibling, and records the
    /// scroll rect and scroll content (tournament content uses different paths). It then activates
    /// both and finds the level container and moving object. Returns true.
    /// </summary>
    public bool SetRefrencesForEpsiodeContainer(bool Changedimensions = false)
    {
        _container_episodeContent.GetComponent<Canvas>().worldCamera = GameController.instance.UICamera;
        _container_episodeContent.SetAsFirstSibling();

        if (!isEventLevel)
        {
            currentScrollrect = _container_episodeContent.GetComponent<ScrollRect>();
        }
        else {
            currentScrollrect = _container_episodeContent.GetChild(0).GetComponent<ScrollRect>();
        }

        if (!isEventLevel)
        {
            CurrentScrollContent = _container_episodeContent.Find("EpisodeContainer");
        }
        else
        {
            CurrentScrollContent = _container_episodeContent.Find("EpisodeContainer/EpisodeContent");
        }
        CurrentScrollContent.gameObject.SetActive(true);
        _container_episodeContent.gameObject.SetActive(true);

        if (!isEventLevel)
        {
            // Clamping changes y only outside 0..1. A y of 0.995 enters the branch but keeps its
            // value; x is set to 0 whenever the branch runs.
            if (currentScrollrect.normalizedPosition.y > 0.99f || currentScrollrect.normalizedPosition.y < 0.01f || currentScrollrect.normalizedPosition.x != 0f)
            {
                float v = currentScrollrect.normalizedPosition.y;
                currentScrollrect.normalizedPosition = new Vector2(0f, v > 1f ? 1f : v < 0 ? 0 : v);
            }
        }

        _container_episodeLevel = _container_episodeContent.Find("EpisodeContainer").Find("LevelContainer");
        _movingObject = _container_episodeLevel.Find("MovingObject").GetComponent<EpisodeScreenFrameMove>();
        // Zeroes the content's x and keeps its y, so the level column starts horizontally aligned.
        CurrentScrollContent.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, CurrentScrollContent.transform.GetComponent<RectTransform>().anchoredPosition.y);
        return true;
    }

    /// <summary>
    /// First-launch episode state: episode 1, and for a last unlocked level from 2 up to the total,
    /// unlock and boost flags taken from the last finished level. A pending
    /// GameController.UnlockEpisodeNumber (not -1) overrides this with an episode unlock, then is
    /// reset to -1 so it is used once.
    /// </summary>
    void SetReferencesForEpisodeOnFirstLaunch()
    {
        //Setting first episode references
        EpisodeData._currentEpisodeNumber = 1;

        if (UserProfile.LastUnlokedLevel > 1 && UserProfile.LastUnlokedLevel <= UserProfile.TotalLevels)
        {
            // The unlock animation plays when the player is behind the last unlocked level or
            // pressed Next on the level complete screen. The boost screen is requested only in the
            // Next case.
            if (UserProfile.CurrentLevel < UserProfile.LastUnlokedLevel || LevelCompleteFinish.pressedNext)
            {
                EpisodeData._unlockLevel = true;
            }
            else
            {
                EpisodeData._unlockLevel = false;
            }

            if (LevelCompleteFinish.pressedNext)
            {
                EpisodeData._callBoostScreen = true;//open boost screen after level complete animation
            }
            else
            {
                EpisodeData._callBoostScreen = false;
            }

            EpisodeData._swapEpisode = false;
            EpisodeData._unlockEpisode = false;
        }


        if (GameController.instance.UnlockEpisodeNumber != -1)
        {
            EpisodeData._unlockEpisode = true;
            EpisodeData._currentEpisodeNumber = GameController.instance.UnlockEpisodeNumber;
            GameController.instance.UnlockEpisodeNumber = -1;
        }
    }

    /// <summary>
    /// Popup chain used when a boost screen is pending after a level; the first matching branch
    /// runs. Order: subscription reward, tournament closes and leaderboards, crown popups,
    /// gift-event screens, daily rewards, then a nested chain of subscription offer, level
    /// tournament start, other start screens, leaderboards, rate-us, update and Facebook. It
    /// finally ends with the boost screen itself.
    /// </summary>
    public void OnCallBoostEnable()
    {
        // Reparsed on every call so the latest remote value is used; indexes 0 and 1 are read
        // further down.
        sub_offer_red_minlevel = FirebaseController.remoteConfig.sub_offer_red_minlevel.Split(',').Select(o => o.TryParseInt(0)).ToList();

        LannoLin.Controllers.InputController.Instance.EnableInput();
        // The subscription reward branch runs only with the episode screen on top; input stays
        // enabled while its animation starts.
        if(GameController.instance.PeekScreen().name.Equals("EpisodeScreen") && 
            SubscriptionController.Instance.isRewardAvailable)
        {
            LannoLin.Controllers.InputController.Instance.EnableInput();
            SubscriptionController.Instance.startRewardAnimation();
        }
        else if (TournamentController.Instance.doShowCloseScreen && !isEventLevel)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            ShowTournamentCloseScreen();
        }
        else if (TournamentController.Instance.doShowRewardScreen && TournamentController.Instance.isRewardpopupViewed && !isEventLevel)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            EpisodeScreen.instance.OnTournamentLeaderboardOnLaunch(false);
        }
        else if (OnfireTournamentController.Instance.doShowRewardScreen && OnfireTournamentController.Instance.isRewardpopupViewed && !isEventLevel) {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            EpisodeScreen.instance.OnFireTournamentLeaderBoardOnLaunch(false);
        }
        else if (OnfireTournamentController.Instance.doShowCloseScreen && !isEventLevel)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            ShowOnFireTournamentCloseScreen();
        }
        else if (ValentineTournamentController.Instance.doShowValentineRewardScreen && ValentineTournamentController.Instance.isRewardpopupViewed && !isEventLevel) {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            EpisodeScreen.instance.ValentineTournamentLeaderBoardOnLaunch(false);
        }
        else if (ValentineTournamentController.Instance.doShowValentineCloseScreen && !isEventLevel)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            ShowValentineTournamentCloseScreen();
        }
        else if (PlayerPrefs.GetInt("CrownTournamentLoosePopup", 0) == 0 && GameController.instance.PeekScreen().name.Equals("EpisodeScreen") &&
            CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CurrentProgressStatus", 0) == 5 && IsCrownTournamentPopup)
        {
            // Crown loss popup: requires CurrentProgressStatus equal to 5, the loss-popup
            // preference unset, and IsCrownTournamentPopup true.
            LannoLin.Controllers.InputController.Instance.EnableInput();
            GameController.instance.SpawnUIScreen("CrownLoosePopup");
            IsCrownTournamentPopup = false;
        }
        else if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") &&
            CrownTournamentManager.IsCrownTournamentRunning && (PlayerPrefs.GetInt("CurrentProgressStatus", 0) >= 1 || (PlayerPrefs.GetInt("CrownTournamentLevel", 0) > PlayerPrefs.GetInt("CurrentProgressStatus", 0))) &&
          IsCrownTournamentPopup )
        {
            LannoLin.Controllers.InputController.Instance.EnableInput();
            GameController.instance.SpawnUIScreen("CrownTournamentStatus");
            // The status branch takes either a progress status of 1 or more, or a stored crown
            // level above the status, and records that the popup was shown.
            PlayerPrefs.SetInt("CrownTournamentPopup", 1);
            IsCrownTournamentPopup = false;
        }
        else if (LevelGiftEventController.Instance.doShowStartScreen && !isEventLevel)
        {
            EpisodeData._callBoostScreen = false;
            LannoLin.Controllers.InputController.Instance.EnableInput();
            GameController.instance.SpawnUIScreen("LevelGiftEventStart");
        }
        else if (LevelGiftEventController.Instance.doShowCloseScreen && !isEventLevel)
        {
            EpisodeData._callBoostScreen = false;
            LannoLin.Controllers.InputController.Instance.EnableInput();
            // Each gift-event branch clears its own controller flag, so the same screen does not
            // open twice from one request.
            LevelGiftEventController.Instance.doShowCloseScreen = false;
            GameController.instance.SpawnUIScreen("LevelGiftEventClose");
        }
        else if (LevelGiftEventController.Instance.doShowRewardScreen && !isEventLevel)
        {
            EpisodeData._callBoostScreen = false;
            LannoLin.Controllers.InputController.Instance.EnableInput();
            LevelGiftEventController.Instance.doShowRewardScreen = false;
            GameController.instance.SpawnUIScreen("LevelGiftEventWinner");
        }
        else if (EpisodeData._unlockLevel && GameController.instance.PeekScreen().name.Equals("EpisodeScreen")
            && DailyRewardManager.Instance.DailyRewardAvailable() && UserProfile.LastUnlokedLevel >= 6 && !isEventLevel)
        {
            // Daily rewards here need a level unlock this visit, level 6 or higher and regular
            // play. _unlockLevel is cleared after spawning.
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            GameController.instance.SpawnUIScreen("DailyRewards");
            EpisodeData._unlockLevel = false;
        }
        else
        {
            // Red subscription offer: no subscription, the offer allowed, internet available, and
            // a last unlocked level equal to the first remote value or at least the second.
            // Example with values 10 and 30: level 10 qualifies, levels 11 to 29 do not, and 30
            // and above do.
            if (!SubscriptionController.Instance.isSubscriptionAvailable && SubscriptionController.Instance.doShowRedSubscription &&
                (UserProfile.LastUnlokedLevel == sub_offer_red_minlevel[0] || UserProfile.LastUnlokedLevel >= sub_offer_red_minlevel[1]) &&
                UserProfile.instance.isInternetAvailable())
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                // The offer flag is cleared before the screen is chosen. Even when no winback
                // screen matches the session count, the offer is not tried again until
                // doShowRedSubscription is set.
                SubscriptionController.Instance.doShowRedSubscription = false;

                if (!SubscriptionController.Instance.isMonthlyOfferFreeTaken)
                {
                    CallsubscriptionPopup();
                }
                else if (!SubscriptionController.Instance.isMonthlyOfferWinbackTaken)
                {
                    SubscriptionController.Instance.updateRedWinbackSession();
                    // Winback screens appear only on session counts 3, 6, 9, 12 and 15. They
                    // alternate between the two variants through SubscriptionRedWinBackSpawnCount
                    // (0, then 1, then back to 0).
                    int redWinbackSessionCount = PlayerPrefs.GetInt("SubscriptionRedWinBackSessionCount", 0);
                    if (redWinbackSessionCount == 3 || redWinbackSessionCount == 6 ||
                        redWinbackSessionCount == 9 || redWinbackSessionCount == 12 ||
                        redWinbackSessionCount == 15)
                    {
                        if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 0)
                        {
                            PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 1);
                            GameController.instance.SpawnUIScreen("SubscriptionRedWinback");
                        }
                        else if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 1)
                        {
                            PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 0);
                            GameController.instance.SpawnUIScreen("SubscriptionRedWinback1");
                        }
                    }
                }
            }
            else if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") && !PlayerPrefs.HasKey("LevelTournamentPopup") && TournamentManager.Instance.GetCurrentRunningLevelTournamentName() != string.Empty && LevelTournamentTimer.Instance.RemainingTime > 0)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                // Opening the level tournament start popup cancels the pending boost screen.
                EpisodeData._callBoostScreen = false;
                if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_5_Start");
                }
                else
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_10_Start");
                }
            }
            else if (TournamentController.Instance.doShowStartScreen && !isEventLevel)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                ShowTournamentStartScreen();
            }
            else if (TournamentController.Instance.isTournamentStarted && TournamentController.Instance.isLeaderBoardDisplay && IsLeaderBoardDisplayOnLaunch && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                // Leaderboard branches need the tournament running, its leaderboard flag,
                // IsLeaderBoardDisplayOnLaunch and no special theme.
                EpisodeScreen.instance.OnTournamentLeaderboardOnLaunch(false);
            }
            else if (OnfireTournamentController.Instance.DoShowStartScreen && !isEventLevel)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                ShowOnFireTournamentStartScreen();
            }
            else if (ValentineTournamentController.Instance.DoShowStartScreen && !isEventLevel)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                ShowValentineTournamentStartScreen();
            }
            else if (OnfireTournamentController.Instance.IsOnFireTournamentRunning && OnfireTournamentController.Instance.isLeaderBoardDisplay && IsLeaderBoardDisplayOnLaunch && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty) {
                EpisodeScreen.instance.OnFireTournamentLeaderBoardOnLaunch(false);
            }
            else if (ValentineTournamentController.Instance.IsValentineTournamentRunning && ValentineTournamentController.Instance.isLeaderBoardDisplay && IsLeaderBoardDisplayOnLaunch && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty) {
                EpisodeScreen.instance.ValentineTournamentLeaderBoardOnLaunch(false);
            }
            else if (Constants.isAgeAbove13 && EpisodeData._unlockLevel && UserProfile.CurrentLevel >= UserProfile.LastUnlokedLevel - 1 && RateUsPopupFrequency.Contains(UserProfile.CurrentLevel - 1) && PlayerPrefs.GetInt("RateUsDone", 0) == 0)
            {
                // Rate-us here tests the level before the current one against the list, and a
                // stored RateUsDone blocks it. Example: CurrentLevel 24 qualifies when 23 is in
                // the list.
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);

                EpisodeData._unlockLevel = false;

                bool DisplayRateUsRESTAPI = false;
                int ctaType = -1;
                if (!DisplayRateUsRESTAPI || ctaType >= 3)
                {
                    GameController.instance.SpawnUIScreen("RateUs");
                }
            }
            else if (UserProfile.instance.doShowUpdateScreen && !isEventLevel)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                GameController.instance.SpawnUIScreen("UpdateAvailable");
            }
            else if (EpisodeData._unlockLevel && Constants.isAgeAbove13 &&
                UserProfile.instance.isInternetAvailable() &&
                FacebookPopupFrequency.Contains(UserProfile.CurrentLevel - 1) &&
                !FacebookManager.Instance.isUserLoggedIn())
            {
                // The Facebook popup uses the same level-minus-one test, needs age above 13 and
                // internet, and is skipped for a logged-in user.
                EpisodeData._unlockLevel = false;
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                GameController.instance.SpawnUIScreen("ConnectToFacebook");
            }
            else
            {
                // Default branch: flags are cleared first. Then either the other-games screen
                // opens after the final level's congratulations (only with a banner ready), or the
                // boost screen for the current level opens when the episode screen, or a hidden
                // LevelTournament_5_Boost screen, is on top.
                Resetdata();
                if (LevelCompleteFinish.IsCalledCongartulations && UserProfile.CurrentLevel == UserProfile.TotalLevels)
                {
                    if(SpotAdsManager.Instance.IsBannerDownloaded)
                    {
                        LevelCompleteFinish.IsCalledCongartulations = false;
                        GameController.instance.SpawnUIScreen("TryOtherGameScreenLC");
                       
                    }
                }
                else if (UserProfile.CurrentLevel <= UserProfile.TotalLevels && (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") || (GameController.instance.PeekScreen().name.Equals("LevelTournament_5_Boost") && !GameController.instance.PeekScreen().activeSelf)))
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(0.5f);
                    transform.GetComponent<EpisodeScreen>().OpenBoostScreen(UserProfile.CurrentLevel);
                }
                else
                {
                    LannoLin.Controllers.InputController.Instance.EnableInput();
                }
            }
        }   
    }

    /// <summary>
    /// General popup chain used when no boost screen is pending. It runs only with no story
    /// animation and this screen on top; otherwise input is blocked for 1 s unless a story
    /// animation plays. Order: subscription reward, tournament rewards and closes, rate-us,
    /// leaderboards, crown popups, update, gift-event screens, daily rewards, then a nested chain
    /// of subscription offer, start screens, level tournament start, startup offer, Facebook and
    /// spot ad.
    /// </summary>
    void OtherPopupCode()
    {
        sub_offer_red_minlevel = FirebaseController.remoteConfig.sub_offer_red_minlevel.Split(',').Select(o => o.TryParseInt(0)).ToList();

        if (!EpisodeScrollManager.isStoryAnim && GameController.instance.PeekScreen() != null && GameController.instance.PeekScreen().name == name)
        {
            if (SubscriptionController.Instance.isRewardAvailable)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                SubscriptionController.Instance.startRewardAnimation();
            }
            else if (TournamentController.Instance.doShowRewardScreen && TournamentController.Instance.isRewardpopupViewed)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                EpisodeScreen.instance.OnTournamentLeaderboardOnLaunch(false);
            }
            else if (TournamentController.Instance.doShowCloseScreen)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                ShowTournamentCloseScreen();
            }
            else if (OnfireTournamentController.Instance.doShowRewardScreen && OnfireTournamentController.Instance.isRewardpopupViewed)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                EpisodeScreen.instance.OnFireTournamentLeaderBoardOnLaunch(false);
            }
            else if (OnfireTournamentController.Instance.doShowCloseScreen)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                ShowOnFireTournamentCloseScreen();
            }
            else if (ValentineTournamentController.Instance.doShowValentineRewardScreen && ValentineTournamentController.Instance.isRewardpopupViewed)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                EpisodeScreen.instance.ValentineTournamentLeaderBoardOnLaunch(false);
            }
            else if (ValentineTournamentController.Instance.doShowValentineCloseScreen)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                ShowValentineTournamentCloseScreen();
            }
            else if ((EpisodeData._unlockLevel || (UserProfile.CurrentLevel == UserProfile.TotalLevels && doShowRateusOnLastLevel)) &&
                UserProfile.CurrentLevel >= UserProfile.LastUnlokedLevel - 1 && RateUsPopupFrequency.Contains(UserProfile.CurrentLevel) && PlayerPrefs.GetInt("RateUsDone", 0) == 0)
            {
                // Rate-us here matches CurrentLevel itself, where OnCallBoostEnable uses
                // CurrentLevel minus 1. It can also fire on the last level when
                // doShowRateusOnLastLevel is set, and both flags are cleared.
                EpisodeData._unlockLevel = false;

                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                doShowRateusOnLastLevel = false;

                int ctaType = -1;
                bool DisplayRateUsRESTAPI = false;
                if (!DisplayRateUsRESTAPI || ctaType >= 3)
                {
                    GameController.instance.SpawnUIScreen("RateUs");
                }
            }
            else if (OnfireTournamentController.Instance.IsOnFireTournamentRunning && OnfireTournamentController.Instance.isLeaderBoardDisplay && IsLeaderBoardDisplayOnLaunch && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                EpisodeScreen.instance.OnFireTournamentLeaderBoardOnLaunch(false);
            }
            else if ( ValentineTournamentController.Instance.IsValentineTournamentRunning && ValentineTournamentController.Instance.isLeaderBoardDisplay && IsLeaderBoardDisplayOnLaunch && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty) {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                EpisodeScreen.instance.ValentineTournamentLeaderBoardOnLaunch(false);
            }
            else if (TournamentController.Instance.isTournamentStarted && TournamentController.Instance.isLeaderBoardDisplay && IsLeaderBoardDisplayOnLaunch && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                EpisodeScreen.instance.OnTournamentLeaderboardOnLaunch(false);
            }
            else if (PlayerPrefs.GetInt("CrownTournamentLoosePopup", 0) == 0 && GameController.instance.PeekScreen().name.Equals("EpisodeScreen") && CrownTournamentManager.IsCrownTournamentRunning
                && PlayerPrefs.GetInt("CurrentProgressStatus", 0) == 5 && IsCrownTournamentPopup)
            {
                LannoLin.Controllers.InputController.Instance.EnableInput();
                GameController.instance.SpawnUIScreen("CrownLoosePopup");
                IsCrownTournamentPopup = false;
            }
            else if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") && CrownTournamentManager.IsCrownTournamentRunning && (PlayerPrefs.GetInt("CurrentProgressStatus", 0) >= 1 || (PlayerPrefs.GetInt("CrownTournamentLevel", 0) > PlayerPrefs.GetInt("CurrentProgressStatus", 0)))
                && IsCrownTournamentPopup)
            {
                LannoLin.Controllers.InputController.Instance.EnableInput();
                GameController.instance.SpawnUIScreen("CrownTournamentStatus");
                IsCrownTournamentPopup = false;
                PlayerPrefs.SetInt("CrownTournamentPopup", 1);
            }
            else if (UserProfile.instance.doShowUpdateScreen && UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                GameController.instance.SpawnUIScreen("UpdateAvailable");
            }
            else if (LevelGiftEventController.Instance.doShowStartScreen)
            {
                // Gift-event branches here do not touch _callBoostScreen, unlike the ones in
                // OnCallBoostEnable and CheckForTournamentPopup.
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                GameController.instance.SpawnUIScreen("LevelGiftEventStart");
            }
            else if (LevelGiftEventController.Instance.doShowRewardScreen)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                LevelGiftEventController.Instance.doShowRewardScreen = false;
                GameController.instance.SpawnUIScreen("LevelGiftEventWinner");
            }
            else if (LevelGiftEventController.Instance.doShowCloseScreen)
            {
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                LevelGiftEventController.Instance.doShowCloseScreen = false;
                GameController.instance.SpawnUIScreen("LevelGiftEventClose");
            }
            else if (DailyRewardManager.Instance.DailyRewardAvailable() && UserProfile.LastUnlokedLevel >= 6 && !isEventLevel)
            {
                // When this follows a level unlock, CallBoostAfterDailyReward records that before
                // the daily reward popup opens.
                LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                if (EpisodeData._unlockLevel)
                {
                    CallBoostAfterDailyReward = true;
                }
                GameController.instance.SpawnUIScreen("DailyRewards");
            }
            else
            {
                if (!SubscriptionController.Instance.isSubscriptionAvailable && SubscriptionController.Instance.doShowRedSubscription &&
                    (UserProfile.LastUnlokedLevel == sub_offer_red_minlevel[0] || UserProfile.LastUnlokedLevel >= sub_offer_red_minlevel[1]) &&
                    UserProfile.instance.isInternetAvailable())
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    SubscriptionController.Instance.doShowRedSubscription = false;

                    if (!SubscriptionController.Instance.isMonthlyOfferFreeTaken)
                    {
                        CallsubscriptionPopup();
                    }
                    else if (!SubscriptionController.Instance.isMonthlyOfferWinbackTaken)
                    {
                        SubscriptionController.Instance.updateRedWinbackSession();
                        int redWinbackSessionCount = PlayerPrefs.GetInt("SubscriptionRedWinBackSessionCount", 0);
                        if (redWinbackSessionCount == 3 || redWinbackSessionCount == 6 ||
                            redWinbackSessionCount == 9 || redWinbackSessionCount == 12 ||
                            redWinbackSessionCount == 15)
                        {
                            if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 0)
                            {
                                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 1);
                                GameController.instance.SpawnUIScreen("SubscriptionRedWinback");
                            }
                            else if (PlayerPrefs.GetInt("SubscriptionRedWinBackSpawnCount", 0) == 1)
                            {
                                PlayerPrefs.SetInt("SubscriptionRedWinBackSpawnCount", 0);
                                GameController.instance.SpawnUIScreen("SubscriptionRedWinback1");
                            }
                        }
                    }
                }
                else if (TournamentController.Instance.doShowStartScreen)
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    ShowTournamentStartScreen();
                }
                else if (OnfireTournamentController.Instance.DoShowStartScreen)
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    ShowOnFireTournamentStartScreen();
                }
                else if (ValentineTournamentController.Instance.DoShowStartScreen)
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    ShowValentineTournamentStartScreen();
                }
                else if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen") && !PlayerPrefs.HasKey("LevelTournamentPopup") && TournamentManager.Instance.GetCurrentRunningLevelTournamentName() != string.Empty && LevelTournamentTimer.Instance.RemainingTime > 0)
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    if (TournamentManager.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                    {
                        GameController.instance.SpawnUIScreen("LevelTournament_5_Start");
                    }
                    else
                    {
                        GameController.instance.SpawnUIScreen("LevelTournament_10_Start");
                    }
                }
                else if (StartupOfferController.Instance.isStartupOfferAvailable && StartupOfferController.Instance.doShowPopup && StartupOfferController.Instance.doShowOnEpisodeScreen)
                {
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    // The startup offer needs the offer available, its popup enabled and its
                    // episode-screen option set.
                    StartupOfferController.Instance.ShowStartupOffer(true);
                }
                else if (EpisodeData._unlockLevel && Constants.isAgeAbove13 &&
                    UserProfile.instance.isInternetAvailable() &&
                    FacebookPopupFrequency.Contains(UserProfile.CurrentLevel) &&
                    !FacebookManager.Instance.isUserLoggedIn())
                {
                    EpisodeData._unlockLevel = false;
                    LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    GameController.instance.SpawnUIScreen("ConnectToFacebook");
                }
                else if (Constants.isAgeAbove13 && transform.GetComponent<EpisodeScreen>().isDisplaySpotAds() && isSpotAdVisible && PlayerPrefs.GetInt("ShowSpotAdBanner", 0) != -1 && SpotAdsManager.Instance.DisplaySpotAdIndex != -1)
                {
                    // The spot ad banner opens once: ShowSpotAdBanner is set to -1, which the gate
                    // above excludes on later passes. Without a downloaded banner, input is simply
                    // re-enabled.
                    if (SpotAdsManager.Instance.IsBannerDownloaded)
                    {
                        PlayerPrefs.SetInt("ShowSpotAdBanner", -1);
                        GameController.instance.SpawnUIScreen("TryOtherGameScreenLC");
                        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
                    }
                    else
                    {
                        LannoLin.Controllers.InputController.Instance.EnableInput();
                    }
                }
                else if (!EpisodeScrollManager.isStoryAnim)
                {
                    LannoLin.Controllers.InputController.Instance.EnableInput();
                }
                else
                {
                    LannoLin.Controllers.InputController.Instance.EnableInput();
                }
            }
        }
        else if (!EpisodeScrollManager.isStoryAnim)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
        }
    }

    /// <summary>
    /// Chooses the red subscription screen. AB test value 1 always shows SubscriptionRed4.
    /// Otherwise SubscriptionRedSpawnCount cycles 0, 1, 2, 3 through Red1 to Red4 and wraps to 0;
    /// with AB test value 2 it wraps right after Red3, so Red4 is not reached. Each spawn logs an
    /// analytics event with the screen type.
    /// </summary>
    void CallsubscriptionPopup()
    {
        if(FirebaseController.remoteConfig.sub_offer_freq_ab_test == 1)
        {
            GameController.instance.SpawnUIScreen("SubscriptionRed4");
            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.session, SubscriptionScreenTypes.red_white);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 0)
        {
            PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 1);
            GameController.instance.SpawnUIScreen("SubscriptionRed1");
            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.session, SubscriptionScreenTypes.red);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 1)
        {
            PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 2);
            GameController.instance.SpawnUIScreen("SubscriptionRed2");
            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.session, SubscriptionScreenTypes.red);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 2)
        {
            if(FirebaseController.remoteConfig.sub_offer_freq_ab_test == 2)
            {
                PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 0);
            }
            else
            {
                PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 3);
            }
            GameController.instance.SpawnUIScreen("SubscriptionRed3");
            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.session, SubscriptionScreenTypes.red);
        }
        else if (PlayerPrefs.GetInt("SubscriptionRedSpawnCount", 0) == 3)
        {
            PlayerPrefs.SetInt("SubscriptionRedSpawnCount", 0);
            GameController.instance.SpawnUIScreen("SubscriptionRed4");
            FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.session, SubscriptionScreenTypes.red_white);
        }
    }

    /// <summary>
    /// Puts the moving frame and the last unlocked level node in their final state. On a fresh
    /// unlock the node starts disabled when IntroAnimation is above 1, the frame moves along the
    /// path to it, and the node then switches to enabled. Without an unlock, the frame is placed
    /// directly on the current level.
    /// </summary>
    IEnumerator LevelUnlockAnimation()
    {
        int previousLevels = 0;
        int currentUnlockedLevelNumber = isEventLevel ? UserProfile.Theme_LastUnlokedLevel : UserProfile.LastUnlokedLevel - (previousLevels);

        yield return SetRefrencesForEpsiodeContainer();

        // Operator precedence groups this as (level above 0 and regular play and within
        // TotalLevels) or (tournament play and theme level within the tournament total). If
        // neither holds, only the frame is hidden.
        if (currentUnlockedLevelNumber > 0 && !isEventLevel && UserProfile.LastUnlokedLevel <= UserProfile.TotalLevels || (isEventLevel && UserProfile.Theme_LastUnlokedLevel <= LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels))
        {
            Transform currentUnlockedLevel = _container_episodeLevel.Find("Level-" + currentUnlockedLevelNumber + "/Level-Content");
            // The frame is hidden during story animations, and no path movement is started then.
            if (!EpisodeScrollManager.isStoryAnim)
            {
                _movingObject.gameObject.SetActive(true);
            }
            else
            {
                _movingObject.gameObject.SetActive(false);
            }
            if (EpisodeData._unlockLevel)
            {
                if (PlayerPrefs.GetInt("IntroAnimation", 0) > 1)
                {
                    currentUnlockedLevel.Find("disable").gameObject.SetActive(true);
                    currentUnlockedLevel.Find("enable").gameObject.SetActive(false);
                }

                // For level 1 the frame is placed with SetPositionForFrame rather than moved along
                // a path.
                if (currentUnlockedLevelNumber == 1)
                {
                    yield return _movingObject.StartCoroutine("SetPositionForFrame", UserProfile.LastUnlokedLevel);
                }
                else if (!GameController.IsfirstLevelUnlock && !EpisodeScrollManager.isStoryAnim)
                {
                    yield return _movingObject.StartCoroutine("MoveToPath", currentUnlockedLevelNumber);
                }

                if (currentUnlockedLevel != null && !EpisodeScrollManager.isStoryAnim)
                {
                    currentUnlockedLevel.Find("txt-level").gameObject.SetActive(true);
                    currentUnlockedLevel.Find("disable").gameObject.SetActive(false);
                    currentUnlockedLevel.Find("enable").gameObject.SetActive(true);
                }
            }
            else
            {
                // Tournament play positions the frame on the tournament's current progress instead
                // of the last unlocked level.
                int FramePositionLevel = (isEventLevel ? LevelTournamentManager.Instance.CurrentLevelProgress : UserProfile.LastUnlokedLevel);
                if (!GameController.IsfirstLevelUnlock && !EpisodeScrollManager.isStoryAnim)
                {
                    yield return _movingObject.StartCoroutine("SetPositionForFrame", FramePositionLevel);
                }
                if (currentUnlockedLevel != null)
                {
                    currentUnlockedLevel.Find("disable").gameObject.SetActive(false);
                    currentUnlockedLevel.Find("txt-level").gameObject.SetActive(true);
                    currentUnlockedLevel.Find("enable").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            _movingObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Replaces the content container. For tournaments, the regular container is hidden and kept in
    /// RegularEpisode, and the tournament prefab is loaded. Otherwise, when leaving a tournament
    /// container or changing episode number, the current container is destroyed after an optional
    /// 0.7 s wait, and the kept regular container is reactivated or a fresh one loaded.
    /// </summary>
    IEnumerator SwapEpisodes(GameObject LastContainer, int NewEpisodeNumber, bool ShowLoading = true)
    {

        if (isEventLevel)
        {
            GameController.instance.episodescreen.gameObject.SetActive(true);
            RegularEpisode = _container_episodeContent.gameObject;
            _container_episodeContent.gameObject.SetActive(false);

            _container_episodeContent = LoadEpisodeObject(NewEpisodeNumber).transform;
            yield return SetRefrencesForEpsiodeContainer(true);
        }
        else
        {
            // Container names look like EpisodeScreen-Content-1 or
            // EpisodeScreen-Content-1-Level_5. Piece 2 after splitting on '-' is the episode
            // number, and either tournament name always counts as a change without being parsed.
            bool ChangeEpisode = ((_container_episodeContent.name == "EpisodeScreen-Content-1-Level_10" || _container_episodeContent.name == "EpisodeScreen-Content-1-Level_5") ? true : false);
            if (ChangeEpisode || int.Parse(_container_episodeContent.name.Split('-')[2]) != NewEpisodeNumber)
            {
                instance.GoToLastUnlock.gameObject.SetActive(false);
                if (ShowLoading)
                {
                    yield return new WaitForSeconds(0.7f);
                }
                EpisodeData._currentEpisodeNumber = NewEpisodeNumber;

                if (_container_episodeContent != null)
                {
                    // Unity defers Destroy to the end of the frame, so the old object still exists
                    // while the replacement is assigned.
                    Destroy(_container_episodeContent.gameObject);
                    if (RegularEpisode == null)
                    {
                        _container_episodeContent = LoadEpisodeObject(NewEpisodeNumber).transform;
                    }
                }
                else
                {
                    _container_episodeContent = LoadEpisodeObject(NewEpisodeNumber).transform;
                }
                if (RegularEpisode != null)
                {
                    _container_episodeContent = RegularEpisode.transform;
                    _container_episodeContent.gameObject.SetActive(true);
                }
                yield return SetRefrencesForEpsiodeContainer(true);
            }
        }
    }

    /// <summary>
    /// Scrolls until the given level node sits at world y 0, and only when scroll content exists
    /// and this object is active, since coroutines cannot start on an inactive object.
    /// </summary>
    public void BringThisLevelToCenter(Transform level, bool doUnlockScroll = true, float time = 1.5f)
    {
        if (CurrentScrollContent != null)
        {
            StopCoroutine("MoveEpisodeContainer");
            if (gameObject.activeSelf)
            {
                StartCoroutine(MoveEpisodeContainer(level, doUnlockScroll, time));
            }
        }
    }

    /// <summary>
    /// Waits for any current content tween, then tweens the content's world y by minus the level's
    /// world y, so the level ends at y 0. Example: content at 4 and level at 2.5 give a target of
    /// 1.5. Direction is 1 when the level is above 0, otherwise -1.
    /// </summary>
    IEnumerator MoveEpisodeContainer(Transform level, bool doUnlockScroll = true, float time = 1.5f)
    {
        if (DOTween.IsTweening(CurrentScrollContent))
        {
            yield return new WaitWhile(() => DOTween.IsTweening(CurrentScrollContent));
        }

        Vector3 objPos = CurrentScrollContent.position;
        var direction = objPos.y > objPos.y - level.transform.position.y ? 1 : -1;
        objPos.y = objPos.y - level.transform.position.y;

        CurrentScrollContent.DOMoveY(objPos.y, time).SetEase(Ease.Linear).OnUpdate(() =>
        {
            // If the scroll rect overshoots 0..1 in the direction of travel, the tween is killed
            // and the position clamped, so the list cannot be dragged past its ends.
            if ((direction == -1 && currentScrollrect.normalizedPosition.y < 0) || (direction == 1 && currentScrollrect.normalizedPosition.y > 1))
            {
                DOTween.Kill(CurrentScrollContent);

                currentScrollrect.normalizedPosition
                = new Vector2(0, currentScrollrect.normalizedPosition.y < 0 ? 0 : currentScrollrect.normalizedPosition.y >= 1 ? 1 : currentScrollrect.normalizedPosition.y);
                currentScrollrect.content.anchoredPosition = new Vector2(0, currentScrollrect.content.anchoredPosition.y);
            }
        }).OnComplete(() =>
        {
            currentScrollrect.content.anchoredPosition = new Vector2(0, currentScrollrect.content.anchoredPosition.y);
        });
        // Fixed at 1.7 s whatever the tween time is; OnScrollComplete zeroes the content's x again
        // then.
        Invoke("OnScrollComplete", 1.7f);
    }

    /// <summary>
    /// Runs after the treasure box animation. Input is blocked for 5 s, the view centres on the
    /// last unlocked level after 1 s, and 3 s later the treasure flag is cleared and the boost path
    /// or general chain runs, followed by Resetdata.
    /// </summary>
    IEnumerator AfterTreasureBoxAnimationComplete()
    {
        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(5f);
        yield return new WaitForSeconds(1);
        int LevelNumber = 0;

        if (instance.EpisodeData._currentEpisodeNumber == 1)
        {
            LevelNumber = UserProfile.LastUnlokedLevel;
        }
        BringThisLevelToCenter(instance._container_episodeLevel.Find("Level-" + LevelNumber));
        yield return new WaitForSeconds(3);

        EpisodeData._ShowTreasureAnim = false;
        if (EpisodeData._callBoostScreen)
        {
            OnCallBoostEnable();
        }
        else
        {
            OtherPopupCode();
        }
        Resetdata();
    }

    /// <summary>
    /// True while a DOTween tween targets the scroll rect's transform.
    /// </summary>
    bool isAnimationRunning()
    {
        return DOTween.IsTweening(currentScrollrect.transform);
    }

    /// <summary>
    /// Clears the boost, swap, unlock-episode and unlock-level flags; _ShowTreasureAnim is left as
    /// it is.
    /// </summary>
    public void Resetdata()
    {
        EpisodeData._callBoostScreen = false;
        EpisodeData._swapEpisode = false;
        EpisodeData._unlockEpisode = false;
        EpisodeData._unlockLevel = false;
    }

    /// <summary>
    /// Spawns DailyRewards with a 1 s input block, only while this screen is on top.
    /// </summary>
    public void callDailyrewardspopup()
    {
        if (GameController.instance.PeekScreen() != null &&
            GameController.instance.PeekScreen().name == transform.name)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1f);
            GameController.instance.SpawnUIScreen("DailyRewards");
        }
    }

    /// <summary>
    /// Waits one frame, then re-enables input.
    /// </summary>
    public IEnumerator DisplaySalePopup(string lastScreen)
    {
        yield return new WaitForSeconds(0);
        LannoLin.Controllers.InputController.Instance.EnableInput();
    }

    /// <summary>
    /// Opens the offer screen outside special themes. Because &amp;&amp; binds tighter than ||,
    /// ignoreCount alone is enough; otherwise the offer must be available, under both the show and
    /// purchase limits, with this screen on top. lastScreen is passed on, and isPopupClicked only
    /// when true.
    /// </summary>
    public void DisplayOfferPopup(string lastScreen, bool ignoreCount = false, bool isPopupClicked = false)
    {
        if (OfferController.Instance.isOfferAvailable &&
            OfferController.Instance.CurrentOfferShowCount < OfferController.Instance.MaxOfferPopupShowCount &&
            OfferController.Instance.CurrentPurchaseCount < OfferController.Instance.MaxOfferPurchaseCount &&
            GameController.instance.PeekScreen() != null &&
            GameController.instance.PeekScreen().name == transform.name ||
            ignoreCount)
        {
            if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
            {
                GameObject go = GameController.instance.SpawnUIScreen("OfferScreen");
                go.GetComponent<OfferScreen>().lastScreen = lastScreen;
                if (isPopupClicked)
                {
                    go.GetComponent<OfferScreen>().isPopupClicked = isPopupClicked;
                }
            }
        }
    }

    /// <summary>
    /// Restarts every child DOTweenAnimation with id EPI-1 and freezes scrolling. It blocks input
    /// for 0.5 s on the final level and clears the episode unlock flag.
    /// </summary>
    public void AfterUnlockRewardsCollected()
    {
        DOTweenAnimation[] tweens = gameObject.GetComponentsInChildren<DOTweenAnimation>();
        foreach (DOTweenAnimation tween in tweens)
        {
            if (tween.id.Equals("EPI-1"))
                tween.DORestartById("EPI-1");
        }

        currentScrollrect.enabled = false;
        if (UserProfile.LastUnlokedLevel == UserProfile.TotalLevels)
        {
            LannoLin.Controllers.InputController.Instance.DisableInputForDelay(0.5f);
        }

        EpisodeData._unlockEpisode = false;
    }

    /// <summary>
    /// Marks a level unlock with the treasure animation, requests the boost screen when the player
    /// is on the last unlocked level, and reruns StateManager to play it.
    /// </summary>
    public void AfterUnlockAnimation()
    {
        EpisodeData._unlockLevel = true;
        EpisodeData._unlockEpisode = false;
        EpisodeData._ShowTreasureAnim = true;

        if (UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel)
        {
            EpisodeData._callBoostScreen = true;//open boost screen after level complete animation
        }
        else
        {
            EpisodeData._callBoostScreen = false;
        }

        StartCoroutine("StateManager");
    }

    /// <summary>
    /// Reveals stars on the final level node after an episode unlock. Level data for the episode of
    /// the level before the last unlocked one is sorted by level number. After 1.5 s, if it covers
    /// all levels, the last entry's star count decides which stars show.
    /// </summary>
    IEnumerator EpisodeUnlockAnimation(int EpisodeNumber)
    {
        List<LevelData> data = new List<LevelData>();

        if (UserProfile.LevelDetails != null && UserProfile.LevelDetails.Count > 0)
        {
            data = UserProfile.LevelDetails.FindAll(delegate (LevelData LevelDetails) { return LevelDetails.EpisodeNumber == UserProfile.instance.GetEpisodeNumberFromLevelNumber(UserProfile.LastUnlokedLevel - 1, ""); });
            data = data.OrderBy(o => o.LevelNo).ToList();
        }

        yield return new WaitForSeconds(1.5f);
        int TotalLevels = UserProfile.TotalLevels;
        Transform LevelContainer = _container_episodeLevel.Find("Level-" + TotalLevels);
        Transform EnabledObject = LevelContainer.Find("Level-Content/enable");
        if (data.Count >= TotalLevels)
        {
            EnabledObject.Find("star").localScale = Vector3.one;
            int star = data[TotalLevels - 1].LevelStar;
            // Example: 2 stars turns on star-1 and star-2, each scaled in with a particle and 0.25
            // s apart, and hides star-3.
            for (int i = 1; i <= 3; i++)
            {
                EnabledObject.Find("star/star-" + i).gameObject.SetActive((i <= star));

                if (i <= star)
                {
                    EnabledObject.Find("star/star-" + i).transform.DOScale(Vector3.one, 0.35f);
                    yield return new WaitForSeconds(0.25f);

                    GameObject Starparticle = Instantiate(_container_episodeLevel.GetComponent<EpisodeStarAnim>().StarParticle.gameObject);
                    Starparticle.transform.SetParent(EnabledObject.Find("star/star-" + i));
                    RectTransform thisRect = Starparticle.GetComponent<RectTransform>();
                    thisRect.localPosition = new Vector3(0, 0, -1);
                    Starparticle.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0);
                    thisRect.localScale = Vector3.one;
                    Starparticle.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Public entry point that reruns the full StateManager setup.
    /// </summary>
    public void callStatemanager()
    {
        StartCoroutine("StateManager");
    }

    IEnumerator CallEpisodeUnlock(int EpisodeNumber)
    {
        yield return StartCoroutine("EpisodeUnlockAnimation", EpisodeNumber);
    }
    /// <summary>
    /// Zeroes the content's x after a scroll; it is invoked 1.7 s after MoveEpisodeContainer
    /// starts.
    /// </summary>
    void OnScrollComplete()
    {
        currentScrollrect.content.anchoredPosition = new Vector2(0, currentScrollrect.content.anchoredPosition.y);
    }
    public void PlayGateSounds(AudioClip clipToPlay)
    {
    }

    /// <summary>
    /// Instantiates the content prefab from Resources/Prefabs/Episode. The path always uses episode
    /// number 1, plus -&lt;tournament type&gt; for tournaments (for example
    /// EpisodeScreen-Content-1-Level_5). The (Clone) suffix is removed so the name can be parsed
    /// later. For tournaments it also stores LevelTournamentPopup, which stops the level tournament
    /// start popups.
    /// </summary>
    GameObject LoadEpisodeObject(int NewEpisodeNumber)
    {
        int NewEpisodeNo = NewEpisodeNumber;
        if (isEventLevel)
        {
            PlayerPrefs.SetInt("LevelTournamentPopup", 1);
        }

        string _CurrentTournamentDetails = isEventLevel ? "-" + LevelTournamentManager.Instance.CurrentTournamentDetails.tournamentType : string.Empty;
        NewEpisodeNo = 1;
        // This local shadows the _container_episodeLevel field; the field is not changed here.
        GameObject _container_episodeLevel = (GameObject)Instantiate(Resources.Load("Prefabs/Episode/EpisodeScreen-Content-" + NewEpisodeNo + _CurrentTournamentDetails));
        _container_episodeLevel.name = _container_episodeLevel.name.Replace("(Clone)", string.Empty);
        RectTransform _rect_episodeLevel = (RectTransform)_container_episodeLevel.transform;
        return _container_episodeLevel;
    }

    /// <summary>
    /// Life refill effect. After 1 s a plus-one life object appears in the middle of this screen
    /// and flies to the lives counter over 0.5 s, after a 0.5 s delay. On arrival, life lives are
    /// added (5 by default) and the timer is refreshed.
    /// </summary>
    IEnumerator OnReloadLifeComplete(int life = 5)
    {
        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(2.5f);
        yield return new WaitForSeconds(1f);

        GameObject plusOneLife = ((GameObject)Instantiate(Resources.Load("Prefabs/UIScreens 1/plus-one_life")));
        plusOneLife.transform.SetParent(transform);
        plusOneLife.transform.localScale = Vector3.one;
        plusOneLife.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        plusOneLife.gameObject.SetActive(true);
        if (LannoLin.Controllers.AudioManager.isSoundEnabled)
        {
            LannoLin.Controllers.GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(LifeParticleSound_1);
        }
        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1.2f);
        plusOneLife.transform.DOMove(transform.Find("Top-Panel/Panel/life-button-panel/btn-life/Image-heart/Text-LivesCount").transform.position, 0.5f).SetDelay(0.5f).OnComplete(() =>
        {
            LifeController.Instance.AddLife(life);
            LifeController.Instance.RefreshTimerData();
            if (LannoLin.Controllers.AudioManager.isSoundEnabled)
            {
                LannoLin.Controllers.GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(LifeParticleSound);
            }
        });
    }

    /// <summary>
    /// Video reward effect. The video_gift screen is spawned, and after 0.6 s its PlusOne part
    /// shows and flies to the lives counter, adding one life on arrival. The tween ends about 1.9 s
    /// in (0.3 + 0.6 + 0.5 delay + 0.5 move), just before the screen is despawned at about 2.0 s.
    /// Input stays off throughout and is then blocked for 1.6 s more.
    /// </summary>
    IEnumerator OnWatchVideoComplete()
    {
        LannoLin.Controllers.InputController.Instance.DisableInput();
        yield return new WaitForSeconds(0.3f);

        GameObject plusOneLife = GameController.instance.SpawnUIScreen("video_gift");
        plusOneLife.transform.SetParent(transform);
        plusOneLife.transform.localScale = Vector3.one;
        plusOneLife.transform.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 0, -200);
        plusOneLife.transform.Find("Image").GetComponent<CanvasGroup>().alpha = 1f;
        plusOneLife.gameObject.SetActive(true);
        LannoLin.Controllers.InputController.Instance.DisableInput();
        yield return new WaitForSeconds(0.6f);
        if (LannoLin.Controllers.AudioManager.isSoundEnabled)
        {
            LannoLin.Controllers.GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(GiftBoxOpen);
        }
        plusOneLife.transform.Find("PlusOne").gameObject.SetActive(true);
        LannoLin.Controllers.InputController.Instance.DisableInput();
        plusOneLife.transform.Find("PlusOne").transform.DOMove(transform.Find("Top-Panel/Panel/life-button-panel/btn-life/Image-heart/Text-LivesCount").transform.position, 0.5f).SetDelay(0.5f)
            .OnComplete(() =>
            {
            plusOneLife.transform.Find("PlusOne/plus_one_collect").gameObject.SetActive(true);
            LifeController.Instance.AddLife(1);
            LifeController.Instance.RefreshTimerData();
            if (LannoLin.Controllers.AudioManager.isSoundEnabled)
            {
                LannoLin.Controllers.GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(LifeParticleSound);
            }
        });
        yield return new WaitForSeconds(1.1f);
        LannoLin.Controllers.InputController.Instance.DisableInputForDelay(1.6f);
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Same x reset as OnScrollComplete.
    /// </summary>
    void OnEventSAcrollComplete()
    {
        currentScrollrect.content.anchoredPosition = new Vector2(0, currentScrollrect.content.anchoredPosition.y);
    }
}
