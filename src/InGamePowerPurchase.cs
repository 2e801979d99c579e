/*
 * Sells packs of the power selected in GamePlay_UI for coins. On enable it sets
 * GamePlay.IsLevelComplete, fills each "layer-N" row from the powerData entry for that power, and
 * sets the title text. A buy button stores that row's price and pack size, then OnBuy runs 0.4
 * seconds later. OnBuy either deducts coins and adds the pack, or flags the shop and closes.
 * OnDisable then opens the shop, or clears the gameplay flags when no shop was flagged.
 */
using System.Collections.Generic;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class InGamePowerPurchase : MonoBehaviour
{
	public Transform PowerContainer;

	private int CoinsToPurcahse = 50;

	private int PowerCountToAdd = 3;

	private int LayerId = 1;

	/// <summary>
	/// Set when closing should lead to the shop; OnDisable reads it and resets it.
	/// </summary>
	private bool ShopOpen;

	private List<gameplayPowerDetails> powerdetails = new List<gameplayPowerDetails>();

	public Text Title;

	public Text Description;

	[SerializeField]
	public List<gameplayPowers> powerData;

	private DataBaseManager.RequestStages lastRequestStage = DataBaseManager.RequestStages.NotDefined;

	private void OnEnable()
	{
		FirebaseController.analytics.LogScreenName(ScreenName.gameplay_powerpurchase.ToString());
		GamePlay.IsLevelComplete = true;
		powerdetails = powerData.Find((gameplayPowers o) => o.PowerId == GamePlay_UI.instance.powerId).powerDetails;
		DataBaseManager.OnUserCoinDetailFetched += OnUserCoinReceived;
		Invoke("ShopContentAnimation", 0.1f);
		SetPowerData(GamePlay_UI.instance.powerId);
		// Only power ids 4, 5 and 7 get title and description text; other ids leave the labels as
		// they are.
		if (GamePlay_UI.instance.powerId == 4)
		{
			Title.setTextWithID("txt_pwrPurchseTitle3");
			Description.setTextWithID("txt_pwrPurchse3");
		}
		else if (GamePlay_UI.instance.powerId == 5)
		{
			Title.setTextWithID("txt_pwrPurchseTitle1");
			Description.setTextWithID("txt_pwrPurchse1");
		}
		else if (GamePlay_UI.instance.powerId == 7)
		{
			Title.setTextWithID("txt_pwrPurchseTitle2");
			Description.setTextWithID("txt_pwrPurchse2");
		}
	}

	private void SetPowerData(int Power_Id)
	{
		powerdetails = powerData.Find((gameplayPowers o) => o.PowerId == Power_Id).powerDetails;
		if (powerdetails == null)
		{
			return;
		}
		for (int i = 0; i < powerdetails.Count; i++)
		{
			// Rows are matched by name, e.g. LevelId 2 fills "layer-2"; rows that are not found
			// are skipped.
			Transform transform = PowerContainer.Find("layer-" + powerdetails[i].LevelId);
			if (!(transform != null))
			{
				continue;
			}
			// The first entry sets one power image; later entries set every child image of
			// img-power to the same sprite.
			if (i == 0)
			{
				transform.Find("img-power").GetComponent<Image>().sprite = powerData.Find((gameplayPowers o) => o.PowerId == Power_Id).ImgPower;
			}
			else
			{
				for (int j = 0; j < transform.Find("img-power").childCount; j++)
				{
					transform.Find("img-power").GetChild(j).GetComponent<Image>()
						.sprite = powerData.Find((gameplayPowers o) => o.PowerId == Power_Id).ImgPower;
				}
			}
			// A positive offer replaces "###" in the savings text; an offer of zero or less hides
			// the badge.
			if (powerdetails[i].OfferValue > 0)
			{
				transform.Find("img-offer/txt_offer").GetComponent<Text>().setFormattedTextWithID("txt_offerSave", new TextFormation("###", powerdetails[i].OfferValue.ToString()));
			}
			else
			{
				transform.Find("img-offer").gameObject.SetActive(value: false);
			}
			transform.Find("power_count").GetComponent<Text>().text = powerdetails[i].PowerCount.ToString();
			transform.Find("btn-buy/coin_count").GetComponent<Text>().text = powerdetails[i].CoinValue.ToString();
		}
	}

	private void ShopContentAnimation()
	{
		transform.Find("TotalCoin").GetComponent<DOTweenAnimation>().DORestartById("0");
	}

	public void OnclosePowerPurchase(Button button)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.close_button);
			Invoke("OnClose", 0.3f);
		}
	}

	private void OnClose()
	{
		GameController.instance.DespawnUIScreen();
	}

	public void OnButtonBuyPowerPurchase(Button button)
	{
		if (InputController.canInput)
		{
			// The row id is the text after the hyphen in the parent's name, e.g. "layer-3" gives
			// 3, and it must match a LevelId in powerdetails.
			LayerId = int.Parse(button.transform.parent.name.Split('-')[1]);
			CoinsToPurcahse = powerdetails.Find((gameplayPowerDetails o) => o.LevelId == LayerId).CoinValue;
			PowerCountToAdd = powerdetails.Find((gameplayPowerDetails o) => o.LevelId == LayerId).PowerCount;
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_type_1);
			Invoke("OnBuy", 0.4f);
		}
	}

	/// <summary>
	/// With sync on, arms a timeout that shows the no-internet screen, then requests the full
	/// profile before the first sync or just the coins after it. The fetched event reaches
	/// OnUserCoinReceived, which cancels the timeout and runs OnBuy. With sync off, it calls that
	/// handler directly.
	/// </summary>
	private void CheckCoinsOnServer()
	{
		if (Constants.AWSSync)
		{
			CancelInvoke("StartThresholdTimer");
			Invoke("StartThresholdTimer", UserProfile.DefaultThresoldTime);
			Singleton<DataBaseManager>.Instance.EnableCommonSync(false, 0f);
			if (!Singleton<DataBaseManager>.Instance.isSyncBefore)
			{
				Singleton<DataBaseManager>.Instance.GetUserProfileData(UserProfile.uniqueId);
			}
			else
			{
				Singleton<DataBaseManager>.Instance.GetUserCoin();
			}
		}
		else
		{
			OnUserCoinReceived(isReceived: true);
		}
	}

	private void OnUserCoinReceived(bool isReceived)
	{
		Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
		CancelInvoke("StartThresholdTimer");
		OnBuy();
	}

	private void StartThresholdTimer()
	{
		Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
		GameController.instance.SpawnUIScreen("NoInternetAvailable");
	}

	/// <summary>
	/// Acts only while lastRequestStage is Updating: it marks the request Cancelled, refunds the
	/// price, refreshes the balance, ends sync and shows the no-internet screen.
	/// </summary>
	private void StartThresholdTimerForDeductCoins()
	{
		if (lastRequestStage == DataBaseManager.RequestStages.Updating)
		{
			lastRequestStage = DataBaseManager.RequestStages.Cancelled;
			UserProfile.AddCoins(CoinsToPurcahse, true, "Purchased");
			UserProfile.UpdateCoinBalance();
			Singleton<DataBaseManager>.Instance.DisableCommonSync(false);
			GameController.instance.SpawnUIScreen("NoInternetAvailable");
		}
	}

	private void OnBuy()
	{
		// Adds PowerCountToAdd to the stored count, e.g. 2 owned plus a 3 pack gives 5, then
		// pushes that total to the gameplay counter and closes after 0.3 seconds; both sync
		// branches do the same.
		if (UserProfile.CoinBalance >= CoinsToPurcahse)
		{
			Singleton<InputController>.Instance.DisableInputForDelay();
			UserProfile.DeductCoin(CoinsToPurcahse, false);
			UserProfile.UpdateCoinBalance();
			if (Constants.AWSSync)
			{
				UserProfile.instance.SetPowerCount(GamePlay_UI.instance.powerId, UserProfile.instance.GetPowerCount(GamePlay_UI.instance.powerId) + PowerCountToAdd);
				GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.ReIntializePowerCount(GamePlay_UI.instance.powerId, UserProfile.instance.GetPowerCount(GamePlay_UI.instance.powerId)));
				Invoke("OnClose", 0.3f);
			}
			else
			{
				UserProfile.instance.SetPowerCount(GamePlay_UI.instance.powerId, UserProfile.instance.GetPowerCount(GamePlay_UI.instance.powerId) + PowerCountToAdd);
				GamePlay_UI.instance.StartCoroutine(GamePlay_UI.instance.ReIntializePowerCount(GamePlay_UI.instance.powerId, UserProfile.instance.GetPowerCount(GamePlay_UI.instance.powerId)));
				Invoke("OnClose", 0.3f);
			}
			VirtualItem powerNameForFirebase = UserProfile.instance.GetPowerNameForFirebase(GamePlay_UI.instance.powerId);
			FirebaseController.analytics.LogVirtualCurrencySpent(VirtualCurrency.Coin, powerNameForFirebase, CoinsToPurcahse);
		}
		else
		{
			// Short of coins: flag the shop so that OnDisable opens it once this screen is
			// despawned.
			ShopOpen = true;
			OnClose();
		}
	}

	private void OnDisable()
	{
		DataBaseManager.OnUserCoinDetailFetched -= OnUserCoinReceived;
		// The shop path keeps IsLevelComplete set and sets LastScreen_Object to this screen's
		// name; a plain close resets both gameplay flags and the marker.
		if (ShopOpen)
		{
			ShopOpen = false;
			GameController.instance.LastScreen_Object = "InGamePowerPurchase";
			Singleton<SubscriptionController>.Instance.isShopFrom = "gameplay-power";
			GameController.instance.OpenShopScreen();
		}
		else
		{
			GamePlay.IsLevelComplete = false;
			GamePlay_UI.IsInGamePowerOpen = false;
			GameController.instance.LastScreen_Object = string.Empty;
		}
	}

	public void OnShopButtonPressed(Button button)
	{
		if (InputController.canInput)
		{
			// Set before closing so that OnDisable takes the shop branch and keeps the
			// level-complete flag.
			ShopOpen = true;
			Singleton<InputController>.Instance.DisableInputForDelay();
			GameUIController.instance.OnButtonTap(button, GameUIController.ButtonType.Green_Circle);
			OnClose();
			Singleton<SubscriptionController>.Instance.isShopFrom = "gameplay-power";
			GameController.instance.OpenShopScreen();
		}
	}
}
