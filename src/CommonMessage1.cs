/*
 * Shows the outcome of restoring purchases: a congratulation when GameController's IsRestoreInApp
 * flag is set, otherwise a note that nothing was restored. The OK button despawns the screen.
 */
using UnityEngine;
using UnityEngine.UI;

using LannoLin.Controllers;

public class CommonMessage1 : MonoBehaviour
{
  
	#region Monobehaviour_Methods

    private void OnEnable()
    {
        if (GameController.instance.IsRestoreInApp)
        {
            setTextConetent("txt_congratulations", "txt_restoreSucess");
        }
        else
        {
            setTextConetent("txt_note", "txt_noInappToRestore");
        }
    }

    public void setTextConetent(string txt_title, string txt_desc)
    {
        transform.Find("Main-Content/img-Header/txt-Title").GetComponent<Text>().setTextWithID(txt_title);
        transform.Find("Main-Content/txt-Bottom").GetComponent<Text>().setTextWithID(txt_desc);
        // Resetting the flag on each display means the next display shows the nothing-to-restore
        // texts unless the flag is set again.
        GameController.instance.IsRestoreInApp = false;
    }
    #endregion
    #region Button_Events

    public void OnOkButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
            Invoke("OnOk", 0.3f);
        }
    }
    #endregion
    #region Core_Methods
    private void OnOk()
    {
        GameController.instance.DespawnUIScreen(true);
    }
    #endregion
    #region Helper_Methods
    #endregion
}
