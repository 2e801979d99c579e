/*
 * Plays the intro story. Start schedules each sound at a fixed time from the start, shows the skip
 * Button after one second, and slides it off screen near the end. Pressing skip destroys the
 * story. OnDisable then switches to gameplay music, and this happens both on skip and on any other
 * disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using DG.Tweening;

public class Story1 : MonoBehaviour
{
	IEnumerator Start ()
	{
		// Each clip runs in its own coroutine, so the delays are measured from now and the order
		// of these calls does not matter.
		StartCoroutine (playClip (GamePlay.instance.story_bg_sound, 0.2f));
		StartCoroutine (playClip (GamePlay.instance.story_boss_angry_sound, 2.8f));
		StartCoroutine (playClip (GamePlay.instance.story_boss_whoosh_sound, 6.6f));
		StartCoroutine (playClip (GamePlay.instance.story_pipe_sound, 4.88f));
		StartCoroutine (playClip (GamePlay.instance.story_cake_merge2_sound, 8.4f));
		StartCoroutine (playClip (GamePlay.instance.boss_smile_sound, 10f));
		StartCoroutine (playClip (GamePlay.instance.girl_afraid_sound, 11f));
		StartCoroutine (playClip (GamePlay.instance.story_cake_merge_sound, 13f));

		yield return new WaitForSeconds (1.0f);
		this.transform.Find ("Button").gameObject.SetActive (true);

		// This fires 12.5 seconds after start. The Button drops 4 units over one second with an
		// InBack ease.
		yield return new WaitForSeconds (11.5f);
		this.transform.Find ("Button").transform.DOMoveY(this.transform.Find ("Button").transform.position.y - 4, 1).SetEase(Ease.InBack);

	}

	public void onSkipButtonPressed (Button btn)
	{
		// Destroying the object also stops the clip coroutines that have not played yet, so
		// skipped sounds never play.
		Destroy (this.transform.gameObject);
	}

	IEnumerator playClip(AudioClip CurrentClip, float Delay = 0)
	{
		// The sound setting is read once before the delay, so turning sound on or off during the
		// wait does not change whether the clip plays.
		if (AudioManager.isSoundEnabled) {
			if (Delay != 0) {
				yield return new WaitForSeconds (Delay);
				this.GetComponent<AudioSource> ().PlayOneShot (CurrentClip);
			} else {
				this.GetComponent<AudioSource> ().PlayOneShot (CurrentClip);
			}
		}
	}

	void OnDisable(){
		GameUIController.instance.PlayGameMusic(GameUIController.ScreenType.GamePlay);
	}
}
