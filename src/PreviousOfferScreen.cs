/*
 * Shows the time-limited offer pop-up and closes it on OK, on close, or when the offer countdown
 * ends. Both buttons ignore taps while input is blocked; otherwise they block input for 0.5
 * seconds, play the tap effect and close 0.5 seconds later. Closing despawns the UI screen and,
 * when isPopupClicked is set, records an offer click through the database manager. The countdown
 * subscription lasts only while the screen is enabled.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class PreviousOfferScreen : MonoBehaviour
{
    public Text txtHeader;
    [HideInInspector]public bool isPopupClicked;

    void OnEnable()
    {
        OfferController.OnOfferCountDownCompleted += OfferController_OnOfferCountDownCompleted;
    }

    void Start()
    {
        if (txtHeader != null)
        {
            // English shows the title from OfferController; every other language uses the
            // localized txtOfferTitle text.
            if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN")
            {
                txtHeader.text = Singleton<OfferController>.Instance.GetOfferTitle();
            }
            else
            {
                txtHeader.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtOfferTitle");
            }
        }
    }

    void OnDisable()
    {
        OfferController.OnOfferCountDownCompleted -= OfferController_OnOfferCountDownCompleted;
    }

    void OfferController_OnOfferCountDownCompleted()
    {
        // The countdown path closes at once but still blocks input for 0.5 seconds, the same as
        // the button paths.
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        OnClose();
    }

    public void OnOkPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1, true);
            Invoke("OnClose", 0.5f);
        }
    }

    public void OnClosePressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button, true);
            Invoke("OnClose", 0.5f);
        }
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
        if (isPopupClicked)
        {
            Singleton<DataBaseManager>.Instance.UpdateIndividualOfferCountdownClick();
        }
    }
}
