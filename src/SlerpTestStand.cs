/*
 * Moves the object from a start point to an end point over 0.76 seconds after a delay, bowing the
 * path sideways to the left only. startAnimation records the endpoints and starts MoveToPosition.
 * The component removes itself when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlerpTestStand : MonoBehaviour
{
	Vector3 startPos, endPos, startPosition, endPosition;
	Vector3 bending = Vector3.down;

	float timeToTravel = 0.76f;

	public void startAnimation (Vector3 sPos, Vector3 ePos, float delay)
	{
		startPos = sPos;
		endPos = ePos;
		StartCoroutine (MoveToPosition (delay));
	}

	IEnumerator MoveToPosition (float delay)
	{
		yield return new WaitForSeconds (delay);
		startPosition = startPos;

		// Starts left of -0.5 get a smaller leftward bow of 2, and all others get 3. There is no
		// vertical bend.
		if (startPos.x < -0.5f)
			bending = new Vector3 (-2, 0, 0);
		else
			bending = new Vector3 (-3, 0, 0);
		endPosition = endPos;

		var timeStamp = Time.time;
		Vector3 currentPos = Vector3.zero;
		float CalculationValue = 0f;

		while (Time.time - timeStamp < timeToTravel) {
			currentPos = Vector3.Lerp (startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			CalculationValue = Mathf.Sin (Mathf.Clamp01 ((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.x += bending.x * CalculationValue;
			currentPos.y += bending.y * CalculationValue;
			// Keeping the current z preserves the object's draw depth while only x and y follow
			// the curve.
			currentPos.z = transform.position.z;
			transform.position = currentPos;

			yield return new WaitForSeconds (0.0001f);
		}
		transform.position = new Vector3 (endPosition.x, endPosition.y, transform.position.z);
	}

	void OnDisable ()
	{
		Destroy (this.gameObject.GetComponent<SlerpTestStand> ());
	}
}
