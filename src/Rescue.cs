/*
 * Runs the rescue pop-up that appears when a level runs out of moves. OnEnable sets the coin
 * price, decides which of the free-move video button, VIP free-rescue badge, spin button,
 * objective or boss hint and tournament progress panels appear, and may schedule a subscription
 * offer. A coin payment, a VIP free rescue or a finished rewarded video ends in OnPlay, which
 * grants moves and resumes gameplay. Too few coins opens the shop instead, and closing leads to a
 * level-failed screen. Screen reopenings are tracked through
 * GameController.instance.LastScreen_Object and PlayerPrefs counters, and OnDisable reads the
 * flags ShopOpen, OnRescuePressed and IsRescueClosePress to decide what happens next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
using LannoLin;
using LannoLin.Controllers;

public class Rescue : MonoBehaviour
{
    /// <summary>
    /// Taken from GameUIController's AudioSource in OnEnable. When music is enabled, OnDisable
    /// stops it and resets its clip to the button sound with looping off.
    /// </summary>
    private AudioSource rescueMusic;
    /// <summary>
    /// Set when the shop is opened from this screen, by the shop button or because coins ran short.
    /// OnDisable then sets LastScreen_Object to "Rescue_New", so the next rescue opening is treated
    /// as a return from the shop.
    /// </summary>
    private bool ShopOpen;
    /// <summary>
    /// The starting value is replaced in OnEnable by 12 plus 3 for every rescue already used in the
    /// level.
    /// </summary>
    private int coinsToRescue = 10;
    /// <summary>
    /// Decided by SetSpinUI from the PaidSpinEndTime key, then used by OnEnable to pick the Free or
    /// Paid look of the spin button.
    /// </summary>
    private bool isFreeSpin = true;
    /// <summary>
    /// Set once moves are granted. OnDisable clears LastScreen_Object only when neither this nor
    /// ShopOpen nor IsRescueClosePress is set.
    /// </summary>
    private bool OnRescuePressed;
    public Text TitleText;
    public Text TextMsg;
    private DataBaseManager.RequestStages lastRequestStage = DataBaseManager.RequestStages.NotDefined;
    /// <summary>
    /// Reset to false in each OnEnable. Handlers that show their own follow-up screen set it to
    /// true. OnDisable spawns a level-failed screen only while it is still false.
    /// </summary>
    private bool IsRescueClosePress;
    /// <summary>
    /// Row of "level-N" children restyled by DisplayLevelStatus during a Level_5 tournament, using
    /// the three sprites below.
    /// </summary>
    public Transform LevelContainer;
    public Sprite icon_CurrentLevel;
    public Sprite icon_CompletedLevel;
    public Sprite icon_HardLevel;
    [SerializeField]
    private GameObject CrownTournament_Rescue;
    [SerializeField]
    private GameObject CrownObject;
    [SerializeField]
    private AudioClip TournamentButtonDestroy;
    [SerializeField]
    private AudioClip VipBatch;
    [SerializeField]
    private Sprite[] CrownArray;
    [SerializeField]
    private Transform MainContent;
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
    [SerializeField]
    private GameObject ValenineTournament;
    /// <summary>
    /// Indexed 0, 1 and 2 for Wood, Silver and Gold gift boxes in CheckForTournamentProgress.
    /// </summary>
    [SerializeField]
    private Sprite[] GiftImage;
    public Transform buttonspin;
    public Transform Content;
    /// <summary>
    /// Static copy of the persisted "SubscriptionFreeRescueCount" key. It counts VIP free rescues
    /// and is shown as "n/3" on the badge. It reaches 4 once three rescues are used after a reset
    /// to 1.
    /// </summary>
    static int SubscriptionFreeRescueCount;
    [SerializeField]
    private Transform Vip_badge;
    /// <summary>
    /// Static, so it outlives each screen instance. It is mirrored to PlayerPrefs. It is
    /// incremented on fresh openings after the video threshold is reached, and compared with
    /// sub_offer_rescue_mincount to decide when a subscription offer is shown.
    /// </summary>
    static int TotalRescueCountInSession = 0;
    /// <summary>
    /// When true, RescueSubscriptionDone shows the VIP badge at once instead of after the 1.5
    /// second animation delay.
    /// </summary>
    public bool IsFromSucessScreen;
    /// <summary>
    /// Set by DoNotShowWatchVideo when it hides the free-move video button. A true value lets
    /// OnEnable go on to the subscription offer checks.
    /// </summary>
    public bool IsDoNotShowVideoCalled;
    /// <summary>
    /// Loaded from PlayerPrefs in OnEnable. DoNotShowWatchVideo adds one to the persisted value on
    /// fresh openings where the video button is hidden.
    /// </summary>
    int TotalCountOfWatchVideo;
    /// <summary>
    /// Parsed in OnEnable from a comma-separated remote-config string, so "3,6" becomes [3, 6]. The
    /// offer logic reads index 1, so the list needs at least two entries.
    /// </summary>
    List<int> sub_offer_rescue_mincount = new List<int>();
    /// <summary>
    /// Video threshold. Once TotalCountOfWatchVideo reaches 2, the video button and the session
    /// counter rules change.
    /// </summary>
    int ShowWatchVideoCount = 2;
    /// <summary>
    /// Awake runs once per instance, before its first OnEnable. When LastScreen_Object is not empty
    /// (the screen is reopened after minimizing or after the shop), the entry tweens and button
    /// intro delays are set to zero and the blackout fade is shortened to 0.2 s, so the panel
    /// appears at once.
    /// </summary>
    void Awake()
    {
        if(GameController.instance.LastScreen_Object!=string.Empty)
        {
            transform.Find("ShopContent").GetComponent<DOTweenAnimation>().delay=0;
            transform.Find("LifeContent").GetComponent<DOTweenAnimation>().delay=0;
            transform.Find("Main-Content").GetComponent<DOTweenAnimation>().delay=0;
            transform.Find("img-Blackout").GetComponent<DOTweenAnimation>().duration=0.2f;
            transform.Find("img-Blackout").GetComponent<DOTweenAnimation>().delay=0;
            Content.Find("btn-FreeMove/btn-FreeMove").GetComponent<ButtonUIState>().initDelay=0;
            Content.Find("btn-PlayON/btn-PlayON").GetComponent<ButtonUIState>().initDelay=0;
            buttonspin.GetComponent<ButtonUIState>().initDelay=0;
            Content.Find("ObjectiveContent/object_1").GetComponent<PopUp_image_animation>().initDelay=0;
        }
    }
    /// <summary>
    /// The order matters. DoNotShowWatchVideo may hide the video button before the block below can
    /// show it again, and SetSpinUI must run before isFreeSpin is read.
    /// </summary>
    private void OnEnable()
    {
        // Refreshes the subscription timer first, because many branches below read subscription
        // flags.
        GameController.instance.SubscriptionTimerCheckOnLaunch();
        // These handlers are removed again in OnDisable, so a re-enabled screen does not receive
        // each event twice.
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        DataBaseManager.OnUserCoinDetailFetched += OnUserCoinReceived;
        AdMobController.OnAdVideoCompleted += AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed += AdMobController_OnAdVideoFailed;
        TotalCountOfWatchVideo=PlayerPrefs.GetInt("TotalCountOfWatchVideo",0);

        // Price example: with two rescues already used in the level, 12 + 2 * 3 = 18 coins. OnPlay
        // stops counting at 6, so the price tops out at 30. The surcharge is skipped while the VIP
        // badge is active.
        coinsToRescue = 12;
        if (GamePlay_UI.instance.RescueUseCountInLevel > 0&&!Vip_badge.gameObject.activeSelf)
        {
            coinsToRescue = 12 + GamePlay_UI.instance.RescueUseCountInLevel * 3;
        }
        sub_offer_rescue_mincount=FirebaseController.remoteConfig.sub_offer_rescue_mincount.Split(',').Select(o=>o.TryParseInt()).ToList();

        // The in-memory static is the default, so a missing key keeps the current count.
        SubscriptionFreeRescueCount=PlayerPrefs.GetInt("SubscriptionFreeRescueCount",SubscriptionFreeRescueCount);
       
       // Both branches make the same call, so the video-hiding check runs on every opening.
       if(string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
       {
           DoNotShowWatchVideo();
       }
       else
       {
        DoNotShowWatchVideo();
       }

        if(Singleton<AdMobController>.Instance.IsAdAvailable(AdMobController.AdPlacement.Rescue, AdMobController.AdType.Video))
        {
        }

        // The free-move video button is shown only when all of these hold: either a fresh opening
        // after at least two videos or an active subscription; internet access; no rescue used yet
        // in this level; and a rescue video ad ready. This can show the button again after
        // DoNotShowWatchVideo hid it.
        if((string.IsNullOrEmpty(GameController.instance.LastScreen_Object)&&TotalCountOfWatchVideo>=ShowWatchVideoCount)||Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
        {
            if(UserProfile.instance.isInternetAvailable() && GamePlay_UI.instance.RescueUseCountInLevel==0)
            {
                if(Singleton<AdMobController>.Instance.IsAdAvailable(AdMobController.AdPlacement.Rescue, AdMobController.AdType.Video))
            {
                 Content.Find("btn-FreeMove").gameObject.SetActive(true);
            }
            }
        }

        
        // When three VIP free rescues have been used (count 4) and the monthly rescue subscription
        // is no longer active, the done flag is cleared and the count is put back to 1.
        if(PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==2&&SubscriptionFreeRescueCount>=4&&!Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable)
        {
            PlayerPrefs.SetInt("SubscriptionRescueDoneSuccessFully",0);
            PlayerPrefs.SetInt("SubscriptionFreeRescueCount",1);
        }

        // The reward-count path comes before the monthly-rescue path. On the same day, a remaining
        // reward count shows the badge. On a new day, an active monthly offer refills the count to
        // 2 before the badge is shown.
        if(PlayerPrefs.GetInt("SubscriptionRescueRewardCount")>0 ||Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable)
        {
             if(!GameController.dayHasPassed && PlayerPrefs.GetInt("SubscriptionRescueRewardCount")>0)
             {
                 RescueSubscriptionDone();
             }
             else if(GameController.dayHasPassed && Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable)
             {
                  PlayerPrefs.SetInt("SubscriptionRescueRewardCount",2);
                  RescueSubscriptionDone();
             }
        }
        else if(Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable || PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==2)
        {
            SetdataOfVipFreeRescue();
        }


        // The session rescue counter grows only on fresh openings (empty LastScreen_Object), after
        // the video threshold, and not while a monthly rescue subscription is active with a
        // non-zero done flag.
        if(TotalCountOfWatchVideo>=ShowWatchVideoCount)
        {
            if(!Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable||PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==0)
            {
                if(string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
                {
                    TotalRescueCountInSession++;
                    PlayerPrefs.SetInt("TotalRescueCountInSession",TotalRescueCountInSession);
                }
                
            }
        }
       
       
       // The lives panel appears only when the player has no lives left.
       if(Singleton<LifeController>.Instance.livesCount==0)
       {
            transform.Find("LifeContent").gameObject.SetActive(true);
       }
       else
       {
            transform.Find("LifeContent").gameObject.SetActive(false);
       }

        // Logs the plain rescue screen name outside special themes. Inside one, it logs the
        // Level_5 or Level_10 variant, and any other tournament type logs nothing.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty)
        {
            FirebaseController.analytics.LogScreenName(ScreenName.rescue.ToString());
        }
        else
        {
            if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                FirebaseController.analytics.LogScreenName(ScreenName.level_5_rescue.ToString());
            }
            else if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
            {
                FirebaseController.analytics.LogScreenName(ScreenName.level_10_rescue.ToString());
            }
        }

        // Must run before isFreeSpin is read below, because it decides the flag and may start the
        // spin timer.
        SetSpinUI();
        
        IsRescueClosePress = false;

        rescueMusic = GameUIController.instance.transform.GetComponent<AudioSource>();

        TextMsg.gameObject.SetActive(true);
        // Switches the spin button between its Free and Paid children and matching labels.
        if (isFreeSpin)
        {
            buttonspin.Find("txt-Win").GetComponent<Text>().setTextWithID("txtFreeBubbles");
            buttonspin.Find("Free").gameObject.SetActive(true);
            buttonspin.Find("Paid").gameObject.SetActive(false);

        }
        else {
            buttonspin.Find("txt-Win").GetComponent<Text>().setTextWithID("txtWinBubbles");
            buttonspin.Find("Free").gameObject.SetActive(false);
            buttonspin.Find("Paid").gameObject.SetActive(true);
        }
        // SetSpinUI deletes the key once the paid spin has expired, so the timer text shows only
        // while a paid spin wait is still running.
        if (PlayerPrefs.HasKey("PaidSpinEndTime"))
        {
            buttonspin.parent.Find("Txt-Time").gameObject.SetActive(true);
        }
        else {
            buttonspin.parent.Find("Txt-Time").gameObject.SetActive(false);
        }

        // Three exclusive layouts set the title and message: special-theme tournament, crown
        // tournament, or the normal objective and boss hint.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
        {
            GameObject LevelTournament = null;
            if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
            {
                // The Level_5 layout shows the level progress row, which DisplayLevelStatus fills
                // in.
                LevelTournament = Content.Find("Objective-LevelTournament_5").gameObject;
                LevelTournament.SetActive(true);
                DisplayLevelStatus();
                TitleText.setTextWithID("txt_outmoves");
                TextMsg.setTextWithID("txtEvent_levelfailed");
            }
            else if(Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_10))
            {
                TitleText.setTextWithID("txt_outmoves");
                // Level_10 hides the whole message block instead of setting a message.
                TextMsg.transform.parent.gameObject.SetActive(false);
            }
            

        }
        else if (CrownTournamentManager.IsCrownTournamentRunning&&Singleton<CrownTournamentManager>.Instance.CheckForCrownSymbol())
        {
            CrownTournament_Rescue.SetActive(true);
            RewardPowerSet();
            if (Content.Find("CrownTournament").gameObject.activeSelf)
            {
                Content.Find("CrownTournament/Content_Panel").gameObject.SetActive(true);
                CrownObject = Content.Find("CrownTournament/Content_Panel/CrownImage").gameObject;
                GameObject TheImage = CrownTournament.transform.Find("TournamentObject/TournamentImage").gameObject;
                // Enlarges the message box for the longer crown tournament description.
                TextMsg.GetComponent<RectTransform>().sizeDelta = new Vector2(508, 98);
                TitleText.setTextWithID("txt_outmoves");
                TextMsg.setTextWithID("txt_CR_RescueDesc");
                // The crown image is updated only for crown levels 1 and above, and only when
                // playing the last unlocked level.
                if (Singleton<CrownTournamentManager>.Instance != null && CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentLevel", 0) >= 1
                && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && PlayerPrefs.GetInt("CrownTournamentLevel", 0) != 0)
                {
                    
                    // Levels 1–2 use sprite 0 at scale 0.75, levels 3–4 use sprite 1 at 0.75, and
                    // level 5 uses sprite 2 at 0.7. Any other value leaves the images as they are.
                    // SetNativeSize runs after the sprite change so the size follows the new
                    // sprite.
                    switch (PlayerPrefs.GetInt("CrownTournamentLevel", 0))
                    {
                        case 1:
                        case 2:
                            CrownObject.GetComponent<Image>().sprite = CrownArray[0];
                            CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.75f, 0.75f);
                            CrownObject.GetComponent<Image>().SetNativeSize();
                            TheImage.GetComponent<Image>().sprite = CrownArray[0];
                            break;
                        case 3:
                        case 4:
                            CrownObject.GetComponent<Image>().sprite = CrownArray[1];
                            CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.75f, 0.75f);
                            CrownObject.GetComponent<Image>().SetNativeSize();
                            TheImage.GetComponent<Image>().sprite = CrownArray[1];
                            break;
                        case 5:
                            CrownObject.GetComponent<Image>().sprite = CrownArray[2];
                            CrownObject.GetComponent<RectTransform>().localScale = new Vector2(0.7f, 0.7f);
                            CrownObject.GetComponent<Image>().SetNativeSize();
                            TheImage.GetComponent<Image>().sprite = CrownArray[2];
                            break;
                    }
                }
                
            }

        }
        else
        {
            // Each active objective first turns ObjectiveContent on again, and then its case may
            // turn it off. So the last active objective index decides whether the hint is visible,
            // and each shown icon writes the shared Text. Example: only objective 2 active with 3
            // left gives Object_2 with "3"; with 4 left the hint is hidden.
            Transform ObjectiveParentContent = Content.Find("ObjectiveContent/object_1");
            for (int i = 0; i < GamePlay.instance.objectivesList.Count; i++)
            {
                if (GamePlay.instance.objectivesList[i])
                {
                    {
                      Content.Find("ObjectiveContent").gameObject.SetActive(true); 
                      ObjectiveParentContent.gameObject.SetActive(true);
                    }
                    switch (i)
                    {
                        // Objectives 0, 3, 4 and any index without a case never show a count hint.
                        case 0:
                            Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            break;
                        case 5:
                            if (GamePlay.instance.objectivesCountList[i] <= 2)
                            {
                                ObjectiveParentContent.Find("Object_1").gameObject.SetActive(true);
                                ObjectiveParentContent.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                            }
                            else
                            {
                                 Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                        case 2:
                            if (GamePlay.instance.objectivesCountList[i] <= 3)
                            {
                                ObjectiveParentContent.Find("Object_2").gameObject.SetActive(true);
                                ObjectiveParentContent.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();
                            }
                            else
                            {
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                        case 3:
                            Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            break;
                        case 4:
                            Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            break;
                         case 1:
                            if (GamePlay.instance.objectivesCountList[i] <= 1)
                            {
                                ObjectiveParentContent.Find("Object_5").gameObject.SetActive(true);
                                ObjectiveParentContent.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();

                            }
                            else
                            {
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                         // Objective 6 hides the hint at 1 or fewer. Above that it leaves the hint
                         // on without choosing an icon.
                         case 6:
                            if (GamePlay.instance.objectivesCountList[i] <= 1)
                            {
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                        case 7:
                            if (GamePlay.instance.objectivesCountList[i] <= 3)
                            {
                                ObjectiveParentContent.Find("Object_7").gameObject.SetActive(true);
                                ObjectiveParentContent.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();

                            }
                            else
                            {
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                         case 8:
                            if (GamePlay.instance.objectivesCountList[i] <= 4)
                            {
                                ObjectiveParentContent.Find("Object_8").gameObject.SetActive(true);
                                ObjectiveParentContent.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();

                            }
                            else
                            {
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                        case 9:
                            if (GamePlay.instance.objectivesCountList[i] <= 4)
                            {
                                ObjectiveParentContent.Find("Object_9").gameObject.SetActive(true);
                                ObjectiveParentContent.Find("Text").GetComponent<Text>().text = GamePlay.instance.objectivesCountList[i].ToString();

                            }
                            else
                            {
                                Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            }
                            break;
                        // Boss level: mirrors the gameplay boss health bar. The percentage is
                        // truncated, so a fill of 0.256 shows "25%". At 10% or less the title
                        // becomes "so close".
                        case 10:
                            Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            Content.Find("BossContent").gameObject.SetActive(true);
                            Content.Find("BossContent/Healthbar/Bar-Enable").GetComponent<Image>().fillAmount=GamePlay_UI.instance.transform.Find("Boss2Health/healthBar").gameObject.GetComponent<Image>().fillAmount;
                            float TempFill=Content.Find("BossContent/Healthbar/Bar-Enable").GetComponent<Image>().fillAmount;
                            int FillPercentage=(int)(TempFill*100);
                            if (FillPercentage <= 10)
                            {
                                TitleText.setTextWithID("txt_soclose");
                                TextMsg.setTextWithID("txt_RescueMsgDetail");
                            }
                            else
                            {
                                TitleText.setTextWithID("txt_outmoves");
                                TextMsg.setTextWithID("txtAddExtraBubbles");
                            }
                            Content.Find("BossContent/Healthbar/Text").GetComponent<Text>().text=FillPercentage.ToString() +"%";
                            Transform RescueBubbles=  Content.Find("BossContent/Healthbar/Bubble");

                            Transform MainGamePlay_Bubbles=GamePlay_UI.instance.transform.Find("Boss2Health/bubbles");
                            // Copies the visibility and sprites of the three boss bubbles (bubble1
                            // to bubble3) and their shine from the gameplay UI.
                            for (int j = 1; j <=3; j++)
                            {
                                  if(MainGamePlay_Bubbles.Find("bubble" + j).gameObject.activeSelf)
                                  {
                                    RescueBubbles.Find("bubble"+j).gameObject.SetActive(true);
                                    RescueBubbles.Find ("bubble" + j).gameObject.GetComponent<Image>().sprite=MainGamePlay_Bubbles.Find("bubble"+j).gameObject.GetComponent<Image>().sprite;
                                    RescueBubbles.Find ("bubble" + j +"/Bubble_Shine").gameObject.GetComponent<Image>().sprite=MainGamePlay_Bubbles.Find("bubble"+j+"/shine").gameObject.GetComponent<Image>().sprite;
                                  }
                                  else
                                  {
                                        RescueBubbles.Find ("bubble" + j).gameObject.SetActive(false);
                                  }
                            }
                            
                            break;
                        default:
                            Content.Find("ObjectiveContent").gameObject.SetActive(false);
                            break;
                    }
                }
            }
            // Final text and color. The objective hint gets red text with the "so close" title.
            // The boss hint keeps the texts chosen above and only turns red. With no hint, the
            // default texts use a brown color.
            if(Content.Find("ObjectiveContent").gameObject.activeSelf)
            {
                TitleText.setTextWithID("txt_soclose");
                TextMsg.setTextWithID("txtAddExtraBubbles");
                 TextMsg.GetComponent<Text>().color=new Color32(250,16,16,255);
            }
            else if(Content.Find("BossContent").gameObject.activeSelf)
            {
                 TextMsg.GetComponent<Text>().color=new Color32(250,16,16,255);
            }
            else
            {
                TitleText.setTextWithID("txt_soclose");
                TextMsg.setTextWithID("txtAddExtraBubbles");
                TextMsg.GetComponent<Text>().color=new Color32(176, 123, 61, 255); 
            }
        }
        CheckForTournamentProgress();

        // Subscription offers are considered only on fresh openings, after the video button was
        // hidden or when the session rescue count is one of the remote-config values, and only
        // with offers enabled, no subscription and internet access.
        if(string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
        {
        if(IsDoNotShowVideoCalled || sub_offer_rescue_mincount.Contains(TotalRescueCountInSession))
            {
                if( Singleton<SubscriptionController>.Instance.doShowRescueSubscription&&!Singleton<SubscriptionController>.Instance.isSubscriptionAvailable&&UserProfile.instance.isInternetAvailable())
                {
                     // Input is blocked for 2.5 s, which covers the 2.3 s delay before the offer
                     // screen is invoked.
                     Singleton<InputController>.Instance.DisableInputForDelay(2.5f);
                     if(TotalRescueCountInSession>=sub_offer_rescue_mincount[1])
                     {
                        
                     }
                    // The free monthly-rescue offer comes first. Once it has been taken, winback
                    // offers follow on winback session counts 2, 4, 6, 8 and 10, if the winback
                    // has not been taken yet.
                    if(!Singleton<SubscriptionController>.Instance.isMonthlyRescueFreeTaken)
                    {
                        Invoke("CallSubscriptionRescue",2.3f);
                    }


                    else 
                    {
                        if(!Singleton<SubscriptionController>.Instance.isMonthlyRescueWinbackTaken)
                        {
                            Singleton<SubscriptionController>.Instance.updateRescueWinbackSession();
                            int abc=PlayerPrefs.GetInt("SubscriptionRescueWinBackSessionCount",0);
                            if(abc==2||abc==4||abc==6||abc==8||abc==10)
                            {
                                Invoke("CallSubscriptionRescueWinback",2.3f);
                            }
                        }
                    }

                }

            }
        }




        // Subscribed here, so each enable adds this handler for subscription completion.
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;

    }
    /// <summary>
    /// Hides the free-move video button for non-subscribers in three cases: the screen is reopened;
    /// the price is more than the coin balance while fewer than two videos were counted; or exactly
    /// two were counted and the player returns from the shop. Example: 5 coins, price 12, count 0
    /// hides the button and stores a count of 1.
    /// </summary>
    void DoNotShowWatchVideo()
    {
        int TheCoinValue=0;
        if(Content.Find("btn-PlayON/btn-PlayON/img-CoinBg/txt")!=null)
        {
        // int.Parse needs the coin label to hold a plain integer.
        TheCoinValue=int.Parse( Content.Find("btn-PlayON/btn-PlayON/img-CoinBg/txt").GetComponent<Text>().text);
        }
        Debug.LogError(Singleton<SubscriptionController>.Instance.isSubscriptionAvailable+ "="+ "coinsToRescue="+coinsToRescue + "="+ "CoinValue =="+ TheCoinValue + "="+ "CoinBalance="+UserProfile.CoinBalance + "="+ "TotalCountOfWatchVideo="+TotalCountOfWatchVideo+"=LastScreen_Object="+GameController.instance.LastScreen_Object);
        if(!Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
        {
              if(!(string.IsNullOrEmpty(GameController.instance.LastScreen_Object))||((coinsToRescue>UserProfile.CoinBalance)&&TotalCountOfWatchVideo<ShowWatchVideoCount)||(TotalCountOfWatchVideo==ShowWatchVideoCount&&GameController.instance.LastScreen_Object.Equals("Rescue_New")))
              {
                        IsDoNotShowVideoCalled=true;
                            Content.Find("btn-FreeMove").gameObject.SetActive(false);
                            // The persisted video count grows only on fresh openings, so reopening
                            // after minimizing or after the shop does not count twice.
                            if(string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
                            {
                            PlayerPrefs.SetInt("TotalCountOfWatchVideo",TotalCountOfWatchVideo+1);
                            }
              }
        }
    }
    private void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
    }
    private void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
    }
    /// <summary>
    /// Rotates through three offer screens using a persisted counter that goes 0 to 1 to 2 and back
    /// to 0. The analytics event is logged on every call.
    /// </summary>
    void CallSubscriptionRescue()
    {
         if(PlayerPrefs.GetInt("SubscriptionRescueSpawnCount",0)==0)
         {
               PlayerPrefs.SetInt("SubscriptionRescueSpawnCount",1);
                GameController.instance.SpawnUIScreen("SubscriptionRescue",false,1.75f);
         }
         else if(PlayerPrefs.GetInt("SubscriptionRescueSpawnCount",0)==1)
         {
              PlayerPrefs.SetInt("SubscriptionRescueSpawnCount",2);
                GameController.instance.SpawnUIScreen("SubscriptionRescue2",false,1.75f);
         }
         else if(PlayerPrefs.GetInt("SubscriptionRescueSpawnCount",0)==2)
         {
             PlayerPrefs.SetInt("SubscriptionRescueSpawnCount",0);
                GameController.instance.SpawnUIScreen("SubscriptionRescue3",false,1.75f);
         }
         FirebaseController.analytics.LogSubScriptionPopupOpen(SubscriptionScreens.rescue,SubscriptionScreenTypes.blue);
    }

     /// <summary>
     /// Same 0 to 1 to 2 rotation as the rescue offer, over the three winback screens, with no
     /// analytics event.
     /// </summary>
     void CallSubscriptionRescueWinback()
    {
          if(PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount",0)==0)
         {
               PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount",1);
                GameController.instance.SpawnUIScreen("SubscriptionRescueWinback",false,1.75f);
         }
         else if(PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount",0)==1)
         {
              PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount",2);
                GameController.instance.SpawnUIScreen("SubscriptionRescueWinback1",false,1.75f);
         }
         else if(PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount",0)==2)
         {
             PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount",0);
                GameController.instance.SpawnUIScreen("SubscriptionRescueWinback2",false,1.75f);
         }
    }
    /// <summary>
    /// Turns the play-on button into a free rescue. It hides the video button and the coin cost,
    /// sets the free label, moves the label to (17, 15) to fill the space left by the cost, and
    /// shows the count text. OnRescueButtonPressed uses the badge's active state to choose the free
    /// path.
    /// </summary>
    public void RescueSubscriptionDone()
    {
                Content.Find("btn-FreeMove").gameObject.SetActive(false);
                LocalizationExtention.setTextWithID(Content.Find("btn-PlayON/btn-PlayON/txt-PlayOn").GetComponent<Text>(),"txtFreeBubbles");
                Content.Find("btn-PlayON/btn-PlayON/img-CoinBg").gameObject.SetActive(false);
                Vip_badge.parent.Find("txt-count").gameObject.SetActive(true);
                
                Content.Find("btn-PlayON/btn-PlayON/txt-PlayOn").GetComponent<RectTransform>().anchoredPosition3D=new Vector3(17,15,0);

               

                // The monthly rescue path shows the used count out of three, for example "2/3".
                if(PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==2&&!Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable&&PlayerPrefs.GetInt("SubscriptionRescueRewardCount")<=0)
                {
                    SubscriptionFreeRescueCount=PlayerPrefs.GetInt("SubscriptionFreeRescueCount",SubscriptionFreeRescueCount);
                    Vip_badge.parent.Find("txt-count").GetComponent<Text>().text=SubscriptionFreeRescueCount+"/3";
                }
                else if(PlayerPrefs.GetInt("SubscriptionRescueRewardCount")>0 ||Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable)
                {
                    // The reward path shows a count out of two. A reward count of 2 shows "1/2",
                    // and a reward count of 1 shows "2/2".
                    int TaskToRescue=PlayerPrefs.GetInt("SubscriptionRescueRewardCount");
                    if(TaskToRescue>1)
                    {
                    Vip_badge.parent.Find("txt-count").GetComponent<Text>().text=(TaskToRescue-1)+"/2";
                    }
                    else
                    {
                              Vip_badge.parent.Find("txt-count").GetComponent<Text>().text=(TaskToRescue+1)+"/2";
                    }
                }

                // Reopenings and the success-screen path show the badge at once with its sound. A
                // fresh opening waits 1.5 s in SubscriptionVipIconAnim.
                if(IsFromSucessScreen||!string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
                {
                    StartCoroutine(PlayAudio(VipBatch,0));
                    Vip_badge.gameObject.SetActive(true);
                }
                else
                {
                    StartCoroutine(SubscriptionVipIconAnim());
                }
    }
    /// <summary>
    /// Works out from the persisted end time whether the spin is free. Example: an end time of
    /// 10:05 with the current time 10:00 leaves 300 s, so the paid look stays and Spin_Timer counts
    /// down 300 s. A past, "0" or missing end time deletes the key and makes the spin free.
    /// </summary>
    void SetSpinUI()
    {
        if (PlayerPrefs.HasKey("PaidSpinEndTime"))
        {
            isFreeSpin = false;
            string endTimeString = PlayerPrefs.GetString("PaidSpinEndTime", "0");
            if (endTimeString != "0")
            {
                DateTime endDate = DateTime.Parse(endTimeString);
                DateTime currentDate = UserProfile.instance.GetCurrentTime();
                TimeSpan difference = endDate - currentDate;
                if (difference.TotalSeconds > 0)
                {
                    isFreeSpin = false;
                    Singleton<Spin_Timer>.Instance.SpinTimer = difference.TotalSeconds;
                    Singleton<Spin_Timer>.Instance.StartSpinTimer();
                }
                else
                {
                    PlayerPrefs.DeleteKey("PaidSpinEndTime");
                    isFreeSpin = true;
                }
            }
            else
            {
                PlayerPrefs.DeleteKey("PaidSpinEndTime");
                isFreeSpin = true;
            }

        }
        else
        {
            PlayerPrefs.DeleteKey("PaidSpinEndTime");
            isFreeSpin = true;
        }
    }
    /// <summary>
    /// Every tournament check runs on its own, so several progress panels can appear together. The
    /// event area is shown when at least one of them is active. All checks except the Level_5 one
    /// require no special theme.
    /// </summary>
    void CheckForTournamentProgress()
    {
        bool isTournamentActive = false;
        // The crown panel needs a crown level of 1 or more, the last unlocked level, and a level
        // that is not the final one.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty
           && Singleton<CrownTournamentManager>.Instance != null && CrownTournamentManager.IsCrownTournamentRunning && PlayerPrefs.GetInt("CrownTournamentLevel", 0) >= 1
           && UserProfile.CurrentLevel == UserProfile.LastUnlokedLevel && PlayerPrefs.GetInt("LastPlayedLevel") != UserProfile.TotalLevels)
        {
            CrownTournament.SetActive(true);
            isTournamentActive = true;
        }
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty
            && Singleton<LevelGiftEventController>.Instance != null && Singleton<LevelGiftEventController>.Instance.CheckIfGiftLevel(UserProfile.CurrentLevel))
        {
            GiftTournament.SetActive(true);
            // Picks the gift image for the next box on this level. A type outside the three cases
            // keeps the current sprite.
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
            isTournamentActive = true;
        }
        // The on-fire panel shows the level score for the number of on-fire uses, and appears only
        // once at least one has been used.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty
            && Singleton<OnfireTournamentController>.Instance != null && UserProfile.LastUnlokedLevel == UserProfile.CurrentLevel
            && Singleton<OnfireTournamentController>.Instance.IsOnFireTournamentRunning
            && Singleton<OnfireTournamentTimerController>.Instance.TournamentRemainingTime > 0 && GamePlay.instance.OnFireUseCount > 0)
        {
            OnFireTournament.SetActive(true);
            OnFireTournament.transform.Find("TournamentObject/TournamentName/ScoreText").GetComponent<Text>().text = string.Empty + Singleton<OnfireTournamentController>.Instance.GetLevelScore(GamePlay.instance.OnFireUseCount);
            isTournamentActive = true;
        }
        // Valentine score is the collected amount of objective 2: a target of 10 with 4 left shows
        // 6. Both counts must be above zero.
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty
            && Singleton<ValentineTournamentController>.Instance != null && UserProfile.LastUnlokedLevel == UserProfile.CurrentLevel
            && Singleton<ValentineTournamentController>.Instance.IsValentineTournamentRunning
            && Singleton<ValentineTournamentTimerController>.Instance.TournamentRemainingTime > 0
            && GamePlay.instance != null && GamePlay.instance.objectivesCountListStatic[2] > 0 && GamePlay.instance.objectivesCountList[2] > 0 && GamePlay.instance != null && GamePlay.instance.isValentineSpecialLevel)
        {
            ValenineTournament.SetActive(true);
            ValenineTournament.transform.Find("TournamentObject/TournamentName/ScoreText").GetComponent<Text>().text = string.Empty + (GamePlay.instance.objectivesCountListStatic[2] - GamePlay.instance.objectivesCountList[2]);
            isTournamentActive = true;
        }
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() == string.Empty && Singleton<TournamentController>.Instance.isTournamentAvailable
          && Singleton<TournamentController>.Instance.isTournamentStarted && Singleton<TournamentTimerController>.Instance.TournamentRemainingTime > 0
          && !Singleton<TournamentController>.Instance.isTournamentCompleted && GamePlay_UI.instance.starsInLevel > 0)
        {
            StarTournament.SetActive(true);
            StarTournament.transform.Find("TournamentObject/TournamentName/ScoreText").GetComponent<Text>().text = string.Empty + Singleton<TournamentController>.Instance.GetStarTournamentScore(GamePlay_UI.instance.starsInLevel);
            isTournamentActive = true;
        }
        // Level_5 tournament progress reads as the localized level word plus completed levels out
        // of five, for example "Level 3/5".
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty && Singleton<TournamentManager>.Instance!=null  && Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5) && PlayerPrefs.GetInt("Tournament_LevelCompleted") >= 1)
        {
            Level5Tournament.SetActive(true);
            Level5Tournament.transform.Find("TournamentObject/TournamentName/Text").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_levelText") + " " + PlayerPrefs.GetInt("Tournament_LevelCompleted") + "/5";
            isTournamentActive = true;
        }
        if (isTournamentActive)
        {
            MainContent.transform.parent.Find("EventContent").gameObject.SetActive(true);
        }
        else
        {
            MainContent.transform.parent.Find("EventContent").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// The crown level sets how many rewards are shown: 1 for levels 1–2, 2 for levels 3–4, and 3
    /// for level 5. For each one, the first entry of RewardsList[i] picks the power child, matched
    /// by enum name, to activate. RewardsList needs at least that many entries, and other reward
    /// types are skipped.
    /// </summary>
    void RewardPowerSet() {
        int ToBeTaken = PlayerPrefs.GetInt("CrownTournamentLevel",1);
        int NumberToBeTaken = 0;
        switch (PlayerPrefs.GetInt("CrownTournamentLevel", 0))
        {
            case 1:
                NumberToBeTaken = 1;
                break;
            case 2:
                NumberToBeTaken = 1;
                break;
            case 3:
                NumberToBeTaken = 2;
                break;
            case 4:
                NumberToBeTaken = 2;
                break;
            case 5:
                NumberToBeTaken = 3;
                break;

        }
        for (int i = 0; i < NumberToBeTaken; i++)
        {
            Transform parent = MainContent.transform.Find("Content_4/CrownTournament/Content_Panel/img-arrow/Power_Panel");
            switch (Singleton<CrownTournamentManager>.Instance.RewardsList[i][0].Id)
            {
                case GameRewardType.RainbowBubbleFusion:
                    parent.transform.Find(GameRewardType.RainbowBubbleFusion.ToString()).gameObject.SetActive(true);
                    break;
                case GameRewardType.OnfirePowerPumper:
                    parent.transform.Find(GameRewardType.OnfirePowerPumper.ToString()).gameObject.SetActive(true);
                    break;
                case GameRewardType.SurpriseBubbleBlower:
                    parent.transform.Find(GameRewardType.SurpriseBubbleBlower.ToString()).gameObject.SetActive(true);
                    break;

            }
        }
    }

    /// <summary>
    /// Swaps this screen for the minimized version after 0.2 s. LastScreen_Object "1" marks the
    /// next opening as a reopening, so Awake skips intro delays and video counters are not
    /// advanced. When OnDisable runs after these assignments, IsRescueClosePress keeps it from
    /// spawning a failed screen.
    /// </summary>
    public void TapToMinimizeButtonPresse(Button button)
    {
         if (InputController.canInput)
        {
             Singleton<InputController>.Instance.DisableInputForDelay(1.1f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button,true);
            GameController.instance.DespawnUIScreen(true);
            GameController.instance.SpawnUIScreenWithDealy("Rescue_Minimize", 1, 0.2f,false);
            IsRescueClosePress = true;
            GameController.instance.LastScreen_Object="1";
        }
    }

    /// <summary>
    /// Leaves for the spin screen. IsRescueClosePress is set so that OnDisable, if it runs
    /// afterwards, does not show a level-failed screen.
    /// </summary>
    public void OnSpinButtonPressed(Button button)
    {
         if (InputController.canInput)
        {
             Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button,true);
            GameController.instance.DespawnUIScreen(true);
            IsRescueClosePress = true;
            GameController.instance.SpawnUIScreenWithDealy("SpinScreen", 1, 0.2f,false);

        }
    }
    /// <summary>
    /// Opens the spin help screen on top of this one without despawning it.
    /// </summary>
    public void OnSpinHelpButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button,true);
            GameController.instance.SpawnUIScreen("Spin_Help", false, 1.75f);
        }
    }

    /// <summary>
    /// Styles each "level-N" child of the Level_5 row. Hard levels up to the last unlocked one come
    /// first, with a purple outline and a check mark except on the current level. Then earlier
    /// levels are completed, the current level is marked, and later levels are greyed. Example:
    /// last unlocked 3 makes 2 completed, 3 current and 4 locked. Names whose number parses to 0
    /// are skipped.
    /// </summary>
    public void DisplayLevelStatus()
    {
        if (Singleton<TournamentManager>.Instance.CurrentActiveTournaments.Contains(TournamentTypes.Level_5))
        {
            foreach (Transform level in LevelContainer.Find("Level-Back"))
            {
                if (level.name.Contains("level-"))
                {
                    int levelNo = level.name.Split('-')[1].TryParseInt(0);
                    if (levelNo != 0)
                    {
                        if (SetHardLevelData.instance.HardThemeLevelList.Contains(levelNo) && levelNo <= UserProfile.Theme_LastUnlokedLevel)
                        {
                            level.Find("enable").gameObject.SetActive(true);
                            if (levelNo == UserProfile.Theme_LastUnlokedLevel)
                            {
                                level.Find("checkMark").gameObject.SetActive(false);
                            }
                            else
                            {
                                level.Find("checkMark").gameObject.SetActive(true);
                            }
                            level.Find("enable").GetComponent<Image>().sprite = icon_HardLevel;
                            level.Find("txt-level").GetComponent<Outline>().effectColor = new Color(52f / 255f, 0f, 108f / 255f);
                        }
                        else if (levelNo < UserProfile.Theme_LastUnlokedLevel)
                        {
                            level.Find("enable").gameObject.SetActive(true);
                            level.Find("checkMark").gameObject.SetActive(true);
                            level.Find("enable").GetComponent<Image>().sprite = icon_CompletedLevel;
                            level.Find("txt-level").GetComponent<Outline>().effectColor = new Color(148f / 255f, 91f / 255f, 0f);
                        }
                        else if (levelNo == UserProfile.Theme_LastUnlokedLevel)
                        {
                            level.Find("enable").gameObject.SetActive(true);
                            level.Find("checkMark").gameObject.SetActive(false);
                            level.Find("enable").GetComponent<Image>().sprite = icon_CurrentLevel;
                            level.Find("txt-level").GetComponent<Outline>().effectColor = new Color(31f / 255f, 112f / 255f, 0f);
                        }
                        else
                        {
                            level.Find("enable").gameObject.SetActive(false);
                            level.Find("checkMark").gameObject.SetActive(false);
                            level.Find("txt-level").GetComponent<Outline>().effectColor = new Color(89f / 255f, 89f / 255f, 89f / 255f);
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Decides the follow-up. Leaving for the shop stores "Rescue_New" so the next opening counts
    /// as a return. If the player did not rescue and did not press close, LastScreen_Object is
    /// cleared. A level-failed screen is spawned unless a handler set IsRescueClosePress, and for
    /// Level_5 the tournament progress is deleted first.
    /// </summary>
    void OnDisable()
    {
        DataBaseManager.OnUserCoinDetailFetched -= OnUserCoinReceived;
        AdMobController.OnAdVideoCompleted -= AdMobController_OnAdVideoCompleted;
        AdMobController.OnAdVideoFailed -= AdMobController_OnAdVideoFailed;
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        if (AudioManager.isMusicEnabled && rescueMusic != null)
        {
            rescueMusic.Stop();
            rescueMusic.clip = GameUIController.instance.Button;
            rescueMusic.loop = false;
        }
       
       if(ShopOpen)
       {
         transform.Find("Main-Content").GetComponent<DOTweenAnimation>().delay = 0;
           GameController.instance.LastScreen_Object="Rescue_New";
       }
       else if(!ShopOpen && !OnRescuePressed)
       {
           if(!IsRescueClosePress)
           {
                GameController.instance.LastScreen_Object=string.Empty;
           }
         
       }
        if (!IsRescueClosePress)
        {
            if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
            {
                if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
                {
                    UserProfile.instance.DeleteLevelProgress_Tournament(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType, true);
                    GameController.instance.SpawnUIScreenWithDealy("LevelTournament_5_LevelFailed", 0.2f, 1f, false);
                }
                else
                {
                    GameController.instance.SpawnUIScreenWithDealy("LevelTournament_10_LevelFailed", 0.2f, 1f, false);
                }
            }
            else
            {
                GameController.instance.SpawnUIScreenWithDealy("LevelFail", 1f, 0.2f, false);
            }
        }
        // Brings the gameplay extra-moves button back whenever this screen goes away.
        if (GamePlay_UI.instance != null)
        {
            GamePlay_UI.instance.transform.Find("BottomContent/ExtraMovesButton").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Reward for a finished rescue video: 3 moves through OnPlay. The level's FreeRescue and
    /// TotalAdSeen counts are incremented and saved when level data exists.
    /// </summary>
    private void AdMobController_OnAdVideoCompleted()
    {
        
        LevelInfo.instance.MovesCount = 3;
        GamePlay.instance.StartCoroutine("OnWatchVideoComplete");
        OnPlay(3);
        LevelData level = UserProfile.instance.GetLevelData(UserProfile.CurrentLevel, string.Empty);
        if (level != null)
        {

            level.FreeRescue++;
            level.TotalAdSeen++;
            UserProfile.instance.UpdateLevelData(level, true, string.Empty);
        
        }
    }
    /// <summary>
    /// Reloads the static counters from PlayerPrefs. It shows the badge while the done flag is 2
    /// and no more than three free rescues are used. Otherwise, on a new day, it clears
    /// dayHasPassed, resets a count above 3 to 1, and shows the badge. The session counter is then
    /// advanced under the same fresh-opening rule as in OnEnable.
    /// </summary>
    void SetdataOfVipFreeRescue()
    {
        TotalRescueCountInSession=PlayerPrefs.GetInt("TotalRescueCountInSession");
        SubscriptionFreeRescueCount=PlayerPrefs.GetInt("SubscriptionFreeRescueCount");

        if(PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==2 &&SubscriptionFreeRescueCount<=3)
        {
            RescueSubscriptionDone();
        }
        else if(GameController.dayHasPassed && PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==2)
        {
            GameController.dayHasPassed=false;
            if(SubscriptionFreeRescueCount>3)
            {
                 PlayerPrefs.SetInt("SubscriptionFreeRescueCount",1);
            }
            RescueSubscriptionDone();
        }
        if(TotalCountOfWatchVideo>=ShowWatchVideoCount&&PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==0&&string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
        {
                TotalRescueCountInSession++;
                PlayerPrefs.SetInt("TotalRescueCountInSession",TotalRescueCountInSession);
        }
    }
    private void AdMobController_OnAdVideoFailed()
    {
    }

    /// <summary>
    /// Without the VIP badge, input is allowed and the coin check runs. With the badge, a free
    /// 5-move rescue is granted, and this path does not check canInput.
    /// </summary>
    public void OnRescueButtonPressed(Button button)
    {
        if (InputController.canInput&&!Vip_badge.gameObject.activeSelf)
        {
             Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            CheckForCoinValue();
        }
       else if(Vip_badge.gameObject.activeSelf)
        {
           
            // Monthly path: the used count goes up by one and is saved. When it reaches 4, the
            // three free rescues are used up, so the badge and count are hidden and the coin cost
            // comes back. If the monthly subscription has ended, the done flag and count are
            // cleared too.
            if(PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully")==2&&!Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable&&PlayerPrefs.GetInt("SubscriptionRescueRewardCount")<=0)
            {

               SubscriptionFreeRescueCount=PlayerPrefs.GetInt("SubscriptionFreeRescueCount");
                SubscriptionFreeRescueCount++;
                PlayerPrefs.SetInt("SubscriptionFreeRescueCount",SubscriptionFreeRescueCount);
                if (SubscriptionFreeRescueCount == 4)
                {
                    Vip_badge.gameObject.SetActive(false);
                    Vip_badge.parent.Find("txt-count").gameObject.SetActive(false);
                    Content.Find("btn-PlayON/btn-PlayON/img-CoinBg").gameObject.SetActive(true);
                    if (!Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable)
                    {
                        PlayerPrefs.SetInt("SubscriptionRescueDoneSuccessFully", 0);
                        PlayerPrefs.SetInt("SubscriptionFreeRescueCount", 0);
                    }
                }

            }
            else if(PlayerPrefs.GetInt("SubscriptionRescueRewardCount")>0)
            {
                // Reward path: the stored reward count is reduced by one and dayHasPassed is
                // cleared, so OnEnable does not refill the count on the same day.
                int TaskToRescueSuccess=PlayerPrefs.GetInt("SubscriptionRescueRewardCount");
                PlayerPrefs.SetInt("SubscriptionRescueRewardCount",TaskToRescueSuccess-1);
                GameController.dayHasPassed=false;
                if(TaskToRescueSuccess<0)
                {
                    Content.Find("btn-PlayON/btn-PlayON/img-CoinBg").gameObject.SetActive(true);
                    Vip_badge.gameObject.SetActive(false);
                    GameController.dayHasPassed=false;
                }
            
                if(TaskToRescueSuccess<0 && !Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable)
                {
                    PlayerPrefs.SetInt("SubscriptionRescueRewardCount",0);
                }
            }
            
            // Grants the same 5 moves as a paid rescue.
            GamePlay.instance.StartCoroutine("OnRescueComplete", 5);
            LevelInfo.instance.MovesCount = 5;
            GamePlay_UI.instance.SetSwapPowerImage(5);
            OnPlay(5);
        }
    }

    /// <summary>
    /// Delays the badge by 1.5 s by default, then plays the badge sound and shows it.
    /// </summary>
    private IEnumerator SubscriptionVipIconAnim(float Delay=1.5f)
    {
        yield return new WaitForSeconds(Delay);
          StartCoroutine(PlayAudio(VipBatch,0));
          Vip_badge.gameObject.SetActive(true);
    }
    /// <summary>
    /// With server sync on, a timeout is armed before the request. A full profile fetch runs when
    /// no sync has happened yet, and otherwise a coin fetch. OnUserCoinReceived cancels the
    /// timeout. Without sync, it goes straight to the coin check.
    /// </summary>
    private void CheckCoinOnServer()
    {
        if (Constants.AWSSync)
        {
            Invoke(nameof(StartThresholdTimer), UserProfile.DefaultThresoldTime);
            Singleton<DataBaseManager>.Instance.EnableCommonSync();
            if (!Singleton<DataBaseManager>.Instance.isSyncBefore)
            {
                Singleton<DataBaseManager>.Instance.GetUserProfileData(UserProfile.uniqueId);
            }
            else
            {
                Singleton<DataBaseManager>.Instance.GetUserCoin();
            }
        }
        else
        {
            OnUserCoinReceived(true);
        }
    }
    /// <summary>
    /// Runs from the coin-fetch event or directly. It turns sync off, cancels the pending timeout,
    /// and then checks coins against the refreshed balance.
    /// </summary>
    private void OnUserCoinReceived(bool isReceived)
    {
        Singleton<DataBaseManager>.Instance.DisableCommonSync();
        CancelInvoke(nameof(StartThresholdTimer));
        CheckForCoinValue();
    }
    /// <summary>
    /// Runs if no coin reply arrives within the threshold time. It turns sync off and shows the
    /// no-internet screen.
    /// </summary>
    private void StartThresholdTimer()
    {
        Singleton<DataBaseManager>.Instance.DisableCommonSync();
        GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
    }
    /// <summary>
    /// Example: a balance of 20 against a price of 15 deducts 15 and grants 5 moves. A balance of
    /// 10 closes this screen and opens the coin shop 0.2 s later. Each coin rescue adds to the
    /// persisted count, and the user property is set from the third one on.
    /// </summary>
    private void CheckForCoinValue()
    {
        GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.GamePlay);
        if (UserProfile.CoinBalance >= coinsToRescue)
        {
            UserProfile.DeductCoin(coinsToRescue, true);
            UserProfile.UpdateCoinBalance();
            int CoinsSpent3=PlayerPrefs.GetInt("fbase_rescue_coins",0);
            CoinsSpent3++;
            PlayerPrefs.SetInt("fbase_rescue_coins",CoinsSpent3);
            if (CoinsSpent3>2)
            {
                FirebaseController.analytics.SetUserProperty(UserProperty.RescueUser,">2");
            }
            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.Rescue, coinsToRescue);
            GameController.instance.LastScreen_Object=string.Empty;
            OnRescuePressed = true;
            
            LevelInfo.instance.MovesCount = 5;
            GamePlay.instance.StartCoroutine("OnRescueComplete", 5);
            GamePlay_UI.instance.SetSwapPowerImage(5);
            OnPlay(5);
        }
        else
        {
            IsRescueClosePress = true;//Don't show fail popup
            GameController.instance.DespawnUIScreen(true);
            Invoke("SiverCoinShopOpen", 0.2f);
            ShopOpen = true;
            GameController.instance.LastScreen_Object="Rescue_New";
        }
    }
    /// <summary>
    /// Marks the shop as opened from the rescue screen before showing it.
    /// </summary>
    void SiverCoinShopOpen()
    {
        Singleton<SubscriptionController>.Instance.isShopFrom="rescue";
        GameController.instance.OpenShopScreen(1f, 0f,false);
    }
    /// <summary>
    /// Shared end of every rescue. It counts the rescue (capped at 6, which also caps the price),
    /// clears LastScreen_Object, despawns the screen with the close flag set, and restarts play.
    /// Swappable bubbles are 4 for 5 moves and 3 for 3 moves when multi-swap was used, and 2
    /// otherwise. Only 5-move rescues play the character animation.
    /// </summary>
    private void OnPlay(int moves)
    {
        if (GamePlay_UI.instance.RescueUseCountInLevel < 6)
        {
            GamePlay_UI.instance.RescueUseCountInLevel++;
        }

        GameController.instance.LastScreen_Object=string.Empty;
        OnRescuePressed = true;
        GamePlay_UI.instance.GameController_GameplayScreenStatusUpdateEvent(false, "Rescue_New");

        GameController.instance.DespawnUIScreen(true);

        IsRescueClosePress = true;
        GamePlay.isFire = true;
        GamePlay.IsLevelComplete = false;
         if (GamePlay_UI.instance.isMultiSwapUsed)
            {
                if (moves > 3)
                    GamePlay.instance.swapableBubble = 4;
                else
                    GamePlay.instance.swapableBubble = 3;
            }
        else
        {
            GamePlay.instance.swapableBubble = 2;
        }

        GamePlay.instance.setGamePlay();

        if (moves > 3)
            GirlAnimationGameplayNew.instance.OnLevelFailPurchaseAnimation();
        GamePlay.instance.doShowTournamentRescue = true;
    }
    /// <summary>
    /// Plays the shrink animation and a smoke particle on each visible tournament progress panel,
    /// with the destroy sound after 0.3 s if any were visible. OnClose runs 0.8 s later so these
    /// animations can finish first.
    /// </summary>
    public void OnCloseButtonPressed(Button button)
    {
         if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1.1f);
             GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button,true);
             IsRescueClosePress = true;
             rescueMusic.loop = false;
            bool Test = false;
            foreach (Transform child in MainContent.transform.parent.Find("EventContent/TournamentProgress").transform)
            {
                if (child.gameObject.activeSelf)
                {
                    Test = true;
					child.GetComponent<Animator>().SetTrigger("Scale_Down");
                   
                    Transform DeathParticle = ParticleSpawner.ParticlePool.Spawn("worm_death_smoke-pink");
					DeathParticle.transform.position = child.transform.Find("TournamentObject").transform.position;
                    
                }
            }
            if (Test)
            {
                StartCoroutine(PlayAudio(TournamentButtonDestroy, 0.3f));
            }
            Invoke("OnClose", 0.8f);
        }
        
    }
    /// <summary>
    /// Spawns the same failed screens as OnDisable, with different delays. IsRescueClosePress is
    /// already true, so OnDisable does not spawn a second one. Input is blocked for 2 s during the
    /// change.
    /// </summary>
    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
        
        Singleton<InputController>.Instance.DisableInputForDelay(2f);
        if (UserProfile.instance.GetCurrentRunningSpecialTheme() != string.Empty)
        {
            if (Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType == TournamentTypes.Level_5)
            {
                UserProfile.instance.DeleteLevelProgress_Tournament(Singleton<LevelTournamentManager>.Instance.CurrentTournamentDetails.tournamentType, true);
                GameController.instance.SpawnUIScreenWithDealy("LevelTournament_5_LevelFailed", 0.3f, 1f, false);
            }
            else
            {
                GameController.instance.SpawnUIScreenWithDealy("LevelTournament_10_LevelFailed", 0.3f, 1f, false);
            }
        }
        else
        {
            GameController.instance.SpawnUIScreenWithDealy("LevelFail", 1f, 0.4f, false);
        }
    }
    /// <summary>
    /// ShopOpen is set before the object is deactivated, so the OnDisable run caused by
    /// SetActive(false) stores "Rescue_New". The shop-content tween with id "1" is then restarted
    /// for the next display.
    /// </summary>
    public void OnShopButtonPressed(Button button)
    {
         if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            ShopOpen = true;
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_Circle, true);
            GameController.instance.DespawnUIScreen(true);
            GameController.instance.SpawnUIScreen("Shop_2", false);
            GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.GamePlay);
            gameObject.SetActive(false);
            transform.Find("ShopContent").GetComponent<DOTweenAnimation>().DORestartById("1");
            
        }
    }
    /// <summary>
    /// The reward arrives through the ad-completed event subscribed in OnEnable. The button's
    /// parent is hidden whether or not an ad was shown, so the video cannot be requested twice.
    /// </summary>
    public void OnWatchButtonPress(Transform clickedButton)
    {
         if (InputController.canInput)
        {
             Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
             GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_Circle, true);
             

             if (UserProfile.instance.isInternetAvailable())
             {
                 if (Singleton<AdMobController>.Instance.IsAdAvailable(AdMobController.AdPlacement.Rescue, AdMobController.AdType.Video))
                 {
                     Singleton<AdMobController>.Instance.ShowRewardedVideo(AdMobController.AdPlacement.Rescue);
                 }
             }
             clickedButton.parent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Waits for the delay, then plays the clip once on GameUIController's AudioSource, the same
    /// source as rescueMusic, when sound is enabled.
    /// </summary>
    private IEnumerator PlayAudio(AudioClip clip, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }
}
