/*
 * Drives the buttons of a settings login screen; each acts only when input is allowed and first
 * blocks input for a short delay. Close plays tap feedback and despawns the screen 0.3 s later
 * through OnClose. Login, sign-up and forgot-password hide the third child of the second child and
 * show its sixth, fifth or fourth child respectively, so they depend on that child order.
 */
using UnityEngine;
using UnityEngine.UI;
using LannoLin.Controllers;
using DG.Tweening;

public class SettingLogin : MonoBehaviour
{
    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle, true);
            Invoke("OnClose", 0.3f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    public void OnLoginButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1, true);
            transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            transform.GetChild(1).GetChild(5).gameObject.SetActive(true);
        }
    }
    public void OnSignUpButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_type_1, true);

            transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            transform.GetChild(1).GetChild(4).gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Unlike the other buttons, this one plays no tap feedback.
    /// </summary>
    public void OnForgetPasswordButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay();
            transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            transform.GetChild(1).GetChild(3).gameObject.SetActive(true);
        }
    }
}
