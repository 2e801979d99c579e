/*
 * Runs the level-complete popup for a tournament level. When enabled it logs the screen, marks the
 * level complete and adds a life. If the finished level is the last unlocked theme level and not
 * the tournament's final one, it also advances tournament progress and unlocks the next level. It
 * then writes the stored score into the score text. Each button handler checks
 * InputController.canInput, blocks input briefly, plays a tap effect and runs the real action
 * through Invoke after a short delay; isLoadAllDetails gates share, rate, next and close. Facebook
 * login results arrive through OnLoginCompleted, which OnEnable subscribes and OnDisable
 * unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LannoLin.Controllers;

public class LevelTournament10_LevelComplete : MonoBehaviour
{
    /// <summary>
    /// Audio source on the GameUIController object, fetched in OnEnable and stopped in OnDisable
    /// when music is enabled.
    /// </summary>
    AudioSource LevelcompleteMusic;

    [SerializeField]
    private AudioClip clip, Star_1, Star_2, Star_3;
    /// <summary>
    /// StarCount is the number of stars StarAnimation reveals; OnDisable resets it to 0.
    /// </summary>
    private int StarCount, i;

    /// <summary>
    /// Level numbers where the rate-us prompt applies. These lists are built in OnEnable, so they
    /// are null until the first enable.
    /// </summary>
    List<int> RateUsPopupFrequency;
    /// <summary>
    /// Read only by SetTitleText.
    /// </summary>
    List<int> RateUsButtonFrequency;
    /// <summary>
    /// Levels where the Facebook connect prompt applies, if the player is online and not logged in.
    /// </summary>
    List<int> FacebookPopupFrequency;
    /// <summary>
    /// Set when a share is attempted while online; OnLoginCompleted opens the share dialog only
    /// while this is true, then clears it.
    /// </summary>
    bool isShareButtonClick;

    public Text golddata;

    [SerializeField]
    private Transform Bottom_Panel;

    /// <summary>
    /// While false, the share, rate, next and close handlers do nothing. Only OnEnable sets it.
    /// </summary>
    bool isLoadAllDetails;

    /// <summary>
    /// Static so other code can read it; cleared on every enable and set once Next is accepted.
    /// </summary>
    public static bool pressedNext = false;

    public Text ScoreTitleText, ScoreText;

    private void Awake()
    {
    }
    LevelData ld;

    /// <summary>
    /// Level number used for the prompt lists, bragging and share text. It is copied from
    /// UserProfile.CurrentLevel before the tournament progress below can change.
    /// </summary>
    int GetCurrentLevel = 1;
    public static bool playLevelWithoutEpisode = false;
    void OnEnable()
    {

        // The screen name comes from the enum value's text.
        FirebaseController.analytics.LogScreenName(ScreenName.level_10_levelcomplete.ToString());

        GamePlay.IsLevelComplete = true;
        pressedNext = false;

        // Both flags are cleared here, so they are true only if the unlock block below or
        // OnNextButtonPressed sets them again.
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.EpisodeData._callBoostScreen = false;
            EpisodeScreenManager.instance.EpisodeData._unlockLevel = false;
        }
        // UserProfile.TotalLevels is included so that finishing the last level also qualifies.
        RateUsPopupFrequency = new List<int>
        {
            9,34,UserProfile.TotalLevels
        };
        RateUsButtonFrequency = new List<int>
        {
           18,62
        };
        FacebookPopupFrequency = new List<int>        {
            21,51
        };

        // Paired with the removal in OnDisable, so a hidden popup no longer receives login
        // callbacks.
        FacebookManager.OnLoginCompleted += OnLoginCompleted;

        LevelcompleteMusic = GameUIController.instance.transform.GetComponent<AudioSource>();

        // SetTitleText runs again after 0.15s; UpdateLevelData also calls it right away.
        Invoke("SetTitleText", 0.15f);

        GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);

        GetCurrentLevel = UserProfile.CurrentLevel;

        InputController.Instance.DisableInput();

        isLoadAllDetails = false;

        // Rate-us case. Example: CurrentLevel 9, LastUnlokedLevel 10, RateUsDone 0 gives 9 >= 9
        // and 9 is in the list, so input is blocked for 4s. isLoadAllDetails stays false, and
        // nothing in this class sets it true again.
        if (UserProfile.CurrentLevel >= UserProfile.LastUnlokedLevel - 1 && RateUsPopupFrequency.Contains(GetCurrentLevel) && PlayerPrefs.GetInt("RateUsDone", 0) == 0)
        {

            isLoadAllDetails = false;
            InputController.Instance.DisableInputForDelay(4);
        }
        else if (Constants.isFacebookAvaiable && FacebookPopupFrequency.Contains(GetCurrentLevel) && UserProfile.instance.isInternetAvailable() && (FacebookManager.Instance.isFBInitialized) && !FacebookManager.Instance.isUserLoggedIn())
        {
            isLoadAllDetails = false;
            InputController.Instance.DisableInputForDelay(4);
        }
        else
        {
            // Normal case: the buttons work once the 0.5s input block ends.
            isLoadAllDetails = true;
            InputController.Instance.DisableInputForDelay(0.5f);
        }
        // ld is read by UpdateLevelData 0.1s later; it may be null, and that path checks for it.
        ld = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());

        isShareButtonClick = false;
        GetCurrentLevel = UserProfile.CurrentLevel;

        // Every completion grants one life and refreshes the life timer.
        LifeController.Instance.AddLife(1);
        LifeController.Instance.RefreshTimerData();

        if (EpisodeScreenManager.instance != null)
        {
            // Example with totalLevels 10: finishing level 4 while Theme_LastUnlokedLevel is 4
            // increments progress and saves it as the new last unlocked theme level. Replaying
            // level 2, or finishing level 10, changes nothing.
            if (UserProfile.CurrentLevel == UserProfile.Theme_LastUnlokedLevel && UserProfile.CurrentLevel < LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels)
            {
                EpisodeScreenManager.instance.EpisodeData._unlockLevel = true;
                LevelTournamentManager.Instance.CurrentLevelProgress++;
                UserProfile.SetThemeLastUnlokedLevel(LevelTournamentManager.Instance.CurrentLevelProgress);
            }
        }
        StartCoroutine("UpdateLevelData");
    }
    /// <summary>
    /// Sets the title, waits 0.1s, then shows the score when level data exists. The later waits
    /// have no visible effect.
    /// </summary>
    public IEnumerator UpdateLevelData()
    {
        SetTitleText();
        yield return new WaitForSeconds(0.1f);
        if (ld != null)
        {
            ScoreText.text = ld.LevelScore.ToString();
        }
        yield return new WaitForSeconds(2f);

        {
            yield return new WaitForSeconds(0.0f);
        }
    }

    /// <summary>
    /// Reveals up to three stars. The first appears after 0.5s and each later one 0.4s after the
    /// previous. Each star's object is activated at once and its Image is enabled 0.6s later by
    /// EnableImage. Example with StarCount 2: star 1 activates at 0.5s and its image shows at 1.1s;
    /// star 2 activates at 0.9s and shows at 1.5s. A StarCount above 3 adds no more stars.
    /// </summary>
    IEnumerator StarAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 1; i <= StarCount; i++)
        {
            if (i == 1)
            {
                transform.Find("Main-Content/BannerContent/Stars/Star_" + i).gameObject.SetActive(true);
                StartCoroutine("EnableImage", i);
                {
                    if (AudioManager.isSoundEnabled)
                        gameObject.GetComponent<AudioSource>().PlayOneShot(Star_1);
                }
            }
            else if (i == 2)
            {
                yield return new WaitForSeconds(0.4f);
                transform.Find("Main-Content/BannerContent/Stars/Star_" + i).gameObject.SetActive(true);
                StartCoroutine("EnableImage", i);
                {
                    if (AudioManager.isSoundEnabled)
                        gameObject.GetComponent<AudioSource>().PlayOneShot(Star_2);
                }
            }
            else if (i == 3)
            {
                yield return new WaitForSeconds(0.4f);
                transform.Find("Main-Content/BannerContent/Stars/Star_" + i).gameObject.SetActive(true);
                StartCoroutine("EnableImage", i);
                {
                    if (AudioManager.isSoundEnabled)
                        gameObject.GetComponent<AudioSource>().PlayOneShot(Star_3);
                }
            }

        }

    }

    /// <summary>
    /// The star's object must already be active for this path to find it, which StarAnimation
    /// ensures before starting this.
    /// </summary>
    IEnumerator EnableImage(int i)
    {
        yield return new WaitForSeconds(0.6f);
        transform.Find("Main-Content/BannerContent/Stars/Star_" + i).GetComponent<Image>().enabled = true;
    }

    void OnDisable()
    {
        // The shared source is reset to the Button clip only when music is enabled.
        if ((LevelcompleteMusic != null) && AudioManager.isMusicEnabled)
        {
            LevelcompleteMusic.Stop();
            LevelcompleteMusic.clip = GameUIController.instance.Button;
            GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);
        }
        StarCount = 0;

        FacebookManager.OnLoginCompleted -= OnLoginCompleted;

        GamePlay.IsLevelComplete = false;
    }

    /// <summary>
    /// The Next button ends up active on every path; the rate-us check doesn't change that.
    /// </summary>
    public void SetTitleText()
    {
        Bottom_Panel.Find("btn-next").gameObject.SetActive(true);


        if (RateUsButtonFrequency.Contains(GetCurrentLevel) && PlayerPrefs.GetInt("RateUsDone", 0) == 0)
        {
        }
        else
        {
            Bottom_Panel.Find("btn-next").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The share flow starts after 0.5s, leaving time for the tap effect.
    /// </summary>
    public void OnShareButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            if (isLoadAllDetails)
            {
                InputController.Instance.DisableInputForDelay(0.5f);

                GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_2, true);

                Invoke("ShareButtonClickCalled", 0.5f);
            }
        }
    }

    /// <summary>
    /// Opens the store review page 0.5s after the tap.
    /// </summary>
    public void OnrateClick(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            if (isLoadAllDetails)
            {
                InputController.Instance.DisableInputForDelay(0.5f);

                GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_type_2, true);

                Invoke("Onrate", 0.5f);
            }
        }
    }

    void Onrate()
    {
        UserProfile.instance.OpenApplicationReviewPage();
    }

    /// <summary>
    /// Unlike share and rate, this handler does not require isLoadAllDetails. It runs OnFbConnect
    /// by name after 0.3s.
    /// </summary>
    public void OnFBConectButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_2, true);

            Invoke("OnFbConnect", 0.3f);
        }
    }

    /// <summary>
    /// Accepted only once isLoadAllDetails is true. It sets the next level and the boost flags,
    /// then closes after 0.5s.
    /// </summary>
    public void OnNextButtonPressed(Button button)
    {
        if (InputController.canInput && isLoadAllDetails)
        {
            InputController.Instance.DisableInputForDelay(0.7f);

            if (EpisodeScreenManager.instance != null)
            {
                // Example with totalLevels 10 and progress 5: the current level becomes 5, so the
                // next play uses the level OnEnable unlocked. If progress is above the total, the
                // current level is kept, and _unlockLevel is cleared when LastUnlokedLevel is
                // below 5.
                if (LevelTournamentManager.Instance.CurrentLevelProgress <= LevelTournamentManager.Instance.CurrentTournamentDetails.totalLevels)
                {
                    EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
                    UserProfile.SetCurrentLevel(LevelTournamentManager.Instance.CurrentLevelProgress);
                }
                else
                {
                    EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
                    if (UserProfile.LastUnlokedLevel < 5)
                    {
                        EpisodeScreenManager.instance.EpisodeData._unlockLevel = false;
                    }

                }
            }
            else
            {
                // Outside the episode screen, the LaunchBoost preference is set to 1 the first
                // time.
                if (PlayerPrefs.GetInt("LaunchBoost") == 0)
                {
                    PlayerPrefs.SetInt("LaunchBoost", 1);
                }
            }
            // Set before the delayed close, so it is already true when OnClose despawns the
            // screen.
            pressedNext = true;
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
            Invoke("OnClose", 0.5f);
        }
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput && isLoadAllDetails)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);

            Invoke("OnClose", 0.3f);
        }
    }



    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Updates the BragLevel and NumberOfBrag preferences from the player's entry in the friends
    /// list. AllowBrag is reset to 0 first, so the later AllowBrag check always passes. Example:
    /// the player is at level 7 and their own entry has LastUnlockedLevel 8, so levelbehind is 7. A
    /// friend at 7 makes both lists non-empty, so NumberOfBrag becomes 0 and BragLevel becomes 7.
    /// </summary>
    public void BragFriend()
   {
        PlayerPrefs.SetInt("AllowBrag", 0);

        int loginIndex = FacebookManager.Instance.lstPlayingFriendsData.FindIndex(f => f.id == FacebookManager.Instance.MeId);

        if (Constants.isFacebookAvaiable && loginIndex > -1 && UserProfile.instance.isInternetAvailable() && GetCurrentLevel > PlayerPrefs.GetInt("BragLevel", 0) && GetCurrentLevel != UserProfile.TotalLevels)
        {
            int levelbehind = FacebookManager.Instance.lstPlayingFriendsData[loginIndex].LastUnlockedLevel - 1;

            if (FacebookManager.Instance.isUserLoggedIn() && GetCurrentLevel >= levelbehind && PlayerPrefs.GetInt("AllowBrag", 0) == 0)
            {
                if (FacebookManager.Instance.lstPlayingFriendsData.Count > 1)
                {
                    List<PlayingFriendsData> lstData = FacebookManager.Instance.lstPlayingFriendsData.FindAll(data => data.LastUnlockedLevel >= GetCurrentLevel && data.id != FacebookManager.Instance.MeId);
                    if (lstData.Count > 0)
                    {
                        PlayerPrefs.SetInt("NumberOfBrag", 0);

                        List<PlayingFriendsData> lstData1 = FacebookManager.Instance.lstPlayingFriendsData.FindAll(data1 => data1.LastUnlockedLevel == GetCurrentLevel && data1.id != FacebookManager.Instance.MeId);
                        if (lstData1.Count > 0)
                        {
                            PlayerPrefs.SetInt("BragLevel", GetCurrentLevel);
                        }
                    }
                    else
                    {
                        // If no friend has reached this level, BragLevel is set only on the first
                        // such time; NumberOfBrag then blocks further updates.
                        if (PlayerPrefs.GetInt("NumberOfBrag", 0) == 0)
                        {
                            PlayerPrefs.SetInt("BragLevel", GetCurrentLevel);
                        }
                        PlayerPrefs.SetInt("NumberOfBrag", 1);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("NumberOfBrag", 0);
                }
            }
        }
    }

    #region Facebook
    /// <summary>
    /// Offline, it sets FBConnectionError and shows the connection screen. Online, it shares
    /// directly if logged in; otherwise it marks the share as pending and shows the login screen,
    /// and OnLoginCompleted resumes the share.
    /// </summary>
    void ShareButtonClickCalled()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            PlayerPrefs.SetInt("FBConnectionError", 1);
            GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
        }
        else
        {
            isShareButtonClick = true;
            if (FacebookManager.Instance.isUserLoggedIn())
            {
                ShareDialogCalled();
            }
            else
            {
                GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
            }
        }
    }

    /// <summary>
    /// The pending flag is cleared whether or not the login succeeded, so one login resumes at most
    /// one share.
    /// </summary>
    void OnLoginCompleted(bool isSuccess)
    {
        if (isSuccess && isShareButtonClick)
        {
            Invoke("ShareDialogCalled", 0.5f);
        }
        isShareButtonClick = false;
    }


    void ShareDialogCalled()
    {
        if (FacebookManager.Instance.isUserLoggedIn())
        {
            // Random.Range with int arguments excludes the upper bound, so the banner index is 1
            // to 10.
            int index = Random.Range(1, 11);
            string imageUrl = FacebookManager.Instance.FBBanner_Path + "banner_" + index + ".jpg";
            FacebookManager.Instance.ShareMessage("Level " + GetCurrentLevel + " Completed", "I've completed Level " + GetCurrentLevel + " in " + Constants.GameName + " by LannoLin!", FacebookManager.Instance.FBStoreLink, imageUrl, OnShareCompleted);
        }
    }

    /// <summary>
    /// The share is recorded in the database only when the share callback reports success.
    /// </summary>
    void OnShareCompleted(bool isDone)
    {
        if (isDone)
        {
            DataBaseManager.Instance.InsertSharingData("LevelComplete", "Facebook", false, true);
        }
    }
    #endregion
}
