/*
 * Connection-error popup: enabling it logs the screen to analytics and sets the game controller's
 * PopUpScreen to "1"; its close button despawns the screen.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class NoInternetAvailable : MonoBehaviour
{
    private void OnEnable()
    {
        FirebaseController.analytics.LogScreenName(ScreenName.connection_error.ToString());
        GameController.instance.PopUpScreen = "1";
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
            // The despawn runs 0.3 s later by name, while input stays blocked for 0.5 s.
            Invoke("OnClose", 0.3f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
    }
}
