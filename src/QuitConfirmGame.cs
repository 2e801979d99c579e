/*
 * Confirmation for leaving the game. Close blocks input for 0.5 seconds and despawns the screen
 * after 0.3 seconds. Quit despawns the screen at once and leaves 0.15 seconds later.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class QuitConfirmGame : MonoBehaviour
{
    void OnEnable()
    {
        
    }

    public void OnQuitButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Pink_type_1, true);

            OnClose();
            Invoke("QuitGame", 0.15f);
        }
    }

    public void OnCloseButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            Invoke("OnClose", 0.3f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    void QuitGame()
    {
        // When IsOreo26 is false or IsOreo27 is true, the Android activity is sent to the
        // background with moveTaskToBack instead of ending; otherwise Application.Quit ends the
        // app.
        if(!UserProfile.instance.IsOreo26)
        {
            AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call<bool>("moveTaskToBack", true);
        }
        else if(UserProfile.instance.IsOreo27)
        {
            AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call<bool>("moveTaskToBack", true);
        }
        else
        {
            Application.Quit();
        }
    }

}
