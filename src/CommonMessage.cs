/*
 * Shows the result of an in-app purchase by reading UserProfile.instance.purchaseFailed when
 * enabled. On failure it swaps the texts, hides the coins, shows an error image and resizes the
 * panel. On success it restarts the coin tween, shows the reward animation and later plays its
 * sound. While shown it sets PopUpScreen to "1". On disable it clears that, closes a shop screen
 * left on top after a success, and resets the failure flag.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LannoLin.Controllers;

public class CommonMessage : MonoBehaviour
{
    #region PUBLIC_MEMBER_VARIABLES

    public Text msg;
    public Text msgTitle;

    [SerializeField] private AudioClip PurchesSucess;
    [SerializeField] private GameObject Rewardanimation;
    #endregion

    #region Monobehaviour_Methods

    private void OnEnable()
    {

        if (UserProfile.instance.purchaseFailed) {
			Color redcolor = new Color (0f, 0f, 0f);
			FirebaseController.analytics.LogScreenName (ScreenName.purchase_failed.ToString ());
            transform.Find("Coins").gameObject.SetActive(false);
            msg.GetComponent<LocaleText_uGUI>().txtID = "txtPurchaseFailed";
            msgTitle.GetComponent<LocaleText_uGUI>().txtID = "txt_inapp_fail";
            transform.Find("Main-Content/Img-Error").gameObject.SetActive(true);
            transform.Find("Main-Content/btn-Ok/txt-Ok").GetComponent<LocaleText_uGUI>().txtID = "txtContinue";
            msg.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 205f);
			ColorUtility.TryParseHtmlString ("#174fa2",out redcolor);
			msg.GetComponent<Text>().color = redcolor;
            transform.Find("Main-Content").GetComponent<RectTransform>().sizeDelta = new Vector2(594f, 563f);
        }
        else
        {
			FirebaseController.analytics.LogScreenName (ScreenName.purchase_success.ToString ());
            Invoke("StartTotalCoinAnim", 0.3f);

            msg.GetComponent<LocaleText_uGUI>().txtID = "txt_inapp_success";
            msgTitle.GetComponent<LocaleText_uGUI>().txtID = "txt_thank_you";
            Rewardanimation.gameObject.SetActive(true);
        }
        GameController.instance.PopUpScreen = "1";
    }

    private void Start()
    {
        // Start runs only once per instance, so the reward sound is scheduled only on the first
        // display, unlike the steps in OnEnable.
        if (!UserProfile.instance.purchaseFailed)
        {
            Invoke("playAnimationSound", 0.5f);
        }
    }
    #endregion

    #region Button_Events

    public void OnCloseButtonPressed(Button button)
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

    void StartTotalCoinAnim()
    {
        // Restarts the tween with ID "0" on the Coins child, 0.3 s after the screen is enabled.
        transform.Find("Coins").gameObject.GetComponent<DOTweenAnimation>().DORestartById("0");

    }

    void playAnimationSound()
    {
        Rewardanimation.GetComponent<Animator>().enabled = true;
        if (AudioManager.isSoundEnabled)
        {
            // Plays through the UI controller's AudioSource, and only when sound is enabled.
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(PurchesSucess);
        }
    }


    private void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        GameController.instance.PopUpScreen = string.Empty;
        Rewardanimation.GetComponent<Animator>().enabled = false;
        if (!UserProfile.instance.purchaseFailed)
        {
            // After a success, the screen now on top is checked by name. A name containing "shop"
            // in any letter case is despawned too, so the shop closes along with this message.
            if (GameController.instance.PeekScreen() != null)
            {
                string Peek_screen_name = GameController.instance.PeekScreen().name;
                if (Peek_screen_name.ToLower().Contains("shop"))
                {
                    GameController.instance.DespawnUIScreen(true);
                }
            }
        }
        // Cleared last, because the check above still needs this purchase's flag.
        UserProfile.instance.purchaseFailed = false;
    }
    #endregion

    #region Helper_Methods
    #endregion
}
