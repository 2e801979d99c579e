/*
 * Keeps an approximate server clock and classifies the device as a local or live user from its
 * public IP address. OnEnable seeds the clock from device UTC, starts the IP check coroutine and
 * advances the clock by one second each second; pause and focus callbacks add the real time spent
 * away. GetIpAddress fetches the address once, caches it in PlayerPrefs, matches it against a
 * fixed list to set gameUserType, and raises OnIpAddressFetched. SetServerTime replaces the clock
 * with an outside time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IpAddressManager : Singleton<IpAddressManager>
{
    public static event System.Action OnIpAddressFetched;

    [HideInInspector]
    public string IpAddress = string.Empty;

    /// <summary>
    /// The running clock: GetCurrentServerTime returns it, UpdateSeconds and CallFromPause advance
    /// it, and OnEnable, SetServerTime and GetIpAddress replace it.
    /// </summary>
    private System.DateTime newServerTime;

    public enum GameUser
    {
        NotDefined,
        Local,
        Live,
        None,
        Invalid,
        Testlive,
        Loading,
        Internal
    }

    List<string> localIpAddress = new List<string>();

    public bool isLocalTimeUsed = true;

    void OnEnable()
    {
        newServerTime = System.DateTime.UtcNow;

        //Local IPs
        localIpAddress.Add("203.0.113.226");
        localIpAddress.Add("203.0.113.227");
        localIpAddress.Add("203.0.113.228");
        localIpAddress.Add("203.0.113.229");
        localIpAddress.Add("203.0.113.230");
        localIpAddress.Add("203.0.113.162");

        StartCoroutine(CheckForLocalUser());

        newServerTime = System.DateTime.UtcNow;
        // Ticks once per second starting one second after enable; CallFromPause adds the time
        // spent paused.
        InvokeRepeating("UpdateSeconds", 1.0f, 1.0f);
    }

    private float pauseStartTime = 0;
    private float pauseEndTime = 0;

    public GameUser gameUserType = GameUser.NotDefined;

    /// <summary>
    /// Set once a pause or focus loss has been handled, so the overlapping focus and pause
    /// callbacks adjust the clock only once per pause.
    /// </summary>
    bool isPauseCalled;

    /// <summary>
    /// used to check local user ip
    /// </summary>
    public void CheckForAllUser()
    {
        StartCoroutine(CheckForLocalUser());
    }

    /// <summary>
    /// this function gives the current UTC time stamp
    /// </summary>
    /// <returns></returns>
    public System.DateTime GetCurrentServerTime()
    {
        return newServerTime;
    }

    public void SetServerTime(System.DateTime awsTime)
    {
        isLocalTimeUsed = false;
        // Stores the given time one hour earlier and marks the clock as no longer device-based;
        // the per-second ticks continue from this value.
        newServerTime = awsTime.AddHours(-1);
    }

    public IEnumerator CheckForLocalUser(Action<GameUser> callback = null)
    {
        // The lookup runs only when GetIpAddress is positive (1 by default) and a
        // NonPersonalizedAds choice has been saved. The callback is invoked either way with the
        // current gameUserType, which is still NotDefined if no lookup has run.
        if (PlayerPrefs.GetInt("GetIpAddress", 1) > 0 && PlayerPrefs.HasKey("NonPersonalizedAds"))
        {
            yield return GetIpAddress();
        }

        if (callback != null)
        {
            callback(gameUserType);
        }
    }

    void UpdateSeconds()
    {
        newServerTime = newServerTime.AddSeconds(1);
    }

    IEnumerator GetIpAddress()
    {
        // An address cached from an earlier run skips the request; only a fetch that completes
        // without error stores one, so a failed fetch is tried again on the next check.
        if (PlayerPrefs.GetString("InternetIPAddress", string.Empty) == string.Empty)
        {
            string url = "https://ipservice.example/myip/";
            WWW www = new WWW(url);

            yield return www;

            if (www.error == null)
            {
                IpAddress = www.text.Trim();
                PlayerPrefs.SetString("InternetIPAddress", IpAddress);
                // Exact string match against the list filled in OnEnable; any other address,
                // including an empty response, is Live.
                if (localIpAddress.Contains(IpAddress))
                {
                    gameUserType = GameUser.Local;
                }
                else
                {
                    gameUserType = GameUser.Live;
                }
            }
            else
            {
                // On failure the user type is left as it was and the clock is reset to device UTC.
                newServerTime = System.DateTime.UtcNow;
            }

            // The event fires after both success and failure, so listeners must inspect IpAddress
            // or gameUserType themselves.
            if (OnIpAddressFetched != null)
            {
                OnIpAddressFetched();
            }
        }
        else
        {
            IpAddress = PlayerPrefs.GetString("InternetIPAddress", string.Empty);
            if (localIpAddress.Contains(IpAddress))
            {
                gameUserType = GameUser.Local;
            }
            else
            {
                gameUserType = GameUser.Live;
            }

            newServerTime = System.DateTime.UtcNow;
            if (OnIpAddressFetched != null)
            {
                OnIpAddressFetched();
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            if (isPauseCalled)
            {
                isPauseCalled = false;
                // Passing !focus maps focus loss to a pause start and focus gain to a pause end.
                CallFromPause(!focus);
            }
        }
        else
        {
            if (!isPauseCalled)
            {
                isPauseCalled = true;
                CallFromPause(!focus);
            }
        }
    }

    void OnApplicationPause(bool ispaused)
    {
        if (!ispaused)
        {
            if (isPauseCalled)
            {
                isPauseCalled = false;
                CallFromPause(ispaused);
            }
        }
        else
        {
            if (!isPauseCalled)
            {
                isPauseCalled = true;
                CallFromPause(ispaused);
            }
        }

    }

    /// <summary>
    ///  this function checks all pause with respect to pause time
    /// </summary>
    void CallFromPause(bool IsPaused)
    {
        if (!IsPaused)
        {
            // Both times are floored to whole seconds: paused at 100.7 and resumed at 160.2 adds
            // 160 - 100 = 60 seconds.
            pauseEndTime = Mathf.Floor(Time.realtimeSinceStartup);
            newServerTime = newServerTime.AddSeconds((pauseEndTime - pauseStartTime));
        }
        else
        {
            pauseStartTime = Mathf.Floor(Time.realtimeSinceStartup);
        }
    }
}
