/*
 * Starts the Animator after a random delay of up to 0.75 s and at a random speed between 1 and
 * 1.5, so several copies don't move in step.
 */
using UnityEngine;

using System.Collections;

public class DailyRewardAnimation : MonoBehaviour {

	private float delay;
	private float Speed;

	#region Monobehaviour_Methods

	private void OnEnable ()
	{
		StartCoroutine("StartAnim");
	}
	#endregion

	#region Core_Methods

	IEnumerator StartAnim()
	{
		delay = Random.Range (0f,0.75f);
		Speed = Random.Range (1f,1.5f);
		yield return new WaitForSeconds (delay);
		this.GetComponent<Animator> ().enabled = true;
		this.GetComponent<Animator> ().speed = Speed;
	}
	#endregion
}
