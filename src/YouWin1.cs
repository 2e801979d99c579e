/*
 * Fills in the win ribbon when this object starts. The title first gets the order-complete text,
 * then is replaced according to the true entries in GameController's objectivesList. On hard
 * levels the ribbon also gets a different sprite, a new outline color and a visible hard-level
 * marker. Start runs as a coroutine and finishes after one zero-length wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

	public class YouWin1 : MonoBehaviour
	{

	/// <summary>
	/// Sprite put on the ribbon's SpriteRenderer for hard levels.
	/// </summary>
	public Sprite ribbon_hard;
		public bool isRibbonOpened;

		public YouWin1 ()
		{
		}

		private IEnumerator Start ()
		{
			Transform ribbon = transform.Find ("ribbon").transform;
			ribbon.Find ("txt-Title").GetComponent<Text> ().setTextWithID ("txtOrderComplete");
			// Each true entry overwrites the title, so the highest true index from 1 to 10 decides
			// it, while index 0 and indexes above 10 leave it unchanged.
			for (int i = 0; i < GameController.instance.objectivesList.Length; i++) {
				if (GameController.instance.objectivesList [i] == true) {
					switch (i) {
					case 1:
						ribbon.Find("txt-Title").GetComponent<Text>().setTextWithID("txtYouWon");
						break;
					case 2:
							ribbon.Find ("txt-Title").GetComponent<Text> ().setTextWithID ("txtPastriesDelivered");
							break;
					case 3:
						ribbon.Find("txt-Title").GetComponent<Text>().setTextWithID("txtYouWon");
						break;
					case 4:
							ribbon.Find ("txt-Title").GetComponent<Text> ().setTextWithID ("txtGingerbreadSaved");
							break;
					case 5:
							ribbon.Find ("txt-Title").GetComponent<Text> ().setTextWithID ("txtYouWon");
							break;
					case 6:
						ribbon.Find("txt-Title").GetComponent<Text>().setTextWithID("txtYouWon");
						break;
					case 7:
							ribbon.Find ("txt-Title").GetComponent<Text> ().setTextWithID ("txtPastriesDelivered");
							break;
					case 8:
						ribbon.Find("txt-Title").GetComponent<Text>().setTextWithID("txtOrderComplete");
						break;
						case 9:
							ribbon.Find ("txt-Title").GetComponent<Text> ().setTextWithID ("txtOrderComplete");
							break;
					case 10:
						ribbon.Find("txt-Title").GetComponent<Text>().setTextWithID("txtYouWon");
						break;
					}

				}
			}
			// Because && binds tighter than ||, a level in HardLevelDataFromList always counts as
			// hard, while a level in HardThemeLevelList counts only while a special theme is
			// running.
			if (UserProfile.instance.HardLevelDataFromList.Contains(UserProfile.CurrentLevel) || SetHardLevelData.instance.HardThemeLevelList.Contains(UserProfile.CurrentLevel) &&  UserProfile.instance.GetCurrentRunningSpecialTheme () != string.Empty) {
				ribbon.GetComponent<SpriteRenderer> ().sprite = ribbon_hard;
				Color c2 = new Color (0, 0, 0);
				ColorUtility.TryParseHtmlString ("#6E1AAAFF", out c2);
				ribbon.Find("txt-Title").GetComponent<Outline>().effectColor = c2;
				ribbon.Find("txt-Title/Hard-level").gameObject.SetActive(true);
			}
			yield return new WaitForSeconds (0f);
		}

	}
