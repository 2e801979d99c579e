/*
 * Shows the crown tournament progress screen. On start it compares the level last shown to the
 * player (the CurrentProgressStatus pref) with the current tournament level
 * (CrownTournamentLevel). It then animates the progress bar and crown marker up one step, or
 * drains the bar to empty on a drop. At levels 1, 3 and 5 it also opens a reward-claim overlay
 * through RewardClaim. RewardPowerSet fills the power panels before the bar animation is set up.
 * The OK, close and claim handlers despawn the screen, and OnDisable then routes to the next popup
 * and writes the current level back as the one last shown, so the same change is not animated on
 * the next opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class CrownTournamentStatus : MonoBehaviour
{
    [SerializeField]private Sprite Rainbow;
    [SerializeField] private Sprite OnFire;
    [SerializeField] private Sprite Stripe;

    [SerializeField] private GameObject ProgressBar;

    [SerializeField] private AudioClip BarEmpty;
    [SerializeField] private AudioClip FillBar;
    [SerializeField] private AudioClip CrownCollect;
    [SerializeField] private AudioClip CrownAppear;
    [SerializeField] private AudioClip PowerAppear;

    [SerializeField] private Sprite ClaimRainbow;
    [SerializeField] private Sprite ClaimOnFire;
    [SerializeField] private Sprite ClaimSurprise;
    [SerializeField] private Sprite ClaimGold;
    [SerializeField] private Sprite ClaimSilver;
    [SerializeField] private Sprite ClaimBronze;
    /// <summary>
    /// OkText is switched between the continue and ok labels in Start; RewardContent receives the
    /// crown-tier text in RewardClaim.
    /// </summary>
    [SerializeField] private Text OkText,RewardContent;
    /// <summary>
    /// Container of the PowerPanel1, PowerPanel2, ... groups, looked up in Start before
    /// RewardPowerSet, which depends on it, runs.
    /// </summary>
    private Transform PowerPanel;
    /// <summary>
    /// Set only by the OK button; OnDisable reads it to tell an OK exit from a close or claim exit.
    /// </summary>
    private bool IsOkButtonClick;
    /// <summary>
    /// Set when Start shows the continue label; OnDisable then runs the popup hand-off even when
    /// the level has not changed.
    /// </summary>
    private bool IsContinueLabel;

    /// <summary>
    /// Runs as a coroutine so it can wait 0.4 seconds before the intro sound and the final marker
    /// and power-line adjustments, while the bar tweens scheduled before that wait keep running.
    /// </summary>
    IEnumerator Start()
    {
        IsOkButtonClick = false;
        #region Event section

        // Blocks taps for 1.1 seconds while the screen animates in; the upgrade paths below extend
        // this to 2 or 2.2 seconds.
        InputController.Instance.DisableInputForDelay(1.1f);
        // Level shown the last time this screen closed; OnDisable overwrites it with
        // CrownTournamentLevel, so it differs from the current level only on the first opening
        // after a change.
        int CurrentStatus = PlayerPrefs.GetInt("CurrentProgressStatus", 0);

        #region Power
        
        GameObject ParentObject = transform.Find("Main-Content/Parent-Object").gameObject;
        PowerPanel =  ParentObject.transform.Find("PowerPanel").transform;
        RewardPowerSet();
        #endregion
        
        int ProgressStatus = PlayerPrefs.GetInt("CrownTournamentLevel", 0);

        // The continue label appears only when at least one level is earned and the screen was
        // reached through the boost flow or the tournament button.
        if(ProgressStatus >= 1)
        {
            if(EpisodeScreenManager.instance.EpisodeData._callBoostScreen || EpisodeScreen.instance.IsCrownTournamentButtonPress)
            {
                OkText.setTextWithID("txtContinue");    
                IsContinueLabel = true;
            }
            else
            {
                OkText.setTextWithID("ok");
            }
        }
        else
        {
            OkText.setTextWithID("ok");
        }
        int TempProgressStatus = 0;

        // On a drop (for example last shown 3, now 1) the bar is first drawn at the old level 3
        // and drained further down; otherwise it is drawn at the current level.
        if(ProgressStatus < CurrentStatus && CurrentStatus>= 1)
        {
            FirebaseController.analytics.LogScreenName(ScreenName.trophy_tournament_downgrade.ToString());
            TempProgressStatus= CurrentStatus;
        }
        else
        {
            FirebaseController.analytics.LogScreenName(ScreenName.trophy_tournament_upgrade.ToString());
            TempProgressStatus = ProgressStatus;
        }
        
        // Each case maps a level to a bar fill and marker height: 1 gives .08 and y -110.3, 2
        // gives .305 and -55.3, 3 gives .539 and 6.7, 4 gives .778 and 71.5, 5 gives 1 and 129.6.
        // Levels 0 and above 5 match no case and leave the bar as laid out in the scene.
        switch(TempProgressStatus)
        {
            case 1:
            // Taken only on a rise. The fill and the crown_bar_fill marker tween over 1 second
            // after a 0.3 second delay, so they finish at 1.3 seconds, which is when the trophy
            // punch starts. Unlike the other cases, level 1 does not preset the fill or the marker
            // position first.
            if(CurrentStatus !=ProgressStatus && ProgressStatus > CurrentStatus)
            {
                ProgressBar.GetComponent<Image>().DOFillAmount(.08f,1f).SetDelay(.3f);
                // OnStart fires as the punch begins at 1.3 seconds: it reveals the unlocked crown
                // on the trophy, hides the moving marker, plays the collect sound and starts
                // RewardClaim by name.
                ParentObject.transform.Find("Trophy3/TrophyIMage").DOPunchScale(new Vector2(.2f,.2f),.4f,10,1f).SetDelay(1.3f).OnStart(()=>
                    {
                    ParentObject.transform.Find("Trophy3/TrophyIMage/crown_unlock").gameObject.SetActive(true);
                    ParentObject.transform.Find("crown_bar_fill").gameObject.SetActive(false);
                    StartCoroutine(PlayAudio(CrownCollect));
                    StartCoroutine("RewardClaim");
                });
                StartCoroutine(PlayAudio(FillBar,.3f));
                ParentObject.transform.Find("crown_bar_fill").DOLocalMove(new Vector2(62f,-110.3f),1f).SetDelay(0.3f).OnComplete(()=>
                {
                   ParentObject.transform.Find("crown_bar_fill").gameObject.SetActive(false);
                });
                InputController.Instance.DisableInputForDelay(2f);
            }
            else
            {
                // No rise (same level, or a drop whose old level is 1): the fill and the static
                // crown_bar_empty marker are placed at this level's final values without
                // animation.
                ProgressBar.GetComponent<Image>().fillAmount =.08f;
                ParentObject.transform.Find ("crown_bar_empty").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,-110.3f);
            }
            break;
            case 2:
            // The start values are always level 1's, whatever level was shown before, so the bar
            // animates exactly one step: fill .08 to .305 and marker y -110.3 to -55.3.
            if(CurrentStatus !=ProgressStatus && ProgressStatus > CurrentStatus)
            {
                ProgressBar.GetComponent<Image>().fillAmount =.08f;
                ProgressBar.GetComponent<Image>().DOFillAmount(.305f,1f).SetDelay(.3f);
                ParentObject.transform.Find ("crown_bar_fill").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,-110.3f);
                StartCoroutine(PlayAudio(FillBar,.3f));
                ParentObject.transform.Find("crown_bar_fill").DOLocalMove(new Vector2(62f,-55.3f),1f).SetDelay(0.3f).OnComplete(()=>
                {
                    ParentObject.transform.Find("crown_bar_fill").gameObject.SetActive(false);
                });
                InputController.Instance.DisableInputForDelay(2.2f);
            }
            else
            {
                ProgressBar.GetComponent<Image>().fillAmount =.305f;
                ParentObject.transform.Find ("crown_bar_empty").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,-55.3f);
            }
            break;
            case 3:
            // Same one-step pattern from level 2's values to level 3's, plus the trophy punch and
            // reward claim at 1.3 seconds.
            if(CurrentStatus !=ProgressStatus && ProgressStatus > CurrentStatus )
            {
                ProgressBar.GetComponent<Image>().fillAmount =.305f;
                ProgressBar.GetComponent<Image>().DOFillAmount(.539f,1f).SetDelay(.3f);
                ParentObject.transform.Find ("crown_bar_fill").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,-55.3f);
                StartCoroutine(PlayAudio(FillBar,.3f));
                ParentObject.transform.Find("Trophy2/TrophyIMage").DOPunchScale(new Vector2(.2f,.2f),.4f,10,1f).SetDelay(1.3f).OnStart(()=>
                    {
                        ParentObject.transform.Find("Trophy2/TrophyIMage/crown_unlock").gameObject.SetActive(true);
                        StartCoroutine(PlayAudio(CrownCollect));
                        StartCoroutine("RewardClaim");
                });
                ParentObject.transform.Find("crown_bar_fill").DOLocalMove(new Vector2(62f,6.7f),1f).SetDelay(0.3f).OnComplete(()=>
                {
                    ParentObject.transform.Find("crown_bar_fill").gameObject.SetActive(false);
                });
                InputController.Instance.DisableInputForDelay(2.2f);
            }
            else
            {
                ProgressBar.GetComponent<Image>().fillAmount =.539f;
                ParentObject.transform.Find ("crown_bar_empty").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,6.7f);
            }
            break;
            case 4:
            // Level 4 has no trophy, so a rise only animates the bar and marker, with no reward
            // claim.
            if(CurrentStatus !=ProgressStatus && ProgressStatus > CurrentStatus)
            {
                ProgressBar.GetComponent<Image>().fillAmount =.539f;
                ParentObject.transform.Find ("crown_bar_fill").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,6.7f);
                StartCoroutine(PlayAudio(FillBar,.3f));
                ProgressBar.GetComponent<Image>().DOFillAmount(.778f,1f).SetDelay(.3f);
                ParentObject.transform.Find("crown_bar_fill").DOLocalMove(new Vector2(62f,71.5f),1f).SetDelay(0.3f).OnComplete(()=>
                {
                    ParentObject.transform.Find("crown_bar_fill").gameObject.SetActive(false);
                });
                InputController.Instance.DisableInputForDelay(2.2f);
            }
            else
            {
                ProgressBar.GetComponent<Image>().fillAmount =.778f;
                ParentObject.transform.Find ("crown_bar_empty").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,71.5f);
            }
            break;
            case 5:
            // Top level: the bar fills completely and the last trophy starts the gold-tier reward
            // claim.
            if(CurrentStatus !=ProgressStatus && ProgressStatus > CurrentStatus)
            {
                ProgressBar.GetComponent<Image>().fillAmount =.778f;
                ProgressBar.GetComponent<Image>().DOFillAmount(1,1f).SetDelay(.3f);
                ParentObject.transform.Find ("crown_bar_fill").GetComponent<RectTransform>().anchoredPosition3D =new Vector2(62f,71.5f);
                StartCoroutine(PlayAudio(FillBar,.3f));
                ParentObject.transform.Find("Trophy1/TrophyIMage").DOPunchScale(new Vector2(.2f,.2f),.4f,10,1f).SetDelay(1.3f).OnStart(()=>
                    {
                        StartCoroutine(PlayAudio(CrownCollect));
                        ParentObject.transform.Find("Trophy1/TrophyIMage/crown_unlock").gameObject.SetActive(true);
                        StartCoroutine("RewardClaim");
                });
                ParentObject.transform.Find("crown_bar_fill").DOLocalMove(new Vector2(62f,129.6f),1f).SetDelay(0.3f).OnComplete(()=>
                {
                    ParentObject.transform.Find("crown_bar_fill").gameObject.SetActive(false);
                });
                InputController.Instance.DisableInputForDelay(2.2f);
            }
            else
            {
                ParentObject.transform.Find ("crown_bar_empty").GetComponent<RectTransform>().anchoredPosition3D = new Vector2(62f,129.6f);
                ProgressBar.GetComponent<Image>().fillAmount = 1;
            }
            break;
        }
        // Drop: the static marker shows at the old level, then it and the fill run down to the
        // bottom (y -133, fill 0) over 2.5 seconds after a 0.5 second delay, and the marker hides.
        // The bar ends empty whatever lower level was reached.
        if(ProgressStatus<CurrentStatus)
        {
            ParentObject.transform.Find ("crown_bar_empty").gameObject.SetActive(true);
            StartCoroutine(PlayAudio(BarEmpty,1.3f));
            ProgressBar.GetComponent<Image>().DOFillAmount(0,2.5f).SetDelay(0.5f);
            ParentObject.transform.Find ("crown_bar_empty").DOLocalMove(new Vector2(62f,-133f),2.5f).SetDelay(.5f).OnComplete(()=>
                {
                    ParentObject.transform.Find ("crown_bar_empty").gameObject.SetActive(false);
                });
        }
      

        yield return new WaitForSeconds(0.4f);
        // Plays only on a first visit at level 0 with sound on. The flag is set right after in
        // every case, so a first visit with sound off means it never plays.
        if(PlayerPrefs.GetInt("CrownIntroSound",0) == 0 && ProgressStatus == 0 && AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(a_IntroSound);
        }
        PlayerPrefs.SetInt("CrownIntroSound",1);
        
        // The moving marker stays visible only when the level changed; on an unchanged level the
        // static crown_bar_empty placement is what shows.
        if(CurrentStatus != ProgressStatus)
        {
            ParentObject.transform.Find ("crown_bar_fill").gameObject.SetActive(true);
        }
        else
        {
           ParentObject.transform.Find ("crown_bar_fill").gameObject.SetActive(false); 
        }

        // For each power panel the last active child in hierarchy order is taken, and its Line-Img
        // divider, if it has one, is hidden so the final shown power has no trailing line.
        foreach (Transform item in PowerPanel)
        {
            GameObject EnablePowerItem=null;
            foreach (Transform child in item.transform)
            {
                if(child.gameObject.activeSelf)
                {
                    EnablePowerItem = child.gameObject;
                }
            }
            if(EnablePowerItem!=null && EnablePowerItem.transform.Find("Line-Img"))
            {
                EnablePowerItem.transform.Find("Line-Img").gameObject.SetActive(false);
            }
        }
        #endregion
    }

    /// <summary>
    /// Activates panel i+1 for each entry in RewardsList and, inside it, the icons for the reward
    /// types of entries 0 through i, so panels are cumulative: with rewards A, B, C, panel 2 shows
    /// A and B and panel 3 shows all three. Only the first item's Id of each entry is read. Types
    /// other than the three cases activate nothing, and a missing panel or icon child makes Find
    /// return null and the call throw.
    /// </summary>
    void RewardPowerSet()
    {
        for (int i = 0; i < CrownTournamentManager.Instance.RewardsList.Count; i++)
        {
            Transform PowerPanelTrans = PowerPanel.transform.Find("PowerPanel" + (i+1));
            PowerPanelTrans.gameObject.SetActive(true);

            for (int j = 0; j < i+1; j++)
            {
                switch (CrownTournamentManager.Instance.RewardsList[j][0].Id)
                {
                    case GameRewardType.RainbowBubbleFusion:
                        PowerPanelTrans.transform.Find(GameRewardType.RainbowBubbleFusion.ToString()).gameObject.SetActive(true);
                        break;
                    case GameRewardType.OnfirePowerPumper:
                        PowerPanelTrans.transform.Find(GameRewardType.OnfirePowerPumper.ToString()).gameObject.SetActive(true);
                        break;
                    case GameRewardType.SurpriseBubbleBlower:
                        PowerPanelTrans.transform.Find(GameRewardType.SurpriseBubbleBlower.ToString()).gameObject.SetActive(true);
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Runs when any of the three buttons despawns the screen. A level change or a continue label
    /// hands off to the next episode-screen popup, unless the screen was opened from the tournament
    /// button.
    /// </summary>
    private void OnDisable ()
    {
       if((PlayerPrefs.GetInt("CurrentProgressStatus",0) != PlayerPrefs.GetInt("CrownTournamentLevel",0))|| IsContinueLabel)
       {
           if(!EpisodeScreen.instance.IsCrownTournamentButtonPress)
           {
               if(EpisodeScreenManager.instance.EpisodeData._callBoostScreen)
               {
                EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
               }
               else
               {
                EpisodeScreenManager.instance.CheckForTournamentPopup();
               }
           }
       }

       // Reached only through OnOkButtonPress after opening from the tournament button; it turns
       // on the boost flag and closes the free-coins popup instead of the hand-off above.
       if(IsOkButtonClick && EpisodeScreen.instance.IsCrownTournamentButtonPress)
       {
         EpisodeScreenManager.instance.EpisodeData._callBoostScreen = true;
         EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
       }
       // At level 0 the crown frame on the episode scroll is reset, when that scroll exists.
       if(PlayerPrefs.GetInt("CrownTournamentLevel",0) == 0 && EpisodeScrollManager.Instance != null)
       {
            EpisodeScrollManager.Instance.CrownSetOnFreame(0);
       }
        // Both writes must come after the checks above, which read the button flag and compare the
        // two prefs; writing the level back makes the next Start see no change.
        EpisodeScreen.instance.IsCrownTournamentButtonPress = false;
        PlayerPrefs.SetInt("CurrentProgressStatus",PlayerPrefs.GetInt("CrownTournamentLevel",0));
        
    }
    /// <summary>
    /// Ignored while input is blocked, for example during the upgrade animation. IsOkButtonClick is
    /// set before the despawn so OnDisable can read it.
    /// </summary>
    public void OnOkButtonPress(Transform buttonClicked)
    {
      if(InputController.canInput)
      {
           IsOkButtonClick = true;
           InputController.Instance.DisableInputForDelay(.5f);
           GameController.instance.DespawnUIScreen(true);
           // When opened from the tournament button, the current level is moved to the last
           // unlocked one before leaving.
           if(EpisodeScreen.instance.IsCrownTournamentButtonPress)
           {
                UserProfile.SetCurrentLevel(UserProfile.LastUnlokedLevel);
           }
           GameUIController.instance.OnButtonTap(buttonClicked, GameUIController.ButtonType.Green_type_1, true);
           transform.Find("Main-Content/Parent-Object/crown_bar_fill").gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Same exit as OK but leaves IsOkButtonClick false, so OnDisable does not start the boost
    /// flow.
    /// </summary>
    public void OnCloseButtonPress(Transform buttonClicked)
    {
      if(InputController.canInput)
      {
           GameController.instance.DespawnUIScreen(true);
           GameUIController.instance.OnButtonTap(buttonClicked, GameUIController.ButtonType.Green_type_1, true);
           transform.Find("Main-Content/Parent-Object/crown_bar_fill").gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Started by name from a trophy punch at levels 1, 3 and 5. It blocks input for 3 seconds and
    /// opens the CrownRewardClaim overlay after 0.8 seconds. It shows the crown tier for the
    /// current level and the earned power icons, and 1.2 seconds later triggers the matching reveal
    /// on PowerParent.
    /// </summary>
    IEnumerator RewardClaim()
    {
        InputController.Instance.DisableInputForDelay(3f);
        yield return new WaitForSeconds(.8f);
        transform.Find("CrownRewardClaim").gameObject.SetActive(true);
        // Marks a side panel as open for the game controller until OnRewardClaim clears it.
        GameController.instance.isSidePanelOpen = true;
        transform.Find("CrownRewardClaim/MainContent").DOScale(1,.3f).OnComplete(()=>
        {
            
            // The Animator is switched on only after the 0.3 second scale-in completes.
            transform.Find("CrownRewardClaim/MainContent").GetComponent<Animator>().enabled = true;
        });
        transform.Find("CrownRewardClaim/BlackBg").GetComponent<Image>().DOFade(1,.3f);
        
        // Local variable that hides the PowerPanel field; it refers to the overlay's PowerParent,
        // not the progress panel.
        GameObject PowerPanel =transform.Find("CrownRewardClaim/MainContent/PowerParent").gameObject;
        GameObject CrownObject = transform.Find("CrownRewardClaim/MainContent/CrownParent/CrownImage").gameObject;

        int RewardCount = 0;
        // Levels 1 and 2 give one power with bronze, 3 and 4 give two with silver, 5 gives three
        // with gold; any other level leaves RewardCount 0 and fires no reveal trigger.
        switch(PlayerPrefs.GetInt("CrownTournamentLevel",0))
        {
            case 1:
            case 2:
                RewardCount = 1;
                CrownObject.GetComponent<Image>().sprite = ClaimBronze;
                RewardContent.setTextWithID("txt_CR_BonzeReward");
            break;
            case 3:
            case 4:
                RewardCount = 2;
                CrownObject.GetComponent<Image>().sprite = ClaimSilver;
                RewardContent.setTextWithID("txt_CR_SilverReward");
            break;
            case 5:
                RewardCount = 3;
                CrownObject.GetComponent<Image>().sprite = ClaimGold;
                RewardContent.setTextWithID("txt_CR_GoldReward");
            break;
        }
        
         // Power slot i+1 takes the claim sprite for the first item of RewardsList[i], so
         // RewardsList must hold at least RewardCount entries; SetNativeSize resizes each image to
         // its new sprite.
         for (int i = 0; i < RewardCount; i++)
         {
            
             Image t = PowerPanel.transform.Find("Power" + (i+1) + "/PowerImage").GetComponent<Image>();
             switch (CrownTournamentManager.Instance.RewardsList[i][0].Id)
                {
                    case GameRewardType.RainbowBubbleFusion:
                        t.sprite = ClaimRainbow;
                        break;
                    case GameRewardType.OnfirePowerPumper:
                        t.sprite = ClaimOnFire;
                        break;
                    case GameRewardType.SurpriseBubbleBlower:
                        t.sprite = ClaimSurprise;
                        break;
                }
                t.SetNativeSize();
         }
          StartCoroutine(PlayAudio(CrownAppear));
         yield return new WaitForSeconds(1.2f);
         StartCoroutine(PlayAudio(PowerAppear));
        
        transform.Find("CrownRewardClaim/MainContent/PowerParent").gameObject.SetActive(true);
        if(RewardCount == 1)
        {
            transform.Find("CrownRewardClaim/MainContent/PowerParent").GetComponent<Animator>().SetTrigger("Reward1");
        }
        else if(RewardCount == 2)
        {
            transform.Find("CrownRewardClaim/MainContent/PowerParent").GetComponent<Animator>().SetTrigger("Reward2");
        }
        else if(RewardCount == 3)
        {
             transform.Find("CrownRewardClaim/MainContent/PowerParent").GetComponent<Animator>().SetTrigger("Reward3");
        }
    }
    /// <summary>
    /// Closes the overlay in 0.2 seconds and despawns the whole screen once the background fade
    /// ends, which runs OnDisable; input stays blocked for 0.6 seconds to cover the close.
    /// </summary>
    public void OnRewardClaim(Button Button)
    {
         if(InputController.canInput)
         {
            GameUIController.instance.OnButtonTap(Button, GameUIController.ButtonType.Green_type_1, true);
            InputController.Instance.DisableInputForDelay(0.6f);
            GameController.instance.isSidePanelOpen = false;
            transform.Find("CrownRewardClaim/MainContent").DOScale(0,.2f);
            transform.Find("CrownRewardClaim/BlackBg").GetComponent<Image>().DOFade(0,.2f).OnComplete(()=>
            {
                GameController.instance.DespawnUIScreen(true);
            });   
         }
    }
    /// <summary>
    /// Lets a clip be scheduled alongside a tween's delay; the sound setting is checked when the
    /// delay ends, not when the call is made.
    /// </summary>
    IEnumerator PlayAudio(AudioClip clip, float delay = 0f)
    {
		yield return new WaitForSeconds (delay);
		if (AudioManager.isSoundEnabled)
        {
			GameUIController.instance.GetComponent<AudioSource> ().PlayOneShot (clip);
		}
	}

    #region  AUDIO-
        [SerializeField]
        public AudioClip a_IntroSound= null;          // Intro sound clip
    #endregion
}
