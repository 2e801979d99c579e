/*
 * Flies a power reward along a sine-bent arc from a start to an end position. On arrival it
 * refreshes the power count label beside the target, plays the given clip when sound is on, spawns
 * purchase particles at the target and destroys itself. Disabling the object also destroys it.
 */
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine;
using DG.Tweening;
using LannoLin.Controllers; 
using UnityEngine.UI;

public class Slerp_SubscriptionReward : MonoBehaviour
{
	Vector3 startPos;
	Vector3 endPos;
	private float timeToTravel = 1.0f;
	private Vector3 bending = Vector3.down;
	private int candyTag;
	private int candyNO;

	private int PowerId;
	private bool isBoostVideoPower;

	GameObject TragetObject;

	AudioClip BottomPower;

	public void startAnimation(Vector3 sPos, Vector3 ePos, GameObject _tragetObject, float _time = 1.0f, int _PowerId = 0, AudioClip _BottomPower = null)
	{
		this.startPos = sPos;
		this.endPos = ePos;
		this.timeToTravel = _time;
		TragetObject = _tragetObject;
		PowerId = _PowerId;
		BottomPower = _BottomPower;
		StartCoroutine(MoveToPosition());
	}

	Vector3 startPosition;
	Vector3 endPosition;
	//Co-routine for traversing from start position to end position
	IEnumerator MoveToPosition()
	{
		yield return new WaitForSeconds(0f);
		this.startPosition = this.startPos;
		this.endPosition = this.endPos;
		this.bending = new Vector3(0, 2.5f, 0);
		float timeStamp = Time.time;
		Vector3 currentPos = Vector3.zero;

		// Vector3.Lerp clamps its fraction, so the position reaches endPosition once timeToTravel
		// has passed and the loop stops. The sine term lifts the path by up to 2.5 units, with the
		// peak at the halfway point.
		while (currentPos != endPosition)
		{
			currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			transform.position = currentPos;
			yield return new WaitForSeconds(0.0001f);
		}
		
		StartCoroutine(OnCompleteAnim());
	}

	private void OnDisable()
    {
		Destroy(gameObject);
    }

    IEnumerator OnCompleteAnim()
	{
		// The count is read from UserProfile on arrival, so the label shows the total stored at
		// that moment. The label is looked up under the target's parent, not under the target
		// itself.
		TragetObject.transform.parent.Find("Img-PowerCountBg/txt-PowerCount").GetComponent<Text>().text = (UserProfile.instance.GetPowerCount(PowerId)).ToString();

		if (AudioManager.isSoundEnabled)
		{
			GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(BottomPower);
		}

		var PowerSet_Partilces = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
		PowerSet_Partilces.transform.position = TragetObject.transform.position;


		Destroy(transform.gameObject);

		yield return null;
	}
}
