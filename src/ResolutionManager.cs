/*
 * Measures the screen aspect ratio as long side over short side, flags ratios above 1.85 as extra
 * tall, and broadcasts the ratio through OnResolutionInit shortly after Awake.
 */
using System;
using UnityEngine;

public class ResolutionManager : Singleton<ResolutionManager>
{
    [HideInInspector]
    public bool isExtraTallResolutionDetected = false;

    public static event Action<float> OnResolutionInit;

    public float screenAspectRatio = 1.77f;

    void Awake()
    {
        int width = Screen.width;
        int height = Screen.height;
        if (width > height)
        {
            screenAspectRatio = (float)width / (float)height;
        }
        else
        {
            screenAspectRatio = (float)height / (float)width;
        }

        // Example: 2160x1080 gives 2.0 and sets the flag, while 1920x1080 gives about 1.78 and
        // does not.
        if (screenAspectRatio > 1.85f)
        {

            isExtraTallResolutionDetected = true;
        }

        // The short delay gives listeners that subscribe in their own Awake or OnEnable time to
        // receive the event.
        Invoke("SetResolution", 0.01f);
    }

    private void SetResolution()
    {
        if (OnResolutionInit != null)
        {
            OnResolutionInit(screenAspectRatio);
        }
    }
}
