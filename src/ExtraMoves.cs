/*
 * Sells extra moves for coins during play and fills in the popup that offers them. The same
 * component runs on the in-game button, which opens the popup, and on the popup itself, whose
 * texts are set in OnEnable only when its object is named "ExtraMoves". A purchase either spends
 * coins, adds moves and logs the spend, or sets doOpenShop; either way the popup closes, and
 * OnDisable then opens the shop if the flag was set.
 */
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class ExtraMoves : MonoBehaviour
{

    [SerializeField] int RequiredCoinvalue;
    [SerializeField] int ExtraBubbleValue;
    /// <summary>
    /// Set when the player lacks coins; read and cleared in OnDisable so the shop opens only after
    /// this popup has gone away.
    /// </summary>
    bool doOpenShop;

    private void OnEnable()
    {
        if (gameObject.name.Equals("ExtraMoves"))
        {
            transform.Find("Main-Content/ExtraMovesButton/txtPlus10").GetComponent<Text>().text = "+" + ExtraBubbleValue;
            // The localized text's "###" placeholder is replaced by the move count, e.g. 10 gives
            // the count in the sentence.
            transform.Find("Main-Content/txt-Bottom").GetComponent<Text>().text = LocaleManager.Instance.GetTextFromID("txt_getextrabubble").Replace("###", ExtraBubbleValue.ToString());
            transform.Find("Main-Content/btn-Buy/img-CoinBg/txt").GetComponent<Text>().text = RequiredCoinvalue.ToString();
        }
    }


    public void OnExtraButtonPressed(Button button)
    {
        if (InputController.canInput)
        {
            // The popup is offered only while GamePlay.isFire is true.
            if (GamePlay.isFire == true)
            {
                InputController.Instance.DisableInputForDelay(0.5f);
                GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Blue_Circle, true);
                GameController.instance.SpawnUIScreen("ExtraMoves", false, 1.750f);
            }
        }
    }
    public void EnableButton()
    {
        gameObject.SetActive(true);
    }
    void DisableButton()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseButtonPressed(Transform button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            OnClose();
        }
    }

    public void OnButtonBuyPressed(Transform button)
    {
        if (InputController.canInput)
        {
            InputController.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button, true);
            int price = RequiredCoinvalue;
            // Equal balance is enough: a balance of 100 buys a 100-coin offer, while 90 flags the
            // shop instead.
            if (UserProfile.CoinBalance >= price)
            {
                UserProfile.DeductCoin(price, true);
                UserProfile.UpdateCoinBalance();
                LevelInfo.instance.MovesCount += ExtraBubbleValue;
                // The animation coroutine is started by name on GamePlay, so the method name there
                // must match this string.
                GamePlay.instance.StartCoroutine("ExtraBubbleAnimation", ExtraBubbleValue);
                GamePlay.instance.PlusMovesBubbles();

                // The purchase animation plays only when the new move total is above three.
                if (LevelInfo.instance.MovesCount > 3)
                {
                    GirlAnimationGameplayNew.instance.OnLevelFailPurchaseAnimation();
                }

                // Logs the spend under the item for the current OnFireId; ids other than 1, 2 or 3
                // log nothing.
                switch (GamePlay_UI.OnFireId)
                {
                    case 1:
                        {
                            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.OnFireFireBall, price);
                        }
                        break;
                    case 2:
                        {
                            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.OnFireBomb, price);
                        }
                        break;
                    case 3:
                        {
                            FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.OnFireStripe, price);
                        }
                        break;
                }
            }
            else
            {
                GameController.instance.LastScreen_Object = "ExtraMoves";
                doOpenShop = true;
            }
            OnClose();
        }
    }


    void OnClose()
    {
        // Replays the coin counter tween with id "1" before the screen is despawned.
        transform.Find("TotalCoin").gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
        GameController.instance.DespawnUIScreen(true);
    }

    private void OnDisable()
    {
        if (doOpenShop == true)
        {
            GameController.instance.OpenShopScreen(1f, 0.2f, false);
            doOpenShop = false;
        }
    }
}
