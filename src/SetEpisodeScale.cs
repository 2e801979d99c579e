/*
 * Scales the episode view from the screen's height-to-width ratio on enable or orientation change,
 * then moves to the last unlocked level.
 */
using UnityEngine;

public class SetEpisodeScale : MonoBehaviour {

    float baseRatio = 1.775f;
	
    void OnEnable () {
        SetScale();
    }
    public void OnOrientationChanged(ScreenOrientation obj)
    {
        SetScale();
    }
    void SetScale()
    {
        // For example, 2340×1080 gives 2.17, so 1.775/2.17 rounds to scale 0.82. Ratios of 2.5 or
        // more keep scale 1.
        float currentRatio = (float)Screen.height / (float)Screen.width;
        float requiredScale = baseRatio / currentRatio;
        requiredScale = Mathf.Round(requiredScale * 100) / 100;
        if (currentRatio < 2.5f)
        {
            transform.localScale = Vector3.one * requiredScale;
            EpisodeScrollManager.Instance.episodeScale = requiredScale;
        }
        else
        {
            transform.localScale = Vector3.one;
            EpisodeScrollManager.Instance.episodeScale = 1f;
        }
        if (!EpisodeScreenManager.instance.isEventLevel)
        {
            EpisodeScrollManager.Instance.MoveEpisodeToLevel(UserProfile.LastUnlokedLevel, false);
        }
    }
}
