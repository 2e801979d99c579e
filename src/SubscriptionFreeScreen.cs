/*
 * Runs a subscription offer popup in Unity. OnEnable caches the bundle containers and writes the
 * first reward and description texts. The Start coroutine then picks a reward layout from the
 * screen flags and freeOfferType, fills its texts, plays staggered treasure-box sounds and finally
 * shows the hand pointer. Win-back variants use PlayerPrefs counters to choose between two
 * discount tiers and their store SKUs, and OnDisable can push those counters past the tier
 * threshold. Buying goes through OnBuyButtonPressed and OnPurchase, which hands the button's SKU
 * to the in-app manager, while back and close open the SubscriptionQuit screen unless
 * IsSubscriptionQuitSurepress is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionFreeScreen : MonoBehaviour
{
	/// <summary>
	/// Picks the win-back variant: Start reaches the plain win-back branch only when none of the
	/// three screen flags is set, and inside the rescue branch it switches on the discount-tier
	/// logic.
	/// </summary>
	public bool isWinBack;

	[SerializeField]
	private AudioClip treasureboxSound;

	[SerializeField]
	private AudioClip treasureBoxBounce;

	/// <summary>
	/// Layout and animation variant, read as 1 to 4; 4 is the trial layout filled by
	/// SetOffer4TypeData. Any other value matches no type branch, so only the shared texts and the
	/// final wait run.
	/// </summary>
	public int freeOfferType = 1;

	/// <summary>
	/// Substituted for "###" in the coin text; PowerCount plays the same role in the power-up text.
	/// </summary>
	[SerializeField]
	private int CoinValue;

	[SerializeField]
	private int PowerCount;

	/// <summary>
	/// Prices put into localized descriptions: subscriptionPrice serves the standard description,
	/// the second win-back tier and the type 4 trial text, and subscriptionRedPrice the first
	/// win-back tier. The two rescue prices serve the two rescue win-back tiers.
	/// </summary>
	[SerializeField]
	private string subscriptionPrice;

	[SerializeField]
	private string subscriptionRedPrice;

	[SerializeField]
	private string subscriptionRescuePrice;

	[SerializeField]
	private string subscriptionRescuePrice1;

	/// <summary>
	/// Start can point this and TxtPower at the Text inside whichever bundle it activates, so later
	/// writes land in that bundle rather than in the Inspector target.
	/// </summary>
	[SerializeField]
	private Text txtCoin;

	[SerializeField]
	private Text TxtPower;

	[SerializeField]
	private Text subscriptiontxt;

	[SerializeField]
	private Transform VipTreasurebox;

	private bool IsOnEnableCalled;

	[SerializeField]
	private Transform HandObj;

	/// <summary>
	/// Start tests IsBlueScreen, then IsRedScreen, then IsRescueScreen, then isWinBack, so only the
	/// first flag that is set chooses the branch.
	/// </summary>
	[SerializeField]
	private bool IsBlueScreen;

	[SerializeField]
	private bool IsRedScreen;

	[SerializeField]
	private bool IsRescueScreen;

	/// <summary>
	/// Number of trial days written into both type 4 trial texts.
	/// </summary>
	[SerializeField]
	private int SubscriptionDays;

	private string clickedInApp = "NA";

	/// <summary>
	/// Filled in OnEnable from fixed child paths and left null when a path is missing, so each use
	/// in Start checks for null.
	/// </summary>
	private Transform BundleContent;

	private Transform BundleContent1;

	/// <summary>
	/// Unity runs Start once, after the first OnEnable, so BundleContent and BundleContent1 are
	/// already cached here; enabling the popup again reruns OnEnable but not this coroutine.
	/// </summary>
	private IEnumerator Start()
	{
		// Once a monthly free offer has been taken, the buy button switches to the "get it now"
		// label, except on win-back screens.
		if (Singleton<SubscriptionController>.Instance.isMonthlyRescueFreeTaken || Singleton<SubscriptionController>.Instance.isMonthlyOfferFreeTaken)
		{
			if (!isWinBack)
			{
				Transform transform = base.transform.Find("Main-Content/Center-Content");
				transform.Find("btn-buy/Text").GetComponent<Text>().setTextWithID("btnGetItNow");
			}
		}
		if (IsBlueScreen)
		{
			// Types 1 and 2 show Bundle-Content1 and move the reward texts to its reward1 and
			// reward2 labels.
			if (freeOfferType == 1 || freeOfferType == 2)
			{
				if (BundleContent1 != null)
				{
					BundleContent1.gameObject.SetActive(value: true);
					txtCoin = BundleContent1.Find("reward1/Text").GetComponent<Text>();
					TxtPower = BundleContent1.Find("reward2/Text").GetComponent<Text>();
				}
				if (BundleContent != null)
				{
					BundleContent.gameObject.SetActive(value: false);
				}
			}
			else if (freeOfferType == 3)
			{
				// Type 3 hides both default bundles and splits the rewards: coins go to
				// Bundle-Content2 and power-ups to Bundle-Content3, each skipped if its path is
				// absent.
				if (BundleContent != null)
				{
					BundleContent.gameObject.SetActive(value: false);
				}
				if (BundleContent1 != null)
				{
					BundleContent1.gameObject.SetActive(value: false);
				}
				if (base.transform.Find("Main-Content/Center-Content/Bundle-Content2") != null)
				{
					base.transform.Find("Main-Content/Center-Content/Bundle-Content2").gameObject.SetActive(value: true);
					txtCoin = base.transform.Find("Main-Content/Center-Content/Bundle-Content2/reward1/Text").GetComponent<Text>();
				}
				if (base.transform.Find("Main-Content/Center-Content/Bundle-Content3") != null)
				{
					base.transform.Find("Main-Content/Center-Content/Bundle-Content3").gameObject.SetActive(value: true);
					TxtPower = base.transform.Find("Main-Content/Center-Content/Bundle-Content3/reward1/Text").GetComponent<Text>();
				}
			}
			// Default locale tags. Type 4 swaps them for other wording and waits 0.3 s before
			// starting SetOffer4TypeData, which then runs alongside this coroutine.
			string CoinTag = "txtCoins";
			string PowerTag = "txtPowerups";
			if (freeOfferType == 4)
			{
				CoinTag = "txtCoinsRightNow";
				PowerTag = "txtDailyRescue";
				yield return new WaitForSeconds(0.3f);
				StartCoroutine(SetOffer4TypeData());
			}
			// The localized template's "###" becomes the count; with CoinValue 500 a template such
			// as "### coins" reads "500 coins".
			if (txtCoin != null)
			{
				txtCoin.text = Singleton<LocaleManager>.Instance.GetTextFromID(CoinTag).Replace("###", CoinValue.ToString());
			}
			if (TxtPower != null)
			{
				TxtPower.text = Singleton<LocaleManager>.Instance.GetTextFromID(PowerTag).Replace("###", PowerCount.ToString());
			}
			// Type 3 needs VipTreasurebox with bottom_group and top_group children. Their
			// Animators start 0.15 s in and the open sound follows 0.1 s later.
			if (freeOfferType == 3)
			{
				yield return new WaitForSeconds(0.15f);
				VipTreasurebox.Find("bottom_group").GetComponent<Animator>().enabled = true;
				VipTreasurebox.Find("top_group").GetComponent<Animator>().enabled = true;
				yield return new WaitForSeconds(0.1f);
				// Every sound here needs sound enabled and the clip assigned, and it plays through
				// the AudioSource on GameUIController.
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
			else if (freeOfferType == 2)
			{
				// Type 2 plays the bounce at 0.3 s and the open sound 0.4 s later, 0.7 s after
				// this point.
				yield return new WaitForSeconds(0.3f);
				if (AudioManager.isSoundEnabled && treasureBoxBounce != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureBoxBounce);
				}
				yield return new WaitForSeconds(0.4f);
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
			else if (freeOfferType == 1)
			{
				yield return new WaitForSeconds(0.2f);
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
		}
		else if (IsRedScreen)
		{
			// The red screen always shows Bundle-Content1 with its two reward labels, whatever the
			// offer type.
			if (BundleContent != null)
			{
				BundleContent.gameObject.SetActive(value: false);
			}
			if (BundleContent1 != null)
			{
				BundleContent1.gameObject.SetActive(value: true);
				txtCoin = BundleContent1.Find("reward1/Text").GetComponent<Text>();
				TxtPower = BundleContent1.Find("reward2/Text").GetComponent<Text>();
			}
			string CoinTag = "txtCoins";
			string PowerTag = "txtPowerups";
			// Red waits 0.3 s before filling texts; blue fills them at once for types 1 to 3.
			yield return new WaitForSeconds(0.3f);
			if (freeOfferType == 4)
			{
				CoinTag = "txtCoinsRightNow";
				PowerTag = "txtDailyRescue";
				StartCoroutine(SetOffer4TypeData());
			}
			Debug.LogError("Tag==" + CoinTag + "=freeOfferType=" + freeOfferType);
			if (txtCoin != null)
			{
				txtCoin.text = Singleton<LocaleManager>.Instance.GetTextFromID(CoinTag).Replace("###", CoinValue.ToString());
			}
			if (TxtPower != null)
			{
				TxtPower.text = Singleton<LocaleManager>.Instance.GetTextFromID(PowerTag).Replace("###", PowerCount.ToString());
			}
			// Red type 1 plays the named box-open state at once, the bounce at 0.5 s and the open
			// sound at 0.7 s.
			if (freeOfferType == 1)
			{
				if (VipTreasurebox != null)
				{
					VipTreasurebox.GetComponent<Animator>().Play("red_free_startup_box_open");
				}
				yield return new WaitForSeconds(0.5f);
				if (AudioManager.isSoundEnabled && treasureBoxBounce != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureBoxBounce);
				}
				yield return new WaitForSeconds(0.2f);
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
			else if (freeOfferType == 2)
			{
				yield return new WaitForSeconds(0.3f);
				// Enabling the Animator starts its default state; VipTreasurebox is required for
				// this type.
				VipTreasurebox.GetComponent<Animator>().enabled = true;
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
			else if (freeOfferType == 3)
			{
				yield return new WaitForSeconds(0.3f);
				if (AudioManager.isSoundEnabled && treasureBoxBounce != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureBoxBounce);
				}
				yield return new WaitForSeconds(0.4f);
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
		}
		else if (IsRescueScreen)
		{
			// The rescue screen shows Bundle-Content1 but keeps txtCoin and TxtPower as OnEnable
			// left them.
			if (BundleContent != null)
			{
				BundleContent.gameObject.SetActive(value: false);
			}
			if (BundleContent1 != null)
			{
				BundleContent1.gameObject.SetActive(value: true);
			}
			if (isWinBack)
			{
				Transform transform2 = base.transform.Find("Main-Content/Center-Content");
				// The counter goes up on each rescue win-back showing while below 5, so showings
				// with a count of 0 to 4 get the 60% tier and the first SKU. Once it reaches 5, or
				// OnDisable sets it to 6, the 70% tier applies: a count of 4 shows 60% and stores
				// 5, and the next showing gets 70%.
				if (PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount1", 0) < 5)
				{
					PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount1", PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount1", 0) + 1);
					transform2.Find("btn-buy/discount/txt-winback").GetComponent<Text>().text = "60%";
					transform2.Find("btn-buy").GetComponent<StoreSKU>().sku = "com.lannolin.bubble.pop.subscription5";
					// French shows the percentage with a leading minus and hides the separate
					// txt-winback1 label.
					if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "FR")
					{
						transform2.Find("btn-buy/discount/txt-winback").GetComponent<Text>().text = "-60%";
						transform2.Find("btn-buy/discount/txt-winback1").gameObject.SetActive(value: false);
					}
					// English gets a fixed description with the price written in; other locales
					// fill the localized win-back template with this tier's price field.
					if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN")
					{
						subscriptiontxt.text = "Subscription is <color=#9bddff>$11.99 per month.</color>Continuing subscribers will be charged monthly for renewal. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase.";
					}
					else if (subscriptiontxt != null)
					{
						subscriptiontxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDescWinback").Replace("###", subscriptionRescuePrice);
					}
				}
				else
				{
					// Second rescue tier: 70% label and the second SKU, with the same French and
					// English handling as the first tier.
					transform2.Find("btn-buy/discount/txt-winback").GetComponent<Text>().text = "70%";
					transform2.Find("btn-buy").GetComponent<StoreSKU>().sku = "com.lannolin.bubble.pop.subscription6";
					if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "FR")
					{
						transform2.Find("btn-buy/discount/txt-winback").GetComponent<Text>().text = "-70%";
						transform2.Find("btn-buy/discount/txt-winback1").gameObject.SetActive(value: false);
					}
					if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN")
					{
						subscriptiontxt.text = "Subscription is <color=#9bddff>$8.99 per month.</color>Continuing subscribers will be charged monthly for renewal. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase.";
					}
					else if (subscriptiontxt != null)
					{
						subscriptiontxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDescWinback").Replace("###", subscriptionRescuePrice1);
					}
				}
			}
			// Rescue sound timing: types 1 to 3 each play the open sound once, after 0.5 s for
			// type 1 and 0.3 s for the others; type 2 also starts the box Animator.
			if (freeOfferType == 1)
			{
				yield return new WaitForSeconds(0.5f);
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
			else if (freeOfferType == 2)
			{
				yield return new WaitForSeconds(0.3f);
				VipTreasurebox.GetComponent<Animator>().enabled = true;
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
			else if (freeOfferType == 3)
			{
				yield return new WaitForSeconds(0.3f);
				if (AudioManager.isSoundEnabled && treasureboxSound != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
				}
			}
		}
		else if (isWinBack)
		{
			// The plain win-back screen always uses the "txtCoins" and "txtPowerups" tags,
			// whatever the offer type.
			if (BundleContent1 != null)
			{
				BundleContent1.gameObject.SetActive(value: true);
				txtCoin = BundleContent1.Find("reward1/Text").GetComponent<Text>();
				TxtPower = BundleContent1.Find("reward2/Text").GetComponent<Text>();
			}
			if (BundleContent != null)
			{
				BundleContent.gameObject.SetActive(value: false);
			}
			if (txtCoin != null)
			{
				txtCoin.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtCoins").Replace("###", CoinValue.ToString());
			}
			if (TxtPower != null)
			{
				TxtPower.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtPowerups").Replace("###", PowerCount.ToString());
			}
			Transform centerContent = base.transform.Find("Main-Content/Center-Content");
			// Same two-tier rule on its own counter: the first five showings get 60% and the first
			// SKU, later ones 75% and the second SKU.
			if (PlayerPrefs.GetInt("SubscriptionWinbackSpawnCount", 0) < 5)
			{
				PlayerPrefs.SetInt("SubscriptionWinbackSpawnCount", PlayerPrefs.GetInt("SubscriptionWinbackSpawnCount", 0) + 1);
				// The type 2 layout shows the discount through the localized "txtOffVal" template
				// in txt-off; other types put a literal percentage on the Win_back label.
				if (freeOfferType == 2)
				{
					centerContent.Find("txt-off/Text").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txtOffVal").Replace("###", "60");
				}
				else
				{
					centerContent.Find("Win_back/Text").GetComponent<Text>().text = "60%";
					if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "FR")
					{
						centerContent.Find("Win_back/Text").GetComponent<Text>().text = "-60%";
						centerContent.Find("Win_back/txt-discount").gameObject.SetActive(value: false);
					}
				}
				centerContent.Find("btn-buy").GetComponent<StoreSKU>().sku = "com.lannolin.bubble.pop.subscription3";
				if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN")
				{
					subscriptiontxt.text = "Subscription is <color=#ffcfdf>$9.99 per month.</color>Continuing subscribers will be charged monthly for renewal. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase.";
				}
				else if (subscriptiontxt != null)
				{
					subscriptiontxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDescWinback").Replace("###", subscriptionRedPrice);
				}
			}
			else
			{
				if (freeOfferType == 2)
				{
					centerContent.Find("txt-off/Text").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txtOffVal").Replace("###", "75");
				}
				else
				{
					centerContent.Find("Win_back/Text").GetComponent<Text>().text = "75%";
					if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "FR")
					{
						centerContent.Find("Win_back/Text").GetComponent<Text>().text = "-75%";
						centerContent.Find("Win_back/txt-discount").gameObject.SetActive(value: false);
					}
				}
				centerContent.Find("btn-buy").GetComponent<StoreSKU>().sku = "com.lannolin.bubble.pop.subscription4";
				if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN")
				{
					subscriptiontxt.text = "Subscription is <color=#ffcfdf>$5.99 per month.</color>Continuing subscribers will be charged monthly for renewal. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase.";
				}
				else if (subscriptiontxt != null)
				{
					subscriptiontxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDescWinback").Replace("###", subscriptionPrice);
				}
			}
			// Type 1 waits 0.5 s, and type 2 waits 0.5 s, bounces and waits 0.2 s; the open sound
			// after this plays for every type, with no wait for types 3 and 4.
			if (freeOfferType == 1)
			{
				yield return new WaitForSeconds(0.5f);
			}
			else if (freeOfferType == 2)
			{
				yield return new WaitForSeconds(0.5f);
				if (AudioManager.isSoundEnabled && treasureBoxBounce != null)
				{
					GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureBoxBounce);
				}
				yield return new WaitForSeconds(0.2f);
			}
			if (AudioManager.isSoundEnabled && treasureboxSound != null)
			{
				GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
			}
		}
		// Shared tail: 1.2 s after its branch, or at once if no flag is set, the hand pointer
		// appears if assigned.
		yield return new WaitForSeconds(1.2f);
		if (HandObj != null)
		{
			HandObj.gameObject.SetActive(value: true);
		}
	}

	/// <summary>
	/// Fills the PopularTag trial texts and, 3 s after starting, enables the close button. In Txt2,
	/// "###" becomes SubscriptionDays and "@@@" becomes subscriptionPrice, with the auto-renew text
	/// appended; with 3 days the template gets "3" in place of "###".
	/// </summary>
	private IEnumerator SetOffer4TypeData()
	{
		if (base.transform.Find("Main-Content/Center-Content/PopularTag/Txt_content") != null)
		{
			Transform transform = base.transform.Find("Main-Content/Center-Content/PopularTag/Txt_content");
			if (transform.Find("Txt1") != null)
			{
				transform.Find("Txt1").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txtTryForFree").Replace("###", SubscriptionDays.ToString());
			}
			if (transform.Find("Txt2") != null)
			{
				transform.Find("Txt2").GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txtTryForFreeDesc").Replace("###", SubscriptionDays.ToString()).Replace("@@@", subscriptionPrice) + Singleton<LocaleManager>.Instance.GetTextFromID("txtAutorenewable");
			}
		}
		yield return new WaitForSeconds(3f);
		if (base.transform.Find("Main-Content/Top-Panel/btn-close") != null)
		{
			base.transform.Find("Main-Content/Top-Panel/btn-close").gameObject.SetActive(value: true);
		}
	}

	public void onPrivacyPolicyClicked()
	{
		// Invoke finds OpenURL by its string name after 0.3 s, so renaming that method silently
		// stops the link.
		Invoke("OpenURL", 0.3f);
	}

	private void OpenURL()
	{
		// Opens the fixed privacy policy page through the platform's URL handler.
		Application.OpenURL("https://www.lannolin.com/privacypolicy.html");
	}

	public void OnSubscribeButtonPressed(Transform clickedButton)
	{
		// Presses are ignored while input is blocked, and each accepted press blocks input for 1 s
		// so a double tap cannot run twice; the button is passed on as a close-type tap.
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(1f);
			GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button, true);
		}
	}

	public void OnCloseButtonPressed(Transform clickedButton)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(1f);
			GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button, true);
			// Besides the tap handling, it schedules the SubscriptionQuit screen with a 1 s delay.
			GameController.instance.SpawnUIScreenWithDealy("SubscriptionQuit", 1f, 0f, false);
		}
	}

	/// <summary>
	/// Unity calls this on every activation, before Start the first time. Start may later overwrite
	/// the reward texts and subscriptiontxt written here.
	/// </summary>
	private void OnEnable()
	{
		if (base.transform.Find("Main-Content/Center-Content/Bundle-Content") != null)
		{
			BundleContent = base.transform.Find("Main-Content/Center-Content/Bundle-Content");
		}
		if (base.transform.Find("Main-Content/Center-Content/Bundle-Content1") != null)
		{
			BundleContent1 = base.transform.Find("Main-Content/Center-Content/Bundle-Content1");
		}
		// Rescue win-back shows btn-subscribe, found two levels above HandObj, and hides HandObj's
		// parent, so it relies on that hierarchy.
		if (isWinBack && IsRescueScreen && HandObj != null)
		{
			HandObj.parent.parent.Find("btn-subscribe").gameObject.SetActive(value: true);
			HandObj.parent.gameObject.SetActive(value: false);
		}
		IsOnEnableCalled = true;
		// Reward texts are skipped only for type 4 when none of blue, red or win-back is set, such
		// as a type 4 rescue screen.
		if (freeOfferType != 4 || IsBlueScreen || IsRedScreen || isWinBack)
		{
			// Red type 3 uses the "right now" coin wording instead of the plain coin tag.
			if (IsRedScreen && freeOfferType == 3)
			{
				txtCoin.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtCoinsRightNow").Replace("###", CoinValue.ToString());
			}
			else if (txtCoin != null)
			{
				txtCoin.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtCoins").Replace("###", CoinValue.ToString());
			}
			if (TxtPower != null)
			{
				TxtPower.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtPowerups").Replace("###", PowerCount.ToString());
			}
		}
		// English blue, red and rescue screens get fixed descriptions, with black highlights for
		// type 4 and the screen's colour otherwise. Other locales use "txtSubscriptionDesc" with
		// subscriptionPrice, except win-back screens, whose description Start writes.
		if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN" && IsBlueScreen)
		{
			if (freeOfferType == 4)
			{
				subscriptiontxt.text = "Subscription is <color=#000>$24.99 per month</color>.You can begin with a<color=#000> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
			}
			else
			{
				subscriptiontxt.text = "Subscription is <color=#b3c6ff>$24.99 per month</color>.You can begin with a<color=#b3c6ff> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
			}
		}
		else if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN" && IsRedScreen)
		{
			if (freeOfferType == 4)
			{
				subscriptiontxt.text = "Subscription is <color=#000>$24.99 per month</color>.You can begin with a<color=#000> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
			}
			else
			{
				subscriptiontxt.text = "Subscription is <color=#ffcfdf>$24.99 per month</color>.You can begin with a<color=#ffcfdf> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
			}
		}
		else if (Singleton<LocaleManager>.Instance.currentLocale.languageLocale == "EN" && IsRescueScreen)
		{
			subscriptiontxt.text = "Subscription is <color=#9bddff>$29.99 per month</color>.You can begin with a<color=#9bddff> 3 day free trial</color>, after which your membership will automatically renew. Cancel the subscription at least 24 hours before renewal to avoid charges. You can manage your subscriptions by going to the Account Settings page after purchase. Unused portions of free trials will be forfeited upon purchase of a subscription.";
		}
		else if (subscriptiontxt != null && !isWinBack)
		{
			subscriptiontxt.text = Singleton<LocaleManager>.Instance.GetTextFromID("txtSubscriptionDesc").Replace("###", subscriptionPrice);
		}
	}

	private void OnDisable()
	{
		// When the red win-back session counter is exactly 15, no subscription is available and
		// the spawn counter is below 6, the session counter resets and the spawn counter jumps to
		// 6. The next win-back then lands on the second tier, since 6 is not below 5; the exact
		// match means counts past 15 never trigger this.
		int @int = PlayerPrefs.GetInt("SubscriptionRedWinBackSessionCount", 0);
		if (@int == 15 && !Singleton<SubscriptionController>.Instance.isSubscriptionAvailable && PlayerPrefs.GetInt("SubscriptionWinbackSpawnCount", 0) < 6)
		{
			PlayerPrefs.SetInt("SubscriptionRedWinBackSessionCount", 0);
			PlayerPrefs.SetInt("SubscriptionWinbackSpawnCount", 6);
		}
		// Same rule for the rescue win-back counters, triggered at exactly 10 sessions.
		@int = PlayerPrefs.GetInt("SubscriptionRescueWinBackSessionCount", 0);
		if (@int == 10 && !Singleton<SubscriptionController>.Instance.isSubscriptionAvailable && PlayerPrefs.GetInt("SubscriptionRescueWinbackSpawnCount1", 0) < 6)
		{
			PlayerPrefs.SetInt("SubscriptionRescueWinBackSessionCount", 0);
			PlayerPrefs.SetInt("SubscriptionRescueWinbackSpawnCount1", 6);
		}
		Debug.LogError("last screen : " + GameController.instance.LastScreen_Object);
		// Re-spawns the screen recorded as the last one and blocks input for 0.5 s. The record is
		// cleared afterwards unless it is "Rescue_New", which stays to be spawned again after
		// later closes.
		if (!string.IsNullOrEmpty(GameController.instance.LastScreen_Object))
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameController.instance.SpawnUIScreen(GameController.instance.LastScreen_Object, false, 1.75f);
			if (GameController.instance.LastScreen_Object != "Rescue_New")
			{
				GameController.instance.LastScreen_Object = string.Empty;
			}
		}
	}

	public void OnBuyButtonPressed(Transform clicked)
	{
		if (InputController.canInput)
		{
			// Same input guard as the other buttons, with a 0.5 s block; OnPurchase is started by
			// its string name with the button as its argument, so renaming it breaks the purchase.
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clicked.transform, GameUIController.ButtonType.Green_type_1, true);
			StartCoroutine("OnPurchase", clicked);
		}
	}

	/// <summary>
	/// The flag set first makes OnBackButtonPressed skip the quit screen while a purchase runs.
	/// After 0.4 s it logs one analytics event for blue, red and rescue screens; win-back-only
	/// screens log nothing.
	/// </summary>
	private IEnumerator OnPurchase(Transform btn)
	{
		GameController.instance.IsSubscriptionQuitSurepress = true;
		yield return new WaitForSeconds(0.4f);
		if (IsBlueScreen)
		{
			if (freeOfferType == 4)
			{
				FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.shop_close_white);
			}
			else
			{
				FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.shop_blue);
			}
		}
		else if (IsRedScreen)
		{
			// Red events split on progress: players below level 5 log the episode variants, the
			// rest the session variants, and type 4 picks the white variant of either.
			if (UserProfile.LastUnlokedLevel < 5)
			{
				if (freeOfferType == 4)
				{
					FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.episode_red_white);
				}
				else
				{
					FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.episode_red);
				}
			}
			else if (freeOfferType == 4)
			{
				FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.session_red_white);
			}
			else
			{
				FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.session_red);
			}
		}
		else if (IsRescueScreen)
		{
			FirebaseController.analytics.LogSubScriptionFreeButtonClicked(SubscriptionEvents.rescue_blue);
		}
		// Without internet the flag is cleared and NoInternetAvailable is shown instead.
		if (!UserProfile.instance.isInternetAvailable())
		{
			GameController.instance.IsSubscriptionQuitSurepress = false;
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameController.instance.SpawnUIScreen("NoInternetAvailable", false, 1.75f);
		}
		else if (btn.GetComponent<StoreSKU>() != null)
		{
			string sku = btn.GetComponent<StoreSKU>().sku;
			Singleton<InAppDataManager>.Instance.PurchaseProduct(sku);
		}
		else
		{
			Singleton<InputController>.Instance.EnableInput();
		}
	}

	/// <summary>
	/// Returns false after spawning SubscriptionQuit when the flag is clear and SubscriptionQuit is
	/// not on top. Otherwise it clears the flag and returns true, so a second back press, or one
	/// during a purchase, passes through.
	/// </summary>
	public bool OnBackButtonPressed()
	{
		if (!GameController.instance.IsSubscriptionQuitSurepress && GameController.instance.PeekScreen().name != "SubscriptionQuit")
		{
			GameController.instance.SpawnUIScreen("SubscriptionQuit", false, 1.75f);
			return false;
		}
		GameController.instance.IsSubscriptionQuitSurepress = false;
		return true;
	}
}
