/*
 * Language popup handlers: each ignores taps while input is blocked, blocks input for 0.5 s, plays
 * the orange-circle tap, and then either despawns the screen or asks LocaleManager to switch to
 * the Russia or English locale.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class SelectLanguage : MonoBehaviour
{
    public void OnCloseButtonPress(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }

    public void OnRussiaButtonPress(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle, true);
            // Picking a language leaves the popup open; only the close button despawns it.
            Singleton<LocaleManager>.Instance.ChangeLocale("Russia");
        }
    }
    public void OnEnglishButtonPress(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle, true);
            Singleton<LocaleManager>.Instance.ChangeLocale("English");
        }
    }
}
