/*
 * Builds the list of cross-promoted apps from UserProfile.SpotAdPriorityList and picks which one
 * to show next. FillSpotAdListData copies each entry, then, when Constants.withCreator is off,
 * asks an Android plugin whether each package is installed and hides the installed ones.
 * DisplayIndexinScreen then rotates DisplaySpotAdIndex through the list using a PlayerPrefs
 * counter and raises OnSpotAdsUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpotAdsManager : Singleton<SpotAdsManager>
{
    public static event Action OnSpotAdsUpdate;

    [HideInInspector]
    public List<SpotAdsClass> lstSpotAdsDisplay;

    [HideInInspector]
    public bool IsBannerDownloaded = false;

    /// <summary>
    /// A value of -1 means nothing to show; any other value is an index into lstSpotAdsDisplay.
    /// </summary>
    [HideInInspector]
    public int DisplaySpotAdIndex = -1;


    void OnEnable()
    {
    }

    public class SpotAdsClass
    {
        public SpotAdsClass(string _ApplicationName, string _PackageName, string _IOSAppId)
        {
            ApplicationName = _ApplicationName;
            PackageName = _PackageName;
            IOSAppId = _IOSAppId;

            // New entries start as not installed and shown until the install check updates them.
            isApplicationInstall = false;
            isDisplayApplication = true;
        }
        public string ApplicationName { get; set; }
        public string PackageName { get; set; }
        public string IOSAppId { get; set; }

        public bool isApplicationInstall { get; set; }

        public bool isDisplayApplication { get; set; }
    }


    public void init()
    {
        PlayerPrefs.SetInt("ShowSpotAdBanner", 0);
        PlayerPrefs.SetInt("ShowSpotAdBannerLifeController", 0);
    }

    // Use this for initialization
    void Start()
    {
        lstSpotAdsDisplay = new List<SpotAdsClass>();
        // The list is filled here only if the banner was already marked downloaded; otherwise it
        // stays empty until FillSpotAdListData is called.
        if (IsBannerDownloaded)
        {
            FillSpotAdListData();
        }
    }

    public void FillSpotAdListData()
    {
        lstSpotAdsDisplay = new List<SpotAdsClass>();

        for (int i = 0; i < UserProfile.SpotAdPriorityList.Count; i++)
        {
            SpotAdsClass ins = new SpotAdsClass(UserProfile.SpotAdPriorityList[i].GameName, UserProfile.SpotAdPriorityList[i].PackageName, UserProfile.SpotAdPriorityList[i].IosAppId);
            lstSpotAdsDisplay.Add(ins);
        }

        DisplaySpotAdIndex = -1;

        if (!Constants.withCreator)
        {
            if (lstSpotAdsDisplay.Count > 0)
            {
                AndroidJavaClass cls = new AndroidJavaClass("com.lannolin.androidunityplugin.PluginUtilityCollection");
                AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject _activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

                for (int i = 0; i < lstSpotAdsDisplay.Count; i++)
                {
                    // Installed apps are marked hidden, and isApplicationInstall records the
                    // plugin's result either way.
                    bool res = cls.CallStatic<bool>("appInstalledOrNot", new object[] { _activity, lstSpotAdsDisplay[i].PackageName });
                    if (res)
                    {
                        lstSpotAdsDisplay[i].isDisplayApplication = false;
                    }
                    lstSpotAdsDisplay[i].isApplicationInstall = res;
                }
                // The Java handles are disposed once all packages have been checked.
                _activity.Dispose();
                jc.Dispose();
                cls.Dispose();
                DisplayIndexinScreen();
            }
        }
    }

    public void DisplayIndexinScreen(bool isResponse = true)
    {
        DisplaySpotAdIndex = -1;

        if (lstSpotAdsDisplay.Count > 0)
        {
            // The pref stores the index to show next and the code writes back index + 1, so with
            // three entries successive calls show 0, 1 and 2, and then the stored 3 wraps to 0
            // with 1 stored.
            DisplaySpotAdIndex = PlayerPrefs.GetInt("SpotAdButtonIndex", 0);

            if (DisplaySpotAdIndex >= lstSpotAdsDisplay.Count)
            {
                PlayerPrefs.SetInt("SpotAdButtonIndex", 1);
                DisplaySpotAdIndex = 0;
            }
            else
            {
                PlayerPrefs.SetInt("SpotAdButtonIndex", DisplaySpotAdIndex + 1);
            }
        }
        else
        {
            DisplaySpotAdIndex = -1;
        }

        // Passing false updates the index without notifying listeners.
        if (isResponse && OnSpotAdsUpdate != null)
        {
            OnSpotAdsUpdate();
        }
    }
}
