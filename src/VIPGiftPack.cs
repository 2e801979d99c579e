/*
 * Drives the VIP gift pack panel. On enable it picks one of three layouts from the
 * SubscriptionController availability flags, fills the coin and power-up labels from localized
 * templates, and subscribes four timer and subscription handlers; OnDisable removes the same four,
 * so the static events stop reaching a disabled panel. Weekly reward text comes from
 * SubscriptionRewardTimer ticks, and the rescue timer text comes from
 * Sub_MonthlyOfferTimerController ticks. The close and claim buttons check
 * InputController.canInput, block input, play tap feedback and then run the real action 0.3 s
 * later. Claiming closes through the parent RightSide_Panel and then spawns the reward animation
 * screen.
 */
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;



public class VIPGiftPack : MonoBehaviour
{

    /// <summary>
    /// txtTimer shows the weekly reward countdown and falls back to a Text on this object when
    /// unassigned. RescueRewardTimer's parent is hidden once a rescue reward applies.
    /// </summary>
    public Text txtTimer, RescueRewardTimer;

    #region SerializeField for Reward UI

    /// <summary>
    /// Inspector values substituted for "###" in the localized coin and power-up texts in OnEnable.
    /// </summary>
    [SerializeField]
    private int CoinValue, PowerCount;
    [SerializeField]
    private Text txtCoin, TxtPower;

    [SerializeField]
    private Image img_checkMark;



    #endregion

