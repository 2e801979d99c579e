/*
 * Init runs on every enable and sets the game-analytics flag in Constants to true just before
 * testing it, so EnableGameAnalytics is always reached from Init.
 */
using UnityEngine;

public class GameAnalyticsController : Singleton<GameAnalyticsController>
{
    private void OnEnable()
    {
        Init();
    }

    private void OnDisable()
    {
    }

    public void Init()
    {
        // Other code that reads Constants.isGameAnalyticsEnable after this component is enabled
        // sees true.
        Constants.isGameAnalyticsEnable = true;
        if (Constants.isGameAnalyticsEnable)
        {
            EnableGameAnalytics();
        }
    }

    private void EnableGameAnalytics()
    {
    }

    private void Start()
    {
    }

    public void SetUserID(string UserId)
    {
    }

    public void SetUserFBID(string UserId)
    {
    }

    public void InAppTracking(string itemType, string itemId, string cardType, string basePrice, string receipt = null, string signature = null)
    {
        // InAppTracking checks the same shared flag, and receipt and signature default to null
        // when the caller omits them.
        if (Constants.isGameAnalyticsEnable)
        {
        }
    }

    public void UserCustomDimension(int id, string value)
    {
    }
}
