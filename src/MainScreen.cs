/*
 * The title screen shown at launch. The loader sets isGameLoaded once the start-up work is done,
 * which UpdateManager waits for. The logo animation is held back while the age and privacy popup
 * is up; PrivacyPop starts it when the popup closes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MainScreen : MonoBehaviour
{
    public static bool isGameLoaded;

    /// <summary>
    /// The logo's tweens carry the id "Logo".
    /// </summary>
    IEnumerator PlayMainMenuLogoAnim()
    {
        yield return new WaitForEndOfFrame();
        foreach (DOTweenAnimation anim in GetComponentsInChildren<DOTweenAnimation>())
        {
            if (anim.id.Equals("Logo"))
            {
                anim.DORestartById("Logo");
            }
        }
    }
}
