/*
 * Handles objects that hit this object's 2D collider: any object whose name does not contain
 * "GravityBall" is destroyed. If it scores, it first spawns a white blast, plays the pop sound and
 * adds points chosen by its Block typeID. Names containing "FireBall" also hand their sprite name
 * to GamePlay.callAfterThrow before destruction.
 */
using UnityEngine;

public class DeadLine : MonoBehaviour {

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (!coll.gameObject.name.Contains("GravityBall"))
		{
			// A type 13 block whose SpriteRenderer is disabled gets no blast, sound or points, but
			// it is still destroyed below.
			if (coll.gameObject.GetComponent<Block>().typeID != 13 || (coll.gameObject.GetComponent<Block>().typeID == 13 &&  coll.gameObject.GetComponent<SpriteRenderer>().enabled))
			{
				Transform targetparticle = null;
				targetparticle = ParticleSpawner.ParticlePool.Spawn("gameplay_Small_blast_white");
				// The blast sits 0.0007 lower on z than the block.
				targetparticle.transform.position = new Vector3(coll.transform.position.x, coll.transform.position.y, coll.transform.position.z - 0.0007f);
				StartCoroutine(GamePlay.instance.PlayClip(GamePlay.instance.bubble_pop_sound, .00f));
				switch (coll.gameObject.GetComponent<Block>().typeID)
				{
					case 36:
						GamePlay_UI.instance.UpdateScore(300, coll.transform.position, 1);
						break;
					case 13:
						// A type 13 block named with "151" scores 250 instead of 150.
						if (coll.gameObject.name.Contains("151"))
						{
							GamePlay_UI.instance.UpdateScore(250, coll.transform.position, 1);
						}
						else
						{
							GamePlay_UI.instance.UpdateScore(150, coll.transform.position, 1);
						}
						break;
					case 150:
						GamePlay_UI.instance.UpdateScore(250, coll.transform.position, 1);
						break;
					case 151:
					case 191:
						GamePlay_UI.instance.UpdateScore(250, coll.transform.position, 1);
						break;
					case 208:
						GamePlay_UI.instance.UpdateScore(100, coll.transform.position, 1);
						break;
					case 203:
						GamePlay_UI.instance.UpdateScore(150, coll.transform.position, 1);
						break;
					case 260:
						GamePlay_UI.instance.UpdateScore(500, coll.transform.position, 1);
						break;
					default:
						// A Generator sprite scores 300, a child named "shutter" scores 150, and
						// anything else scores 100.
						if (coll.transform.GetComponent<SpriteRenderer>().sprite.name.Contains("Generator"))
						{
							GamePlay_UI.instance.UpdateScore(300, coll.transform.position, 1);
						}
						else if (coll.transform.Find ("shutter") != null)
						{
							GamePlay_UI.instance.UpdateScore(150, coll.transform.position, 1);
						}
						else
						{
							GamePlay_UI.instance.UpdateScore(100, coll.transform.position, 1);
						}
						break;
				}
			}


			if (coll.gameObject.name.Contains("FireBall"))
			{
				string spritename = coll.gameObject.GetComponent<SpriteRenderer>().sprite.name;
				GamePlay.instance.callAfterThrow(spritename);
			}


			// This runs for every non-GravityBall collision, whether or not points were given.
			Destroy(coll.gameObject);
		}
	}
}
