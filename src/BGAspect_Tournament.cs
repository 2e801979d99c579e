/*
 * Rescales a tournament background's width above a 1.77 aspect ratio by 1.85 divided by the
 * aspect, on enable and on every OnResolutionInit event.
 */
using UnityEngine;

public class BGAspect_Tournament : MonoBehaviour
{
    Vector3 currentScale = Vector3.one;

    void Awake()
    {
        currentScale = transform.localScale;
    }

    void OnEnable()
    {
        OnResolutionInit(Singleton<ResolutionManager>.Instance.screenAspectRatio);
        ResolutionManager.OnResolutionInit += OnResolutionInit;
    }

    void OnDisable()
    {
        ResolutionManager.OnResolutionInit -= OnResolutionInit;
    }

    void OnResolutionInit(float aspectRatio)
    {
        Debug.Log("Extra Resolution Detected.. " + (aspectRatio));

        if (aspectRatio > 1.77f)
        {
            // An aspect of 2.0 gives 0.925 and narrows x, while 1.8 gives about 1.03 and widens it
            // slightly; the height stays at its Awake value.
            float scaleRatio = 1.85f / aspectRatio;
            transform.localScale = new Vector3(currentScale.x * scaleRatio, currentScale.y, currentScale.z);
        }
        else
        {
            transform.localScale = currentScale;
        }
    }
}
