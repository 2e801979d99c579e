/*
 * Popup whose close button locks input for half a second, plays the tap feedback, and despawns the
 * current UI screen 0.3 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
public class AheadFriend : MonoBehaviour
{
	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(button,GameUIController.ButtonType.Blue_type_1, true);
			Invoke("OnClose", 0.3f);
		}
	}

	private void OnClose()
	{
		GameController.instance.DespawnUIScreen(true);	
	}
}
