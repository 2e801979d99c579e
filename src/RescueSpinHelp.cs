/*
 * Handles a help screen's close button and, on enable, fills an optional text with the localized
 * description, whose ### placeholder is replaced by one of two price strings set in the inspector.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class RescueSpinHelp : MonoBehaviour
{
    [SerializeField] string subscriptionPrice;
    [SerializeField] string subscriptionPriceRescue;
    [SerializeField]  Text subscriptionPricetxt;
    public void OnSpinHelpCloseButtonPressed(Button button)
    {
        // Taps are ignored while input is blocked, then input is blocked for 0.5 s so repeated
        // taps are dropped while the tap plays and the screen is despawned.
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }
     void OnEnable()
    {
        if (subscriptionPricetxt != null)
        {
            // The rescue price is used only when the shop was opened from "rescue"; any other
            // source gets the regular price.
            if(Singleton<SubscriptionController>.Instance.isShopFrom =="rescue"){
            subscriptionPricetxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDesc").Replace("###", subscriptionPriceRescue.ToString());
            }else{
            subscriptionPricetxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDesc").Replace("###", subscriptionPrice.ToString());    
            }
        }
    }
}
