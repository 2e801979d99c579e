using System;
using System.Collections;
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.Purchasing;


public class SubscriptionController : Singleton<SubscriptionController>
{
    public static SubscriptionController instance { get { return Instance; } }

    public bool isNeedToRestore
    {
        get
        {
            return PlayerPrefs.GetInt("isNeedToRestore", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isNeedToRestore", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isNeedToRestore", 0);
            }
        }
    }

    public bool isMonthlyOfferFreeTaken
    {
        get
        {
            return PlayerPrefs.GetInt("isMonthlyOfferFreeTaken", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMonthlyOfferFreeTaken", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMonthlyOfferFreeTaken", 0);
            }
        }
    }

    public bool isMonthlyRescueFreeTaken
    {
        get
        {
            return PlayerPrefs.GetInt("isMonthlyRescueFreeTaken", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMonthlyRescueFreeTaken", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMonthlyRescueFreeTaken", 0);
            }
        }
    }

    public bool isMonthlyOfferWinbackTaken
    {
        get
        {
            return PlayerPrefs.GetInt("isMonthlyOfferWinbackTaken", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMonthlyOfferWinbackTaken", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMonthlyOfferWinbackTaken", 0);
            }
        }
    }

    public bool isMonthlyRescueWinbackTaken
    {
        get
        {
            return PlayerPrefs.GetInt("isMonthlyRescueWinbackTaken", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMonthlyRescueWinbackTaken", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMonthlyRescueWinbackTaken", 0);
            }
        }
    }

    public bool isSubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isSubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isSubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isSubscriptionAvail", 0);
            }
        }
    }

    public bool isDailySubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isDailySubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isDailySubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isDailySubscriptionAvail", 0);
            }
        }
    }

    public bool isWeeklySubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isWeeklySubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isWeeklySubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isWeeklySubscriptionAvail", 0);
            }
        }
    }

    public bool isWeeklyOfferSubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isWeeklyOfferSubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isWeeklyOfferSubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isWeeklyOfferSubscriptionAvail", 0);
            }
        }
    }

    public bool isMonthlyOfferSubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isMonthlyOfferSubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMonthlyOfferSubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMonthlyOfferSubscriptionAvail", 0);
            }
        }
    }

    public bool isWeeklyRescueSubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isWeeklyRescueSubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isWeeklyRescueSubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isWeeklyRescueSubscriptionAvail", 0);
            }
        }
    }

    public bool isMonthlyRescueSubscriptionAvailable
    {
        get
        {
            return PlayerPrefs.GetInt("isMonthlyRescueSubscriptionAvail", 0) == 1;
        }
        set
        {
            if (value)
            {
                PlayerPrefs.SetInt("isMonthlyRescueSubscriptionAvail", 1);
            }
            else
            {
                PlayerPrefs.SetInt("isMonthlyRescueSubscriptionAvail", 0);
            }
        }
    }

    public bool isSandbox;
    public bool doShowAllSubscription
    {
        get
        {
            if (FirebaseController.remoteConfig.isServiceReady)
            {
                if (this.isAlpha)
                {
                    return true;
                }
                return FirebaseController.remoteConfig.sub_enable;
            }
            return false;
        }
    }

    private Dictionary<string, string> introductory_info_dict;


    public bool doShowOnShopScreen;
    public bool doShowBlueSubscription;
    public bool doShowRedSubscription;
    public bool doShowRedSubscriptionInGame;
    public bool doShowRescueSubscription;
    public bool doShowRescueSubscriptionInGame;
    public bool isRewardAvailable;
    private bool isAlpha;
    public string isShopFrom = "episode";
    int subscriptionRewardPeriod1 = 1;
    int subscriptionRewardPeriod2 = 7;
    string txtTimer = "00:00:00";

    #region MonoBehaviour Methods

    void OnEnable() 
    {
        
        SubscriptionRewardTimer.OnSubscriptionTimerUpdateEvent += OnTimerUpdate;
        if (SubscriptionRewardTimer.Instance != null && SubscriptionRewardTimer.Instance.RemainingTime < 0)
                txtTimer = "00:00:00";
    }
    
    void OnDisable() 
    {
        SubscriptionRewardTimer.OnSubscriptionTimerUpdateEvent -= OnTimerUpdate;
    }
    
    private IEnumerator Start()
    {
        CallSubscriptionCompletedEvent(SubscriptionTypes.WeeklyOffer);
        yield return new WaitForSeconds(0.5f);
    }

    #endregion

    public enum SubscriptionTypes
    {
        None = 1,
        DailyOffer,
        WeeklyOffer,
        MonthlyOffer,
        YearlyOffer,

        DailyOfferWinback,
        WeeklyOfferWinback,
        MonthlyOfferWinback,
        YearlyOfferWinback,

        DailyRescue,
        WeeklyRescue,
        MonthlyRescue,
        YearlyRescue,

        DailyRescueWinback,
        WeeklyRescueWinback = 14,
        MonthlyRescueWinback = 16,
        YearlyRescueWinback,
    }

    public static event Action<SubscriptionTypes> OnSubscriptionCompleted;
    public static event Action<SubscriptionTypes> OnSubscriptionStarted;

    public void checkForSubscription(Product product, string tag = "init")
    {
        if (product == null)
        {
            return;
        }
        string introJson = (introductory_info_dict == null || !introductory_info_dict.ContainsKey(product.definition.id)) ? null : introductory_info_dict[product.definition.id];
        SubscriptionManager subscriptionManager = new SubscriptionManager(product, introJson);
        SubscriptionInfo subscriptionInfo = subscriptionManager.getSubscriptionInfo();

        if (subscriptionInfo.isSubscribed().ToString().Contains("True"))
        {
            if (subscriptionInfo.isExpired().ToString().Contains("False"))
            {
                if (product.definition.id.Contains("subscription1"))
                {
                    if (!isSandbox)
                    {
                        isMonthlyOfferFreeTaken = true;
                    }
                }
                else if (product.definition.id.Contains("subscription2"))
                {
                    if (!isSandbox)
                    {
                        isMonthlyRescueFreeTaken = true;
                    }
                }
                else if (product.definition.id.Contains("subscription3"))
                {
                    if (!isSandbox)
                    {
                        PlayerPrefs.SetInt("SubscriptionRedWinBackSessionCount", 0);
                        PlayerPrefs.SetInt("SubscriptionWinbackSpawnCount", 6);
                    }
                }
                else if (product.definition.id.Contains("subscription4"))
                {
                    if (!isSandbox)
                    {
                        isMonthlyOfferWinbackTaken = true;
                    }
                }
                else if (product.definition.id.Contains("subscription5"))
                {
                    if (!isSandbox)
                    {
                        PlayerPrefs.SetInt("SubscriptionRescueWinBackSessionCount", 0);
                        PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount1", 6);
                    }
                }
                else if (product.definition.id.Contains("subscription6"))
                {
                    if (!isSandbox)
                    {
                        isMonthlyRescueWinbackTaken = true;
                    }
                }

                if (subscriptionInfo.getRemainingTime().TotalSeconds > 0)
                {
                    DateTime subscriptionExpireTime = subscriptionInfo.getExpireDate();
                    PlayerPrefs.SetString("SubscriptionEndTime", subscriptionExpireTime.ToString());

                    DateTime ipTime = IpAddressManager.Instance.GetCurrentServerTime();
                    DateTime.TryParse(subscriptionExpireTime.ToString(), out ipTime);

                    TimeSpan timeDifference = ipTime - IpAddressManager.Instance.GetCurrentServerTime();
                    DateTime currentTime = UnbiasedTime.Instance.Now().ToUniversalTime();
                    currentTime = currentTime.Add(timeDifference);
                    PlayerPrefs.SetString("SubscriptionEndTimeUnBias", currentTime.ToString());

                    DateTime d1 = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("SubscriptionEndTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "SubscriptionEndTimeUnBias");
                    DateTime d2 = UserProfile.instance.GetCurrentTime();
                    TimeSpan timeDifferenceSubEnd = d1 - d2;

                    if (isSandbox)
                    {
                        InvokeRepeating("checkSubscriptionExpire", 10f, 5f);
                    }
                    else
                    {
                        if (timeDifferenceSubEnd.TotalSeconds > 0)
                        {
                            InvokeRepeating("checkSubscriptionExpire", (float)timeDifferenceSubEnd.TotalSeconds, 5f);
                        }
                    }

                    SubscriptionTypes subscriptionTypes = SubscriptionTypes.WeeklyOffer;
                    if (product.definition.id.Contains("subscription1") || product.definition.id.Contains("subscription3") || product.definition.id.Contains("subscription4"))
                    {
                        subscriptionTypes = SubscriptionTypes.MonthlyOffer;
                    }
                    else if (product.definition.id.Contains("subscription2") || product.definition.id.Contains("subscription5") || product.definition.id.Contains("subscription6"))
                    {
                        subscriptionTypes = SubscriptionTypes.MonthlyRescue;
                    }
                    CallSubscriptionStartedEvent(subscriptionTypes, tag);
                }
            }
            else
            {
                CallSubscriptionCompletedEvent(SubscriptionTypes.WeeklyOffer);
            }
        }
        else
        {
            CallSubscriptionCompletedEvent(SubscriptionTypes.WeeklyOffer);
        }
    }


    public void CallSubscriptionStartedEvent(SubscriptionTypes type, string tag)
    {
        isSubscriptionAvailable = true;

        switch (type)
        {
            case SubscriptionTypes.MonthlyOffer:
                isMonthlyOfferSubscriptionAvailable = true;
                isMonthlyOfferFreeTaken = true;
                break;
            case SubscriptionTypes.MonthlyRescue:
                isMonthlyRescueSubscriptionAvailable = true;
                isMonthlyRescueFreeTaken = true;
                break;
        }

        if (isMonthlyOfferSubscriptionAvailable)
        {
            if (tag.Contains("success"))
            {
                DateTime nextRewardInstanceTime = IpAddressManager.Instance.GetCurrentServerTime();
                DateTime nextRewardUnBiasInstance = UnbiasedTime.Instance.Now().ToUniversalTime();
                if (isSandbox)
                {
                    nextRewardInstanceTime = nextRewardInstanceTime.AddMinutes(subscriptionRewardPeriod1);
                    nextRewardUnBiasInstance = nextRewardUnBiasInstance.AddMinutes(subscriptionRewardPeriod1);
                }
                else
                {
                    nextRewardInstanceTime = nextRewardInstanceTime.AddMinutes(subscriptionRewardPeriod1 * 1440);
                    nextRewardUnBiasInstance = nextRewardUnBiasInstance.AddMinutes(subscriptionRewardPeriod1 * 1440);
                }
                PlayerPrefs.SetString("SubscriptionRewardTime", nextRewardInstanceTime.ToString());
                PlayerPrefs.SetString("SubscriptionRewardUnbiasedTime", nextRewardUnBiasInstance.ToString());
                startWeekTimer();
            }
            else
            {
                DateTime d1 = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("SubscriptionRewardTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "SubscriptionRewardUnbiasedTime");
                DateTime d2 = UserProfile.instance.GetCurrentTime();
                TimeSpan timeDifference = d1 - d2;
                if (timeDifference.TotalSeconds > 0)
                {
                    startWeekTimer();
                }
                else
                {
                    isRewardAvailable = true;
                    if (Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable && PlayerPrefs.GetInt("SubscriptionRescueRewardCount", 0) <= 0)
                    {
                        GameController.instance.SubScriptionStartTime();
                        PlayerPrefs.SetInt("SubscriptionRescueRewardCount", 2);
                        Singleton<LifeController>.Instance.StartInfiniteTimer(3600);
                        Singleton<LifeController>.Instance.RefreshTimerData();
                    }
                }
            }

        }
        else if (isMonthlyRescueSubscriptionAvailable)
        {
            if (!tag.Contains("success") && PlayerPrefs.GetInt("SubscriptionRescueDoneSuccessFully") == 0)
            {
                GameController.instance.SubScriptionStartTime();
                PlayerPrefs.SetInt("SubscriptionRescueDoneSuccessFully", 2);
                PlayerPrefs.SetInt("SubscriptionFreeRescueCount", 1);
                Singleton<LifeController>.Instance.StartInfiniteTimer(3600);
                Singleton<LifeController>.Instance.RefreshTimerData();
            }
        }

        if (!Singleton<SubscriptionController>.Instance.isMonthlyRescueSubscriptionAvailable)
        {
            PlayerPrefs.SetInt("TotalRescueCountInSession", 0);
        }

        GameController.instance.SubscriptionTimerCheckOnLaunch();


        if (OnSubscriptionStarted != null)
        {
            OnSubscriptionStarted.Invoke(type);
        }
    }

    public void CallSubscriptionCompletedEvent(SubscriptionTypes type)
    {
        isRewardAvailable = false;
        isSubscriptionAvailable = false;
        isWeeklySubscriptionAvailable = false;
        isMonthlyOfferSubscriptionAvailable = false;
        isMonthlyRescueSubscriptionAvailable = false;
        isWeeklyOfferSubscriptionAvailable = false;
        isWeeklyRescueSubscriptionAvailable = false;

        if (OnSubscriptionCompleted != null)
        {
            OnSubscriptionCompleted.Invoke(type);
        }
    }

    public void checkSubscriptionExpire()
    {
        if (isSubscriptionAvailable)
        {
            DateTime d1 = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("SubscriptionEndTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "SubscriptionEndTimeUnBias");
            DateTime d2 = UserProfile.instance.GetCurrentTime();
            TimeSpan timeDifference = d1 - d2;
            if (timeDifference.TotalSeconds <= 0)
            {
                CallSubscriptionCompletedEvent(SubscriptionTypes.None);

                RecheckForSubscription();

                CancelInvoke("checkSubscriptionExpire");
            }
        }
    }
    public void RecheckForSubscription()
    {
        isNeedToRestore = true;
    }

    public void ReStartWeekTimer()
    {
        DateTime nextRewardInstanceTime = IpAddressManager.Instance.GetCurrentServerTime();
        DateTime nextRewardUnBiasInstance = UnbiasedTime.Instance.Now().ToUniversalTime();
        if (isSandbox)
        {
            nextRewardInstanceTime = nextRewardInstanceTime.AddMinutes(subscriptionRewardPeriod2);
            nextRewardUnBiasInstance = nextRewardUnBiasInstance.AddMinutes(subscriptionRewardPeriod2);
        }
        else
        {
            nextRewardInstanceTime = nextRewardInstanceTime.AddMinutes(subscriptionRewardPeriod2 * 1440);
            nextRewardUnBiasInstance = nextRewardUnBiasInstance.AddMinutes(subscriptionRewardPeriod2 * 1440);
        }
        PlayerPrefs.SetString("SubscriptionRewardTime", nextRewardInstanceTime.ToString());
        PlayerPrefs.SetString("SubscriptionRewardUnbiasedTime", nextRewardUnBiasInstance.ToString());
        startWeekTimer();
    }

    public void startRewardAnimation()
    {
        if (GameController.instance.PeekScreen().name.Equals("EpisodeScreen"))
        {
            if (Singleton<SubscriptionController>.Instance.isRewardAvailable)
            {
                isRewardAvailable = false;
                InputController.Instance.DisableInputForDelay(1f);
                GameController.instance.SpawnUIScreen("SubscriptionRewardAnim1", false, 1.75f);
            }
        }
    }

    void OnTimerUpdate(string txt)
    {
        txtTimer = txt;
    }
    
    public void startWeekTimer(bool isCallFromFocus = false)
    {
        DateTime d1 = UserProfile.instance.GetEventCompletionTime(PlayerPrefs.GetString("SubscriptionRewardTime", IpAddressManager.Instance.GetCurrentServerTime().ToString()), "SubscriptionRewardUnbiasedTime");
        DateTime d2 = UserProfile.instance.GetCurrentTime();
        TimeSpan timeDifference = d1 - d2;
        
        if (SubscriptionRewardTimer.Instance != null && timeDifference.TotalSeconds > 0)
        { 
            SubscriptionRewardTimer.Instance.RemainingTime = timeDifference.TotalSeconds;
            SubscriptionRewardTimer.Instance.StartTimer();
        }
        else if (isCallFromFocus == true)
        {
            isRewardAvailable   = true;
            if (Singleton<SubscriptionController>.Instance.isMonthlyOfferSubscriptionAvailable && GameController.instance.PeekScreen().name.Contains("VipGiftPack"))
            {
                GameController.instance.PeekScreen().transform.GetComponent<VIPGiftPack>().EnableClaimButton(true);
            }
        }
    }

    public void ResetOnSession()
    {
        doShowBlueSubscription = false;
        doShowRedSubscription = false;
        doShowRedSubscriptionInGame = false;
        doShowRescueSubscription = false;
        doShowRescueSubscriptionInGame = false;
        doShowOnShopScreen = false;
        base.StartCoroutine(ResetOnSessionAfterDelay());
    }

    private IEnumerator ResetOnSessionAfterDelay()
    {
        yield return new WaitForSeconds(0);
        yield return new WaitUntil(() => FirebaseController.remoteConfig.isServiceReady);
        if (doShowAllSubscription)
        {
            doShowBlueSubscription = true;
            doShowRedSubscription = true;
            doShowRedSubscriptionInGame = true;
            doShowRescueSubscription = true;
            doShowRescueSubscriptionInGame = true;
            doShowOnShopScreen = true;
        }
    }

    public void updateRedWinbackSession()
    {
        if (isMonthlyOfferFreeTaken)
        {
#if PRINTLOGS
            Debug.LogError("Red Winback Sesssion");
#endif
            int count = PlayerPrefs.GetInt("SubscriptionRedWinBackSessionCount", 0);
            count += 1;
            PlayerPrefs.SetInt("SubscriptionRedWinBackSessionCount", count);
        }
    }

    public void updateRescueWinbackSession()
    {
        if (isMonthlyRescueFreeTaken)
        {
#if PRINTLOGS
            Debug.LogError("Rescue Winback Sesssion");
#endif
            int count = PlayerPrefs.GetInt("SubscriptionRescueWinBackSessionCount", 0);
            count += 1;
            PlayerPrefs.SetInt("SubscriptionRescueWinBackSessionCount", count);

        }
    }

    /// <summary>
    /// This method take receipt of product or transaction
    /// And validates from json
    /// </summary>
    /// <param name="receipt"></param>
    /// <returns></returns>
    private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
        {
            return false;
        }
        var store = (string)receipt_wrapper["Store"];
        var payload = (string)receipt_wrapper["Payload"];
        if (payload != null)
        {
            switch (store)
            {
                case GooglePlay.Name:
                    {
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            return false;
                        }
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            return false;
                        }
                        var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                        var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                        if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial"))
                        {
                            return false;
                        }
                        return true;
                    }
                case AppleAppStore.Name:
                case MacAppStore.Name:
                    {
                        return true;
                
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        return false;
    }
}

[Serializable]
public class SubscriptionRewardDetails
{

    public GameRewardType Id;
    public int Value;
    public SubscriptionController.SubscriptionTypes  SubscriptionTypes; 

    public SubscriptionRewardDetails() { }

    public SubscriptionRewardDetails(GameRewardType _Id, int _Value, SubscriptionController.SubscriptionTypes _SubscriptionTypes)
    {
        Id = _Id;
        Value = _Value;
        SubscriptionTypes = _SubscriptionTypes;
    }
}
