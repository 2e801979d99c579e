/*
 * The sale offer popup on the episode map. Each showing counts toward the offer's daily show
 * limit. OK opens the offer's shop (NewShopScreen), telling it which screen the offer came from;
 * close, or the end of the offer (OnOfferCompleted, when its timer runs out), just closes it. On
 * the way out the view (and the countdown click, when the popup was opened from it) is reported to
 * the offer tables.
 */
using LannoLin.Controllers;
using UnityEngine;

public class OfferScreen : MonoBehaviour
{
    /// <summary>
    /// The screen the offer was shown over; the shop reads it as where it was opened from.
    /// </summary>
    [HideInInspector] public string lastScreen = string.Empty;
    /// <summary>
    /// Set when the player opened the popup by tapping the offer countdown.
    /// </summary>
    [HideInInspector] public bool isPopupClicked;

    void OnEnable()
    {
        Singleton<OfferController>.Instance.UpdatePopupShowCount();
        OfferController.OnOfferCompleted += OfferController_OnOfferCompleted;
    }

    void OnDisable()
    {
        OfferController.OnOfferCompleted -= OfferController_OnOfferCompleted;
    }

    void OfferController_OnOfferCompleted()
    {
        Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
        OnClose();
    }

    public void OnOkPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Green_type_1, true);
            Invoke("OpenOfferShop", 0.5f);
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

    void OpenOfferShop()
    {
        OnClose();
        SilverCoinShopScreen2.lastScreen = lastScreen;
        GameController.instance.SpawnUIScreenWithDealy("SilverCoinShop_2_Offer", 1f, 0.2f, false);
    }

    void OnClose()
    {
        GameController.instance.DespawnUIScreen(true);
        Singleton<DataBaseManager>.Instance.UpdateIndividualOfferTable(DataBaseManager.PurchaseType.None, DataBaseManager.OfferPurchasedFrom.OfferPopup, isPopupClicked);
        Singleton<DataBaseManager>.Instance.UpdateAllUsersOfferTable(Singleton<OfferController>.Instance.GetOfferDynamoDbName(), DataBaseManager.PurchaseType.None, DataBaseManager.OfferPurchasedFrom.OfferPopup, isPopupClicked);
    }
}
