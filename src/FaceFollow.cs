/*
 * Each frame, turns the object about Z toward the direction it moved in the XY plane since the
 * previous frame.
 */
using UnityEngine;

public class FaceFollow: MonoBehaviour
{
	private float oldX;
	private float oldY;

	// Use this for initialization
	void Start ()
	{
		oldX = transform.position.x;
		oldY = transform.position.y;
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Converts the displacement angle from radians to degrees; with the +90 below, moving
		// right yields Z rotation -90.
		float v = (Mathf.Atan2(transform.position.y - oldY, transform.position.x - oldX)) * 57.2957795f - 180f;
		// A stationary object keeps its last heading.
		if (transform.position.x != oldX || transform.position.y != oldY)
			transform.rotation = Quaternion.Euler(new Vector3(0,0, v + 90));
		oldX = transform.position.x;
		oldY = transform.position.y;
	}
}
