/*
 * Turns the background into a square centred on its parent, with sides equal to the height it had
 * when ResolutionManager first reports the resolution. The event is handled once and then
 * unsubscribed, and the resize itself runs 0.1 s later.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIBackground : MonoBehaviour
{
    private RectTransform rect;

    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    private void Start()
    {
        ResolutionManager.OnResolutionInit += OnResolutionInit;
    }

    private void OnResolutionInit(float aspectRatio)
    {
        Invoke("SetBGResolution", 0.1f);
        ResolutionManager.OnResolutionInit -= OnResolutionInit;
    }

    private void SetBGResolution()
    {
        // Height is read before the anchors collapse to the centre, since afterwards sizeDelta is
        // the whole size. Example: a stretched height of 1920 becomes a 1920x1920 square.
        float rectHeight = rect.rect.height;
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = new Vector2(rectHeight, rectHeight);
    }
}
