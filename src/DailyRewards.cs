/*
 * Runs the daily reward screen. The player taps one of nine gift boxes, and the tapped box reveals
 * a reward drawn from a pool built from unlocked powers, subscription state and saved counters;
 * the other eight boxes then open to show the remaining reward icons. OnEnable unlocks power flags
 * by level and resets share state, and OnBoxpressed builds the pool and starts BoxAnimation.
 * BoxAnimation grants the reward and starts EnableShareButton and OtherBoxAnim on timers. After
 * the reveal, players flagged above 13 can share on Facebook or Twitter, and a second completed
 * share closes the screen. OnDisable opens the boost screen or tournament popup and logs shares
 * that were left unfinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine.UI;
using System;
using TwitterKit.Unity;
using LannoLin;

/// <summary>
/// Expects the child paths it looks up, such as Main-Content/Top-Panel/btn-close,
/// Main-Content/Bottom-Panel and img-Black, and its serialized references to be present on the
/// screen prefab.
/// </summary>
public class DailyRewards : MonoBehaviour
{
    /// <summary>
    /// Parent of the Box-1 to Box-9 wrappers and of the powerbg holder whose children are the
    /// reward icons; each wrapper holds an inner object with the same Box-N name.
    /// </summary>
    public Transform BoxContainer;
    /// <summary>
    /// Sounds for the other boxes opening, the reward reveal and the VIP badge; each plays only
    /// when AudioManager.isSoundEnabled is set.
    /// </summary>
    [SerializeField]
    AudioClip OtherBubbleOpen, rewardSound, VipBatch;
    /// <summary>
    /// isBoxPressed lets only the first box tap run, and nothing in this class sets it back to
    /// false; isOtherShare turns true after the first completed share on either network, so the
    /// next completed share closes the screen.
    /// </summary>
    private bool isBoxPressed = false, isOtherShare = false;
    /// <summary>
    /// Reward pool for the current tap; a type added several times fills more entries, and only the
    /// entry at index 0 after ShuffleGenericList is granted.
    /// </summary>
    List<GameRewardType> lstShuffle;
    /// <summary>
    /// Bottom share panel, assigned only in EnableShareButton; the share callbacks that hide
    /// buttons read it, so they depend on that coroutine having run.
    /// </summary>
    RectTransform ButtonContainer;
    bool isLoginCalled = false;
    /// <summary>
    /// Share state per network: 0 not started, 1 share requested, 2 share completed; OnDisable logs
    /// any network still at 1.
    /// </summary>
    int facebooksharestatus = 0;
    int twittersharestatus = 0;

    private void OnEnable()
    {
        // Players not flagged above 13 never see the share panel; EnableShareButton checks the
        // same flag before showing it.
        if (!Constants.isAgeAbove13)
        {
            transform.Find("Main-Content/Bottom-Panel").gameObject.SetActive(false);
        }

        FirebaseController.analytics.LogScreenName(ScreenName.daily_rewards.ToString());
        ClickButton.GetComponent<Button>().enabled = true;
        // Added here and removed in OnDisable, so Facebook login results reach OnLoginCompleted
        // only while this screen is enabled.
        FacebookManager.OnLoginCompleted += OnLoginCompleted;

        // Reset so each opening of the screen starts with no pending share to log.
        facebooksharestatus = 0;
        twittersharestatus = 0;

        // Unlock flags for the powers offered in the reward pool: each is set once the player is
        // on the given level or has unlocked the next one, e.g. CurrentLevel 12 or
        // LastUnlokedLevel 13 or more sets Power_2_Status. This class only ever sets these flags
        // to 1.
        if (UserProfile.CurrentLevel == 12 || UserProfile.LastUnlokedLevel >= 13)
        {
            PlayerPrefs.SetInt("Power_2_Status", 1);
        }
        if (UserProfile.CurrentLevel == 20 || UserProfile.LastUnlokedLevel >= 21)
        {
            PlayerPrefs.SetInt("Power_3_Status", 1);
        }
        if (UserProfile.CurrentLevel == 31 || UserProfile.LastUnlokedLevel >= 32)
        {
            PlayerPrefs.SetInt("Power_1_Status", 1);
        }
        if (UserProfile.CurrentLevel == 13 || UserProfile.LastUnlokedLevel >= 14)
        {
            PlayerPrefs.SetInt("Power_4_Status", 1);
        }
        if (UserProfile.CurrentLevel == 17 || UserProfile.LastUnlokedLevel >= 18)
        {
            PlayerPrefs.SetInt("Power_6_Status", 1);
        }
        if (UserProfile.CurrentLevel == 22 || UserProfile.LastUnlokedLevel >= 23)
        {
            PlayerPrefs.SetInt("Power_8_Status", 1);
        }
        // Reaching level 7 sets both Power_7_Status and Power_8_Status, so Power_8 enters the pool
        // from level 7 on, before its own level 22 check applies.
        if (UserProfile.CurrentLevel == 7 || UserProfile.LastUnlokedLevel >= 8)
        {
            PlayerPrefs.SetInt("Power_7_Status", 1);
            PlayerPrefs.SetInt("Power_8_Status", 1);
        }

        // The close button stays hidden until EnableShareButton shows it after a box has been
        // opened, so a box must be picked first.
        transform.Find("Main-Content/Top-Panel/btn-close").gameObject.SetActive(false);
        // The tapping-hand hint shows until the first box press stores ShownDailyRewardsHelp as 1.
        if (PlayerPrefs.GetInt("ShownDailyRewardsHelp", 0) == 0)
        {
            handParent.SetActive(true);
            handParent.GetComponent<Animator>().SetBool("HandClick", false);
        }
        else
        {
            handParent.SetActive(false);

        }
    }

    private void OnDisable()
    {
        // When the screen closes, a pending _callBoostScreen opens the boost screen for the
        // current level. Otherwise CallBoostAfterDailyReward is consumed: the current level is
        // advanced by one and the boost screen opens for that new level, e.g. level 5 becomes 6
        // first.
        if (EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.EpisodeData._callBoostScreen)
        {
            EpisodeScreenManager.instance.GetComponent<EpisodeScreen>().OpenBoostScreen(UserProfile.CurrentLevel);
        }
        else if (EpisodeScreenManager.instance != null)
        {
            if (EpisodeScreenManager.instance.CallBoostAfterDailyReward)
            {
                EpisodeScreenManager.instance.CallBoostAfterDailyReward = false;
                UserProfile.SetCurrentLevel(UserProfile.CurrentLevel + 1);
                EpisodeScreenManager.instance.GetComponent<EpisodeScreen>().OpenBoostScreen(UserProfile.CurrentLevel);
            }
        }
        FacebookManager.OnLoginCompleted -= OnLoginCompleted;

        // Runs after the boost screen step, whichever branch was taken.
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.CheckForTournamentPopup();
        }

        // A status still at 1 means a share was started but not completed during this visit, so it
        // is logged with the last argument false; the completion callbacks log their own rows with
        // the last argument true.
        if (twittersharestatus == 1)
        {
            DataBaseManager.Instance.InsertSharingData("DailyReward", "Twitter", false, false);
        }
        if (facebooksharestatus == 1)
        {
            DataBaseManager.Instance.InsertSharingData("DailyReward", "Facebook", false, false);
        }
    }
    public void OnClosePressed(Transform clickedButton)
    {
        // Ignored while input is blocked. Input is then blocked for 0.5 s so repeated taps cannot
        // queue several closes, and the 0.1 s Invoke delay lets the tap feedback play first.
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);

            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_Circle);
            // Invoke finds the method by its name string, so renaming OnClose breaks this call
            // without a compile error.
            Invoke("OnClose", 0.1f);
        }
    }

    /// <summary>
    /// Shared close path for the close button, a successful Facebook login and a second completed
    /// share.
    /// </summary>
    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    /// <summary>
    /// Handles a box tap: builds the reward pool, plays the open effects on the tapped box and
    /// starts the reveal coroutines. The button is disabled and the help flag stored even when
    /// isBoxPressed blocks the rest.
    /// </summary>
    public void OnBoxpressed(Transform ClickedButton)
    {
        ClickedButton.GetComponent<Button>().enabled = false;
        PlayerPrefs.SetInt("ShownDailyRewardsHelp", 1);
        if (!isBoxPressed)
        {
            isBoxPressed = true;
            if (handParent.activeSelf)
            {
                handParent.SetActive(false); ;
            }
            lstShuffle = new List<GameRewardType>(); ;
            // Non-subscribers whose LastDailyRewardCollectedDay is 1, which is also the default
            // when the key is unset, get a pool holding only InfiniteLife, so that tap always
            // yields a life reward.
            if (!SubscriptionController.Instance.isSubscriptionAvailable && PlayerPrefs.GetInt("LastDailyRewardCollectedDay", 1) == 1)
            {
                lstShuffle.Add(GameRewardType.InfiniteLife);
            }
            else
            {
                // Entry counts set each type's share of the pool. E.g. a non-subscriber with only
                // Power_7 and Power_8 unlocked gets 4 InfiniteLife, 2 OnfirePowerPumper, 1
                // BossRollingPin and 1 Coin, 8 entries in all. A subscriber gets no InfiniteLife
                // entries, and every pool in this branch has one Coin, so it is never empty.
                if (!SubscriptionController.Instance.isSubscriptionAvailable)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        lstShuffle.Add(GameRewardType.InfiniteLife);
                    }
                }

                if (PlayerPrefs.GetInt("Power_1_Status", 0) == 1)
                {
                    for (int i = 0; i < 2; i++)
                        lstShuffle.Add(GameRewardType.GamePlayBigBomb);
                }
                if (PlayerPrefs.GetInt("Power_2_Status", 0) == 1)
                {
                    for (int i = 0; i < 2; i++)
                        lstShuffle.Add(GameRewardType.GamePlayRainbow);
                }
                if (PlayerPrefs.GetInt("Power_3_Status", 0) == 1)
                {
                    for (int i = 0; i < 2; i++)
                        lstShuffle.Add(GameRewardType.GamePlaySwap);
                }
                if (PlayerPrefs.GetInt("Power_4_Status", 0) == 1)
                {
                    for (int i = 0; i < 4; i++)
                        lstShuffle.Add(GameRewardType.RainbowBubbleFusion);
                }
                if (PlayerPrefs.GetInt("Power_6_Status", 0) == 1)
                {
                    for (int i = 0; i < 2; i++)
                        lstShuffle.Add(GameRewardType.SurpriseBubbleBlower);
                }
                if (PlayerPrefs.GetInt("Power_7_Status", 0) == 1)
                {
                    for (int i = 0; i < 2; i++)
                        lstShuffle.Add(GameRewardType.OnfirePowerPumper);
                }
                if (PlayerPrefs.GetInt("Power_8_Status", 0) == 1)
                {
                    lstShuffle.Add(GameRewardType.BossRollingPin);
                }
                lstShuffle.Add(GameRewardType.Coin);
            }
            // Input stays blocked from here through the reveal; BoxAnimation turns it back on at
            // its end.
            if (ClickedButton != null)
            {
                InputController.Instance.DisableInput();
                // Box buttons are named like Box-5, and the part after the first dash is the box
                // id; a result of -1 skips all the open effects.
                int clickedBoxId = ExtentionMethods.TryParseInt(ClickedButton.name.Split('-')[1], -1);
                if (clickedBoxId != -1)
                {
                    Transform wrapper = BoxContainer.Find("Box-" + clickedBoxId);

                    wrapper.transform.Find("Box-" + clickedBoxId + "/box").gameObject.SetActive(true);
                    wrapper.transform.Find("Box-" + clickedBoxId + "/Image").gameObject.SetActive(false);

                    // The particle colour is picked per box id, e.g. boxes 4 and 6 use the red
                    // effect; box 1, the only id from 1 to 9 not listed, gets the purple effect.
                    if (clickedBoxId == 2 || clickedBoxId == 7)
                    {
                        GiftParticle = ParticleSpawner.ParticlePool.Spawn("gift_yellow");
                    }
                    else if (clickedBoxId == 3 || clickedBoxId == 8)
                    {
                        GiftParticle = ParticleSpawner.ParticlePool.Spawn("gift_blue");
                    }
                    else if (clickedBoxId == 4 || clickedBoxId == 6)
                    {
                        GiftParticle = ParticleSpawner.ParticlePool.Spawn("gift_red");
                    }
                    else if (clickedBoxId == 5 || clickedBoxId == 9)
                    {
                        GiftParticle = ParticleSpawner.ParticlePool.Spawn("gift_green");
                    }
                    else
                    {
                        GiftParticle = ParticleSpawner.ParticlePool.Spawn("gift_purple_gameplay");
                    }
                    
                    GiftParticle.SetParent(wrapper);
                    GiftParticle.SetSiblingIndex(2);

                    // Box 1 places the particle on its wrapper's second child, and the other boxes
                    // use a fixed anchored offset.
                    if (clickedBoxId != 1)
                    {
                        GiftParticle.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-47f, 37f, -1);
                    }
                    else
                    {
                        GiftParticle.position = wrapper.GetChild(1).position;
                    }

                    GiftParticle.localScale = Vector3.one;
                    wrapper.GetChild(2).gameObject.SetActive(true);

                    // Add Confetti Prefab
                    Transform DRconfetti = ParticleSpawner.ParticlePool.Spawn("confetti_DR_final");
                    DRconfetti.gameObject.SetActive(true);
                    DRconfetti.SetParent(wrapper);
                    DRconfetti.position = wrapper.GetChild(1).position;
                    DRconfetti.SetSiblingIndex(2);

                    DRconfetti.localScale = Vector3.one;
                    // Hides the tap prompt now that a box has been chosen.
                    transform.Find("Main-Content/txt-TapGetReward").gameObject.SetActive(false);

                    // BoxAnimation reveals and grants the reward. Disabling the box Animator right
                    // after stops it from driving the opened box, and sorting order 6 draws it
                    // above the others.
                    StartCoroutine(BoxAnimation(clickedBoxId));

                    wrapper.Find("Box-" + clickedBoxId).gameObject.GetComponent<Animator>().enabled = false;
                    wrapper.Find("Box-" + clickedBoxId).gameObject.GetComponent<Canvas>().sortingOrder = 6;
                    // Started by name with the wrapper as its argument; it adds the VIP badge 0.7
                    // s later, for subscribers only.
                    StartCoroutine("SubscriptionVipIconAnim", wrapper);
                }
            }
            else
            {
                InputController.Instance.EnableInput();
            }
        }
    }


    /// <summary>
    /// Moves the single Img-Vip object from beside the box container into the opened box. It must
    /// be reparented before box.Find can locate it for positioning.
    /// </summary>
    IEnumerator SubscriptionVipIconAnim(Transform box)
    {
        yield return new WaitForSeconds(0.7f);
        if (SubscriptionController.Instance.isSubscriptionAvailable)
        {
            if (AudioManager.isSoundEnabled)
            {
                transform.audioSource().PlayOneShot(VipBatch);
            }
            BoxContainer.parent.Find("Img-Vip").gameObject.SetActive(true);
            BoxContainer.parent.Find("Img-Vip").SetParent(box.transform);
            box.Find("Img-Vip").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -93f, 0f);
        }
    }

    /// <summary>
    /// powerbg is the holder of the reward icons, powerImg is the icon OtherBoxAnim is currently
    /// placing, and GiftParticle is the open effect spawned in OnBoxpressed.
    /// </summary>
    RectTransform powerbg;
    RectTransform powerImg;
    Transform GiftParticle;
    /// <summary>
    /// Reveal timeline, measured from its start. The reward sound plays first. At 0.38 s the
    /// shuffled pool picks the reward and its icon moves into the box. At 1.28 s the reward is
    /// granted and EnableShareButton starts, and its panel appears 1.6 s later, at 2.88 s. At 1.58
    /// s the other boxes start opening, and at 2.78 s input is re-enabled.
    /// </summary>
    IEnumerator BoxAnimation(int boxId)
    {
        if(AudioManager.isSoundEnabled)
        {
            transform.audioSource().PlayOneShot(rewardSound);
        }
        yield return new WaitForSeconds(0.38f);
        powerbg = BoxContainer.Find("powerbg").GetComponent<RectTransform>();

        // Shuffling in place makes index 0 the drawn reward; everything below, including
        // OtherBoxAnim, reads lstShuffle[0].
        lstShuffle = ShuffleGenericList(lstShuffle);
        // The icon named after the reward type is taken from powerbg, placed on the box and then
        // reparented into it. This removes it from powerbg, so OtherBoxAnim hands out only the
        // remaining icons.
        powerbg.Find(lstShuffle[0].ToString()).transform.position = BoxContainer.Find("Box-" + boxId).transform.position;
        powerbg.Find(lstShuffle[0].ToString()).gameObject.SetActive(true);

        if (powerbg.Find(lstShuffle[0].ToString()).gameObject.name == GameRewardType.InfiniteLife.ToString() || powerbg.Find(lstShuffle[0].ToString()).gameObject.name == GameRewardType.Coin.ToString())
        {
            if (powerbg.Find(lstShuffle[0].ToString()).gameObject.name == GameRewardType.InfiniteLife.ToString())
            {
                // The label follows IsInfiniteLife: 0 shows 30m, and 1 shows the txt_2Hours text
                // with 1 in place of ###. The grant step below flips the flag the same way.
                if (PlayerPrefs.GetInt("IsInfiniteLife", 0) == 0)
                {
                    powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text = "30m";
                }
                else
                {
                    powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_2Hours").Replace("###", "1");
                }
                powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.Canvas>().sortingOrder = 6;
            }
            if (powerbg.Find(lstShuffle[0].ToString()).gameObject.name == GameRewardType.Coin.ToString())
            {
                // The coin label follows IsGetCoin: 7 when it is 0 and 3 when it is 1. These match
                // the amounts granted below before any subscription doubling.
                if (PlayerPrefs.GetInt("IsGetCoin", 0) == 0)
                {
                    powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_coins_TB").Replace("###", "7");
                }
                else
                {
                    powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(1).GetComponent<UnityEngine.UI.Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_coins_TB").Replace("###", "3");
                }
                powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetComponent<UnityEngine.Canvas>().sortingOrder = 6;
            }
            powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            // Power rewards hide the first grandchild and raise the icon's canvas instead of
            // showing a text label.
            powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            powerbg.Find(lstShuffle[0].ToString()).transform.GetChild(0).GetComponent<UnityEngine.Canvas>().sortingOrder = 6;
        }
        powerbg.Find(lstShuffle[0].ToString()).transform.SetParent(BoxContainer.transform.Find("Box-" + boxId + "/Box-" + boxId));
        BoxContainer.Find("Box-" + boxId + "/Box-" + boxId + "/" + lstShuffle[0].ToString()).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, 0f);

        // The rays effect follows the same path as the icon: it is positioned on the box,
        // reparented into it and then moved to sibling index 1 among the box's children.
        RectTransform BGRay = powerbg.Find("daily_reward_rays").GetComponent<RectTransform>();
        BGRay.transform.position = BoxContainer.Find("Box-" + boxId).transform.position;
        BGRay.gameObject.SetActive(true);
        BGRay.transform.SetParent(BoxContainer.transform.Find("Box-" + boxId + "/Box-" + boxId));
        BoxContainer.Find("Box-" + boxId + "/Box-" + boxId + "/daily_reward_rays").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, 0f);
        BoxContainer.Find("Box-" + boxId + "/Box-" + boxId + "/daily_reward_rays").transform.SetSiblingIndex(1);

        yield return new WaitForSeconds(0.9f);
        // Coming from a level-complete flow, the drawn reward is replaced by 10 free coins and the
        // flag is cleared. DailyRewardManager.DailyRewardCollected is skipped in this case.
        if (EpisodeScreenManager.instance != null && EpisodeScreenManager.instance.isFromLevelComplete)
        {
            EpisodeScreenManager.instance.isFromLevelComplete = false;
            UserProfile.AddCoins(10, false, "Free");

        }
        else
        {
            if (lstShuffle.Count > 0)
            {
                // Amounts are 1 for InfiniteLife, 7 or 3 alternating via IsGetCoin for Coin, and 1
                // for any power; subscribers get each doubled, e.g. 6 coins on the 3-coin turn and
                // 2 of a power. The bool passed to UpdateCollectedRewards is true for powers and
                // for the 30m life turn, and false for coins and the other life turn.
                int amount = 1;
                if (lstShuffle[0] == GameRewardType.InfiniteLife)
                {
                    amount = 1;
                    if (SubscriptionController.Instance.isSubscriptionAvailable)
                        amount *= 2;
                    if (PlayerPrefs.GetInt("IsInfiniteLife", 0) == 0)
                    {
                        UserProfile.instance.UpdateCollectedRewards(lstShuffle[0], amount, true);
                        PlayerPrefs.SetInt("IsInfiniteLife", 1);
                    }
                    else
                    {
                        UserProfile.instance.UpdateCollectedRewards(lstShuffle[0], amount, false);
                        PlayerPrefs.SetInt("IsInfiniteLife", 0);
                    }
                }
                else if (lstShuffle[0] == GameRewardType.Coin)
                {
                    if (PlayerPrefs.GetInt("IsGetCoin", 0) == 0)
                    {
                        amount = 7;
                        PlayerPrefs.SetInt("IsGetCoin", 1);
                    }
                    else
                    {
                        amount = 3;
                        PlayerPrefs.SetInt("IsGetCoin", 0);
                    }
                    if (SubscriptionController.Instance.isSubscriptionAvailable)
                        amount *= 2;
                    UserProfile.instance.UpdateCollectedRewards(lstShuffle[0], amount, false);
                }
                else
                {
                    if (SubscriptionController.Instance.isSubscriptionAvailable)
                        amount *= 2;
                    UserProfile.instance.UpdateCollectedRewards(lstShuffle[0], amount, true);
                }
                // Recorded only after a pool reward. The Count check guards the index read, and
                // every pool built in OnBoxpressed holds at least one entry.
                DailyRewardManager.Instance.DailyRewardCollected();
            }
        }
        StartCoroutine("EnableShareButton");

        yield return new WaitForSeconds(0.3f);
        // The other boxes start opening 0.3 s after the grant. Input comes back 1.2 s later, after
        // OtherBoxAnim's eight 0.1 s waits, about 0.8 s in all.
        StartCoroutine(OtherBoxAnim(boxId, powerbg));

        yield return new WaitForSeconds(1.2f);
        InputController.Instance.EnableInput();
    }

    /// <summary>
    /// Shows the post-reveal UI: the title canvas is raised above the overlay, and the strip
    /// animation, dark backdrop and close button slide follow. For players flagged above 13, the
    /// share panel and its restart tween also play.
    /// </summary>
    IEnumerator EnableShareButton()
    {
        yield return new WaitForSeconds(1.6f);

        TitleText.AddComponent<Canvas>().overrideSorting = true;
        TitleText.GetComponent<Canvas>().sortingOrder = 6;

        transform.Find("Main-Content/img-strip").gameObject.SetActive(true);
        transform.Find("Main-Content/img-strip").GetComponent<Animator>().SetTrigger("Start");
        transform.Find("img-Black").gameObject.SetActive(true);

        RectTransform closeBtn = transform.Find("Main-Content/Top-Panel/btn-close").GetComponent<RectTransform>();
        closeBtn.gameObject.SetActive(true);
        closeBtn.DOAnchorPosY(3, 0.5f).SetEase(Ease.Linear);

        if (Constants.isAgeAbove13)
        {
            ButtonContainer = transform.Find("Main-Content/Bottom-Panel").GetComponent<RectTransform>();
            ButtonContainer.gameObject.SetActive(true);
            ButtonContainer.Find("btn-TW-share").gameObject.SetActive(true);
            ButtonContainer.Find("btn-FB-share").gameObject.SetActive(true);
            ButtonContainer.GetComponent<DOTweenAnimation>().DORestartById("1");

            // Coin badges on the share buttons: the Facebook badge is hidden in every case. The
            // Twitter badge is hidden only after its once-only reward has been claimed, as stored
            // in isDailyRewardTwitterShare.
            if (PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0) == 1)
            {
                ButtonContainer.Find("btn-FB-share/container/img-coin").gameObject.SetActive(false);
            }

            ButtonContainer.Find("btn-FB-share/container/img-coin").gameObject.SetActive(false);

            if (PlayerPrefs.GetInt("isDailyRewardTwitterShare", 0) == 1 && ButtonContainer.Find("btn-TW-share") != null)
            {
                ButtonContainer.Find("btn-TW-share/container/img-coin").gameObject.SetActive(false);
            }
        }
    }

    public GameObject handParent, TitleText;
    /// <summary>
    /// Opens every box except boxId, in order 1 to 9, 0.1 s apart with a sound each. Each box is
    /// filled with the current first child of powerbg; since each icon is reparented into its box,
    /// the next pass takes the next icon in powerbg's child order.
    /// </summary>
    IEnumerator OtherBoxAnim(int boxId, RectTransform Powerbg)
    {
        bool isSameGift = false;
        for (int id = 1; id < 10; id++)
        {
            if (id != boxId)
            {
                Transform wrapper = BoxContainer.Find("Box-" + id);
                wrapper.transform.Find("Box-" + id + "/box").gameObject.SetActive(true);
                wrapper.transform.Find("Box-" + id + "/Image").gameObject.SetActive(false);
                wrapper.GetChild(1).gameObject.SetActive(true);

                yield return new WaitForSeconds(0.1f);
                if (AudioManager.isSoundEnabled)
                {
                    transform.audioSource().PlayOneShot(OtherBubbleOpen);
                }
                wrapper.GetChild(0).gameObject.SetActive(true);
                powerImg = powerbg.GetChild(0).GetComponent<RectTransform>();
                // isSameGift is set when the first remaining icon carries the drawn reward's name,
                // and it is reset when the loop reaches the tapped box.
                if (lstShuffle[0].ToString() == powerImg.name)
                {
                    isSameGift = true;
                }

                if (isSameGift && (id + 1) == 10)
                {
                    powerImg = powerbg.GetChild(0).GetComponent<RectTransform>();
                }

                Vector3 pos = wrapper.position;
                powerImg.position = new Vector3(pos.x, pos.y - 0.2f, pos.z);


                // Life icons get their text below the image and the image above it. Coin icons
                // always show the 3-coin label here, whatever amount the tapped box granted.
                if (powerImg.name == GameRewardType.InfiniteLife.ToString())
                {
                    powerImg.Find("InfiniteLife/txt").gameObject.SetActive(true);
                    powerImg.Find("InfiniteLife/txt").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -25f, 0f);
                    Transform infinteimg = powerImg.Find("InfiniteLife/img-power").transform;
                    infinteimg.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 27f, 0f);
                }
                else if (powerImg.name == GameRewardType.Coin.ToString())
                {
                    powerImg.Find("Coin/txt").gameObject.SetActive(true);
                    powerImg.Find("Coin").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 8f, 0f);
                    powerImg.Find("Coin/txt").gameObject.GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_coins_TB").Replace("###", "3");
                }

                powerImg.transform.SetParent(BoxContainer.transform.Find("Box-" + id + "/Box-" + id));
                // After reparenting, life icons are anchored 25 units below the box centre, and
                // all other icons at the centre.
                if (powerImg.name == GameRewardType.InfiniteLife.ToString())
                {
                    BoxContainer.Find("Box-" + id + "/Box-" + id + "/" + powerImg.name).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -25f, 0f);
                }
                else
                {
                    BoxContainer.Find("Box-" + id + "/Box-" + id + "/" + powerImg.name).GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, 0f, 0f);
                }

                powerImg.gameObject.SetActive(true);
                // Stops the Animator from driving the opened box, as OnBoxpressed does for the
                // tapped box.
                wrapper.Find("Box-" + id).gameObject.GetComponent<Animator>().enabled = false;
            }
            else
            {
                isSameGift = false;
            }

        }
        yield return null;
    }

    #region Facebook presses

    /// <summary>
    /// Same input gate as the close button, then FBShare runs after 0.5 s so the tap animation can
    /// finish.
    /// </summary>
    public void OnFbShareClick(GameObject button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button.transform, GameUIController.ButtonType.Green_type_1);
            Invoke("FBShare", 0.5f);
        }
    }

    /// <summary>
    /// There are three outcomes. Offline sets FBConnectionError and opens the FacebookConnection
    /// screen, and a logged-in user shares at once. Otherwise isLoginCalled is set and the same
    /// screen opens in login mode via FBLoginScreenValue, and the share resumes in
    /// OnLoginCompleted.
    /// </summary>
    void FBShare()
    {
        if (!UserProfile.instance.isInternetAvailable())
        {
            PlayerPrefs.SetInt("FBConnectionError", 1);
            GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
            return;
        }

        if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
            ShareDialogCalled();
        else
        {
            isLoginCalled = true;
            PlayerPrefs.SetInt("FBLoginScreenValue", 1);
            GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
        }
    }

    /// <summary>
    /// Rechecks login, so the delayed call after a failed login does nothing. Status 1 is set
    /// before the dialog opens. The banner is picked at random from banner_1.jpg to banner_10.jpg,
    /// since Random.Range with ints excludes its upper bound of 11.
    /// </summary>
    void ShareDialogCalled()
    {
        if (Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            facebooksharestatus = 1;
            int RandomID = UnityEngine.Random.Range(1, 11);
            string isImagesPath = Singleton<FacebookManager>.Instance.FBBanner_Path + "banner_" + RandomID + ".jpg";
            string _title = Singleton<LocaleManager>.Instance.GetTextFromID("txtFbDailyRewardTitle");
            string _message = Singleton<LocaleManager>.Instance.GetTextFromID("txtFbDailyRewardMsg");

            Singleton<FacebookManager>.Instance.ShareMessage(_title, _message, Singleton<FacebookManager>.Instance.FBStoreLink, isImagesPath, OnShareCompleted);
        }
    }


    /// <summary>
    /// Acts only on logins started by FBShare. On success the screen is closed and the coin badge
    /// hidden. In every case the login flag is cleared and ShareDialogCalled runs 1 s later, which
    /// shares only if the login succeeded.
    /// </summary>
    void OnLoginCompleted(bool isSuccess)
    {
        if (isLoginCalled)
        {
            if (isSuccess)
            {
                OnClose();
                if (PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0) == 1)
                {
                    ButtonContainer.Find("btn-FB-share/container/img-coin").gameObject.SetActive(false);
                }
            }
            PlayerPrefs.SetInt("FBLoginScreenValue", 0);
            Invoke("ShareDialogCalled", 1f);
            isLoginCalled = false;
        }
    }
    bool isFacebookShareSuccessfully = false;
    /// <summary>
    /// Counts only the first successful Facebook share. If another share was already completed the
    /// screen closes; otherwise the Facebook button is hidden. Either way isOtherShare becomes
    /// true, the status goes to 2 and the share is logged as completed.
    /// </summary>
    void OnShareCompleted(bool isDone)
    {
        if (isDone)
        {
            if (!isFacebookShareSuccessfully)
            {
                isFacebookShareSuccessfully = true;
                if (isOtherShare)
                {
                    OnClose();
                }
                else
                {
                    ButtonContainer.Find("btn-FB-share").gameObject.SetActive(false);
                    isOtherShare = true;
                }
                isOtherShare = true;
                facebooksharestatus = 2;
                DataBaseManager.Instance.InsertSharingData("DailyReward", "Facebook", false, true);
            }
        }
    }
    #endregion
    #region Twitter



    /// <summary>
    /// Same input gate as the Facebook button, but with a 0.3 s delay before TwShare.
    /// </summary>
    public void OnTwShareClick(GameObject button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button.transform, GameUIController.ButtonType.Green_type_1);
            Invoke("TwShare", 0.3f);
        }
    }


    /// <summary>
    /// When online, logs in through the Twitter instance held by FacebookManager; offline opens the
    /// NoInternetAvailable screen instead.
    /// </summary>
    void TwShare()
    {
        if (UserProfile.instance.isInternetAvailable())
        {
            Singleton<FacebookManager>.Instance.twitterInstance.Login(onTwitterLoginSuccessfully);
        }
        else
        {
            GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
        }
    }

    /// <summary>
    /// A failed login ends the flow without any message.
    /// </summary>
    void onTwitterLoginSuccessfully(bool isResult, TwitterSession twsession)
    {
        if (isResult)
        {
            OnSuccessfullyTwittwePost(twsession);
        }
    }

    /// <summary>
    /// Status 1 is set before the post dialog, so a cancelled post is logged as unfinished in
    /// OnDisable. Only the first successful post acts: 5 coins and a completed log row are given if
    /// isDailyRewardTwitterShare was 0, and that flag is then stored. The screen then closes if
    /// another share was already completed, and the Twitter button is hidden.
    /// </summary>
    void OnSuccessfullyTwittwePost(TwitterSession twsession)
    {
        twittersharestatus = 1;
        string id = "txtTwDrMsg1";

        string message = Singleton<LocaleManager>.Instance.GetTextFromID(id) + " " + Singleton<FacebookManager>.Instance.TWStoreLink;
        Singleton<FacebookManager>.Instance.twitterInstance.PostDialog(message, twsession, (isShare) =>
        {
            if (isShare)
            {
                if (!isTwitterShareSuccessfully)
                {
                    isTwitterShareSuccessfully = true;
                    twittersharestatus = 2;
                    if (PlayerPrefs.GetInt("isDailyRewardTwitterShare", 0) == 0)
                    {
                        UserProfile.AddCoins(5, true, "Free");
                        DataBaseManager.Instance.InsertSharingData("DailyReward", "Twitter", true, true);
                    }
                    PlayerPrefs.SetInt("isDailyRewardTwitterShare", 1);
                    if (isOtherShare)
                    {
                        OnClose();
                    }
                    isOtherShare = true;
                    ButtonContainer.Find("btn-TW-share").gameObject.SetActive(false);
                }
            }
        });
    }

    /// <summary>
    /// Keeps later successful posts during this component's lifetime from repeating the reward and
    /// the log row.
    /// </summary>
    bool isTwitterShareSuccessfully = false;

    #endregion


    /// <summary>
    /// Shuffles in place and returns the same list. As n walks from the last index down to 0,
    /// position n is swapped with a random index from n to the end, since Next excludes its upper
    /// bound. E.g. for 3 items, index 2 swaps with itself, index 1 with 1 or 2, and index 0 with 0,
    /// 1 or 2. An empty list comes back unchanged.
    /// </summary>
    List<T> ShuffleGenericList<T>(List<T> list)
    {
        System.Random rng = new System.Random();
        int n = list.Count;
        T temp;
        while (n >= 1)
        {
            n--;
            int k = rng.Next(n, list.Count);
            temp = list[k];
            list[k] = list[n];
            list[n] = temp;
        }
        return list;
    }

    /// <summary>
    /// Its Button component is switched back on in OnEnable each time the screen opens.
    /// </summary>
    public Button ClickButton;
}
