/*
 * Animates a minimize screen in and out with DOTween: enabling fades its Image in and replays the
 * ShopContent tween, the minimize button despawns the screen after a short delay, and disabling
 * fades out and queues the next screen.
 */
using UnityEngine;
using LannoLin.Controllers;
using UnityEngine.UI;
using DG.Tweening;

public class Rescue_Minimize : MonoBehaviour
{
    private void OnEnable()
    {
        transform.GetComponent<Image>().DOFade(1, 0.5f);
        // CreateTween builds the tween from the component's settings, and DORestartById("0") then
        // replays it from the start.
        transform.Find("ShopContent").GetComponent<DOTweenAnimation>().CreateTween();
        transform.Find("ShopContent").GetComponent<DOTweenAnimation>().DORestartById("0");
    }

    public void TapToMinimizeButtonPresse(Button button)
    {
        if (InputController.canInput)
        {    
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            // The 0.3 s delay lets the tap feedback play before the screen goes; input stays
            // blocked for 0.5 s, longer than this gap.
            Invoke("DestroyScreen",0.3f);
        }
    }
    void DestroyScreen()
    {
        GameController.instance.DespawnUIScreen(true);
    }
    private void OnDisable()
    {
        transform.GetComponent<Image>().DOFade(0, 0.3f);        
        // With no last screen recorded, QuitLevel is spawned; otherwise Rescue_New is spawned with
        // an extra 0.4 argument.
        if (string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
        {
            GameController.instance.SpawnUIScreenWithDealy("QuitLevel", 1);
        }
        else
        {
            GameController.instance.SpawnUIScreenWithDealy("Rescue_New", 1, 0.4f);
        }
    }
}
