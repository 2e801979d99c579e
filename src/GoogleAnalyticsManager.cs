/*
 * Provides a singleton entry point for Google Analytics logging of screens, events, transactions
 * and items, with lifecycle hooks and Init; EnableGoogleAnalytics tests
 * Constants.isGoogleAnalyticsEnable before its branch.
 */
using UnityEngine;

public class GoogleAnalyticsManager : Singleton<GoogleAnalyticsManager>
{

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    public void Init()
    {
    }

    private void OnUserAgeFetchedResult(bool isResult)
    {
    }

    private void EnableGoogleAnalytics()
    {
        if (Constants.isGoogleAnalyticsEnable)
        {
        }
    }

    public void GoogleAnalyticsLogScreens(string screenName)
    {
    }

    /// <summary>
    /// value defaults to 0 when a caller omits it.
    /// </summary>
    public void GoogleAnalyticsLogEvents(string EventCategory, string EventAction, string EventLable, int value = 0)
    {
    }

    public void GoogleAnalyticsLogTransaction(string transactionId, string affiliation, float revenue)
    {
    }

    public void GoogleAnalyticsLogItem(string transactionId, string productName, string productSkuLastName, string productCategory, float revenue)
    {
    }
}
