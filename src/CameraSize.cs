/*
 * Enlarges the orthographic camera once on extra-tall screens by multiplying its size by the
 * aspect ratio over 1.775. For example, an aspect of 2.13 gives a multiplier of 1.2.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSize : MonoBehaviour {

    private Camera cam;
    [SerializeField] private bool doOverrideExtraTallResolution = true;

    void Awake () {
        cam = GetComponent<Camera>();
    }

    void Start()
    {
        ResolutionManager.OnResolutionInit += OnResolutionInit;
    }

    void OnResolutionInit(float aspectRatio)
    {
        SetCameraSize(aspectRatio);
        // Unsubscribing after the first call makes the resize a one-time step, so a repeated event
        // can't compound the multiplier.
        ResolutionManager.OnResolutionInit -= OnResolutionInit;
    }

    void SetCameraSize(float aspectRatio)
    {
        if (doOverrideExtraTallResolution && Singleton<ResolutionManager>.Instance.isExtraTallResolutionDetected)
        {
            float multiplier = aspectRatio / 1.775f;
            cam.orthographicSize *= multiplier;
        }
    }
}
