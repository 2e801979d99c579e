/*
 * Flies the object along a randomly bent path and turns it to face its direction of travel while
 * it moves. startAnimation seeds the previous position and sets the travel time, and
 * MoveToPosition moves the object along the curve. Update turns it each frame from the last
 * frame's movement. When the flight ends, Update stops turning it and a DOTween rotation returns
 * it upright.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SlerpTestButterfly : MonoBehaviour {

	Vector3 startPos, endPos, startPosition, endPosition;
	Vector3 bending = Vector3.down;
	float timeToTravel = 0.9f;
	bool isStartRotation = true;
	float oldX, oldY;
	public void startAnimation(Vector3 sPos, Vector3 ePos, float delay, float timeTravel = 0.5f){
		// Seeding the previous position here makes the first Update measure movement from where
		// the object stood, not from the origin.
		oldX = this.transform.position.x;
		oldY = this.transform.position.y;
		startPos = sPos;
		endPos = ePos;
		timeToTravel = timeTravel;
		StartCoroutine(MoveToPosition (delay));
	}

	IEnumerator MoveToPosition (float delay) {
		yield return new WaitForSeconds (delay);
		isStartRotation = true;
		startPosition = startPos;

		// Each flight gets its own random bend of up to 1.6 on each axis, so repeated flights
		// between the same points curve differently.
		bending = new Vector3 (UnityEngine.Random.Range (-1.6f, 1.6f), UnityEngine.Random.Range (-1.6f, 1.6f), 0);
		endPosition = endPos;
		var timeStamp = Time.time;
		Vector3 currentPos = Vector3.zero;
		float CalculationValue = 0f;
		float addition = timeStamp + timeToTravel;	
		while (	Time.time < addition) {
			currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			CalculationValue = Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.x += bending.x * CalculationValue;
			currentPos.y += bending.y * CalculationValue;


			transform.position = new Vector3(currentPos.x,currentPos.y,transform.position.z);

			yield return new WaitForSeconds (0.0001f);
			}

		// Clearing the flag must come first; otherwise Update would overwrite the rotation tween
		// every frame.
		isStartRotation = false;
		transform.DORotate (Vector3.zero, 0.3f);
	}

	void Update(){

		// Atan2 gives the heading from last frame's position in degrees. Minus 180 here and plus
		// 90 below turns it by -90 overall, so moving right gives a z rotation of -90.
		float angle = Mathf.Atan2 (this.transform.position.y - oldY, this.transform.position.x -oldX) * 180 / Mathf.PI - 180;
		if (isStartRotation == true && (this.transform.position.x != oldX || this.transform.position.y != oldY)) {
			this.transform.rotation = Quaternion.Euler (new Vector3 (0, 0, angle + 90));
		}
		oldX = this.transform.position.x;
		oldY = this.transform.position.y;
	}

	void OnDisable(){
		Destroy (gameObject.GetComponent<SlerpTestButterfly> ());
	}
}
