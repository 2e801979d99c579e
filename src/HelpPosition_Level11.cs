/*
 * On Start, computes a vertical offset from the screen aspect ratio and logs it. For example, a
 * ratio of 2.0 gives 2.0 × 640 = 1280, so the offset is (1280 − 1136) / 2 = 72.
 */
using UnityEngine;

public class HelpPosition_Level11 : MonoBehaviour
{
    [SerializeField]
    private Transform mask;
    [SerializeField]
    private RectTransform shine;


    void Start()
    {
        this.CalculateHelpPosition();
    }

    private void CalculateHelpPosition()
    {
        var sizeDelta = Singleton<ResolutionManager>.Instance.screenAspectRatio * 1136.0f / (1136.0f / 640);
        var shineYOffSet = (sizeDelta - 1136.0f) / 2.0f;
        Debug.Log(shineYOffSet);
    }
}
