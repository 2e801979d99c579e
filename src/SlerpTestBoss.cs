/*
 * Moves the object along a bent path from a start point to an end point over one second, after an
 * optional delay. startAnimation stores the endpoints and starts MoveToPosition, which
 * interpolates between them each step and adds a sideways offset. The component removes itself
 * when disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlerpTestBoss : MonoBehaviour {

	Vector3 startPos, endPos, startPosition, endPosition;
	Vector3 bending = Vector3.down;

	float timeToTravel = 1.0f;

	public void startAnimation(Vector3 sPos, Vector3 ePos, float delay){
		startPos = sPos;
		endPos = ePos;
		StartCoroutine(MoveToPosition (delay));
	}

	IEnumerator MoveToPosition (float delay) {
		yield return new WaitForSeconds (delay);
		startPosition = startPos;
		float xdiff = (endPos.x - startPos.x)/8f;
		float ydiff = (endPos.y - startPos.y)/8f;
		// The bend is an eighth of the travel offset, pushed 1.2 left and 1.2 up. For example,
		// (0,0) to (8,-8) gives (1-1.2, -1+1.2) = (-0.2, 0.2).
		bending = new Vector3 (xdiff - 1.2f, ydiff + 1.2f, 0);
		endPosition = endPos;
			var timeStamp = Time.time;
			Vector3 currentPos = Vector3.zero;
			float CalculationValue = 0f;
		    float addition = timeStamp + timeToTravel;	
		while (Time.time < addition) {
			currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			// Sine of progress times pi is 0 at the start, 1 halfway and 0 at the end, so the path
			// leaves and arrives exactly on the endpoints.
			CalculationValue = Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.x += bending.x * CalculationValue;
			currentPos.y += bending.y * CalculationValue;

			transform.position = new Vector3(currentPos.x,currentPos.y,transform.position.z);

			yield return new WaitForSeconds (0.0001f);
			}
		transform.position = new Vector3(endPosition.x,endPosition.y,transform.position.z);
	}

	void OnDisable(){
		Destroy (gameObject.GetComponent<SlerpTestBoss> ());
	}
}
