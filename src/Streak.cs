/*
 * Sets the two sprites of a streak banner. The background on child 0 comes from
 * GamePlay_UI.OnFireId, and the text on child 1 comes from the streak count.
 */
using UnityEngine;

public class Streak : MonoBehaviour {

	[SerializeField]
	Sprite streak_full;
	[SerializeField]
	Sprite streak1;
	[SerializeField]
	Sprite streak2;
	[SerializeField]
	Sprite streak3;
	[SerializeField]
	Sprite streak1_3;
	[SerializeField]
	Sprite streak1_4;
	[SerializeField]
	Sprite streak1_5;
	[SerializeField]
	Sprite streak1_6;
	[SerializeField]
	Sprite streak2_3;
	[SerializeField]
	Sprite streak2_4;
	[SerializeField]
	Sprite streak2_5;
	[SerializeField]
	Sprite streak2_6;
	[SerializeField]
	Sprite streak3_3;
	[SerializeField]
	Sprite streak3_4;
	[SerializeField]
	Sprite streak3_5;
	[SerializeField]
	Sprite streak3_6;

	SpriteRenderer img;
	SpriteRenderer img_txt;

	/// <summary>
	/// OnFireId picks the streak1, streak2 or streak3 group, and count 1 to 4 picks the text
	/// suffixed _3 to _6. For example, OnFireId 2 and count 3 give streak2 and streak2_5. Values
	/// outside these ranges leave the matching sprite unchanged.
	/// </summary>
	public void startAnim(int count) {

		// The children are looked up on every call, so the first two children must hold the
		// background and text SpriteRenderers in that order.
		img = transform.GetChild (0).GetComponent<SpriteRenderer> ();
		img_txt = transform.GetChild (1).GetComponent<SpriteRenderer> ();

		switch (GamePlay_UI.OnFireId) {
		case 1:
			img.sprite = streak1;
			switch (count) {
			case 1:
				img_txt.sprite = streak1_3;
				break;
			case 2:
				img_txt.sprite = streak1_4;
				break;
			case 3:
				img_txt.sprite = streak1_5;
				break;
			case 4:
				img_txt.sprite = streak1_6;
				break;
		
			}
			break;
		case 2:
			img.sprite = streak2;
			switch (count) {
			case 1:
				img_txt.sprite = streak2_3;
				break;
			case 2:
				img_txt.sprite = streak2_4;
				break;
			case 3:
				img_txt.sprite = streak2_5;
				break;
			case 4:
				img_txt.sprite = streak2_6;
				break;
			}
			break;
		case 3:
			img.sprite = streak3;
			switch (count) {
			case 1:
				img_txt.sprite = streak3_3;
				break;
			case 2:
				img_txt.sprite = streak3_4;
				break;
			case 3:
				img_txt.sprite = streak3_5;
				break;
			case 4:
				img_txt.sprite = streak3_6;
				break;
			}
			break;
		}
	}
}
