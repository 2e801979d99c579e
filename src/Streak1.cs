/*
 * Sets up a streak banner when startAnim is called. It looks up four Text children by path, fills
 * the multiplier from the streak count or switches to the charged label, then tints every label
 * with a palette chosen by GamePlay_UI.OnFireId. The lookups repeat on each call, so these child
 * paths must exist under this transform.
 */
using UnityEngine.UI;
using UnityEngine;


	public class Streak1: MonoBehaviour
	{
	private Text txt_streak;
	private Text txt_streak_charged;
	private Text txt_count1;
	private Text txt_count2;
		/// <summary>
		/// The count is offset by two from the multiplier shown, so -1 shows 1 and 3 shows 5. A
		/// count of 4 hides the number and shows the charged label instead, and any other value
		/// leaves both labels as they were.
		/// </summary>
		public void startAnim(int count){
		 txt_streak = transform.Find("img/txt_streak").GetComponent<Text> ();
		 txt_streak_charged = transform.Find("img_txt/txt_charged").GetComponent<Text> ();
		 txt_count1 = transform.Find("img_txt/txt_count").GetComponent<Text> ();
		 txt_count2 = transform.Find("img_txt/txt_count/txt_count (1)").GetComponent<Text> ();
		txt_streak.setTextWithID ("txtStreak");
			switch (count) {
			case -1:
			txt_count1.gameObject.SetActive (true);	
			txt_streak_charged.gameObject.SetActive (false);

				txt_count1.text = "         1";
				txt_count2.text = "      x";
				break;
			case 0:
			txt_count1.gameObject.SetActive (true);	
			txt_streak_charged.gameObject.SetActive (false);
				txt_count1.text = "         2";
				txt_count2.text = "      x";
		
				break;
			case 1:
			txt_count1.gameObject.SetActive (true);	
			txt_streak_charged.gameObject.SetActive (false);
				txt_count1.text = "         3";
				txt_count2.text = "      x";
				break;
			case 2:
			txt_count1.gameObject.SetActive (true);	
			txt_streak_charged.gameObject.SetActive (false);
				txt_count1.text = "         4";
				txt_count2.text = "      x";
				break;
			case 3:
			txt_count1.gameObject.SetActive (true);	
			txt_streak_charged.gameObject.SetActive (false);
				txt_count1.text = "         5";
				txt_count2.text = "      x";
				break;
			case 4:
			txt_count1.gameObject.SetActive (false);	
			txt_streak_charged.gameObject.SetActive (true);
				txt_streak_charged.setTextWithID ("txtStreakCharged");
				break;
			}
			Color c1 = new Color (0, 0, 0);
			Color c2 = new Color (0, 0, 0);

			// This default stays in c1 when OnFireId is not 1, 2 or 3, and c2 then stays black.
			ColorUtility.TryParseHtmlString( "#6E1AAAFF", out c1);

			switch (GamePlay_UI.OnFireId) {
			case 1:
				ColorUtility.TryParseHtmlString( "#ff8c04", out c1);
				ColorUtility.TryParseHtmlString( "#c25c11", out c2);
				break;
			case 2:
				
				ColorUtility.TryParseHtmlString( "#ef09e8", out c1);
				ColorUtility.TryParseHtmlString( "#a60aa2", out c2);
				break;
			case 3:
				ColorUtility.TryParseHtmlString( "#2940e9", out c1);
				ColorUtility.TryParseHtmlString ("#0a2391", out c2);
				break;
			}
			txt_streak.color = c1;
			txt_streak_charged.color = c1;
			txt_count1.color = c1;
			txt_count2.color = c1;

			// Each of these objects needs a Shadow component, because the result of GetComponent
			// is used without a check.
			txt_streak_charged.transform.GetComponent<Shadow> ().effectColor = c2;
			txt_count1.transform.GetComponent<Shadow> ().effectColor = c2;
			txt_count2.transform.GetComponent<Shadow> ().effectColor = c2;
		}
	}
