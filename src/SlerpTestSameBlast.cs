/*
 * Flies the object along a randomly bent 0.6-second path with no delay, either to a fixed point or
 * after a target object. startAnimation stores the endpoints and optional target, then starts
 * MoveToPosition. The component removes itself when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlerpTestSameBlast : MonoBehaviour {

	Vector3 startPos, endPos, startPosition, endPosition;
	Vector3 bending = Vector3.down;
	float timeToTravel = 0.6f;
	 
	GameObject targetObj;

	public void startAnimation(Vector3 sPos, Vector3 ePos,GameObject target = null, int tag = 0){
		startPos = sPos;
		endPos = ePos;
		targetObj = target;
		StartCoroutine(MoveToPosition (tag));
	}


	void Update () {
	
	}


	IEnumerator MoveToPosition (int tag = 0) {
		yield return new WaitForSeconds (0f);
		startPosition = startPos;
		// The random bend of up to 2 on each axis scatters several pieces that share the same
		// endpoints into different arcs.
		bending = new Vector3 (UnityEngine.Random.Range(-2f,2f), UnityEngine.Random.Range(-2f,2f), 0);
		endPosition = endPos;
		var timeStamp = Time.time;
		Vector3 currentPos = Vector3.zero;
		float CalculationValue = 0f;
		float addition = timeStamp + timeToTravel;
		while (Time.time < addition) {
			// With a target set, the path follows the target's current position on every step, so
			// it can still land on a target that is moving.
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
		Destroy (gameObject.GetComponent<SlerpTestSameBlast> ());
	}
}
