/*
 * Blinks an Image while enabled: each one-second cycle hides it for half a second and then shows
 * it, and the coroutine starts itself again to repeat.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Image))]
public class BlinkImage : MonoBehaviour {
    public Image imgBlink;

    void OnEnable()
    {
        StartCoroutine(StartBlinking());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator StartBlinking()
    {
        yield return new WaitForSeconds(0.5f);
        imgBlink.enabled = false;
        yield return new WaitForSeconds(0.5f);
        imgBlink.enabled = true;
        StartCoroutine(StartBlinking());
    }
}
