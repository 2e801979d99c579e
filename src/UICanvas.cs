/*
 * Sets the CanvasScaler to match width on extra-tall screens and height on all others. It is
 * applied on every enable, and once more on the first resolution event after Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class UICanvas : MonoBehaviour
{
    

    private void Start()
    {
        ResolutionManager.OnResolutionInit += OnResolutionInit;
    }

    private void OnEnable()
    {
        OnResolutionInit(Singleton<ResolutionManager>.Instance.screenAspectRatio);
    }

    private void OnResolutionInit(float aspectRatio)
    {
        SetScreenMatchMode();
        // OnEnable also runs this before Start has subscribed, so on the first enable there is
        // nothing yet to remove.
        ResolutionManager.OnResolutionInit -= OnResolutionInit;
    }

    private void SetScreenMatchMode()
    {
        GetComponent<CanvasScaler>().matchWidthOrHeight = Singleton<ResolutionManager>.Instance.isExtraTallResolutionDetected ? 0 : 1;
    }
}
