/*
 * Flies this UI object from a start point to an end point over timeToTravel seconds along a path
 * bent by a sine curve. While it travels it scales toward a target size and fades in. On arrival
 * it spawns a particle effect at the target, enables the target's Image and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Slerp_LevelTournament : MonoBehaviour {
	private Vector3 startPos;
	private Vector3 endPos;
	private BlockManager BM;
	private int candyTag;
	private int candyNO ;
	private bool isBoostVideoPower =false;
	private float rewardscale =1f;
	private GameObject TragetObject;
	float timeToTravel = 1f;

	/// <summary>
	/// Stores the path, duration and final scale, then starts the flight at once.
	/// </summary>
	public void startAnimation(Vector3 sPos,Vector3 ePos,GameObject _tragetObject,float _time = 1f ,float rewardscal=1f) {
		startPos = sPos;
		endPos = ePos;
		timeToTravel =_time;
		rewardscale = rewardscal;

		TragetObject = _tragetObject;
		StartCoroutine(MoveToPosition ());
	}

	Vector3 startPosition;
	Vector3 endPosition;

	Vector3 bending = Vector3.down;

	IEnumerator MoveToPosition()
	{
		

		yield return new WaitForSeconds(0f);

		startPosition = startPos;
		endPosition = endPos;
		StartCoroutine ("ChangeSibling");

		// The path bends left for targets left of x = 0 and right otherwise, always 3.7 units
		// upward at mid-flight.
		if (TragetObject.transform.position.x < 0) {
			bending = new Vector3 (-0.5f , 3.7f, 0);

		} else {
			bending = new Vector3 (0.5f , 3.7f, 0);

		}
		float timeStamp = Time.time;
		Vector3 currentPos = Vector3.zero;
		StartCoroutine (OnStartAnim ());
		// Lerp clamps t at 1, and Vector3 inequality uses a small tolerance. The tiny sine residue
		// at t = 1 therefore still ends the loop.
		while (currentPos != endPosition) {
			currentPos = Vector3.Lerp (startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);

			// The offset is sin(t·π), which is 0 at both ends and largest at t = 0.5. The start
			// and end points stay exact.
			currentPos.x += bending.x * Mathf.Sin ((Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel)) * Mathf.PI);
			currentPos.y += bending.y * Mathf.Sin ((Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel)) * Mathf.PI);

			transform.position = currentPos;
			// A wait this short resumes on the next frame, so the position updates once a frame.
			yield return new WaitForSeconds (0.0001f);
		}
		StartCoroutine (OnCompleteAnim ());
	}

	/// <summary>
	/// After 0.3 s the object moves to the end of its parent's children, so it draws above its
	/// siblings.
	/// </summary>
	IEnumerator ChangeSibling()
	{
		yield return new WaitForSeconds(0.3f);
		transform.SetAsLastSibling ();
	}

	IEnumerator OnCompleteAnim()
	{

		var PowerSet_Partilces = ParticleSpawner.ParticlePool.Spawn ("set_Purcahse_mold");
		PowerSet_Partilces.transform.position = TragetObject.transform.position;
		TragetObject.GetComponent<Image> ().enabled = true;


		Destroy(transform.gameObject);

		yield return null;
	}
	IEnumerator OnStartAnim()
	{
		this.transform.DOScale (rewardscale, timeToTravel).SetEase (Ease.Linear);
		this.transform.GetComponent<Image> ().DOFade (1, timeToTravel/2).SetEase (Ease.Linear);

		yield return null;
	}
	/// <summary>
	/// Disabling the object destroys it, including when it is disabled mid-flight.
	/// </summary>
	private void OnDisable()
	{
		Destroy(this.gameObject);
	}

}
