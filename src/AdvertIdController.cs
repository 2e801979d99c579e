/*
 * Holds the device's advertising id, which the game sends with its server records and campaign
 * data. The id is asked from the platform once, when the component is enabled; the answer comes
 * back later, so AdvertisingId stays empty until then (callers send "NA" or skip the send) and
 * also when the platform has no id to give.
 */
using UnityEngine;

public class AdvertIdController : Singleton<AdvertIdController>
{
    private string _advertisingId = string.Empty;
    private bool isRequested = false;

    public string AdvertisingId
    {
        get { return _advertisingId; }
    }

    void OnEnable()
    {
        if (!isRequested)
        {
            isRequested = Application.RequestAdvertisingIdentifierAsync(OnAdvertisingIdReceived);
        }
    }

    void OnAdvertisingIdReceived(string advertisingId, bool trackingEnabled, string errorMsg)
    {
        if (string.IsNullOrEmpty(errorMsg) && !string.IsNullOrEmpty(advertisingId))
        {
            _advertisingId = advertisingId;
        }
    }
}
