/*
 * Shows a reward popup that either grants free coins once at level 4 or reveals a newly unlocked
 * power-up at a listed milestone level. OnEnable runs first and sets the texts and chooses the
 * coin path, starting the coin-fly coroutine. Start then credits the coins or fills in the
 * power-up panel. Each grant is recorded in PlayerPrefs as 2, and both methods test for values
 * below 2, so a grant is never repeated. Pressing OK despawns the screen, and OnDisable notifies
 * the episode screen manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class FreeGiftRewardPopup : MonoBehaviour
{
    [SerializeField] private Transform btn_coins;
    [SerializeField] private Transform img_coin;
    [SerializeField] private Transform spawnposition_coin;
    [SerializeField] private Animator giftanimator;

    [SerializeField] private AudioClip coincollectSound;
    [SerializeField] private AudioClip giftblastSound;
    [SerializeField] private AudioClip FreeGiftBlastSound;
    [SerializeField] private Text txt_coins;
    public GameObject PowerPanel;
    /// <summary>
    /// Sets both the credited amount and the span of the coin-fly loop; the shown texts pass the
    /// literal "20" separately.
    /// </summary>
    private int coinsToAdd = 20;
    [SerializeField] private Text Titletext;
    [SerializeField] private Text Desctext;

    private void OnEnable()
    {
        // Start tests this same condition. OnEnable runs before Start writes the flag, so on the
        // first showing both take the coin path.
        if (UserProfile.LastUnlokedLevel == 4 && PlayerPrefs.GetInt("FreeCoinsGiven", 0) < 2)
        {
            Desctext.GetComponent<Text>().text = Singleton<LocaleManager>.Instance.GetTextFromID("txt_freecoins").Replace("###", "20");
            Titletext.GetComponent<Text>().setTextWithID("txt_congratulations");
            // The 4.5 s block covers the coin sequence: 0.6 s, then 1 s, then eleven coins at 0.05
            // s apart.
            Singleton<InputController>.Instance.DisableInputForDelay(4.5f);
            StartCoroutine("StartCoinAnimation");
        }
        else
        {
            // The power-up path hides the coin total and the coin button.
            transform.Find("TotalCoin").gameObject.SetActive(false);
            Titletext.GetComponent<Text>().setTextWithID("txt_powerunlocked");
            if (btn_coins != null)
            {
                btn_coins.gameObject.SetActive(false);
            }
        }
    }

    private IEnumerator Start()
    {
        // IndexOf returns -1 for a level that is not listed, but the power-up branch below also
        // requires Contains, so it only ever sees a valid index.
        var index = EpisodeScrollManager.Instance.GiftPowerFrequency.IndexOf(UserProfile.LastUnlokedLevel);
        if (UserProfile.LastUnlokedLevel == 4 && PlayerPrefs.GetInt("FreeCoinsGiven", 0) < 2)
        {
            // Storing 2 makes the "< 2" checks false from now on.
            PlayerPrefs.SetInt("FreeCoinsGiven", 2);
            UserProfile.AddCoins(coinsToAdd, false, "Free");
            txt_coins.setFormattedTextWithID("txt_coins_TB", new TextFormation("###", "20"));
        }
        else if (UserProfile.LastUnlokedLevel != 4 && EpisodeScrollManager.Instance.GiftPowerFrequency.Contains(UserProfile.LastUnlokedLevel) && PlayerPrefs.GetInt("FreePower" + index + "Given", 0) < 2)
        {
            // Indexes 1 to 4 choose a description; any other index leaves Desctext unchanged.
            if (index == 1)
            {
                Desctext.GetComponent<Text>().setTextWithID("OnfireBoostDesc");
            }
            else if (index == 2)
            {
                Desctext.setTextWithID("RainbowBoostDesc");
            }
            else if (index == 3)
            {
                Desctext.GetComponent<Text>().GetComponent<Text>().setTextWithID("SpecialBubbleBoostDesc");
            }
            else if (index == 4)
            {
                Desctext.GetComponent<Text>().setTextWithID("StandHitBoostDesc");
            }

            yield return new WaitForSeconds(1f);
            giftanimator.enabled = true;
            if (AudioManager.isSoundEnabled)
            {
                GameUIController.instance.GetComponent<AudioSource>().clip = FreeGiftBlastSound;
                GameUIController.instance.GetComponent<AudioSource>().Play();
            }

            // The power icon named "Power-index" is activated when the tween starts, after a 1 s
            // delay, and then slides to y = 190.
            PowerPanel.transform.Find("Power-" + index).GetComponent<RectTransform>().DOAnchorPosY(190f, 0.2f).SetDelay(1).SetEase
                (Ease.Linear).OnStart(() =>
                {
                    PowerPanel.transform.Find("Power-" + index).gameObject.SetActive(true);
                });
            // The flag is keyed by the list index, not by the level number.
            PlayerPrefs.SetInt("FreePower" + index + "Given", 2);
        }
    }

    public void OnOkPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            // The short input block stops a second tap from despawning the screen twice.
            Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
            GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_Circle, true);
            transform.Find("TotalCoin").gameObject.GetComponent<DOTweenAnimation>().DORestartById("1");
            GameController.instance.DespawnUIScreen(true);
        }
    }

    public IEnumerator StartCoinAnimation()
    {
        yield return new WaitForSeconds(0.6f);
        giftanimator.enabled = true;

        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().clip = giftblastSound;
            GameUIController.instance.GetComponent<AudioSource>().Play();
        }

        yield return new WaitForSeconds(1f);
        var currentbalance = UserProfile.CoinBalance;
        // With coinsToAdd 20 and a balance of b, i runs b, b+2, …, b+20, so 11 coins fly. The
        // count depends only on coinsToAdd.
        for (var i = currentbalance; i <= currentbalance + coinsToAdd; i += 2)
        {
            var g = Instantiate(img_coin.gameObject);
            g.transform.SetParent(img_coin.parent);
            g.transform.localScale = Vector3.one;
            g.transform.position = spawnposition_coin.position;
            g.gameObject.SetActive(true);

            // Each clone flies to the coin button icon, plays the collect sound and destroys
            // itself.
            g.transform.DOMove(btn_coins.Find("img-BG/img-Coin").transform.position, 0.5f).OnComplete(() =>
            {
                if (AudioManager.isSoundEnabled)
                {
                    GameUIController.instance.GetComponent<AudioSource>().clip = coincollectSound;
                    GameUIController.instance.GetComponent<AudioSource>().Play();
                }
                Destroy(g);
            });

            yield return new WaitForSeconds(0.05f);
        }

        // After the last coin is spawned, the coin icon on the power panel is shown and slides up.
        PowerPanel.transform.Find("Coin").gameObject.SetActive(true);
        PowerPanel.transform.Find("Coin").GetComponent<RectTransform>().DOAnchorPosY(190f, 0.2f).SetDelay(0.2f);
    }

    private void OnDisable()
    {
        // This runs on every disable, whichever path the popup took.
        EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
    }
}
