/*
 * Drives the quit-confirmation (rescue) popup shown during a level. When enabled, it sets the
 * title, logs an analytics screen and picks one warning panel by context: the Level 5 progress
 * strip inside a special theme, a crown rescue card while a crown tournament runs, or else the
 * level's objective or boss status copied from the gameplay state. It then calls
 * CheckForTournamentProgress, which switches on a card for each running event and shows their
 * shared container if any card is on. The button handlers block input, play the tap effect and
 * then close, minimize or quit through GameController, delaying the action with Invoke.
 */
using System.Collections;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class QuitLevelNew : MonoBehaviour
{
    // Title Text
    [SerializeField]
    private Text TitleText;

    // Text Message
    [SerializeField]
    private Text TextMsg;

    // Level Indicator 
    public Transform LevelContainer;
    /// <summary>
    /// Sprites used only by DisplayLevelStatus for the current, completed and hard-level markers on
    /// the Level 5 strip.
    /// </summary>
    public Sprite icon_CurrentLevel;
    public Sprite icon_CompletedLevel;
    public Sprite icon_HardLevel;

    /// <summary>
    /// Switched on in OnEnable only when the crown rescue branch runs.
    /// </summary>
    [SerializeField]
    private GameObject CrownTournament_Rescue;
    /// <summary>
    /// OnEnable overwrites this with the crown image found under Content before using it, so the
    /// inspector value is replaced.
    /// </summary>
    [SerializeField]
    private GameObject CrownObject;

    //Tournament Rescue Screen
    [SerializeField]
    private AudioClip TournamentButtonDestroy;
    /// <summary>
    /// Indexed 0 to 2 by crown level: levels 1–2 use entry 0, levels 3–4 use entry 1 and level 5
    /// uses entry 2. It therefore needs at least three entries once level 5 is reachable.
    /// </summary>
    [SerializeField]
    private Sprite[] CrownArray;
    /// <summary>
    /// Only its parent is used: the EventContent panel and its TournamentProgress cards are looked
    /// up from there.
    /// </summary>
    [SerializeField]
    private Transform MainContent;
    /// <summary>
    /// Event cards. CheckForTournamentProgress switches each one on when its own condition holds,
    /// and OnCloseButtonPressed animates whichever ones are active.
    /// </summary>
    [SerializeField]
    private GameObject CrownTournament;
    [SerializeField]
    private GameObject OnFireTournament;
    [SerializeField]
    private GameObject StarTournament;
    [SerializeField]
    private GameObject Level5Tournament;
    [SerializeField]
    private GameObject GiftTournament;
    /// <summary>
    /// Indexed by gift box type: Wood uses entry 0, Silver entry 1 and Gold entry 2.
    /// </summary>
    [SerializeField]
    private Sprite[] GiftImage;

    /// <summary>
    /// Lookups below expect children named ObjectiveContent (with object_1), BossContent,
    /// CrownTournament and Objective-LevelTournament_5. If a path is missing, Find returns null and
    /// the following gameObject access throws.
    /// </summary>
    public Transform Content; //3 missions contents

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {


        // The title joins the quit-confirm and lose-progress strings on two lines.
        TitleText.text = Singleton<LocaleManager>.Instance.GetTextFromID("msg_quitConfirm") + "\n" + Singleton<LocaleManager>.Instance.GetTextFromID("txtLoseProgress");

        // Analytics

        if(UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        { 
            FirebaseController.analytics.LogScreenName(ScreenName.rescue.ToString());
        }
        else
        {
            // Inside a special theme, Level_5 is checked before Level_10, so Level_5 wins when
            // both are active. No screen is logged when neither tournament is active.
            if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                FirebaseController.analytics.LogScreenName(ScreenName.level_5_rescue.ToString());
            }
            else if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
            {
                FirebaseController.analytics.LogScreenName(ScreenName.level_10_rescue.ToString());
            }
        }

        // The same theme test runs again to choose the panel. In a theme without Level_5 active,
        // none of the panels below are changed.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
        {
            GameObject LevelTournament = null;

            if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                // Shows the Level 5 progress strip, fills its per-level indicators, and replaces
                // the message with the level-failed text in red.
                LevelTournament = Content.Find("Objective-LevelTournament_5").gameObject;
                LevelTournament.SetActive(true);
                DisplayLevelStatus();
                LocalizationExtention.setTextWithID(TextMsg, "txtEvent_levelfailed");
                TextMsg.GetComponent<Text>().color = new Color32(250, 16, 16, 255);
            }
            else if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
            {
            }
        }
        else
        {
            // Crown rescue needs both a running crown tournament and a true result from
            // CheckForCrownSymbol. Otherwise the objective or boss panels in the else branch are
            // built instead.
            if (CrownTournamentManager.IsCrownTournamentRunning && Singleton<CrownTournamentManager>.Instance.CheckForCrownSymbol())
            {
                CrownTournament_Rescue.SetActive(true);
                // The rescue card is already switched on above. The message and crown sprites
                // change only if the CrownTournament child under Content is already active.
                if (Content.Find("CrownTournament").gameObject.activeSelf)
                {
                    // TournamentIcon is the image on the crown event card, so the rescue crown and
                    // the card icon receive the same sprite below.
                    CrownObject = Content.Find("CrownTournament/CrownImage").gameObject;
                    GameObject TournamentIcon = CrownTournament.transform.Find("TournamentObject/TournamentImage").gameObject;
                    TextMsg.GetComponent<RectTransform>().sizeDelta = new Vector2(508, 98);
                    LocalizationExtention.setTextWithID(TextMsg, "txt_CR_RescueDesc");

                    // The sprites change only while the player is on the newest unlocked level and
                    // the stored crown level is at least 1.
                    if (Singleton<CrownTournamentManager>.Instance != null && CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentLevel", 0) >= 1 && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && PlayerPrefs.GetInt("CrownTournamentLevel", 0) != 0)
                    {
                        // Example: a stored level of 4 falls in the 3–4 case and gives
                        // CrownArray[1] at 0.75 scale. Level 5 gives CrownArray[2] at 0.7. Values
                        // above 5 match no case and leave the sprites as they were.
                        switch (PlayerPrefs.GetInt("CrownTournamentLevel", 0))
                        {
                            // Pick the crown sprite and size for the crown level.
                            case 1:
                            case 2:

                                CrownObject.GetComponent<Image>().sprite = CrownArray[0];
                                CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.75f, 0.75f);
                                // SetNativeSize resizes the image to the pixel size of the sprite
                                // just assigned, so it must come after the sprite assignment. The
                                // local scale set above then shrinks that size.
                                CrownObject.GetComponent<Image>().SetNativeSize();
                                TournamentIcon.GetComponent<Image>().sprite = CrownArray[0];

                            break;
                            case 3:
                            case 4:
                                CrownObject.GetComponent<Image>().sprite = CrownArray[1];
                                CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.75f, 0.75f);
                                CrownObject.GetComponent<Image>().SetNativeSize();
                                TournamentIcon.GetComponent<Image>().sprite = CrownArray[1];
                            break;
                            case 5:
                                CrownObject.GetComponent<Image>().sprite = CrownArray[2];
                                CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.7f, 0.7f);
                                CrownObject.GetComponent<Image>().SetNativeSize();
                                TournamentIcon.GetComponent<Image>().sprite = CrownArray[2];
                            break;
                        }
                    }
                }
            }
            else
            {
                // All shown objectives share this one object_1 slot and its single Text child.
                // When several objectives qualify, the text ends up showing the count of the last
                // one processed.
                var tempObj = Content.Find("ObjectiveContent/object_1"); // reference to missions

                // Each active objective switches ObjectiveContent back on before its case may hide
                // it again, so the last active index decides whether the panel is visible.
                // Example: barrierStone (5) with count 2 followed by dropcheese (8) with count 6
                // ends with the panel hidden.
                for (int i = 0; i < GamePlay.instance.objectivesList.Count; i++)
                {
                    //if active in list then only check missions
                    if (GamePlay.instance.objectivesList[i])
                    {
                        Content.Find("ObjectiveContent").gameObject.SetActive(true); // acivate Objectives
                        tempObj.gameObject.SetActive(true); // activate child
                        switch (i)
                        {
                            // Objectives that have no icon slot in this popup simply hide the
                            // panel.
                            case 0: //dropwood
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                break;

                            case 5: // barrierStone
                                // Each counted objective is shown only when its count is at or
                                // below its own limit: 2 here, 3 for bombs and multipleBarrier, 1
                                // for the spawner and the missing tile, and 4 for cheese and
                                // letters. Above the limit, the whole panel is hidden.
                                if (GamePlay.instance.objectivesCountList[i] <= 2)
                                {
                                    tempObj.Find("Object_1").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            case 2: //colored bombs
                                if (GamePlay.instance.objectivesCountList[i] <= 3)
                                {
                                    tempObj.Find("Object_2").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            case 3: //colored bar
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                break;

                            case 4: //rainbow missions
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                break;

                            case 1: //load spawner
                                if (GamePlay.instance.objectivesCountList[i] <= 1)
                                {
                                    tempObj.Find("Object_5").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            case 6: //missingthreeTile
                                if (GamePlay.instance.objectivesCountList[i] <= 1)
                                {
                                    tempObj.Find("Object_6").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            case 7: // multipleBarrier
                                if (GamePlay.instance.objectivesCountList[i] <= 3)
                                {
                                    tempObj.Find("Object_7").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            case 8: //dropcheese
                                if (GamePlay.instance.objectivesCountList[i] <= 4)
                                {
                                    tempObj.Find("Object_8").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            case 9: //multipleletter
                                if (GamePlay.instance.objectivesCountList[i] <= 4)
                                {
                                    tempObj.Find("Object_9").gameObject.SetActive(true);
                                    tempObj.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                                }
                                else
                                {
                                    Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                }
                                break;

                            // Boss objective: replaces the objective panel with BossContent and
                            // mirrors the in-game Boss2Health display.
                            case 10:
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                Content.Find("BossContent").gameObject.SetActive(true);

                                // Copies the live health fill, which runs from 0 to 1, from the
                                // gameplay UI's Boss2Health bar.
                                Content.Find("BossContent/Healthbar/Bar-Enable").GetComponent<Image>().fillAmount = GamePlay_UI.instance.transform.Find("Boss2Health/healthBar").gameObject.GetComponent<Image>().fillAmount;

                                var healthStatus = Content.Find("BossContent/Healthbar/Bar-Enable").GetComponent<Image>().fillAmount;

                                // The cast truncates rather than rounds: a fill of 0.456 gives
                                // 45.6, which becomes 45 and is shown as "45%".
                                var healthPercentageShow = (int)(healthStatus * 100f);

                                Content.Find("BossContent/Healthbar/Text").GetComponent<Text>().text = (healthPercentageShow).ToString() + "%";

                                var selectedBubbles = Content.Find("BossContent/Healthbar/Bubble");

                                var currentHealthBubbles = GamePlay_UI.instance.transform.Find("Boss2Health/bubbles");

                                // Matches the three health bubbles by name, bubble1 to bubble3.
                                // For each one active in game, it copies both the bubble and the
                                // shine sprite; the rest are hidden.
                                for (int y = 1; y <= 3; y++)
                                {
                                    if (currentHealthBubbles.Find("bubble" + y).gameObject.activeSelf)
                                    {
                                        selectedBubbles.Find("bubble" + y).gameObject.SetActive(true);

                                        selectedBubbles.Find("bubble" + y).gameObject.GetComponent<Image>().sprite = currentHealthBubbles.Find("bubble" + y).gameObject.GetComponent<Image>().sprite;
                                        selectedBubbles.Find("bubble" + y + "/Bubble_Shine").gameObject.GetComponent<Image>().sprite = currentHealthBubbles.Find("bubble" + y + "/shine").gameObject.GetComponent<Image>().sprite;
                                    }
                                    else
                                    {
                                        selectedBubbles.Find("bubble" + y).gameObject.SetActive(false);
                                    }
                                }
                                break;

                            default:
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                                break;
                        }
                    }
                }
            }
        }
       
        // Runs on every path, including the special-theme and crown branches.
        CheckForTournamentProgress();
    }

    /// <summary>
    /// Tests each event card on its own, so several cards can show at once. Cards are only ever
    /// switched on here. EventContent is shown exactly when at least one test passed in this call,
    /// and hidden otherwise.
    /// </summary>
    private void CheckForTournamentProgress()
    {
        bool isSomethingToShow = false;

        // Crown
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && Singleton<CrownTournamentManager>.Instance != null && CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentLevel", 0) >= 1)
        {
            CrownTournament.SetActive(true);
            isSomethingToShow = true;
        }

        // Gift
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && Singleton<LevelGiftEventController>.Instance != null && Singleton<LevelGiftEventController>.Instance.CheckIfGiftLevel(UserProfile.CurrentLevel))
        {
            GiftTournament.SetActive(true);
            // Chooses the card icon from GiftImage by the next gift box type for the current
            // level. Any other type leaves the existing sprite in place.
            switch (Singleton<LevelGiftEventController>.Instance.GetNextGiftBoxType(UserProfile.CurrentLevel))
            {
                case LevelGiftEventController.GiftboxType.Wood:
                    GiftTournament.transform.Find("TournamentObject/TournamentImage").GetComponent<Image>().sprite = GiftImage[0];
                    break;
                case LevelGiftEventController.GiftboxType.Silver:
                    GiftTournament.transform.Find("TournamentObject/TournamentImage").GetComponent<Image>().sprite = GiftImage[1];
                    break;
                case LevelGiftEventController.GiftboxType.Gold:
                    GiftTournament.transform.Find("TournamentObject/TournamentImage").GetComponent<Image>().sprite = GiftImage[2];
                    break;
            }

            isSomethingToShow = true;
        }

        // OnFire
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && Singleton<OnfireTournamentController>.Instance != null && UserProfile.LastUnlokedLevel == UserProfile.CurrentLevel && Singleton<OnfireTournamentController>.Instance.IsOnFireTournamentRunning && Singleton<OnfireTournamentTimerController>.Instance.TournamentRemainingTime > 0)
        {
            // OnFire also requires the player to be on the newest unlocked level and time left on
            // its timer. The card shows the score GetLevelScore returns for this level's OnFire
            // use count.
            OnFireTournament.SetActive(true);
            OnFireTournament.transform.Find("TournamentObject/TournamentName/ScoreText").GetComponent<Text>().text = "" + Singleton<OnfireTournamentController>.Instance.GetLevelScore(GamePlay.instance.OnFireUseCount);
            isSomethingToShow = true;
        }

        // Star Generator
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && Singleton<TournamentController>.Instance.isTournamentAvailable && Singleton<TournamentController>.Instance.isTournamentStarted && Singleton<TournamentTimerController>.Instance.TournamentRemainingTime > 0 && !Singleton<TournamentController>.Instance.isTournamentCompleted)
        {
            // The star score is ten per star: 3 stars in the level shows "30".
            StarTournament.SetActive(true);
            StarTournament.transform.Find("TournamentObject/TournamentName/ScoreText").GetComponent<Text>().text = "" + GamePlay_UI.instance.starsInLevel * 10;
            isSomethingToShow = true;
        }

        // Level 5 Tournament
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty && Singleton<TournamentManager>.Instance != null && Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5) && PlayerPrefs.GetInt("Tournament_LevelCompleted") >= 1)
        {
            // This is the only card that requires a special theme. Its text is the localized level
            // label followed by the stored completed count out of 5; a stored value of 2 reads
            // "<label> 2/5".
            Level5Tournament.SetActive(true);
            Level5Tournament.transform.Find("TournamentObject/TournamentName/Text").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_levelText") + " " + PlayerPrefs.GetInt("Tournament_LevelCompleted") + "/5";
            isSomethingToShow = true;
        }


        // Tournament present or not
        if (isSomethingToShow)
        {
            MainContent.transform.parent.Find("EventContent").gameObject.SetActive(true);
        }
        else
        {
            MainContent.transform.parent.Find("EventContent").gameObject.SetActive(false);
        }
    }

    // Tap to Minimize Level Fail screen
    public void TapToMinimizeButtonPresse(Button button)
    {
        // Blocks input for 1.1 s, removes this popup and asks GameController for the
        // Rescue_Minimize screen through its delayed spawn.
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(1.1f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen();
            GameController.instance.SpawnUIScreenWithDealy("Rescue_Minimize");
        }
    }

    /// <summary>
    /// Display the status of the level bein played.
    /// </summary>
    public void DisplayLevelStatus()
    {
        // Does nothing unless Level_5 is active. Each child of Level-Back whose name contains
        // "level-" is read as a number from its second dash-separated part; for example, "level-3"
        // gives 3. A parsed 0 is skipped.
        if(Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            foreach(Transform LevelIndicator in LevelContainer.Find("Level-Back"))
            {
                if(LevelIndicator.name.Contains("level-"))
                {
                    //Get the Indicator Name.
                    int currentNumber = LevelIndicator.name.Split('-')[1].TryParseInt();
                    if(currentNumber != 0)
                    {
                        // The hard-level test comes first, so a hard level up to the last unlocked
                        // theme level gets the hard icon instead of the completed or current look.
                        // Its check mark is hidden only when it is the current level. Example:
                        // with last unlocked 3 and hard list {2}, levels 1 to 4 show completed,
                        // hard with check, current and normal.
                        if (SetHardLevelData.instance.HardThemeLevelList.Contains(currentNumber) && currentNumber <= UserProfile.Theme_LastUnlokedLevel)
                        {
                            //Done Level
                            LevelIndicator.Find("enable").gameObject.SetActive(true);
                            if(currentNumber == UserProfile.Theme_LastUnlokedLevel)
                            {
                                LevelIndicator.Find("checkMark").gameObject.SetActive(false);
                            }
                            else
                            {
                                LevelIndicator.Find("checkMark").gameObject.SetActive(true);
                            }
                            LevelIndicator.Find("enable").GetComponent<Image>().sprite = icon_HardLevel;
                            LevelIndicator.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.20392157f,0,0.42352942f);
                        }
                        else if(currentNumber < UserProfile.Theme_LastUnlokedLevel)
                        {
                            //Done Level
                            LevelIndicator.Find("enable").gameObject.SetActive(true);
                            LevelIndicator.Find("checkMark").gameObject.SetActive(true);
                            LevelIndicator.Find("enable").GetComponent<Image>().sprite = icon_CompletedLevel;
                            LevelIndicator.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.5803922f,0.35686275f,0);
                        }
                        else if (currentNumber == UserProfile.Theme_LastUnlokedLevel)
                        {
                            //Current Level
                            LevelIndicator.Find("enable").gameObject.SetActive(true);
                            LevelIndicator.Find("checkMark").gameObject.SetActive(false);
                            LevelIndicator.Find("enable").GetComponent<Image>().sprite = icon_CurrentLevel;
                            LevelIndicator.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.12156863f,0.4392157f,0);
                        }
                        else
                        {
                            //Normal Level
                            LevelIndicator.Find("enable").gameObject.SetActive(false);
                            LevelIndicator.Find("checkMark").gameObject.SetActive(false);
                            LevelIndicator.Find("txt-level").GetComponent<Outline>().effectColor = new Color(0.34901962f,0.34901962f,0.34901962f);
                        }
                    }
                }
            }
        }
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            // Input stays blocked for 1.1 s, longer than the 0.8 s wait before OnClose, so a
            // second tap cannot start another close while this one is pending.
            InputController.Instance.DisableInputForDelay(1.1f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);

            var crown = false;

            // Every active card under EventContent/TournamentProgress gets the Scale_Down animator
            // trigger and a pooled smoke effect at its TournamentObject. The crown flag is set by
            // any active card, not just the crown card.
            foreach (Transform Tournament in MainContent.transform.parent.Find("EventContent/TournamentProgress").transform)
            {
                if (Tournament.gameObject.activeSelf)
                {
                    crown = true;
                    Tournament.GetComponent<Animator>().SetTrigger("Scale_Down");
                    Transform cloudFx = ParticleSpawner.ParticlePool.Spawn("worm_death_smoke-pink");
                    cloudFx.transform.position = Tournament.transform.Find("TournamentObject").transform.position;
                }
            }

            if(crown)
            {
                // The break sound plays 0.3 s after the tap, and only when at least one card was
                // animated.
                StartCoroutine(PlayAudio(TournamentButtonDestroy, 0.3f));
            }

            // Invoke finds the method by its string name, so renaming OnClose stops the popup from
            // closing without any compile error. The 0.8 s delay lets the cards animate before the
            // screen is despawned.
            Invoke("OnClose", 0.8f);

        }
    }

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen();
    }

    public void OnQuitButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Pink_type_1, true);

            // The quit action runs 0.3 s later, inside the 0.5 s input block.
            Invoke("OnQuit", 0.3f);
        }
    }

    private void OnQuit()
    {
        // The quit flag is set before the screens are swapped, so it is already true when
        // LevelFail is requested.
        GameController.instance.IsLevelQuitPressed = true;

        GameController.instance.DespawnUIScreen();
        GameController.instance.SpawnUIScreenWithDealy("LevelFail");
    }

    public void OnPopupCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);

            Invoke("OnPopupClose", 0.3f);
        }
    }

    private void OnPopupClose()
    {
        // Unlike the main close path, this close also sets GamePlay.isFire before despawning.
        GamePlay.isFire = true;

        GameController.instance.DespawnUIScreen();
    }

    /// <summary>
    /// Waits the given delay and then checks whether sound is on. If it is, the clip plays once
    /// through the AudioSource on GameUIController's object.
    /// </summary>
    IEnumerator PlayAudio(AudioClip clip, float delay = 0)
    {
        yield return new WaitForSeconds(delay);

        if (AudioManager.isSoundEnabled)
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(clip);
    }
}
