/*
 * Moves the object along a bent path from a start point to an end point after a delay, with a
 * travel time the caller can set. The curve bows toward the centre line depending on which side
 * the start lies. The component removes itself when disabled.
 */
using System.Collections;
using UnityEngine;

public class SlerpTestCake : MonoBehaviour {

	Vector3 startPos, endPos, startPosition, endPosition;
	Vector3 bending = Vector3.down;
	float timeToTravel = 0.9f;

	public void startAnimation(Vector3 sPos, Vector3 ePos, float delay, float timeTravel = 0.9f){
		startPos = sPos;
		endPos = ePos;
		timeToTravel = timeTravel;
		StartCoroutine(MoveToPosition (delay));
	}

	IEnumerator MoveToPosition (float delay) {
		yield return new WaitForSeconds (delay);
		startPosition = startPos;
		float xdiff = (endPos.x - startPos.x)/8f;
		float ydiff = (endPos.y - startPos.y)/8f;

		// A start at x of 0 or more bends left, otherwise right, and both bend up by 1 on top of
		// an eighth of the travel offset. For example, (2,0) to (-6,0) gives (-2,1), and (-2,0) to
		// (6,0) gives (2,1).
		if (startPos.x >= 0)
		    bending = new Vector3 (xdiff - 1, ydiff + 1, 0);
		else
			bending = new Vector3 (xdiff + 1, ydiff + 1, 0);
		
		endPosition = endPos;
		var timeStamp = Time.time;
		Vector3 currentPos = Vector3.zero;
		float CalculationValue = 0f;
		float addition = timeStamp + timeToTravel;
		while (currentPos != endPos) {
			currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
			CalculationValue = Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
			currentPos.x += bending.x * CalculationValue;
			currentPos.y += bending.y * CalculationValue;

			transform.position = new Vector3(currentPos.x,currentPos.y,transform.position.z);

			yield return new WaitForSeconds (0.0001f);
			}
	}

	void OnDisable(){
		Destroy (gameObject.GetComponent<SlerpTestCake> ());
	}
}
