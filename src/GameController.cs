/*
 * Runs the UI screen flow. Screens are prefabs under "Prefabs/UIScreens 1", made as children of
 * UICanvas under their plain name: a full screen is kept and shown again on its next spawn, a popup is
 * destroyed once it has closed and comes as a new copy. The shown ones
 * sit on StackManager's popup stack: a spawn pushes, a despawn pops the top and lets its
 * UIScreenTransition play out before the screen is switched off. A full screen (the episode map,
 * gameplay) clears the stack under a loading cover. Every spawn and finished despawn is announced
 * through the two status events. It also holds the values screens hand to each other (boosts,
 * objectives, the screen to return to) and the daily clock of the subscription rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;

[RequireComponent(typeof(StackManager))]
public class GameController : MonoBehaviour
{
    public static GameController instance;

    /// <summary>
    /// (spawned, screen): true when a screen is shown, false once it has been switched off.
    /// </summary>
    public static event Action<bool, GameObject> EpisodeScreenStatusUpdateEvent;
    /// <summary>
    /// (spawned, screen name), raised together with EpisodeScreenStatusUpdateEvent.
    /// </summary>
    public static event Action<bool, string> GameplayScreenStatusUpdateEvent;

    public static bool IsfirstLevelUnlock;
    public static bool IsFirstLevelCompleted;
    /// <summary>
    /// Set by SubscriptionTimerCheckOnLaunch when a day of the subscription rewards has passed;
    /// the rescue screen clears it once the new day's reward is used.
    /// </summary>
    public static bool dayHasPassed;
    public static int OnfireFillCountWithoutUse;

    const string ScreenFolder = "Prefabs/UIScreens 1/";
    const string ShopScreenName = "SilverCoinShop_2";
    const string QuitScreenName = "QuitConfirmGame";

    public Canvas UICanvas;
    public Camera UICamera;

    [HideInInspector]
    public GameObject episodescreen;

    /// <summary>
    /// The screen a shop or offer goes back to when it closes; empty when there is none.
    /// </summary>
    [HideInInspector]
    public string LastScreen_Object = string.Empty;
    [HideInInspector]
    public string PopUpScreen = string.Empty;
    [HideInInspector]
    public string TournamentScreenName = string.Empty;

    [HideInInspector]
    public bool isSidePanelOpen;
    [HideInInspector]
    public bool IsLevelQuitPressed;
    [HideInInspector]
    public bool IsSubscriptionQuitSurepress;
    [HideInInspector]
    public bool DoCheckTournamentCloseFlow;
    [HideInInspector]
    public bool IsRestoreInApp;
    [HideInInspector]
    public bool CallBoost;

    [HideInInspector]
    public int UnlockEpisodeNumber = -1;
    [HideInInspector]
    public int totalRemainingMovesLevelComplete;

    /// <summary>
    /// The level's objectives, one flag per objective type, as the level XML lists them.
    /// </summary>
    [HideInInspector]
    public bool[] objectivesList = new bool[0];

    /// <summary>
    /// The four pre-level boosts picked on the boost screen, by slot.
    /// </summary>
    public BoostSeq[] boost_seq_list = new BoostSeq[] { new BoostSeq(), new BoostSeq(), new BoostSeq(), new BoostSeq() };

    StackManager stackManager;

    string loadingScreenName = string.Empty;
    float loadingScreenTime;
    readonly List<string> fullScreenNames = new List<string>();

    public Stack<GameObject> GameWindowStack
    {
        get { return stackManager.PopupStack; }
    }

    void Awake()
    {
        instance = this;
        stackManager = GetComponent<StackManager>();
    }

    void OnEnable()
    {
        InputController.OnDespawnUIScreen += DespawnUIScreen;
    }

    void OnDisable()
    {
        InputController.OnDespawnUIScreen -= DespawnUIScreen;
    }

    #region Screens

    /// <summary>
    /// Shows the named screen on top and returns it. A full screen first puts up the loading cover
    /// for loadingTime seconds and switches off every screen on the stack, so it becomes the only
    /// one; loadingTime is not used for the other screens.
    /// </summary>
    public GameObject SpawnUIScreen(string screenName, bool isFullScreen = false, float loadingTime = 1.75f)
    {
        if (screenName == loadingScreenName)
        {
            // The loading cover put up by SetLoadingScreenData stays for the time given there.
            loadingTime = loadingScreenTime;
            loadingScreenName = string.Empty;
            GameUIController.instance.ShowLoadingScreen(loadingTime);
        }
        else if (isFullScreen)
        {
            GameUIController.instance.ShowLoadingScreen(loadingTime);
        }

        if (isFullScreen)
        {
            if (!fullScreenNames.Contains(screenName))
            {
                fullScreenNames.Add(screenName);
            }
            while (PeekScreen() != null)
            {
                OnUIScreenScreenDespawnDone(PopScreeen());
            }
        }

        Transform loaded = UICanvas.transform.Find(screenName);
        // A popup no longer shown (closed this frame, or switched off without a despawn) comes again as a new
        // copy of its prefab: the popups do their work as they are made (a board fills once, the crown status
        // plays its progress in Start). The full screens (the map, the gameplay) keep theirs, with what other
        // screens handed them while they were hidden.
        if (loaded != null && !isFullScreen && !loaded.gameObject.activeSelf)
        {
            DestroyImmediate(loaded.gameObject);
            loaded = null;
        }
        GameObject screen = loaded != null ? loaded.gameObject : LoadUIScreen(screenName);
        screen.transform.SetParent(UICanvas.transform, false);
        screen.transform.SetAsLastSibling();
        screen.SetActive(true);
        stackManager.SendMessage("PushObject", screen);

        if (screenName == "EpisodeScreen")
        {
            episodescreen = screen;
        }

        UIScreenTransition transition = screen.GetComponent<UIScreenTransition>();
        if (transition != null)
        {
            transition.StartCoroutine("CompleteScreenSpawn");
        }

        Singleton<SessionManager>.Instance.UpdateScreenFlow(screenName);
        if (EpisodeScreenStatusUpdateEvent != null)
        {
            EpisodeScreenStatusUpdateEvent(true, screen);
        }
        if (GameplayScreenStatusUpdateEvent != null)
        {
            GameplayScreenStatusUpdateEvent(true, screen.name);
        }
        return screen;
    }

    /// <summary>
    /// Spawns the screen after delay seconds, which lets the screen closing before it finish.
    /// </summary>
    public void SpawnUIScreenWithDealy(string screenName, float loadingTime = 1f, float delay = 0.2f, bool isFullScreen = false)
    {
        StartCoroutine(SpawnUIScreenAfterDelay(screenName, loadingTime, delay, isFullScreen));
    }

    IEnumerator SpawnUIScreenAfterDelay(string screenName, float loadingTime, float delay, bool isFullScreen)
    {
        yield return new WaitForSeconds(delay);
        SpawnUIScreen(screenName, isFullScreen, loadingTime);
    }

    /// <summary>
    /// Makes a new copy of the screen prefab under UICanvas, named after it, without showing it
    /// through the stack.
    /// </summary>
    public GameObject LoadUIScreen(string screenName)
    {
        GameObject screen = (GameObject)Instantiate(Resources.Load(ScreenFolder + screenName), UICanvas.transform);
        screen.name = screenName;
        return screen;
    }

    /// <summary>
    /// Opens the coin shop.
    /// </summary>
    public void OpenShopScreen(float loadingTime = 1f, float delay = 0.2f, bool isFullScreen = false)
    {
        SpawnUIScreenWithDealy(ShopScreenName, loadingTime, delay, isFullScreen);
    }

    /// <summary>
    /// Puts up the loading cover for a screen that comes later (after an ad, for one). The cover
    /// stays until that screen is spawned, then for loadTime seconds more.
    /// </summary>
    public void SetLoadingScreenData(float loadTime, string screenName)
    {
        loadingScreenTime = loadTime;
        loadingScreenName = screenName;
        GameUIController.instance.ShowLoadingScreen();
    }

    public GameObject PeekScreen()
    {
        return stackManager.PeekObject();
    }

    /// <summary>
    /// Takes the top screen off the stack without switching it off.
    /// </summary>
    public GameObject PopScreeen()
    {
        return stackManager.PopObject();
    }

    /// <summary>
    /// Closes the top screen. isForceDespawn is false for the device back key: the top screen is
    /// asked first through its OnBackButton, and on the last screen the quit confirmation opens
    /// instead.
    /// </summary>
    public void DespawnUIScreen(bool isForceDespawn = true)
    {
        GameObject screen = PeekScreen();
        if (screen == null)
        {
            return;
        }
        if (!isForceDespawn)
        {
            if (!IsBackAllowed(screen))
            {
                return;
            }
            if (GameWindowStack.Count == 1)
            {
                SpawnUIScreen(QuitScreenName);
                return;
            }
        }

        // (The quit warning leads to the failed screen, which closes on the map in its turn.)
        bool levelLeft = GamePlay.IsLevelComplete && screen.name.StartsWith("LevelTournament_") && !screen.name.EndsWith("_QuitConfirm");
        PopScreeen();
        UIScreenTransition transition = screen.GetComponent<UIScreenTransition>();
        if (transition != null)
        {
            transition.CompleteScreenDespawn();
        }
        else
        {
            OnUIScreenScreenDespawnDone(screen);
        }
        // A level tournament's result screen closes on the tournament's map, as a level's result screens do.
        if (levelLeft && PeekScreen() != null && PeekScreen().name == "GamePlayParent")
        {
            SpawnUIScreen("EpisodeScreen", true, 1f);
        }
    }

    /// <summary>
    /// A screen that handles the back key itself has a bool OnBackButton() (OnBackButtonPressed()
    /// on the subscription screens); false keeps it open.
    /// </summary>
    bool IsBackAllowed(GameObject screen)
    {
        foreach (MonoBehaviour behaviour in screen.GetComponentsInChildren<MonoBehaviour>())
        {
            MethodInfo handler = behaviour.GetType().GetMethod("OnBackButton", Type.EmptyTypes);
            if (handler == null)
            {
                handler = behaviour.GetType().GetMethod("OnBackButtonPressed", Type.EmptyTypes);
            }
            if (handler != null && handler.ReturnType == typeof(bool))
            {
                return (bool)handler.Invoke(behaviour, null);
            }
        }
        return true;
    }

    /// <summary>
    /// The end of a despawn: the screen is switched off and the status events go out. A full screen
    /// stays under UICanvas for its next spawn; a popup is done with: it is destroyed on the next
    /// frame, once what it handed on as it was switched off has run (the coin shop's next offer, an
    /// Invoke at no delay), and with it what it still had going (the spot ad's carousel). The quit
    /// confirmation alone stays switched off, as it leaves the game 0.15 s after it has closed. The
    /// stack is left as it is.
    /// </summary>
    public void OnUIScreenScreenDespawnDone(GameObject screen)
    {
        screen.SetActive(false);
        if (!fullScreenNames.Contains(screen.name) && screen.name != QuitScreenName)
        {
            StartCoroutine(DestroyClosedPopup(screen));
        }
        if (EpisodeScreenStatusUpdateEvent != null)
        {
            EpisodeScreenStatusUpdateEvent(false, screen);
        }
        if (GameplayScreenStatusUpdateEvent != null)
        {
            GameplayScreenStatusUpdateEvent(false, screen.name);
        }
    }

    IEnumerator DestroyClosedPopup(GameObject screen)
    {
        yield return null;
        if (screen != null && !screen.activeSelf)
        {
            Destroy(screen);
        }
    }

    /// <summary>
    /// The rescue screen leaves with its "1" tweens on Main-Content; it is switched off once the
    /// longest of them has played.
    /// </summary>
    IEnumerator OnUIScreenRescueDespawnDone(GameObject screen)
    {
        float wait = 0f;
        foreach (DOTweenAnimation anim in screen.transform.Find("Main-Content").GetComponents<DOTweenAnimation>())
        {
            if (anim.id == "1")
            {
                wait = Mathf.Max(wait, anim.delay + anim.duration);
            }
        }
        yield return new WaitForSeconds(wait);
        OnUIScreenScreenDespawnDone(screen);
    }

    #endregion

    #region Subscription

    /// <summary>
    /// Starts a new day of the subscription rewards from now.
    /// </summary>
    public void SubScriptionStartTime()
    {
        PlayerPrefs.SetString("SubScriptionStartTime", IpAddressManager.Instance.GetCurrentServerTime().ToString());
        PlayerPrefs.SetString("SubScriptionStartUnbiasedTime", UnbiasedTime.Instance.Now().ToUniversalTime().ToString());
        dayHasPassed = false;
    }

    /// <summary>
    /// While a subscription runs, a day or more since the rewards' day started sets dayHasPassed
    /// and starts the next day from now.
    /// </summary>
    public void SubscriptionTimerCheckOnLaunch()
    {
        if (!Singleton<SubscriptionController>.Instance.isSubscriptionAvailable || !PlayerPrefs.HasKey("SubScriptionStartTime"))
        {
            return;
        }
        DateTime start = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("SubScriptionStartTime"), "SubScriptionStartUnbiasedTime");
        if ((UserProfile.instance.GetCurrentTime() - start).TotalDays >= 1)
        {
            SubScriptionStartTime();
            dayHasPassed = true;
        }
    }

    #endregion
}
