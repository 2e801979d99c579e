/*
 * Makes a wall a kinematic trigger. When a block enters it, the wall waits until GamePlay.isFire
 * is set, then clears the grid bubble at that block's row and column and spawns a small blast
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WallForGhostMode : MonoBehaviour
{
	void Start(){
		Rigidbody2D body = gameObject.AddComponent<Rigidbody2D> ();
		body.isKinematic = true;
		body.sleepMode = RigidbodySleepMode2D.NeverSleep;

		gameObject.GetComponent<BoxCollider2D> ().isTrigger = true;
	}

	IEnumerator OnTriggerEnter2D(Collider2D coll)
	{
		Block b = coll.transform.GetComponent<Block> ();

		// Objects named FireBall and those with SlerpTestBoostButter are skipped, and other blocks
		// are rechecked every 0.1 seconds until fire mode starts.
		while (b != null && !coll.transform.name.Contains("FireBall") && coll.transform.GetComponent<SlerpTestBoostButter>() == null) {
			if (GamePlay.isFire) {
				BubbleManager bubble = LevelInfo.instance._BubbleList [b.rowID] [b.columnID];
				if (bubble._Bubble != null) {
					bubble._BubbleType = 0;
					Transform ef = null;
					ef = ParticleSpawner.ParticlePool.Spawn ("gameplay_Small_blast_white");
					ef.transform.position = new Vector3 (coll.transform.position.x, coll.transform.position.y, coll.transform.position.z - 0.0007f);
					Destroy (bubble._Bubble);			
				}
				break;
			} else {
				yield return new WaitForSeconds (0.1f);
			}
		}

		yield return new WaitForSeconds (0f);
	}
}
