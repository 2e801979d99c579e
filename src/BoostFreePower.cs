/*
 * Fills a gift popup for one level: the localized text gets the level number, and either a coin
 * image (level 4) or that level's power image is shown. Closing despawns the screen after a short
 * delay.
 */
using UnityEngine;
using LannoLin.Controllers;

using UnityEngine.UI;

public class BoostFreePower : MonoBehaviour
{
	#region PUBLIC_MEMBER_VARIABLES

	public int LevelNo;

	#endregion


	#region PRIVATE_MEMBER_VARIABLES

	[SerializeField] private Text txtDetails;
	#endregion
	#region Monobehaviour_Methods

	private void Start ()
	{
		txtDetails.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtGiftEventScreen").Replace("###",LevelNo.ToString());

		if (LevelNo == 4) {
			transform.Find ("Main-Content/img-Power/Image").gameObject.SetActive(false);
			transform.Find ("Main-Content/img-Power/Coin").gameObject.SetActive (true);
		} else {
			transform.Find ("Main-Content/img-Power/Image").gameObject.SetActive(true);
			// The child is found by name, so LevelNo 2 needs a child called "Power_2" under the
			// image.
			transform.Find ("Main-Content/img-Power/Image/Power_" + LevelNo).gameObject.SetActive(true);
		}
	}

	#endregion
	#region Button_Events

	public void OnCloseButtonPressed (Button button)
	{
		if (InputController.canInput) {
			// Input stays blocked for 0.5 s, longer than the 0.3 s wait before OnClose, so a
			// second tap can't queue another close.
			Singleton<InputController>.Instance.DisableInputForDelay (0.5f);
			GameUIController.instance.OnButtonTap (button, GameUIController.ButtonType.close_button);
			Invoke ("OnClose", 0.3f);
		}
	}
	#endregion
	#region Core_Methods

	private void OnClose ()
	{
		GameController.instance.DespawnUIScreen (true);
	}
	#endregion
	#region Helper_Methods
	#endregion
}
