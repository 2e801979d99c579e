/*
 * Bounces a spring when something touches it close to its centre, adding 100 points, playing a
 * sound and spawning two pooled flash effects.
 */
using UnityEngine;
using System.Collections;

public class SpringObject : MonoBehaviour {

	IEnumerator OnCollisionEnter2D(Collision2D other) {

		GameObject other_obj = other.gameObject;
		// After the wait the colliding object may have been destroyed. The null checks below,
		// which see destroyed Unity objects as null, skip the bounce in that case.
		yield return new WaitForSeconds(0);

		if(other != null && other_obj != null)
		{
			float distance = Vector2.Distance(this.transform.position, other_obj.transform.position);

			// Contacts 0.4 units or more from the spring's centre do not bounce.
			if(distance < 0.4f)
			{
				transform.GetChild (0).GetComponent<Animator>().SetTrigger("Bounce");

				GamePlay_UI.instance.UpdateScore(100,this.transform.position);

				StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.bounce_obj_sound));
			
				//spring flash
				Transform springFlash = ParticleSpawner.ParticlePool.Spawn("shield_bubble_spark");
				Vector3 dir = transform.position-other_obj.transform.position;
				dir = dir.normalized;
				// dir points from the other object to the spring, so subtracting a quarter of it
				// places the spark 0.25 units toward the other object. An object directly above
				// gives a spark 0.25 above centre.
				springFlash.transform.position = transform.position - dir/4;

				//common flash
				Transform commonFlash = ParticleSpawner.ParticlePool.Spawn("common_obj_flash");
				commonFlash.transform.position = transform.position;
			}
		}

	}
}
