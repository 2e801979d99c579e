/*
 * Keeps one scene-wide controller for background music, UI sound effects, loading overlays,
 * phone-size detection and local notifications. Music runs through one AudioSource: the Play,
 * Pause and Stop methods pick a clip by screen type and hand off to EnableBGMusic, PauseBGMusic or
 * DisableBGMusic, and starting music fades the volume in with a DOTween tween. Loading overlays
 * are shown directly and hidden later through Invoke by method name, so renaming those methods
 * silently breaks the timers. Notifications are scheduled when the app goes to the background and
 * cancelled shortly after it returns, with the pauseCalled flag pairing the two.
 */
using DG.Tweening;
using DG.Tweening.Core;
using LannoLin;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LannoLin.Controllers
{
  public class GameUIController : MonoBehaviour
  {
    /// <summary>
    /// Chooses which clip the music methods use; MainScreen matches no branch in them, so passing
    /// it leaves the music untouched.
    /// </summary>
    public enum ScreenType
    {
      MainScreen,
      EpisodeScreen,
      GamePlay
    }

    /// <summary>
    /// Tap-sound category passed to OnButtonTap; only close_button and the Blue, Orange and Red
    /// circles are singled out there.
    /// </summary>
    public enum ButtonType
    {
      Blue_type_1,
      Blue_type_2,
      Green_type_1,
      Green_type_big,
      Green_Circle,
      Orange_type_1,
      Pink_type_1,
      Blue_Circle,
      Red_Circle,
      Orange_Circle,
      close_button,
      None
    }

    public AudioSource UIBGMusic;
    /// <summary>
    /// Indexed at 0 and 2 by the gameplay music methods, so it needs at least three entries.
    /// </summary>
    public AudioClip[] BGMusic;
    [SerializeField]
    private AudioClip Episode_Bg_Music;
    public GameObject loadingScreen;
    private static GameUIController _instance;
    [SerializeField]
    private AudioClip PopupTransition;
    [SerializeField]
    private AudioClip LevelFailTransition;
    public AudioClip Button;
    [SerializeField]
    private AudioClip SidePanelPopupSound;
    public GameObject loadingHintScreen;
    /// <summary>
    /// Set once GetScreen has run, after which isPhone returns the cached _isPhone without
    /// measuring again.
    /// </summary>
    private bool isScreenDetected;
    private bool _isPhone;
    /// <summary>
    /// Marks that the background handler has run for the current pause, so repeated pause or resume
    /// callbacks each act once per cycle.
    /// </summary>
    private bool pauseCalled;

    /// <summary>
    /// Lazily finds the scene's controller on first access, and again after the cached one is
    /// destroyed, since Unity's == null is true for destroyed objects.
    /// </summary>
    public static GameUIController instance
    {
      get
      {
        if ((UnityEngine.Object) GameUIController._instance == (UnityEngine.Object) null)
          GameUIController._instance = (GameUIController) UnityEngine.Object.FindObjectOfType(typeof (GameUIController));
        return GameUIController._instance;
      }
    }

    /// <summary>
    /// A value set before the first read is replaced on that read, because the setter leaves
    /// isScreenDetected false and the getter then measures.
    /// </summary>
    public bool isPhone
    {
      get
      {
        if (this.isScreenDetected)
          return this._isPhone;
        return this.GetScreen();
      }
      set
      {
        this._isPhone = value;
      }
    }

    private void Awake()
    {
      // A controller on a different GameObject from the existing instance destroys its own object,
      // so the first one stays the instance.
      if ((UnityEngine.Object) GameUIController._instance != (UnityEngine.Object) null && (UnityEngine.Object) GameUIController._instance.gameObject != (UnityEngine.Object) this.gameObject)
      {
        UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
      }
      else
      {
        GameUIController._instance = (GameUIController) UnityEngine.Object.FindObjectOfType(typeof (GameUIController));
        // Only the surviving controller caps the frame rate at 60.
        Application.targetFrameRate = 60;
      }
    }

    private void OnEnable()
    {
      // Runs ResetNotification one second after enabling; the string must match that method's
      // name.
      this.Invoke("ResetNotification", 1f);
    }

    public void PlayGameMusic(GameUIController.ScreenType ScreenName)
    {
      if (ScreenName == GameUIController.ScreenType.EpisodeScreen)
      {
        // Music already playing is left alone, so this neither restarts the track nor swaps its
        // clip.
        if (this.UIBGMusic.isPlaying)
          return;
        this.UIBGMusic.GetComponent<AudioSource>().clip = this.Episode_Bg_Music;
        this.EnableBGMusic(this.UIBGMusic);
      }
      else if (ScreenName == GameUIController.ScreenType.GamePlay)
      {
        if (this.UIBGMusic.isPlaying)
          return;
        // Clip 2 plays when the Christmas theme is on, at the first unlocked level, or when any
        // entry of the game's objectivesList is true; otherwise clip 0. For example,
        // LastUnlokedLevel 12 with every objective false gives clip 0.
        if (Constants.isChristmasThemeEnabled)
          this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[2];
        else
        {
          this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[0];
          if (UserProfile.LastUnlokedLevel == 1)
            this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[2];
          for (int index = 0; index < GameController.instance.objectivesList.Length; ++index)
          {
            if (GameController.instance.objectivesList[index])
              this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[2];
          }
        }
        this.EnableBGMusic(this.UIBGMusic);
      }
    }

    public void PauseGameMusic(GameUIController.ScreenType ScreenName)
    {
      if (ScreenName == GameUIController.ScreenType.EpisodeScreen)
      {
        // Only a playing source is paused; the clip is reassigned to match the screen first.
        if (!this.UIBGMusic.isPlaying)
          return;
        this.UIBGMusic.GetComponent<AudioSource>().clip = this.Episode_Bg_Music;
        this.PauseBGMusic(this.UIBGMusic);
      }
      else if (ScreenName == GameUIController.ScreenType.GamePlay)
      {
        if (!this.UIBGMusic.isPlaying)
          return;
        if (Constants.isChristmasThemeEnabled)
          this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[2];
        else
          this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[0];
        this.PauseBGMusic(this.UIBGMusic);
      }
    }

    public void StopGameMusic(GameUIController.ScreenType ScreenName)
    {
      // Stopping does not check isPlaying here; DisableBGMusic makes that check itself.
      if (ScreenName == GameUIController.ScreenType.EpisodeScreen)
      {
        this.UIBGMusic.GetComponent<AudioSource>().clip = this.Episode_Bg_Music;
        this.DisableBGMusic(this.UIBGMusic);
      }
      else if (ScreenName == GameUIController.ScreenType.GamePlay)
      {
        if (Constants.isChristmasThemeEnabled)
          this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[2];
        else
          this.UIBGMusic.GetComponent<AudioSource>().clip = this.BGMusic[0];
        this.DisableBGMusic(this.UIBGMusic);
      }
    }

    public void PauseBGMusic(AudioSource MusicClip)
    {
      if (!MusicClip.isPlaying)
        return;
      MusicClip.Pause();
    }

    public void DisableBGMusic(AudioSource MusicClip)
    {
      if (!MusicClip.isPlaying)
        return;
      MusicClip.Stop();
    }

    public void EnableBGMusic(AudioSource MusicClip)
    {
      // Nothing starts when the music setting is off or the source already plays, so repeated
      // calls never stack fades.
      if (!AudioManager.isMusicEnabled || MusicClip.isPlaying)
        return;
      this.FadingInMusic(MusicClip);
    }

    private void FadingInMusic(AudioSource MusicClip)
    {
      // Volume rises from 0 to 1 over 14 seconds, and Play is called as the tween starts, so the
      // track begins silent.
      DOTween.To(new DOSetter<float>(newVal => this.UIBGMusic.GetComponent<AudioSource>().volume = newVal), 0.0f, 1f, 14f).OnStart((TweenCallback) (() => MusicClip.Play()));
    }

    private void FadingOutMusic(AudioSource MusicClip)
    {
      // Drops the volume from 1 to 0 in 0.1 seconds and stops the source only when the tween
      // completes.
      DOTween.To(new DOSetter<float>(newVal => this.UIBGMusic.GetComponent<AudioSource>().volume = newVal), 1f, 0.0f, 0.1f).OnComplete((TweenCallback) (() => MusicClip.Stop()));
    }

    public void PlayPopupSound()
    {
      if (!AudioManager.isSoundEnabled)
        return;
      // PlayOneShot lets effects overlap each other and leaves the source's assigned clip
      // unchanged.
      this.transform.audioSource().PlayOneShot(this.PopupTransition);
    }

    public void PlaySidePanelPopupSound()
    {
      if (!AudioManager.isSoundEnabled)
        return;
      this.transform.audioSource().PlayOneShot(this.SidePanelPopupSound);
    }

    public void PlayLevelFailPopupSound()
    {
      if (!AudioManager.isSoundEnabled)
        return;
      this.transform.audioSource().PlayOneShot(this.LevelFailTransition);
    }

    /// <summary>
    /// A loadTime of zero or less leaves the hint screen up with no timer; otherwise the hide is
    /// scheduled 0.25 seconds early, so loadTime 2 hides it at 1.75 seconds.
    /// </summary>
    public void showLoadingHintScreen(float loadTime, bool FadeinLoading = false)
    {
      this.loadingHintScreen.SetActive(true);
      if ((double) loadTime <= 0.0)
        return;
      // Cancelling first means only the latest call's timer fires when calls overlap.
      this.CancelInvoke("HideLoadingHintScreen");
      this.Invoke("HideLoadingHintScreen", loadTime - 0.25f);
    }

    public void HideLoadingHintScreen()
    {
      if (!this.loadingHintScreen.activeSelf)
        return;
    }

    public void ShowLoadingScreen()
    {
      this.loadingScreen.SetActive(true);
      this.loadingScreen.GetComponent<LoadingEpisode>().FadeInLoadScreen(false);
    }

    /// <summary>
    /// Same timing rule as the hint screen: a positive loadTime schedules HideLoadingScreen at
    /// loadTime minus 0.25 seconds, replacing any earlier schedule, and FadeinLoading is passed on
    /// to FadeInLoadScreen.
    /// </summary>
    public void ShowLoadingScreen(float loadTime, bool FadeinLoading = false)
    {
      this.loadingScreen.SetActive(true);
      if (!FadeinLoading)
        this.loadingScreen.GetComponent<LoadingEpisode>().FadeInLoadScreen(false);
      else
        this.loadingScreen.GetComponent<LoadingEpisode>().FadeInLoadScreen(true);
      if ((double) loadTime <= 0.0)
        return;
      this.CancelInvoke("HideLoadingScreen");
      this.Invoke("HideLoadingScreen", loadTime - 0.25f);
    }

    public void HideLoadingScreen()
    {
      // Skips the fade-out when the loading screen is already inactive.
      if (!this.loadingScreen.activeSelf)
        return;
      this.loadingScreen.GetComponent<LoadingEpisode>().FadeOutLoadScreen();
    }

    /// <summary>
    /// The tap clip is assigned and looping turned off even when PlayTapSound is false, so a later
    /// Play on this source uses the tap clip.
    /// </summary>
    public void OnButtonTap(UnityEngine.UI.Button Clickedbutton, GameUIController.ButtonType buttontype, bool PlayTapSound = true)
    {
      this.transform.audioSource().clip = this.Button;
      this.transform.audioSource().loop = false;
      if (!PlayTapSound)
        return;
      if (buttontype == GameUIController.ButtonType.close_button || buttontype == GameUIController.ButtonType.Blue_Circle || (buttontype == GameUIController.ButtonType.Orange_Circle || buttontype == GameUIController.ButtonType.Red_Circle))
      {
        if (!AudioManager.isSoundEnabled)
          return;
        this.transform.audioSource().Play();
      }
      else
      {
        if (!AudioManager.isSoundEnabled)
          return;
        this.transform.audioSource().Play();
      }
    }

    public void OnButtonTap(UnityEngine.Transform Clickedbutton, GameUIController.ButtonType buttontype, bool PlayTapSound = true)
    {
      this.transform.audioSource().clip = this.Button;
      this.transform.audioSource().loop = false;
      if (!PlayTapSound)
        return;
      // In this overload the close and circle types use PlayOneShot, which can overlap a tap still
      // sounding, while other types use Play, which restarts the source.
      if (buttontype == GameUIController.ButtonType.close_button || buttontype == GameUIController.ButtonType.Blue_Circle || (buttontype == GameUIController.ButtonType.Orange_Circle || buttontype == GameUIController.ButtonType.Red_Circle))
      {
        if (!AudioManager.isSoundEnabled)
          return;
        this.transform.audioSource().PlayOneShot(this.Button);
      }
      else
      {
        if (!AudioManager.isSoundEnabled)
          return;
        this.transform.audioSource().Play();
      }
    }

    /// <summary>
    /// Estimates the physical diagonal from pixel size and DPI, and anything under 6.5 inches
    /// counts as a phone. For example 1080 by 1920 pixels at 440 dpi gives about 2.45 by 4.36
    /// inches, a diagonal near 5.0, so phone. The result is cached for isPhone.
    /// </summary>
    private bool GetScreen()
    {
      float heightInches = (float) Screen.height / Screen.dpi;
      float widthInches = (float) Screen.width / Screen.dpi;
      float diagonalInches = Mathf.Sqrt((float) ((double) heightInches * (double) heightInches + (double) widthInches * (double) widthInches));
      if ((double) diagonalInches < 6.5)
        this._isPhone = true;
      else
        this._isPhone = false;
      this.isScreenDetected = true;
      return this._isPhone;
    }

    private void SetNotification()
    {
      // Scheduling happens only when the stored notificationsEnabled value is 1, which is also the
      // default, and withCreator is off.
      if (PlayerPrefs.GetInt("notificationsEnabled", 1) != 1 || Constants.withCreator)
        return;
      double lifeNotificationDelay = 0.0;
      // Life notifications are set only while lives are below the maximum, and any delay of 10
      // seconds or less is skipped.
      if (Singleton<LifeController>.Instance.livesCount < Singleton<LifeController>.Instance.maxLivesCount)
      {
        TimeSpan timeSpan = Singleton<LifeController>.Instance.refillTimer - UnbiasedTime.Instance.Now();
        // At zero lives an extra notification is set for when the next life refills, using the
        // time left on refillTimer.
        if (Singleton<LifeController>.Instance.livesCount == 0)
        {
          lifeNotificationDelay = timeSpan.TotalSeconds;
          if (lifeNotificationDelay > 10.0)
            Singleton<NotificationController>.Instance.setNotification((float) lifeNotificationDelay, Constants.GameName, Singleton<LocaleManager>.Instance.GetTextFromID("txt1LifeNotification"), "ENERGY", "1", "L-Life", "lannolin_pastrypop", "Default", 1, false);
        }
        // Time until all lives are full: the current timer plus one refill period for each further
        // missing life. With 2 of 5 lives, 600 seconds left and an 1800-second refill, the delay
        // is 600 + 2 * 1800 = 4200 seconds.
        lifeNotificationDelay = timeSpan.TotalSeconds + (double) (Singleton<LifeController>.Instance.maxLivesCount - Singleton<LifeController>.Instance.livesCount - 1) * Singleton<LifeController>.Instance.lifeRefillTime.TotalSeconds;
        if (lifeNotificationDelay > 10.0)
          Singleton<NotificationController>.Instance.setNotification((float) lifeNotificationDelay, Constants.GameName, Singleton<LocaleManager>.Instance.GetTextFromID("txt_localnotification"), "ENERGY", "1", "L-Life", "lannolin_pastrypop", "Default", 1, false);
      }
      // A running tournament timer with more than 10 seconds left schedules one tournament
      // notification, its text chosen by the stored RepeatTournamentType.
      if ((UnityEngine.Object) Singleton<RepeatLevelTournamentTimer>.Instance != (UnityEngine.Object) null && Singleton<RepeatLevelTournamentTimer>.Instance.RemainingTime > 0.0)
      {
        double remainingTime = Singleton<RepeatLevelTournamentTimer>.Instance.RemainingTime;
        if (remainingTime > 10.0)
        {
          string textFromId = string.Empty;
          if (PlayerPrefs.GetString("RepeatTournamentType").Equals("Level_5"))
            textFromId = Singleton<LocaleManager>.Instance.GetTextFromID("txtRepeatNotification1");
          else
            textFromId = Singleton<LocaleManager>.Instance.GetTextFromID("txtRepeatNotification2");
          Singleton<NotificationController>.Instance.setNotification((float) remainingTime, Constants.GameName, textFromId, "TOURNAMENT", "0", "TOURNAMENT", "lannolin_pastrypop", "Default", 1, false);
        }
      }
      if ((UnityEngine.Object) Singleton<DailyRewardManager>.Instance != (UnityEngine.Object) null)
        Singleton<DailyRewardManager>.Instance.DailyRewardSetNotification();
      // The stored timestamp uses the device clock for creator, debug or non-live users and
      // UnbiasedTime otherwise.
      if (Constants.withCreator || Debug.isDebugBuild || Singleton<IpAddressManager>.Instance.gameUserType != IpAddressManager.GameUser.Live)
        PlayerPrefs.SetString("DayChangeNotification", DateTime.Now.ToString());
      else
        PlayerPrefs.SetString("DayChangeNotification", UnbiasedTime.Instance.Now().ToString());
      PlayerPrefs.Save();
      // Long-range reminders: 259200 seconds is three days and is set only past level 50; 604800
      // and 1209600 seconds are seven and fourteen days and are set on every call.
      if (UserProfile.LastUnlokedLevel > 50)
        Singleton<NotificationController>.Instance.setNotification(259200f, Constants.GameName, Singleton<LocaleManager>.Instance.GetTextFromID("GamePlay1_Notification"), "Day3", "1", "L-Day3", "lannolin_pastrypop", "Default", 1, false);
      Singleton<NotificationController>.Instance.setNotification(604800f, Constants.GameName, Singleton<LocaleManager>.Instance.GetTextFromID("GamePlay2_Notification"), "Day7", "1", "L-Day7", "lannolin_pastrypop", "Default", 1, false);
      Singleton<NotificationController>.Instance.setNotification(1209600f, Constants.GameName, Singleton<LocaleManager>.Instance.GetTextFromID("GamePlay2_Notification"), "Day14", "1", "L-Day14", "lannolin_pastrypop", "Default", 1, false);
    }

    /// <summary>
    /// Pause events in the first 10 seconds after startup are ignored. pauseCalled makes the
    /// background and foreground handlers alternate, so each runs at most once per cycle, and
    /// neither runs with withCreator set.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
      if ((double) Time.realtimeSinceStartup <= 10.0)
        return;
      if (!pause)
      {
        if (this.pauseCalled && !Constants.withCreator)
        {
          this.OnComingFromBackgroud();
          this.pauseCalled = false;
        }
      }
      else
      {
        if (this.pauseCalled || Constants.withCreator)
          return;
        this.OnWentBackground();
        this.pauseCalled = true;
      }
    }

    private void OnWentBackground()
    {
      // Scheduling runs only when the NonPersonalizedAds value is 1; the same check gates
      // cancelling on return.
      if (PlayerPrefs.GetInt("NonPersonalizedAds", 0) != 1)
        return;
      this.SetNotification();
    }

    private void OnComingFromBackgroud()
    {
      if (PlayerPrefs.GetInt("NonPersonalizedAds", 0) != 1)
        return;
      // Cancelling is delayed 0.2 seconds through Invoke by method name.
      this.Invoke("ResetNotification", 0.2f);
    }

    private void ResetNotification()
    {
      // The OS version flags are refreshed on every call, before the gating checks, so they update
      // even when nothing is cancelled.
      UserProfile.instance.IsOreo26 = UserProfile.instance.CheckOsVersion(26);
      UserProfile.instance.IsOreo27 = UserProfile.instance.CheckOsVersion(27);
      if (PlayerPrefs.GetInt("NonPersonalizedAds", 0) != 1 ||
          Constants.withCreator ||
          (UnityEngine.Object) Singleton<NotificationController>.Instance ==
          (UnityEngine.Object) null)
        return;
      // Clears every pending notification, including those SetNotification queued when the app
      // went to the background.
      Singleton<NotificationController>.Instance.CancelAllNotification();
    }

    private IEnumerator SendNotificationDataWithDelay(string notificationId,
      bool isRewardGiven, float delay)
    {
      yield return (object) new WaitForSeconds(delay);
    }

    public void ScreenAndMobileVibrate()
    {
    }
  }
}
