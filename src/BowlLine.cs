/*
 * Listens for 2D collisions and singles out non-block ThrowableBall objects, taking no further
 * action.
 */
using UnityEngine;

public class BowlLine : MonoBehaviour {
    void OnCollisionEnter2D(Collision2D coll) {
	    if (!coll.gameObject.name.Contains("block-"))
	    {
		    if (coll.gameObject.name.Contains("ThrowableBall"))
		    {
		    }
	    }
    }
}
