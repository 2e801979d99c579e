/*
 * Runs the level-failed popup for a tournament level. On enable it logs the screen and shows the
 * stored score. It draws a heart for each life and picks the message by remaining moves. It also
 * switches music and animates a lost heart unless lives are full or infinite. Last, it writes
 * retry and rescue statistics into the level data, creating the record if it is missing, and saves
 * it. Replay and close both despawn the screen after the tap effect.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using LannoLin.Controllers;

public class LevelTournament10_LevelFail : MonoBehaviour
{
    [SerializeField]
    private Text DescText;
    AudioSource LevelFailMusic;
    [SerializeField]
    private AudioClip HeartFail;

    void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.level_10_levelfailed.ToString());

        GamePlay.isFire = false;
        GamePlay.IsLevelComplete = true;
        GameController.IsfirstLevelUnlock = false;
        // The score is read with an empty theme string, while the statistics below use the running
        // special theme.
        LevelData ld = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, string.Empty);

        if (ld != null)
            transform.Find("FaceBook-FriendList/FriendList-Panel/FB_Connect/Text-score").gameObject.GetComponent<Text>().text = ld.LevelScore.ToString();

        LevelFailMusic = GameUIController.instance.transform.GetComponent<AudioSource>();

        transform.Find("Main-Content/HeartPatterm").gameObject.SetActive(true);
        // Turns on one heart for each current life; the layout branch below repeats this for the
        // normal case.
        for (int i = 0; i < LifeController.Instance.livesCount; i++)
        {
            transform.Find("Main-Content/HeartPatterm").GetChild(i).GetChild(0).gameObject.SetActive(true);
        }

        // With zero moves left, the out-of-moves text is used; otherwise the try-again text is
        // used.
        if (LevelInfo.instance.MovesCount == 0)
        {
            DescText.GetComponent<LocaleText_uGUI>().txtID = "txt_FailMsg";
        }
        else
        {
            DescText.GetComponent<LocaleText_uGUI>().txtID = "txtTryAgain";
        }

        // With infinite lives or all 5 lives, no life is shown as lost. The heart row is hidden,
        // an infinite icon is shown and the panel shrinks to 597x595.
        if (LifeController.Instance.isInfiniteTimer || LifeController.Instance.livesCount == 5)
        {
            transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(false);
            transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(true);
            transform.Find("Main-Content/HeartPatterm").gameObject.SetActive(false);
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(597, 595);
        }
        else
        {
            transform.Find("Main-Content/HeartPatterm").gameObject.SetActive(true);
            transform.Find("Main-Content/Board/Cloud/1/Heart/txt_-1").gameObject.SetActive(true);
            transform.Find("Main-Content/Board/Cloud/1/Heart/img_infinite").gameObject.SetActive(false);
            for (int i = 0; i < LifeController.Instance.livesCount; i++)
            {
                transform.Find("Main-Content/HeartPatterm").GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
        }
        GameUIController.instance.StopGameMusic(GameUIController.ScreenType.GamePlay);
        GameController.instance.LastScreen_Object = string.Empty;
        if (AudioManager.isSoundEnabled)
        {
            gameObject.GetComponent<AudioSource>().Play();
            GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.EpisodeScreen);
        }


        // Clears hearts above livesCount. Example with 2 lives: indices 3 and 4 are cleared, and
        // index 2 stays lit for HeartFailAnim to remove.
        for (int i = LifeController.Instance.livesCount + 1; i < 5; i++)
        {
            transform.Find("Main-Content/HeartPatterm").GetChild(i).GetChild(0).gameObject.SetActive(false);
            transform.Find("Main-Content/HeartPatterm").GetChild(i).GetChild(1).gameObject.SetActive(false);
        }

        if (!LifeController.Instance.isInfiniteTimer && LifeController.Instance.livesCount != 5)
        {
            StartCoroutine("HeartFailAnim");
        }

        SessionManager.Instance.UpdateTotalRetries();
        LevelData lldata = null;

        lldata = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
        if (lldata != null)
        {
            // Rescue statistics change only if rescues were used. Example: a stored max of 2 and 3
            // uses this attempt give max 3, total +3 and multi-rescue +1.
            if (GamePlay_UI.instance.RescueUseCountInLevel > 0)
            {
                lldata.MaxRescueCount = lldata.MaxRescueCount > GamePlay_UI.instance.RescueUseCountInLevel ? lldata.MaxRescueCount : GamePlay_UI.instance.RescueUseCountInLevel;
                lldata.TotalRescueCount += GamePlay_UI.instance.RescueUseCountInLevel;
                if (GamePlay_UI.instance.RescueUseCountInLevel > 1)
                {
                    lldata.TotalMultiRescueCount++;
                }
            }
            lldata.RemainingObjectives = GamePlay_UI.instance.RemainingObejctives.ToString();
            lldata.ObjectiveType = GamePlay_UI.instance.thisLevelObjective.ToString();
            lldata.TotalLevelRetry++;
        }
        else
        {

            // When no record exists, a default one is created and fetched again; this path also
            // stores the current coin balance.
            UserProfile.instance.CreatenodeWithDefaultValue(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
            lldata = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, UserProfile.instance.GetCurrentRunningSpecialTheme());
            lldata.ObjectiveType = GamePlay_UI.instance.thisLevelObjective.ToString();
            lldata.RemainingObjectives = GamePlay_UI.instance.RemainingObejctives.ToString();
            lldata.TotalCoins = UserProfile.CoinBalance;
            lldata.TotalLevelRetry++;

        }
        // The retry counters change in memory above and are persisted here.
        UserProfile.instance.UpdateLevelData(lldata, true, UserProfile.instance.GetCurrentRunningSpecialTheme());
    }

    /// <summary>
    /// Blocks input for 1s and starts SpawnUIScreenWithDelay, which only waits 0.5s.
    /// </summary>
    void StartupOfferController_OnStartupOfferStarted()
    {
        InputController.Instance.DisableInputForDelay(1);
        StartCoroutine(SpawnUIScreenWithDelay("StartupScreen"));
    }

    IEnumerator SpawnUIScreenWithDelay(string screenName)
    {
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// After 0.3s, hides the heart at index livesCount, the one the clearing loop left lit, and
    /// plays the heart-fail sound.
    /// </summary>
    public IEnumerator HeartFailAnim()
    {
        yield return new WaitForSeconds(0.3f);
        transform.Find("Main-Content/HeartPatterm").GetChild(LifeController.Instance.livesCount).GetChild(0).gameObject.SetActive(false);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(HeartFail);
        }
    }

    void OnDisable()
    {
        // The shared source is stopped, reset to the Button clip and set not to loop only when
        // music is enabled.
        if (AudioManager.isMusicEnabled)
        {
            LevelFailMusic.Stop();
            LevelFailMusic.clip = GameUIController.instance.Button;
            LevelFailMusic.loop = false;
        }

        GamePlay.IsLevelComplete = false;

    }

    public void OnFBConnectButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_2, true);

            Invoke("OnFBConnect", 0.3f);
        }
    }

    /// <summary>
    /// Replay only despawns the screen, after 0.3s.
    /// </summary>
    public void OnReplayButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);

            Invoke("OnReplay", 0.3f);
        }
    }


    void OnReplay()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    public void OnCloseButtonPressed(Button button)
    {

        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);

            LevelFailMusic.loop = false;
            Invoke("OnClose", 0.3f);
            // Keeps IsLevelComplete true during the 0.3s before OnClose; OnDisable sets it false.
            GamePlay.IsLevelComplete = true;
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }
}
