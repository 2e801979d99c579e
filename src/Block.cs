/*
 * Holds a bubble's type ids and grid position. When enabled, it may swap the bubble's shine sprite
 * for an alternate set taken from GamePlay.instance, if a stored preference asks for it. If the
 * bubble carries an infection layer, it then starts that layer's idle animation after a random
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {
	
	public int typeID;
	public int typeID2;
	public int rowID;
	public int columnID;
	public int spider_rowID = -1;
	public int spider_columnID = -1;

	/// <summary>
	/// Coroutine that takes id as a child index of this transform. It turns that child's Animator
	/// on for 0.3 seconds, then turns it off and resets the child's scale to one, undoing any scale
	/// the animation left behind.
	/// </summary>
	public IEnumerator startAnim(int id)
	{
		Transform particle = transform.GetChild(id);
		particle.GetComponent<Animator>().enabled = true;
		yield return new WaitForSeconds(0.3f);
		particle.GetComponent<Animator>().enabled = false;
		particle.localScale = Vector3.one;
	}

	void OnEnable()
	{
		// Any non-zero stored value turns on the alternate shine sprites; a key that was never
		// written reads as 0, so the default look stays.
		if (PlayerPrefs.GetInt("ShapeOfBubbleEnabled", 0) != 0)
		{
			if (transform.Find("ball_shine") != null)
			{
				// Matching goes by the current sprite's name; a sprite with any other name is left
				// as it is.
				if(transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite.name == "ball_red_shine")
				{
					transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_red_shine1;
				}
				else if(transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite.name == "ball_green_shine")
				{
					transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_green_shine1;
				}
				else if(transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite.name == "ball_blue_shine")
				{
					transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_blue_shine1;
				}
				else if(transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite.name == "ball_yellow_shine")
				{
					transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_yellow_shine1;
				}
				else if(transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite.name == "ball_violet_shine")
				{
					transform.Find("ball_shine").GetComponent<SpriteRenderer>().sprite = GamePlay.instance.bubble_violet_shine1;
				}
			}
		}

		// Runs only when a layerOne child exists and has children of its own. The random delay of
		// 0 to 1 second spreads the idle triggers of bubbles enabled together.
		if (transform.Find("layerOne") && transform.Find("layerOne").childCount > 0)
		{
			Invoke("startAnim", Random.Range(0.0f, 1.0f));
		}
	}

	/// <summary>
	/// Called by name through Invoke. It requires a layerOne/infection_bubble child with an
	/// Animator.
	/// </summary>
	void startAnim()
	{
		transform.Find("layerOne/infection_bubble").GetComponent<Animator>().SetTrigger("Idle");
	}
}
