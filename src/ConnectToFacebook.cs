/*
 * Shows a popup offering a Facebook login for free coins and sets PopUpScreen while it is open.
 * Connecting flags an offline error when needed, opens the FacebookConnection screen after a delay
 * and closes this popup. On disable, a plain close notifies the episode screen and clears
 * PopUpScreen. After a connect press, PopUpScreen is left set and this screen is recorded as
 * LastScreen_Object.
 */
using UnityEngine;
using UnityEngine.UI;

using LannoLin.Controllers;

public class ConnectToFacebook : MonoBehaviour
{
    #region PRIVATE_MEMBER_VARIABLES
    private bool IsConnectBtnPressed;
    #endregion
    #region Monobehaviour_Methods
    private void OnEnable()
    {
        GameController.instance.PopUpScreen = "1";
        // A stored login flag of 1 swaps one text line for the free-coins text.
        if (PlayerPrefs.GetInt("isFacebookLoginSucessfully", 0) == 1)
        {
            transform.Find("Main-Content/Text-coinsFree").gameObject.SetActive(true);
            transform.Find("Main-Content/TaxtLine_3").gameObject.SetActive(false);
        }
		Singleton<InputController>.Instance.EnableInput ();
    }

    private void OnDisable()
    {
        if (!IsConnectBtnPressed)
        {
            EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
            GameController.instance.PopUpScreen = string.Empty;
        }
        else
        {
            GameController.instance.LastScreen_Object = "ConnectToFacebook";
        }
    }
    #endregion

    #region Button_Events

    public void OnCloseButtonPress(Button button)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Orange_Circle);
            Invoke("OnClose", 0.3f);
        }
    }
    #endregion

    #region Core_Methods

    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    public void OnConnectButtonPressed(Transform clickedButton)
    {
        // This is ignored when the user is already logged in, so IsConnectBtnPressed stays false
        // and OnDisable takes the plain-close path.
        if (InputController.canInput && !Singleton<FacebookManager>.Instance.isUserLoggedIn())
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Orange_Circle);
            IsConnectBtnPressed = true;
      
                if (!UserProfile.instance.isInternetAvailable())
                {
                    // Only offline attempts set this flag; nothing in this class clears it.
                    PlayerPrefs.SetInt("FBConnectionError", 1);
                }
                GameController.instance.SpawnUIScreenWithDealy("FacebookConnection", 1, 0.2f, false);
                OnClose();
        }
    }

    private void connectButtonTap()
    {
        OnClose();

        if (!UserProfile.instance.isInternetAvailable())
        {
            PlayerPrefs.SetInt("FBConnectionError", 1);
        }
        GameController.instance.SpawnUIScreen("FacebookConnection", false, 1.75f);
    }

    #endregion
    #region Helper_Methods
    #endregion
}
