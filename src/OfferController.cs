/*
 * Holds the state of the current sale offer and lets other code announce its lifecycle. The
 * Call...Event methods set isOfferAvailable or isOfferCountDownStarted on the singleton instance
 * and then raise the matching static event. The offer fields are filled in from outside and read
 * back through the getters. Show and purchase counters track limits, and the purchase counter asks
 * DataBaseManager to reset offer data once it reaches MaxOfferPurchaseCount.
 */
using System;
using UnityEngine;

public class OfferController : Singleton<OfferController>
{

    public static event Action OnOfferCompleted;
    public static event Action OnOfferStarted;
    public static event Action OnOfferCountDownCompleted;
    public static event Action OnOfferCountDownStarted;

    [HideInInspector]
    public bool isOfferAvailable = false;

    [HideInInspector]
    public bool isOfferCountDownStarted = false;

    [HideInInspector]
    public int CurrentOfferShowCount = 0;

    [HideInInspector]
    public int CurrentPurchaseCount = 0;


    [HideInInspector]
    public int OfferDiscount = 0;
    [HideInInspector]
    public int GemsOfferDiscount = 0;
    [HideInInspector]
    public bool OfferCountdownCompleted = false;
    [HideInInspector]
    public float OfferHours = 0;
    [HideInInspector]
    public int MaxOfferPopupShowCount = 2;
    [HideInInspector]
    public int MaxOfferPurchaseCount = 5;
    [HideInInspector]
    public string OfferDynamoDBName = string.Empty;
    [HideInInspector]
    public string OfferPurchaseType = string.Empty;
    [HideInInspector]
    public string OfferTitle = string.Empty;
    [HideInInspector]
    public string[] OfferInAppSkus = new string[] { };

    [HideInInspector]
    public string OfferStartDate = string.Empty;

    public string GetOfferDynamoDbName()
    {
        return OfferDynamoDBName;
    }

    public string GetOfferType()
    {
        return OfferPurchaseType;
    }

    public string GetOfferTitle()
    {
        return OfferTitle;
    }

    /// <summary>
    /// this function resets the daily offer show count
    /// </summary>
    public void ResetPopupShowCount()
    {
        CurrentOfferShowCount = 0;
    }

    /// <summary>
    ///  this function update the daily offer show count
    /// </summary>
    public void UpdatePopupShowCount()
    {
        CurrentOfferShowCount++;
    }

    public void UpdateOfferPurchaseCount()
    {
        CurrentPurchaseCount++;

        // With the default of 5, the fifth purchase triggers the reset; the counter itself is not
        // cleared here.
        if (CurrentPurchaseCount >= MaxOfferPurchaseCount)
        {
            DataBaseManager.Instance.ResetOfferData();
        }
    }

    public void CallOfferCompletedEvent()
    {
        // The flag is set on Instance before the event is raised, so handlers that read it see the
        // new state.
        OfferController.Instance.isOfferAvailable = false;
        if (OnOfferCompleted != null)
            OnOfferCompleted();
    }

    public void CallOfferStartedEvent()
    {
        OfferController.Instance.isOfferAvailable = true;
        if (OnOfferStarted != null)
            OnOfferStarted();
    }


    public void CallOfferCountDownCompletedEvent()
    {
        OfferController.Instance.isOfferCountDownStarted = false;
        if (OnOfferCountDownCompleted != null)
            OnOfferCountDownCompleted();
    }

    public void CallOfferCountDownStartedEvent()
    {
        OfferController.Instance.isOfferCountDownStarted = true;
        if (OnOfferCountDownStarted != null)
            OnOfferCountDownStarted();
    }

    public void SetOfferNotification(double time)
	{
		// Schedules a reminder only while the countdown runs and more than 15 seconds remain. The
		// OFFER tag is not exempt in setTime, so the reminder can move earlier or later to fall
		// between 9:00 and 20:59.
		if (isOfferCountDownStarted && time > 15)
		{
			NotificationController.Instance.setNotification((float)time, Constants.GameName, LocaleManager.Instance.GetTextFromID("txtSaleNotification1"), "OFFER", "1", "OFFER", "lannolin_pastrypop", "Default");
		}
	}
}
