/*
 * While this object's sprite is visible, blocks that enter its 2D trigger get a pooled
 * "destroy-area-notification" marker centred on them, unless they are of an excluded kind. When a
 * marked block leaves the trigger, its marker is despawned and returned to the pool root. Update
 * keeps the local rotation in step whenever the parent is named "Board".
 */
using UnityEngine;
using DG.Tweening;

public class BombTracker : MonoBehaviour
{
	void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.name.Contains("block-"))
		{
			if (transform.GetComponent<SpriteRenderer>().enabled)
			{
				// Blocks are skipped when they are hidden type 13, have type 33, 35, 36 or 192, or
				// have a sprite whose name contains honey_comb, Metal, Bounce or colored_cake.
				// Every other block gets a marker.
				if (!((!coll.gameObject.GetComponent<SpriteRenderer>().enabled && coll.gameObject.GetComponent<Block>().typeID == 13) ||
					coll.gameObject.GetComponent<Block>().typeID == 33 || coll.gameObject.GetComponent<Block>().typeID == 35
					|| coll.gameObject.GetComponent<Block>().typeID == 36 || coll.gameObject.GetComponent<Block>().typeID == 192
					|| (coll.gameObject.GetComponent<SpriteRenderer>() != null && coll.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("honey_comb"))
					|| (coll.gameObject.GetComponent<SpriteRenderer>() != null && coll.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("Metal"))
					|| (coll.gameObject.GetComponent<SpriteRenderer>() != null && coll.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("Bounce"))
					|| (coll.gameObject.GetComponent<SpriteRenderer>() != null && coll.gameObject.GetComponent<SpriteRenderer>().sprite.name.Contains("colored_cake"))))
				{
					Transform child = ParticleSpawner.ParticlePool.Spawn("destroy-area-notification");
					child.SetParent(coll.transform);
					child.localPosition = Vector3.zero;
				}
			}
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		// The marker is found by name, so it must keep the pool's name for it.
		if (coll.gameObject.name.Contains("block-") && coll.transform.Find("destroy-area-notification"))
		{
			ParticleSpawner.ParticlePool.Despawn(coll.transform.Find("destroy-area-notification"));
			// After despawning, the marker is still a child of the block, so the same Find call
			// still reaches it and moves it back under the pool root.
			coll.transform.Find("destroy-area-notification").SetParent(ParticleSpawner.PartiplePoolRoot);
		}
	}

	void Update()
	{
		if (transform.parent.name == "Board")  //if parent is board, keep rotation at zero, so that tweener will work
		{
			transform.localRotation = Quaternion.identity;
		}
	}
}
