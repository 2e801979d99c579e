/*
 * Handles the invite popup's two buttons; each plays a tap effect, briefly blocks input and acts
 * later through Invoke.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class InviteFriend : MonoBehaviour
{
	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
			Invoke("OnClose", 0.3f);
		}
	}

	private void OnClose()
	{
		// Closing spawns the "InviteFriends" screen instead of despawning this one.
		GameController.instance.SpawnUIScreen("InviteFriends");
	}

	public void OnSendButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle);
			// OnSend runs 0.8 seconds later, called by method name.
			Invoke("OnSend", 0.8f);
		}
	}

	private void OnSend()
	{
	}
}
