/*
 * Runs the Valentine tournament winner screen. Start blocks input, reads the user's rank and total
 * score, and calls OnClaim, which sends the claim request. On success it starts the
 * RewardScreenOpen animation and credits each reward locally: power-ups, coins for id 99, or
 * LifeController's infinite timer for id 20. Facebook and Twitter share buttons are hidden
 * according to availability. A Facebook share without a login opens the connection screen and
 * continues from OnLoginCompleted. After one successful share, the next one closes the screen
 * through isOtherShare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using DG.Tweening;
using TwitterKit.Unity;

public class ValentineTournament_winner : MonoBehaviour
{
    /// <summary>
    /// A rank of 0 makes both RewardScreenOpen and the claim callback skip all reward handling.
    /// </summary>
    int CurrentRank = 0;
    /// <summary>
    /// Total tournament score, written into txt-blastCount.
    /// </summary>
    private int blastCount;

    public Transform ObjectsContainer;
    public Transform Content;
    public GameObject loadingBar;
    private GameObject TW_Share, FB_Share;
    /// <summary>
    /// isLoginClick limits the login handler to logins started from the share button. isOtherShare
    /// becomes true after one share, or when Twitter is unavailable, so the next successful share
    /// closes the screen.
    /// </summary>
    private bool isLoginClick, isOtherShare;

    [SerializeField]
    Sprite Gold, Silver, Bronze;

    [SerializeField]
    AudioClip MedalAppear;

    [SerializeField]
    AudioClip GiftBoxOpen;

    [SerializeField]
    AudioClip PowerSet;

    /// <summary>
    /// The 4 s input block covers the claim request and the start of the reveal, and
    /// RewardScreenOpen manages input itself after that. Rank and score must be read before
    /// OnClaim, because its callback uses CurrentRank.
    /// </summary>
    IEnumerator Start()
    {
        Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(4.0f);

        if (AudioManager.isSoundEnabled)
        {
            // Requires an AudioSource on this object.
            GetComponent<AudioSource>().Play();
        }


        CurrentRank = Singleton<ValentineTournamentController>.Instance.UserRank;
        blastCount = Singleton<ValentineTournamentController>.Instance.ValentineTournamentTotalScore;

        OnClaim();
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Shows the medal or the rank-4 badge, activates a "Reward-&lt;PowerId&gt;" slot for each
    /// reward, plays the sounds, and then flies a translucent copy of each reward icon from the
    /// badge to its slot. A reward id with no matching child makes Find return null, and the
    /// coroutine throws.
    /// </summary>
    IEnumerator RewardScreenOpen()
    {
        Singleton<LannoLin.Controllers.InputController>.Instance.DisableInput();
        yield return new WaitForSeconds(0f);

        if (CurrentRank != 0)
        {
            ValentineTournamentRewardDetails rewardDetails = Singleton<ValentineTournamentController>.Instance.RewardList(CurrentRank);
            // When no reward list exists for the rank, only the score label is set.
            if (rewardDetails != null)
            {
                // Any rank below 4 other than 1 and 2 takes the bronze branch and the label "3";
                // ranks 4 and up show badge-4 instead.
                if (CurrentRank < 4)
                {
                    Content.Find("img-banner/badge").gameObject.SetActive(true);
                    if (CurrentRank == 1)
                    {
                        Content.Find("img-banner/badge/medal").GetComponent<Image>().sprite = Gold;
                        Content.Find("img-banner/badge/Text").GetComponent<Text>().text = "1";
                    }
                    else if (CurrentRank == 2)
                    {
                        Content.Find("img-banner/badge/medal").GetComponent<Image>().sprite = Silver;
                        Content.Find("img-banner/badge/Text").GetComponent<Text>().text = "2";
                    }
                    else
                    {
                        Content.Find("img-banner/badge/medal").GetComponent<Image>().sprite = Bronze;
                        Content.Find("img-banner/badge/Text").GetComponent<Text>().text = "3";
                    }
                }
                else
                {
                    Content.Find("img-banner/badge-4").gameObject.SetActive(true);
                }


                // Only ranks 1 and 2 change the container scale; all other ranks keep the prefab
                // scale.
                if (CurrentRank == 1)
                {
                    ObjectsContainer.localScale = new Vector3(.7f, .7f, .7f);
                }
                else if (CurrentRank == 2)
                {
                    ObjectsContainer.localScale = new Vector3(.8f, .8f, .8f);
                }


                foreach (ValentineTournamentRewardDetails.Rewards rewardData in rewardDetails.RewardList)
                {
                    Transform RewardObj = ObjectsContainer.Find("Reward-" + rewardData.PowerId);
                    RewardObj.gameObject.SetActive(true);
                }

                // For ranks 1 to 3, the medal sound plays now and the power-set sound plays 0.7 s
                // later (0.3 s wait plus 0.4 s delay). Otherwise the gift box plays at 0.5 s and
                // power-set at 2.0 s (1.6 s plus 0.4 s). The wait here also delays the icon
                // flights.
                if (CurrentRank < 4)
                {
                    StartCoroutine(PlayAudio(MedalAppear));
                    yield return new WaitForSeconds(0.3f);

                    StartCoroutine(PlayAudio(PowerSet, 0.4f));
                }
                else
                {
                    StartCoroutine(PlayAudio(GiftBoxOpen, 0.5f));

                    yield return new WaitForSeconds(1.6f);

                    StartCoroutine(PlayAudio(PowerSet, .4f));
                }

                foreach (ValentineTournamentRewardDetails.Rewards rewardData in rewardDetails.RewardList)
                {
                    Transform RewardObj = ObjectsContainer.Find("Reward-" + rewardData.PowerId);

                    // The clone is reparented outside ObjectsContainer so the rank scale does not
                    // apply to it. It starts one unit above the badge at half scale and 40% alpha,
                    // and as first sibling it draws behind its siblings.
                    GameObject Power = GameObject.Instantiate(RewardObj.transform.Find("power_bg/img-power").gameObject) as GameObject;

                    Power.transform.SetParent((ObjectsContainer).transform.parent);

                    if (CurrentRank < 4)
                    {
                        Power.transform.position = new Vector2(Content.Find("img-banner/badge").transform.position.x, Content.Find("img-banner/badge").transform.position.y + 1);
                    }
                    else
                    {
                        // Ranks 4 and up take the x from img-banner/badge and the y from badge-4.
                        Power.transform.position = new Vector2(Content.Find("img-banner/badge").transform.position.x, (Content.Find("img-banner/badge-4").transform.position.y) + 1);
                    }

                    Power.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    Power.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.4f);

                    Power.transform.SetAsFirstSibling();
                    // Id 20 counts minutes, id 99 shows a plain count, and any other id writes to
                    // icon/text instead. For id 20, 45 shows "45m", 90 gives hour 1.5 and min 30
                    // for "1h :30m", and 120 gives min 0 for "2h".
                    if (rewardData.PowerId == 20)
                    {
                        if (rewardData.Count < 60)
                        {
                            RewardObj.Find("power_bg/img-power/text").GetComponent<Text>().text = rewardData.Count.ToString() + "m";
                        }
                        else
                        {
                            // Float division with truncating casts; hour is at least 1 here
                            // because Count is at least 60.
                            float hour = rewardData.Count / 60f;
                            float min = rewardData.Count % 60f;
                            string timerText = string.Empty;
                            if (hour > 0 && min > 0)
                            {
                                timerText = ((int)hour).ToString() + "h :" + ((int)min) + "m";
                            }
                            else if (min > 0)
                            {
                                timerText = ((int)min).ToString() + "m";
                            }
                            else
                            {
                                timerText = ((int)hour).ToString() + "h";
                            }


                            RewardObj.Find("power_bg/img-power/text").GetComponent<Text>().text = timerText;
                        }

                    }
                    else if (rewardData.PowerId == 99)
                    {
                        RewardObj.Find("power_bg/img-power/text").GetComponent<Text>().text = rewardData.Count.ToString();
                    }
                    else
                    {
                        RewardObj.Find("icon/text").GetComponent<Text>().text = rewardData.Count.ToString();
                    }

                    Power.gameObject.SetActive(true);
                    // The slot background fades in over 0.9 s after 0.3 s, while the added
                    // component moves the clone to the slot using the same 0.9 s and the rank.
                    RewardObj.transform.Find("power_bg").GetComponent<Image>().DOFade(1, .9f).SetDelay(0.3f);
                    Power.gameObject.AddComponent<Slerp_OnFireTournament>().startAnimation(Power.transform.position, RewardObj.transform.position, RewardObj.transform.Find("power_bg/img-power").gameObject, .9f, CurrentRank);

                    // Ranks 4 and up give the clone its own canvas with sorting order 5, so it
                    // draws over canvases with lower orders.
                    if (CurrentRank >= 4)
                    {
                        Power.AddComponent<Canvas>();
                        Power.GetComponent<Canvas>().overrideSorting = true;
                        Power.GetComponent<Canvas>().sortingOrder = 5;
                    }
                    // Staggers each icon flight by 0.15 s.
                    yield return new WaitForSeconds(0.15f);
                }



            }
            // Set for any nonzero rank, even when the reward list is null.
            Content.Find("img-banner/reward-panel/txt-blastCount").GetComponent<Text>().text = blastCount.ToString();
        }

        // The 0.9 s wait matches the last icon's flight. Input is re-enabled here for every rank,
        // including 0.
        yield return new WaitForSeconds(0.9f);
        Singleton<LannoLin.Controllers.InputController>.Instance.EnableInput();

    }

    /// <summary>
    /// Closes at once, unlike the share and claim buttons, which wait 0.5 s.
    /// </summary>
    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            OnClose();
        }
    }

    /// <summary>
    /// Runs OnClaim again after 0.5 s, sending another claim request.
    /// </summary>
    public void OnClaimPressed(Button clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            Invoke("OnClaim", 0.5f);
        }

    }

    /// <summary>
    /// A 15 s Invoke hides the loading bar if no response arrives. FinishLoading cancels that
    /// pending call when the response comes first.
    /// </summary>
    void ShowLoading()
    {
        if (loadingBar != null)
        {
            Invoke("FinishLoading", 15);
            loadingBar.gameObject.SetActive(true);
        }
    }

    void FinishLoading()
    {
        if (loadingBar != null)
        {
            loadingBar.gameObject.SetActive(false);
            CancelInvoke("FinishLoading");
        }
    }
    // method to provide Player rewards

    void OnClaim()
    {
        // When offline, the input block from Start is lifted and the no-internet screen is shown;
        // no request is sent.
        if (UserProfile.instance.isInternetAvailable() == false)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.EnableInput();
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
            return;
        }

        ShowLoading();
        // Rewards are credited only inside this callback, after the server reports success. The
        // coroutine is started by name, so StopCoroutine("RewardScreenOpen") can stop it.
        Singleton<ValentineTournamentController>.Instance.CallValentineClaim(delegate (DataBaseManager.RequestStatus obj)
        {
            FinishLoading();

            if (obj == DataBaseManager.RequestStatus.Success)
            {
                StartCoroutine("RewardScreenOpen");

                if (CurrentRank != 0)
                {
                    // getting the current rank details
                    ValentineTournamentRewardDetails rewardDetails = Singleton<ValentineTournamentController>.Instance.RewardList(CurrentRank);

                    // assiging the rewards into Player Resoursess
                    if (rewardDetails != null)
                    {
                        foreach (ValentineTournamentRewardDetails.Rewards rewardData in rewardDetails.RewardList)
                        {
                            // Ids other than 20 and 99 add to the existing power count, and id 99
                            // adds coins with the source "Free". Id 20 passes Count × 60 to
                            // StartInfiniteTimer, so 30 becomes 1800.
                            if (rewardData.PowerId != 20 && rewardData.PowerId != 99)
                            {
                                UserProfile.instance.SetPowerCount(rewardData.PowerId, UserProfile.instance.GetPowerCount(rewardData.PowerId) + rewardData.Count, false);
                            }
                            else if (rewardData.PowerId == 99)
                            {
                                UserProfile.AddCoins(rewardData.Count, false, "Free");
                            }
                            else
                            {
                                Singleton<LifeController>.Instance.StartInfiniteTimer(rewardData.Count * 60);
                            }
                        }
                    }
                }
            }
            else
            {
                GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
            }
        });
    }

    /// <summary>
    /// When the connection screen from the share flow is on top, the screen is despawned twice, 0.6
    /// s apart, so both that screen and the one below it are removed.
    /// </summary>
    void OnClose()
    {
        GameObject screen = GameController.instance.PeekScreen();
        if (screen != null && screen.name.Equals("FacebookConnection"))
        {
            GameController.instance.DespawnUIScreen(true);
            Invoke("OnCloseAgain", 0.6f);
        }
        else
        {
            GameController.instance.DespawnUIScreen(true);
        }
    }

    void OnCloseAgain()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Share buttons are looked up by path on each enable. Without Facebook both buttons are
    /// hidden. Without Twitter only its button is hidden, and isOtherShare is set so the first
    /// successful Facebook share closes the screen.
    /// </summary>
    void OnEnable()
    {
        FacebookManager.OnLoginCompleted += OnLoginCompleted;

        TW_Share = transform.Find("Main-Content/Bottom-Panel/btn-TW-share").gameObject;
        FB_Share = transform.Find("Main-Content/Bottom-Panel/btn-share").gameObject;

        if (Constants.isFacebookAvaiable)
        {
            if (!Singleton<FacebookManager>.Instance.isTwitterAvaiable)
            {
                TW_Share.SetActive(false);
                isOtherShare = true;
            }
        }
        else
        {
            TW_Share.SetActive(false);
            FB_Share.SetActive(false);
        }
    }

    /// <summary>
    /// Removes the login handler and, when an EpisodeScreenManager exists, has it check for a
    /// tournament popup.
    /// </summary>
    void OnDisable()
    {
        FacebookManager.OnLoginCompleted -= OnLoginCompleted;
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }
    }

    /// <summary>
    /// Opens the share dialog 1 s after a successful login, but only for logins started by the
    /// share button. The flag is cleared either way, so later logins elsewhere do not trigger a
    /// share.
    /// </summary>
    void OnLoginCompleted(bool isSuccess)
    {
        if (isLoginClick && isSuccess)
        {
            Invoke("ShareDialogCalled", 1f);
        }

        isLoginClick = false;
    }

    public void OnshareButtonPressed(Button clickedButton)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            Invoke("OnshareButton", 0.5f);

        }


    }
    /// <summary>
    /// When logged in, the share dialog opens directly. Otherwise the connection screen opens, and
    /// OnLoginCompleted continues the share.
    /// </summary>
    void OnshareButton()
    {
        if (UserProfile.instance.isInternetAvailable() == false)
        {
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
            return;
        }

        if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            ShareDialogCalled();
        }
        else
        {
            isLoginClick = true;
            GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
        }
    }

    void ShareDialogCalled()
    {
        if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            // The int overload of Random.Range excludes its upper bound, so the banner is one of
            // banner_1.jpg to banner_10.jpg.
            int index = UnityEngine.Random.Range(1, 11);
            string imagePath = Singleton<FacebookManager>.Instance.FBBanner_Path + "banner_" + index + ".jpg";
            string title = Singleton<LocaleManager>.Instance.GetTextFromID("txtRewardFbTitle");
            string description = Singleton<LocaleManager>.Instance.GetTextFromID("txtFestiveQuestFbShare");

            Singleton<FacebookManager>.Instance.ShareMessage(title, description, Singleton<FacebookManager>.Instance.FBStoreLink, imagePath, new System.Action<bool>(OnShareCompleted));
        }

    }

    /// <summary>
    /// A successful share closes the screen when the other share is already done or unavailable.
    /// Otherwise it marks that share as done and hides the Facebook button.
    /// </summary>
    void OnShareCompleted(bool isDone)
    {
        if (isDone)
        {
            if (isOtherShare)
            {
                OnClose();
            }

            isOtherShare = true;
            FB_Share.SetActive(false);
        }
    }

    /// <summary>
    /// The sound setting is checked after the delay. PlayOneShot on GameUIController's AudioSource
    /// lets overlapping clips play together.
    /// </summary>
    IEnumerator PlayAudio(AudioClip clip, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(clip);
        }
    }


    public void OnTwShareClick(Transform button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            Invoke("TwShare", 0.5f);
        }
    }

    /// <summary>
    /// Twitter sharing logs in first and posts only from the success callback.
    /// </summary>
    void TwShare()
    {
        if (UserProfile.instance.isInternetAvailable() == true)
        {
            Singleton<FacebookManager>.Instance.twitterInstance.Login(onTwitterLoginSuccessfully);
        }
        else
        {
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
    }
    //Twitter login success handle
    void onTwitterLoginSuccessfully(bool isResult, TwitterSession twsession)
    {

        if (isResult)
        {
            OnSuccessfullyTwittwePost(twsession);
        }
    }
    void OnSuccessfullyTwittwePost(TwitterSession twsession)
    {

        string shareString = "txtFestiveQuestTwShare";
        string tweetString = Singleton<LocaleManager>.Instance.GetTextFromID(shareString) + string.Empty;
        // The tweet is the localized text, a space and the store link. A successful post mirrors
        // OnShareCompleted but hides the Twitter button.
        Singleton<FacebookManager>.Instance.twitterInstance.PostDialog(tweetString + " " + Singleton<FacebookManager>.Instance.TWStoreLink, twsession, isShare =>
        {
            if (isShare)
            {
                if (isOtherShare)
                {
                    OnClose();
                }

                isOtherShare = true;
                TW_Share.SetActive(false);
            }
        });
    }
}
