/*
 * Handles the two buttons of a quit-confirmation popup, each closing the popup through
 * GameController when input is allowed and then blocking input for one second. The confirm button
 * also sets GameController.instance.IsSubscriptionQuitSurepress and marks the screen, so OnDisable
 * asks GameController for one more despawn.
 */
using System.Collections;
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;



public class SubscriptionQuitScreen : MonoBehaviour
{
   
    /// <summary>
    /// Set only by the confirm button and read in OnDisable.
    /// </summary>
    bool imsureClicked = false;
    public int freeOfferType = 1;
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);
    }

    public void OnCloseButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1);
            GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button);
            GameController.instance.DespawnUIScreen();
        }
    }

    public void OnSureButtonPressed(Transform clicked)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1);
            GameUIController.instance.OnButtonTap(clicked.transform, GameUIController.ButtonType.close_button);
            // Set before the despawn call, so the flag is already true if that despawn disables
            // this object and runs OnDisable at once.
            imsureClicked = true;
            GameController.instance.DespawnUIScreen();
            GameController.instance.IsSubscriptionQuitSurepress = true;
        }
    }
    private void OnDisable()
    {
        if (imsureClicked)
        {
            GameController.instance.DespawnUIScreen();
        }
    }
}
