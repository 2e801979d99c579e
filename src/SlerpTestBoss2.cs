/*
 * Flies the object along a bent one-second path after a delay. It can home in on a target object
 * instead of a fixed end point. startAnimation records the endpoints and optional target, then
 * starts MoveToPosition. The component removes itself when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlerpTestBoss2 : MonoBehaviour {

	Vector3 startPos, endPos, startPosition, endPosition;
	Vector3 bending = Vector3.down;
	GameObject targetObj;
	float timeToTravel = 1;

	public void startAnimation(Vector3 sPos, Vector3 ePos, GameObject target  = null, float delay = 0){
		startPos = sPos;
		endPos = ePos;
		targetObj = target;
		StartCoroutine(MoveToPosition (delay));
	}

	IEnumerator MoveToPosition (float delay) {
		yield return new WaitForSeconds (delay);
		startPosition = startPos;
		float xdiff = (endPos.x - startPos.x)/8f;
		float ydiff = (endPos.y - startPos.y)/8f;
		// The bend is sized from the endPos snapshot even when a target is followed, so a moving
		// target does not change the curve's shape.
		bending = new Vector3 (xdiff - 1.2f, ydiff + 1.2f, 0);
		endPosition = endPos;
				var timeStamp = Time.time;
				Vector3 currentPos = Vector3.zero;
				float CalculationValue = 0f;
				float addition = timeStamp + timeToTravel;
				while (Time.time < addition) {

			// The target's position is read again on every step, so the path ends wherever the
			// target is at that moment. A null target falls back to the fixed endPos.
			if(targetObj != null)
				currentPos = Vector3.Lerp(startPosition, targetObj.transform.position, (Time.time - timeStamp) / timeToTravel);
			else
				currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);	
			CalculationValue = Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.x += bending.x * CalculationValue;
			currentPos.y += bending.y * CalculationValue;

			transform.position = new Vector3(currentPos.x,currentPos.y,transform.position.z);

			yield return new WaitForSeconds (0.0001f);
			}
		currentPos = (targetObj != null) ? targetObj.transform.position : endPosition;
		transform.position = new Vector3(currentPos.x,currentPos.y,transform.position.z);
	}

	void OnDisable(){
		Destroy (gameObject.GetComponent<SlerpTestBoss2> ());
	}
}
