/*
 * The loading cover on UICanvas (GameUIController.loadingScreen). It is drawn over every screen
 * and fades through its CanvasGroup; once faded out it switches itself off.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class LoadingEpisode : MonoBehaviour
{
    public float fadeDuration = 0.25f;

    CanvasGroup canvasGroup;

    void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// Covers the screen: at once, or fading up from clear when FadeinLoading is set.
    /// </summary>
    public void FadeInLoadScreen(bool FadeinLoading)
    {
        DOTween.Kill(this);
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        canvasGroup.blocksRaycasts = true;
        if (FadeinLoading)
        {
            canvasGroup.alpha = 0f;
            DOTween.To(new DOSetter<float>(value => canvasGroup.alpha = value), 0f, 1f, fadeDuration).SetId(this);
        }
        else
        {
            canvasGroup.alpha = 1f;
        }
    }

    /// <summary>
    /// Fades the cover out and switches it off.
    /// </summary>
    public void FadeOutLoadScreen()
    {
        DOTween.Kill(this);
        canvasGroup.blocksRaycasts = false;
        DOTween.To(new DOSetter<float>(value => canvasGroup.alpha = value), canvasGroup.alpha, 0f, fadeDuration).SetId(this).OnComplete(() => gameObject.SetActive(false));
    }
}
