/*
 * Runs the pause and intro popups and the settings panel opened from the pause button. GamePlay's
 * pause and intro events make the popup play a sound, enable its bubble and mixer animators and
 * fire "ObjectBubble_In". A delayed coroutine then fires "Exit", raises
 * OnPopUpObjectPauseScreenDespawn and hides the screen. OnPauseButtonPressed toggles the settings
 * panel on the static isPauseScreenOpen flag, through activatePanel/OpenSettingsPanel and
 * DeactivateSettingPanel/CloseSettingsPanel. Coroutines are started by name so they can be stopped
 * by name, and each transition locks input briefly through InputController.DisableInputForDelay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Pause : MonoBehaviour
{
    #region Variables

    [SerializeField] Button mainButton;
    [SerializeField] GameObject SettingContent;
    public GameObject PauseScreen;
    [SerializeField] GameObject IntroScreen;

    /// <summary>
    /// Static, so it is shared by every Pause. activatePanel sets it true after its delay, and
    /// DeactivateSettingPanel and DisableSettingPanel set it false. OnPauseButtonPressed reads it
    /// to decide whether to open or close.
    /// </summary>
    public static bool isPauseScreenOpen;
    /// <summary>
    /// Raised whenever a popup starts its exit animation. Callers check it for null first, since it
    /// has no subscribers until someone adds one.
    /// </summary>
    public static event Action OnPopUpObjectPauseScreenDespawn;
    /// <summary>
    /// Set by OnbackButtonPressed just before it calls DeactivateSettingPanel, so that one close
    /// skips sliding PowerContent back and resetting mainButton's sorting order.
    /// DeactivateSettingPanel clears it again.
    /// </summary>
    public bool IsPauseBackbuttonPressed;
    /// <summary>
    /// Records whether music was on when paused. If music was already off, OnPauseMusicStatus sets
    /// this false, and OffPauseMusicStatus then leaves music off instead of toggling it on.
    /// </summary>
    bool isMusicStatus = true;
    public static bool temp = true;
    [SerializeField] AudioClip PauseObjectSound;
    public static Pause instance = null;

    #endregion

    #region Unity_Methods

    void Awake()
    {
        //Check if instance already exists
        if (instance != null)
            //if instance is set so destroy this object instance
            Destroy(gameObject);
        else
            instance = this;
    }

    /// <summary>
    /// Handlers are added on every enable and removed in OnDisable, so they never stack and a
    /// disabled Pause gets no events.
    /// </summary>
    void OnEnable()
    {
        GamePlay.OnPauseScreenAnimation += GamePlay_OnPauseScreenAnimation;
        GamePlay.OnIntroScreenAnimation += GamePlay_OnIntroScreenAnimation;
        mainButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// The sound goes through GameUIController's AudioSource and only plays when sound is enabled.
    /// </summary>
    void GamePlay_OnIntroScreenAnimation()
    {
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(PauseObjectSound);
        }
        IntroScreen.gameObject.SetActive(true);
        // The Animator is enabled first because isActiveAndEnabled also needs it enabled. The
        // check can still fail if the animator's object is inactive, and then the trigger is
        // skipped rather than set on an inactive animator.
        IntroScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().enabled = true;

        if (IntroScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            IntroScreen.GetComponent<PauseButton>().BubbleAnim.SetTrigger("ObjectBubble_In");
        }

        IntroScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().enabled = true;
        if (IntroScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            IntroScreen.GetComponent<PauseButton>().MixerAnim.SetTrigger("ObjectBubble_In");
        }
        // Started by name with a 2.5 second delay, so the intro stays on screen for 2.5 seconds
        // before exiting.
        StartCoroutine("IntroScreenAnimation", 2.5f);
    }

    public IEnumerator IntroScreenAnimation(float Delay)
    {
        yield return new WaitForSeconds(Delay);
       
        // Checked only after the delay. If input is locked and the intro was already hidden,
        // nothing happens and the coroutine just ends.
        if (InputController.canInput || IntroScreen.gameObject.activeSelf)
        {

            // The 0.5 second lock covers the exit trigger and the 0.3 second wait below.
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            IntroScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().enabled = true;
            IntroScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().enabled = true;

            if (IntroScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().isActiveAndEnabled)
            {
                IntroScreen.GetComponent<PauseButton>().BubbleAnim.SetTrigger("Exit");
            }
            if (IntroScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().isActiveAndEnabled)
            {
                IntroScreen.GetComponent<PauseButton>().MixerAnim.SetTrigger("Exit");
            }

            // Unlike the pause path, the despawn event here fires only while the intro is still
            // active.
            if (OnPopUpObjectPauseScreenDespawn != null && IntroScreen.gameObject.activeSelf)
            {
                OnPopUpObjectPauseScreenDespawn();
            }
            // Gives the "Exit" animation 0.3 seconds to play before the object is deactivated.
            yield return new WaitForSeconds(0.3f);
            IntroScreen.gameObject.SetActive(false);
        }
    }

   
    /// <summary>
    /// The pause popup also shows the blackout overlay and restarts its DOTween animation with id
    /// "0". The exit path later restarts id "1".
    /// </summary>
    void GamePlay_OnPauseScreenAnimation()
    {
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(PauseObjectSound);
        }
        PauseScreen.SetActive(true);
        PauseScreen.transform.Find("img-Blackout").gameObject.SetActive(true);
        (PauseScreen.transform.Find("img-Blackout")).GetComponent<DOTweenAnimation>().DORestartById("0");
        PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().enabled = true;
        if (PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            PauseScreen.GetComponent<PauseButton>().BubbleAnim.SetTrigger("ObjectBubble_In");
        }
        PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().enabled = true;
        if (PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            PauseScreen.GetComponent<PauseButton>().MixerAnim.SetTrigger("ObjectBubble_In");
        }
        // Auto-dismiss after 2 seconds. BlackScreenFadeOut can restart it with no wait.
        StartCoroutine("PauseScreenAnimation", 2f);
    }

    /// <summary>
    /// The input-or-visible check runs before the wait here, whereas the intro checks after it. The
    /// pause screen is found by its path under GamePlay_UI, not through the PauseScreen field.
    /// </summary>
    IEnumerator PauseScreenAnimation(float Delay)
    {
        if (InputController.canInput || (GamePlay_UI.instance.transform.Find("BottomContent/PauseScreen")).gameObject.activeSelf)
        {

            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            yield return new WaitForSeconds(Delay);
            // Only the timed dismissal turns off the blackout's raycast blocking early. For
            // example, Delay 2 passes the 1.9 test, but Delay 0 from BlackScreenFadeOut does not,
            // so the blackout keeps blocking until PauseScreenFalse.
            if (Delay >= 1.9f)
                (PauseScreen.transform.Find("img-Blackout")).GetComponent<Image>().raycastTarget = false;
            PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().enabled = true;
            PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().enabled = true;
            if (PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().isActiveAndEnabled)
            {
                PauseScreen.GetComponent<PauseButton>().BubbleAnim.SetTrigger("Exit");
            }
            if (PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().isActiveAndEnabled)
            {
                PauseScreen.GetComponent<PauseButton>().MixerAnim.SetTrigger("Exit");
            }
            if (OnPopUpObjectPauseScreenDespawn != null)
            {
                OnPopUpObjectPauseScreenDespawn();
            }
            (PauseScreen.transform.Find("img-Blackout")).GetComponent<DOTweenAnimation>().DORestartById("1");
            // The cannon coroutine runs on this MonoBehaviour, so deactivating this object would
            // stop it.
            StartCoroutine(GamePlay.instance.startCannonAnim());
            yield return new WaitForSeconds(0.3f);

            // A zero delay hides the screen on the next frame and restores the blackout's raycast
            // target.
            StartCoroutine("PauseScreenFalse", 0f);

        }
    }

    /// <summary>
    /// Restarts the pause coroutine with Delay 0 to skip the 2 second wait. StopCoroutine by name
    /// works only because the coroutine was started by name.
    /// </summary>
    public void BlackScreenFadeOut()
    {
        if (InputController.canInput)
        {
            StopCoroutine("PauseScreenAnimation");
            StartCoroutine("PauseScreenAnimation", 0f);
        }
    }
    void OnDisable()
    {
        GamePlay.OnPauseScreenAnimation -= GamePlay_OnPauseScreenAnimation;
        GamePlay.OnIntroScreenAnimation -= GamePlay_OnIntroScreenAnimation;
    }

    #endregion

    #region CustomMethods

    /// <summary>
    /// Time scale is reset to 1 on every press, even when all the guards below block the toggle.
    /// </summary>
    public void OnPauseButtonPressed()
    {
        Time.timeScale = 1;


        if (!GamePlay.instance.IsHelpOpen)
        {
            if (InputController.canInput)
            {
                if (DrawLine3.instance != null)
                {

                    // The toggle runs only when DrawLine3's line renderer is hidden.
                    if (!DrawLine3.instance.linerenderer.gameObject.activeSelf)
                    {
                        // A pause that comes from the back button skips the tap effect and the 1
                        // second input lock.
                        if (!GamePlay.instance.IsPauseFrombackbutton)
                        {
                            Singleton<InputController>.Instance.DisableInputForDelay(1f);
                            GameUIController.instance.OnButtonTap(mainButton, GameUIController.ButtonType.Blue_Circle, true);
                        }
                        if (!isPauseScreenOpen)
                        {
                            // Opening is blocked by an open popup or level complete, an active
                            // booster, or the fan object. Closing has no such checks.
                            if (!GamePlay_UI.IsAnyPopCallOrLevelcomplete && !GamePlay.instance.isBooster && !GamePlay_UI.instance.isFanObject)
                            {
                                ActivateSettingPanel();
                            }
                        }
                        else
                        {
                            DeactivateSettingPanel();
                        }
                    }
                }
            }
        }

        // In video capture mode CreatorUI is shown on every press, whatever the guards above
        // decided.
        if (Constants.isVideoCapture)
        {
            GameController.instance.UICanvas.transform.Find("CreatorUI").gameObject.SetActive(true);
        }
        
    }

    /// <summary>
    /// Downloads an image and makes a sprite from the whole texture, with a centred pivot and 100
    /// pixels per unit, for the movable background.
    /// </summary>
    IEnumerator loadImage()
    {
        WWW www = new WWW("http://levels.example/Test-Levels/BubbleShooter/Designer/bg.jpg");
        yield return www;
        GamePlay.instance.gameObject.transform.Find("BG/MiddlePanel/MovableBg").GetComponent<SpriteRenderer>().sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f), 100);
    }

    private void ActivateSettingPanel()
    {
        // Started by name, like the other coroutines in this class.
        StartCoroutine("activatePanel");
    }

    private IEnumerator activatePanel()
    {
        // isPauseScreenOpen becomes true only after this 0.2 second wait. The 1 second input lock
        // from OnPauseButtonPressed covers the gap.
        yield return new WaitForSeconds(0.2f);
        PauseScreen.transform.Find("Main-Content/LevelBanner").gameObject.SetActive(true);
        PauseScreen.SetActive(true);
        PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().enabled = true;
        PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().enabled = true;
        if (PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            PauseScreen.GetComponent<PauseButton>().BubbleAnim.SetTrigger("ObjectBubble_In");
        }
        if (PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            PauseScreen.GetComponent<PauseButton>().MixerAnim.SetTrigger("ObjectBubble_In");
        }
        SettingContent.SetActive(true);
        OpenSettingsPanel();
        isPauseScreenOpen = true;
        // This object's Image acts as a backdrop. mainButton's Canvas moves to sorting order 6 so
        // it draws above the backdrop and can still close the panel.
        GetComponent<Image>().enabled = true;
        mainButton.GetComponent<Canvas>().sortingOrder = 6;
        // Slides PowerContent to y -145 over 0.3 seconds, ignoring time scale, with
        // OnProgressPowerButton applying each step. DeactivateSettingPanel slides it back to -33.
        iTween.ValueTo(transform.parent.Find("PowerContent").gameObject, iTween.Hash(
            "from", transform.parent.Find("PowerContent").transform.GetComponent<RectTransform>().anchoredPosition3D,
            "to", new Vector3(0, -145, 0),
            "time", 0.3f,
            "easeType", iTween.EaseType.linear,
            "onupdate", "OnProgressPowerButton",
            "onupdatetarget", gameObject,
            "ignoretimescale", true));

        yield return new WaitForSeconds(0.4f);
    }
   
    void OpenSettingsPanel()
    {
        float dl = 0.0f;

        // GetComponentsInChildren skips inactive children by default, so buttons hidden earlier
        // are left out. The list is reversed so the last child starts animating first.
        List<Button> btnSettings = SettingContent.GetComponentsInChildren<Button>().ToList();
        btnSettings.Reverse();

        // The 3D touch button and its parent row are hidden when the device lacks touch pressure
        // or AudioManager marks 3D touch unavailable.
        if (!Input.touchPressureSupported || !AudioManager.is3DTouchAvailable)
        {
            Button buttonToRemove = btnSettings.Find(o => o.name == "btn-3dTouch");

            if (buttonToRemove != null)
            {
                buttonToRemove.gameObject.SetActive(false);
                buttonToRemove.transform.parent.gameObject.SetActive(false);
            }
        }

        if (!AudioManager.isVibrateSupported)
        {
            Button buttonToRemove = btnSettings.Find(o => o.name == "btn-vibrate");

            if (buttonToRemove != null)
            {
                buttonToRemove.gameObject.SetActive(false);
                buttonToRemove.transform.parent.gameObject.SetActive(false);
            }
        }

        //Animating the setting buttons
        foreach (Button btnSetting in btnSettings)
        {
            // Staggered scale-in. For example, with four buttons the delays are 0, 0.05, 0.10 and
            // 0.15, and each tween takes 0.15, so the last one finishes at 0.30 seconds.
            btnSetting.transform.DOScale(Vector3.one, 0.15f).SetDelay(dl);
            dl += 0.05f;
        }
    }

    /// <summary>
    /// Scales the buttons to zero in child order, not reversed. Only buttons whose parent row is
    /// active add to the delay, so hidden rows leave no gap in the stagger.
    /// </summary>
    void CloseSettingsPanel()
    {
        float dl = 0.0f;

        List<Button> btnSettings = SettingContent.GetComponentsInChildren<Button>().ToList();
        foreach (Button btnSetting in btnSettings)
        {
            if (btnSetting.transform.parent.gameObject.activeSelf)
            {
                btnSetting.transform.DOScale(Vector3.zero, 0.15f).SetDelay(dl);
                dl += 0.05f;
            }
        }
    }

    /// <summary>
    /// These three methods are iTween update callbacks. Each takes the interpolated Vector3 and
    /// writes it to one transform property.
    /// </summary>
    void OnProgressMainButton(Vector3 value)
    {
        mainButton.GetComponent<RectTransform>().anchoredPosition3D = value;
    }

    void OnProgressPowerButton(Vector3 value)
    {
        transform.parent.Find("PowerContent").GetComponent<RectTransform>().anchoredPosition3D = value;
    }

    void OnProgressPauseScreen(Vector3 value)
    {
        PauseScreen.GetComponent<RectTransform>().localScale = value;
    }

    /// <summary>
    /// A pending SetTimeScaleZero on PauseTime is cancelled first, so time cannot freeze after the
    /// panel closes. Time scale is then forced to 1.
    /// </summary>
    public void DeactivateSettingPanel()
    {

        if (PauseScreen.GetComponent<PauseTime>().IsInvoking("SetTimeScaleZero"))
        {
            PauseScreen.GetComponent<PauseTime>().CancelInvoke("SetTimeScaleZero");
        }
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        Time.timeScale = 1;

        PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().enabled = true;
        PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().enabled = true;
        // Hides the backdrop that activatePanel enabled.
        GetComponent<Image>().enabled = false;

        if (PauseScreen.GetComponent<PauseButton>().BubbleAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            PauseScreen.GetComponent<PauseButton>().BubbleAnim.SetTrigger("Exit");
        }
        if (PauseScreen.GetComponent<PauseButton>().MixerAnim.GetComponent<Animator>().isActiveAndEnabled)
        {
            PauseScreen.GetComponent<PauseButton>().MixerAnim.SetTrigger("Exit");
        }
        if (OnPopUpObjectPauseScreenDespawn != null)
        {
            OnPopUpObjectPauseScreenDespawn();
        }
        // Cleared at once, although PauseScreen stays active for 0.3 more seconds until
        // PauseScreenFalse runs.
        isPauseScreenOpen = false;
        CloseSettingsPanel();

        if (!IsPauseBackbuttonPressed)
        {
            mainButton.GetComponent<Canvas>().sortingOrder = 0;
            iTween.ValueTo(transform.parent.Find("PowerContent").gameObject, iTween.Hash(
            "from", transform.parent.Find("PowerContent").transform.GetComponent<RectTransform>().anchoredPosition3D,
            "to", new Vector3(0, -33, 0),
            "time", 0.3f,
            "easeType", iTween.EaseType.linear,
            "onupdate", "OnProgressPowerButton",
            "onupdatetarget", gameObject,
            "ignoretimescale", true));
        }
        else
        {
            IsPauseBackbuttonPressed = false;
        }
        // OnbackButtonPressed sets this back to true after calling this method, so that call order
        // decides the final value on the back-button path.
        GamePlay.IsLevelComplete = false;

        StartCoroutine("PauseScreenFalse", 0.3f);
    }

    /// <summary>
    /// Restores the blackout's raycast blocking before hiding it, so the next time it is shown it
    /// blocks touches from the start.
    /// </summary>
    IEnumerator PauseScreenFalse(float delay)
    {
        yield return new WaitForSeconds(delay);
        (PauseScreen.transform.Find("img-Blackout")).GetComponent<Image>().raycastTarget = true;
        PauseScreen.SetActive(false);
        PauseScreen.transform.Find("img-Blackout").gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike DeactivateSettingPanel, this hides SettingContent directly, with no animation, and
    /// makes the backdrop fully transparent.
    /// </summary>
    void DisableSettingPanel()
    {
        SettingContent.SetActive(false);
        GetComponent<Image>().enabled = false;
        GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        isPauseScreenOpen = false;

    }

    /// <summary>
    /// Marks the close as a back-button close, closes the panel, locks input for 0.5 seconds, then
    /// shows one quit screen chosen from tournament state.
    /// </summary>
    public void OnbackButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            IsPauseBackbuttonPressed = true;
            DeactivateSettingPanel();
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GamePlay.IsLevelComplete = true;
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle, true);

            // A running special theme shows a tournament quit confirmation: the Level_5 variant if
            // that tournament is active, otherwise the Level_10 one, each spawned after 1.75
            // seconds.
            if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
            {
                if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_5_QuitConfirm", false, 1.75f);
                }
                else
                {
                    GameController.instance.SpawnUIScreen("LevelTournament_10_QuitConfirm", false, 1.75f);
                }
            }
            else if (Singleton<CrownTournamentManager>.Instance != null && CrownTournamentManager.IsCrownTournamentRunning
                    && PlayerPrefs.GetInt("CrownTournamentLevel", 0) >= 1
                    && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && PlayerPrefs.GetInt("LastPlayedLevel") != UserProfile.TotalLevels)
            {
                // The crown tournament quit screen is used only when that tournament is running,
                // the saved crown level is at least 1, the current level is the last unlocked one,
                // and the last played level is not the final level.
                GameController.instance.SpawnUIScreenWithDealy("QuitLevel_CrownTournament", 1, 0.2f, false);
            }
            else
            {
                GameController.instance.SpawnUIScreenWithDealy("QuitLevel", 1, 0.2f, false);
            }
        }
    }

    /// <summary>
    /// Turns music off for the pause if it is on. Otherwise it records that music was already off,
    /// so it is not turned on again later.
    /// </summary>
    void OnPauseMusicStatus()
    {
        if (AudioManager.isMusicEnabled)
        {
            AudioManager.ToggleMusicStatus();
        }
        else
        {
            isMusicStatus = false;
        }
    }

    /// <summary>
    /// Turns music back on only if OnPauseMusicStatus turned it off. In every other case it resets
    /// isMusicStatus to true for the next pause.
    /// </summary>
    void OffPauseMusicStatus()
    {
        if (!AudioManager.isMusicEnabled && isMusicStatus)
        {
            AudioManager.ToggleMusicStatus();
        }
        else
        {
            isMusicStatus = true;
        }
    }

    #endregion
}
