/*
 * Runs the popup that sells an instant on-fire power for coins, keyed by the static
 * GamePlay_UI.OnFireId. On enable it shows the matching "Power_" panel and sets the localized text
 * ids and the price label: 9 coins, or 8 for id 2. Buying with enough coins deducts the price,
 * starts the on-fire update coroutine and logs the spend; otherwise it marks the shop to open.
 * Either way the screen closes, and OnDisable hides the panel and opens the shop if it was marked.
 */
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class InstantOnfire : MonoBehaviour
{
	public Transform powerpanel;

	public Text Titletext;

	public Text Desctext;

	private bool doOpenShop;

	private int RequiredCoinvalue = 9;

	private void OnEnable()
	{
		FirebaseController.analytics.LogScreenName(ScreenName.instant_onfire_gameplay.ToString());
		powerpanel.Find("Power_" + GamePlay_UI.OnFireId).gameObject.SetActive(value: true);
		// Reset to 9 on every enable so that a previous id-2 price does not carry over.
		RequiredCoinvalue = 9;
		if (GamePlay_UI.OnFireId == 1)
		{
			Titletext.GetComponent<LocaleText_uGUI>().txtID = "OnfireFireball_Title";
			Desctext.GetComponent<LocaleText_uGUI>().txtID = "OnfireFireball_Desc";
		}
		else if (GamePlay_UI.OnFireId == 2)
		{
			RequiredCoinvalue = 8;
			Titletext.GetComponent<LocaleText_uGUI>().txtID = "OnfireMold_Title";
			Desctext.GetComponent<LocaleText_uGUI>().txtID = "OnfireMold_Desc";
		}
		else if (GamePlay_UI.OnFireId == 3)
		{
			Titletext.GetComponent<LocaleText_uGUI>().txtID = "OnfireStripe_Title";
			Desctext.GetComponent<LocaleText_uGUI>().txtID = "OnfireStripe_Desc";
		}
		// Ids other than 1 to 3 keep the text ids already set but still show the 9-coin price.
		transform.Find("Main-Content/btn-Buy/img-CoinBg/txt").GetComponent<Text>().text = RequiredCoinvalue.ToString();
	}

	public void OnCloseButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
			Invoke("OnClose", 0.3f);
		}
	}

	public void OnButtonBuyPressed(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
			int requiredCoinvalue = RequiredCoinvalue;
			if (UserProfile.CoinBalance >= requiredCoinvalue)
			{
				UserProfile.DeductCoin(requiredCoinvalue, true);
				UserProfile.UpdateCoinBalance();
				// The coroutine runs on GamePlay_UI's instance, so it keeps running after this
				// popup is despawned.
				GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.UpdateOnFire(isSuccess: true, isInstantOnfire: true));
				switch (GamePlay_UI.OnFireId)
				{
				case 1:
					FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.OnFireFireBall, requiredCoinvalue);
					break;
				case 2:
					FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.OnFireBomb, requiredCoinvalue);
					break;
				case 3:
					FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, VirtualItem.OnFireStripe, requiredCoinvalue);
					break;
				}
			}
			else
			{
				GameController.instance.LastScreen_Object = "InstantOnfire";
				doOpenShop = true;
			}
			// Closes in both cases; the shop flag is acted on only in OnDisable.
			OnClose();
		}
	}

	private void OnDisable()
	{
		// Reads OnFireId again, so the panel enabled earlier is hidden only if the id has not
		// changed since then.
		powerpanel.Find("Power_" + GamePlay_UI.OnFireId).gameObject.SetActive(value: false);
		if (doOpenShop)
		{
			doOpenShop = false;
			Singleton<SubscriptionController>.Instance.isShopFrom = "gameplay-onfire";
			GameController.instance.OpenShopScreen(1f, 0.2f);
		}
	}

	private void OnClose()
	{
		transform.Find("TotalCoin").gameObject.GetComponent<DG.Tweening.DOTweenAnimation>().DORestartById("1");
		GameController.instance.DespawnUIScreen();
	}
}