    /// <summary>
    /// The 0.5 s input block outlasts the 0.3 s delay before OnClose runs, so the tap animation
    /// plays before the panel closes.
    /// </summary>
    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            // Invoke finds the method by its string name, so renaming OnClose without updating
            // this string stops the close from running.
            Invoke("OnClose", 0.3f);
        }
    }

    private void OnClose()
    {
        // Needs a RightSide_Panel on the parent; otherwise GetComponent returns null and this line
        // throws.
        transform.parent.GetComponent<RightSide_Panel>().Close_Restart();
    }
    public void OnClaimButtonPressed(Transform button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            Invoke("OnClaim", 0.3f);
        }
    }
    private void OnClaim()
    {
        // Closes before queuing the reward animation, so the animation is not layered over this
        // panel.
        OnClose();
        GameController.instance.SpawnUIScreenWithDealy("SubscriptionRewardAnim1", 1f, .2f, false);
    }

    /// <summary>
    /// The claim button and the timer background are shown one at a time: true shows claim and
    /// hides the timer, false does the reverse. Both are looked up by hierarchy path on every call.
    /// </summary>
    public void EnableClaimButton(bool isclaim = false)
    {
        if (isclaim)
        {
            transform.Find("Main-Content/WeeklyRewards/btn-claim").gameObject.SetActive(true);
            transform.Find("Main-Content/WeeklyRewards/Image-timer-bg").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("Main-Content/WeeklyRewards/btn-claim").gameObject.SetActive(false);
            transform.Find("Main-Content/WeeklyRewards/Image-timer-bg").gameObject.SetActive(true);
        }
    }



    /// <summary>
    /// When more than two days (172800 s) remain, a day count replaces the clock string. For
    /// example, 200000 s / 86400 = 2.31, which truncates to 2, plus 1 gives "3" days. At 172800 s
    /// or less the tick's own string is shown.
    /// </summary>
    void OnTimerUpdate(string obj)
    {
        if (Singleton<SubscriptionRewardTimer>.Instance != null && Singleton<SubscriptionRewardTimer>.Instance.RemainingTime > (60 * 60 * 24 * 2))
        {
            int days = ((int)(Singleton<SubscriptionRewardTimer>.Instance.RemainingTime / (60 * 60 * 24))) + 1;
            txtTimer.text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_daysLeft").Replace("###", days.ToString());
        }
        else
        {
            txtTimer.text = obj;
        }
    }

    void OnEnable()
    {
        // GetInt returns 0 for missing keys, so a fresh profile keeps the rescue timer visible.
        // Any one of these three conditions swaps the timer for the check mark.
        if (PlayerPrefs.GetInt("SubscriptionRescueRewardCount") > 0 || PlayerPrefs.GetInt("SubscriptionFreeRescueCount") == 1 || GameController.dayHasPassed)
        {

            RescueRewardTimer.transform.parent.gameObject.SetActive(false);
            img_checkMark.gameObject.SetActive(true);
        }
        // Every subscription made here has a matching removal in OnDisable; adding one here
        // without removing it there leaves a handler on a disabled object.
        Sub_MonthlyOfferTimerController.OnTournamentTimerUpdateEvent += Sub_MonthlyOfferTimerController_OnTournamentTimerUpdateEvent;

        txtCoin.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtCoins").Replace("###", CoinValue.ToString());
        TxtPower.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtPowerups").Replace("###", PowerCount.ToString());

        SubscriptionRewardTimer.OnSubscriptionTimerUpdateEvent += OnTimerUpdate;
        SubscriptionController.OnSubscriptionStarted += OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted += OnSubscriptionExpired;


        // The offer layout shows Giftpack_1 with weekly rewards and a claim button, the rescue
        // layout shows Giftpack_2 without weekly rewards, and the fallback shows Giftpack_1 with
        // only the weekly timer. Each layout hides VipFeature and shows VipFeature1.
        if (Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable)
        {
           

            transform.Find("Main-Content/Giftpack_1").gameObject.SetActive(true);
            transform.Find("Main-Content/Giftpack_1/VipFeature").gameObject.SetActive(false);
            transform.Find("Main-Content/Giftpack_1/VipFeature1").gameObject.SetActive(true);
            transform.Find("Main-Content/WeeklyRewards").gameObject.SetActive(true);
            if (txtTimer == null)
            {
                txtTimer = GetComponent<Text>();
            }
              // Either a flagged reward or a timer that has already run below zero enables
              // claiming; both checks can run, and they produce the same result.
              if (Singleton<SubscriptionController>.Instance.isRewardAvailable)
              {
                    txtTimer.text = "00:00:00";
                    EnableClaimButton(true);
              }

                if (Singleton<SubscriptionRewardTimer>.Instance != null && Singleton<SubscriptionRewardTimer>.Instance.RemainingTime < 0)
                {
                    txtTimer.text = "00:00:00";
                    EnableClaimButton(true);
                }
        }
        else if (Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable)
        {

            transform.Find("Main-Content/Giftpack_2").gameObject.SetActive(true);
            transform.Find("Main-Content/Giftpack_2/VipFeature").gameObject.SetActive(false);
            transform.Find("Main-Content/Giftpack_2/VipFeature1").gameObject.SetActive(true);
            transform.Find("Main-Content/WeeklyRewards").gameObject.SetActive(false);
        }else
        {
            transform.Find("Main-Content/Giftpack_1").gameObject.SetActive(true);
            transform.Find("Main-Content/WeeklyRewards").gameObject.SetActive(true);
            transform.Find("Main-Content/Giftpack_2").gameObject.SetActive(false);

            transform.Find("Main-Content/Giftpack_1/VipFeature").gameObject.SetActive(false);
            transform.Find("Main-Content/Giftpack_1/VipFeature1").gameObject.SetActive(true);

            if (txtTimer == null)
            {
                txtTimer = GetComponent<Text>();
            }


                if (Singleton<SubscriptionRewardTimer>.Instance != null && Singleton<SubscriptionRewardTimer>.Instance.RemainingTime < 0)
                {
                    txtTimer.text = "00:00:00";
                }
        }
    }
    void OnDisable()
    {
        SubscriptionRewardTimer.OnSubscriptionTimerUpdateEvent -= OnTimerUpdate;
        SubscriptionController.OnSubscriptionStarted -= OnSubscriptionStart;
        SubscriptionController.OnSubscriptionCompleted -= OnSubscriptionExpired;
        Sub_MonthlyOfferTimerController.OnTournamentTimerUpdateEvent -= Sub_MonthlyOfferTimerController_OnTournamentTimerUpdateEvent;
    }

    /// <summary>
    /// Does the same swap as OnEnable, for callers that learn about the rescue reward after the
    /// panel is shown.
    /// </summary>
    public void SetRewardAvailable()
    {
        RescueRewardTimer.transform.parent.gameObject.SetActive(false);
        img_checkMark.gameObject.SetActive(true);
    }
    void OnSubscriptionStart(SubscriptionController.SubscriptionTypes type)
    {
    }

    void OnSubscriptionExpired(SubscriptionController.SubscriptionTypes type)
    {
    }

    /// <summary>
    /// Computes the seconds until the stored completion time, defaulting to the current server time
    /// when no string is saved. Only a positive gap is pushed to the timer: a completion 90 s ahead
    /// sets RemainingTime to 90 and starts the timer, while a past time does nothing.
    /// </summary>
    void StartTimer()
    {
        //To get the time when timer will expire
        DateTime startTime = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("SubscriptionRewardTime", Singleton<IpAddressManager>.Instance.GetCurrentServerTime().ToString()), "SubscriptionRewardUnbiasedTime");
        DateTime currentTime = UserProfile.instance.GetCurrentTime();
        TimeSpan t = startTime - currentTime;

        if (Singleton<SubscriptionRewardTimer>.Instance != null && t.TotalSeconds > 0)
        {
            Singleton<SubscriptionRewardTimer>.Instance.RemainingTime = t.TotalSeconds;

            Singleton<SubscriptionRewardTimer>.Instance.StartTimer();
        }
    }

    /// <summary>
    /// Copies each monthly offer tick string straight into the rescue timer label.
    /// </summary>
    void Sub_MonthlyOfferTimerController_OnTournamentTimerUpdateEvent(string obj)
    {
        RescueRewardTimer.GetComponent<Text>().text = obj;
    }
}
