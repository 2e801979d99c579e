/*
 * Plays the reward sequence shown after a subscription succeeds and grants those rewards. OnEnable
 * blocks input, fills the coin and power-up labels, and picks a path by freeOfferType. Types 1 and
 * 2 run CoinAnimation, which starts LifeAnimation when it ends, alongside PowerAnimation. Type 3
 * runs LifeAnimation alone. The buy button starts dimmed and returns to full opacity at the end of
 * each path. Start sets a timed input block sized to the path, and OnDisable saves PlayerPrefs
 * flags chosen by the GameObject's name.
 */
using DG.Tweening;
using LannoLin;
using LannoLin.Controllers;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionSuccessScreen : MonoBehaviour
{
    [SerializeField] Transform btn_coins;
    [SerializeField] Transform btn_Life;
    [SerializeField] Transform LifeObj;
    [SerializeField] Transform VipTreasurebox;
    [SerializeField] public AudioClip Coincollect, treasureboxSound, bottomPower, VipBatch, PowerAppearSound, treasureBoxBounce;
    [SerializeField] Transform PowerContent;
    [SerializeField] Image Btnbuy;
    [SerializeField] int CoinValue;
    [SerializeField] List<GameObject> RewardPowers = new List<GameObject>();
    [SerializeField] int PowerCount;
    [SerializeField] Text txtCoin, TxtPower;
    /// <summary>
    /// Picks the sequence: 1 or 2 gives coins, a random power-up and the life reward, and 3 gives
    /// only the life reward. Any other value fills the labels but starts no animation.
    /// </summary>
    public int freeOfferType = 1;
    /// <summary>
    /// Id of the granted power, set by PowerAnimation and saved as text in OnDisable. It stays "4"
    /// if the screen closes before a power is picked.
    /// </summary>
    string RewardPowerIndex = "4";

    private void OnEnable()
    {
        // Start later calls DisableInputForDelay with a length that matches the chosen path.
        Singleton<LannoLin.Controllers.InputController>.Instance.DisableInput();

        transform.Find("Main-Content/Center-Content/Bundle-Content").gameObject.SetActive(false);
        transform.Find("Main-Content/Center-Content/Bundle-Content1").gameObject.SetActive(true);

        // Replaces the serialized label references with the ones under Bundle-Content1, the
        // container made visible just above.
        txtCoin = transform.Find("Main-Content/Center-Content/Bundle-Content1/reward1/Text").GetComponent<Text>();
        TxtPower = transform.Find("Main-Content/Center-Content/Bundle-Content1/reward2/Text").GetComponent<Text>();
        if (txtCoin != null)
        {
            // The locale template's ### placeholder receives the amount. For example, a CoinValue
            // of 50 puts 50 in place of ###.
            txtCoin.text = (Singleton<LocaleManager>.Instance.GetTextFromID("txtCoins")).Replace("###",CoinValue+"");
        }
        if (TxtPower != null)
        {
            TxtPower.text = (Singleton<LocaleManager>.Instance.GetTextFromID("txtPowerups")).Replace("###", PowerCount + "");
        }
        if (freeOfferType == 2 || freeOfferType == 1)
        {
            transform.Find("Top-Panel").GetComponent<RectTransform>().DOAnchorPosY(0, 0.2f);

            // Refreshes the badges for power ids 4, 5 and 7 and skips 6, which matches the ids
            // PowerAnimation can grant.
            for (int id = 4; id <= 7; id++)
            {
                if (id != 6)
                {
                    SetPowerCountData(id);
                }
            }
            // Started by name. CoinAnimation starts LifeAnimation itself when it finishes, so the
            // life reward follows the coins.
            StartCoroutine("CoinAnimation");
            // Dims the button and hides the text outline until PowerAnimation restores full
            // opacity after its 3.8 s wait.
            Btnbuy.color = new Color(1, 1, 1, 0.7f);
            Btnbuy.transform.Find("Text").GetComponent<Text>().color = Btnbuy.color;
            // Color is a struct, so this is a copy that must be assigned back to the Outline after
            // its alpha is cleared.
            Color effectcolor = Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor;
            effectcolor.a = 0;
            Btnbuy.GetComponent<CanvasGroup>().alpha = 0.75f;
            Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor = effectcolor;
            StartCoroutine(PowerAnimation());
        }
        else if (freeOfferType == 3)
        {
            // Type 3 dims less, and LifeAnimation restores the button once the life reward has
            // been sent.
            Btnbuy.color = new Color(1, 1, 1, 0.9f);
            Btnbuy.transform.Find("Text").GetComponent<Text>().color = Btnbuy.color;
            Color effectcolor = Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor;
            effectcolor.a = 0;
            Btnbuy.GetComponent<CanvasGroup>().alpha = 0.75f;
            Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor = effectcolor;
            StartCoroutine("LifeAnimation");
            btn_Life.parent.GetComponent<RectTransform>().DOAnchorPosY(-5f, 0.2f);
        }
    }
    /// <summary>
    /// Shows the stored count of power Id on the Power_&lt;Id&gt; badge under PowerContent.
    /// </summary>
    void SetPowerCountData(int Id)
    {
        int powerCount = UserProfile.instance.GetPowerCount(Id);
        PowerContent.Find("Power_" + Id + "/Enable/Img-PowerCountBg/txt-PowerCount").GetComponent<Text>().text = powerCount + "";
    }
    IEnumerator CoinAnimation()
    {
        // The three sounds are staged at 0.5, 1.0 and 2.0 s, and coins begin flying at 2.8 s.
        yield return new WaitForSeconds(0.5f);
        if (treasureBoxBounce != null && AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureBoxBounce);
        }

        yield return new WaitForSeconds(0.5f);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
        }
        
        yield return new WaitForSeconds(1);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(VipBatch);
        }
        yield return new WaitForSeconds(0.8f);
        int currentbalance = UserProfile.CoinBalance;
        // Spawns one flying coin per two coins of reward, counting both ends. With CoinValue 10, i
        // takes offsets 0, 2, …, 10, which gives 6 clones. The balance only shifts the range and
        // never changes the count.
        for (int i = currentbalance; i <= currentbalance + CoinValue; i += 2)
        {
            // Each clone of the hidden template is destroyed when its tween lands.
            GameObject g = Instantiate(btn_coins.Find("Image-coins").gameObject); //Create clone;
            g.transform.SetParent(btn_coins.parent);
            g.transform.localScale = Vector3.one;
            g.transform.position = transform.Find("Main-Content/Center-Content/VIP treasure box start up/small shines").transform.position;
            g.gameObject.SetActive(true);
            g.transform.DOMove(btn_coins.Find("Image-coins").transform.position, 0.5f).OnComplete(delegate ()
            {   
                if (AudioManager.isSoundEnabled)
                {
                    GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(Coincollect);
                }
                Destroy(g);
            });
            yield return new WaitForSeconds(0.05f);
        }

        // Coins are credited after the last clone is launched, while earlier tweens may still be
        // moving.
        UserProfile.AddCoins(CoinValue, false, "Free");
        StartCoroutine("LifeAnimation");
    }
    IEnumerator PowerAnimation()
    {
        // The same index selects from this array and from RewardPowers, so RewardPowers must hold
        // at least three entries in the order 4, 5, 7.
        int[] RewardArray = new int[3]{ 4,5,7};
        int index = UnityEngine.Random.Range(0, RewardArray.Length);
        // This wait is the point where the buy button regains full opacity for types 1 and 2.
        yield return new WaitForSeconds(3.8f);
        Btnbuy.color = new Color(1, 1, 1, 1);
        Btnbuy.transform.Find("Text").GetComponent<Text>().color = Btnbuy.color;
        Color effectcolor = Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor;
        effectcolor.a = 1;
        Btnbuy.GetComponent<CanvasGroup>().alpha = 1;
        Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor = effectcolor;
        yield return new WaitForSeconds(0.4f);
        transform.Find("PowerContent").GetComponent<RectTransform>().DOAnchorPosY(0, 0.2f);
        
        RewardPowerIndex = RewardArray[index] + "";
        Transform Power = Instantiate(RewardPowers[index].transform) as Transform;
        Power.gameObject.SetActive(false);
        Power.SetParent(transform);
        Power.GetComponent<RectTransform>().position = VipTreasurebox.position;
        Power.localScale = Vector3.one;
        Power.gameObject.SetActive(true);
        Power.gameObject.AddComponent<Slerp_SubscriptionReward>();
        // The granted id comes from the text after the underscore in the template's grandparent
        // name. For example, Power_5 gives 5. This id, not RewardArray, drives the count update.
        int powerId = int.Parse(RewardPowers[index].transform.parent.parent.name.Split('_')[1]);
        // Grants three of the chosen power and saves the new total.
        UserProfile.instance.SetPowerCount(powerId, UserProfile.instance.GetPowerCount(powerId) + 3, false);
        if (GamePlay_UI.instance != null)
        {
            GamePlay_UI.instance.SetPowerCountAfterSubscription(powerId, UserProfile.instance.GetPowerCount(powerId));
        }
        // The added Slerp_SubscriptionReward receives the clone, start and end positions, 0.9, the
        // id and the bottomPower clip.
        Power.gameObject.GetComponent<Slerp_SubscriptionReward>().startAnimation(Power.position, RewardPowers[index].transform.position, RewardPowers[index].gameObject, 0.9f, powerId, bottomPower);
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForSeconds(0.15f);
        if (AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(PowerAppearSound);
        }
        yield return new WaitForSeconds(1.3f);
    }
    IEnumerator LifeAnimation()
    {
        // Loads and clones the prefab on every run. The clone is destroyed at the end of this
        // coroutine.
        GameObject plusOneLife = Instantiate(Resources.Load("Prefabs/UIScreens 1/plus-one_life") as GameObject);
        plusOneLife.transform.SetParent(transform);
        plusOneLife.GetComponent<Image>().enabled = false;
        plusOneLife.transform.Find("plus_3&5/infinite").gameObject.SetActive(true);
        plusOneLife.transform.localScale = Vector3.one;
        // Type 3 tilts the marker 30° and waits 2.6 s while two sounds play. Other types wait 0.3
        // s, then offset the marker and tilt it 15°.
        if (freeOfferType == 3)
        {
           
            plusOneLife.transform.position = LifeObj.position;
            plusOneLife.GetComponent<RectTransform>().Rotate(new Vector3(0f, 0f, 30f));
            yield return new WaitForSeconds(0.3f);
            if (AudioManager.isSoundEnabled)
            {
                GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(treasureboxSound);
            }
            yield return new WaitForSeconds(1);
            if (AudioManager.isSoundEnabled)
            {
                GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(VipBatch);
            }
            yield return new WaitForSeconds(1.3f);
        }
        else
        {
            yield return new WaitForSeconds(0.3f);
            plusOneLife.transform.position = new Vector3(LifeObj.position.x-0.1f, LifeObj.position.y+0.2f, 0);
            plusOneLife.GetComponent<RectTransform>().Rotate(new Vector3(0f, 0f, 15f));
        }
           
        plusOneLife.gameObject.SetActive(true);
        if (EpisodeScreenManager.instance != null && AudioManager.isSoundEnabled)
        {
            GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(EpisodeScreenManager.instance.LifeParticleSound_1);
        }
        // The tween starts after 0.5 s and lasts 0.5 s. On arrival it starts the infinite-life
        // timer with 3600, refreshes it, plays a sound and shows the collect effect.
        plusOneLife.transform.DOMove(btn_Life.Find("Image-heart/Text-LivesCount").position, 0.5f).SetDelay(0.5f).OnComplete(delegate ()
        {
            Singleton<LifeController>.Instance.StartInfiniteTimer(3600);
            Singleton<LifeController>.Instance.RefreshTimerData();
            if (EpisodeScreenManager.instance != null && AudioManager.isSoundEnabled)
            {
                GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(EpisodeScreenManager.instance.LifeParticleSound);
            }
            plusOneLife.transform.Find("PlusOne/plus_one_collect").gameObject.SetActive(true);
            }
        );
        yield return new WaitForSeconds(0.3f);
        // Only type 3 restores the button here, because types 1 and 2 restore it in
        // PowerAnimation.
        if (freeOfferType == 3)
        {
            Btnbuy.color = new Color(1, 1, 1, 1);
            Btnbuy.transform.Find("Text").GetComponent<Text>().color = Btnbuy.color;
            Color effectcolor = Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor;
            effectcolor.a = 1;
            Btnbuy.GetComponent<CanvasGroup>().alpha = 1;
            Btnbuy.transform.Find("Text").GetComponent<Outline>().effectColor = effectcolor;
        }
        yield return new WaitForSeconds(1.9f);
        // Destroys the marker 2.2 s after the tween was set up, which leaves the collect effect
        // about 1.2 s on screen.
        Destroy(plusOneLife);
    }
    IEnumerator Start()
    {
        // The input block starts 1 s in, so it ends 4.3 s after Start for type 3 and 7 s after for
        // the others.
        yield return new WaitForSeconds(1f);
        if (freeOfferType == 3)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(3.3f);
        }
        else
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(6f);
        }
    }
    /// <summary>
    /// Does nothing while input is blocked. Otherwise it blocks input for 1 s, plays the
    /// close-button tap and despawns the screen.
    /// </summary>
    public void OnCloseButtonPressed(Transform clickedButton)
    {
        if (InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(clickedButton.transform, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }
    /// <summary>
    /// Behaves the same as OnCloseButtonPressed.
    /// </summary>
    public void OnGreatButtonPressed(Transform clicked)
    {
        if (InputController.canInput)
        {
            Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(1f);
            GameUIController.instance.OnButtonTap(clicked.transform, GameUIController.ButtonType.close_button, true);
            GameController.instance.DespawnUIScreen(true);
        }
    }
    /// <summary>
    /// Branches on the GameObject's name, so the prefab name decides which flags are saved. A name
    /// containing SubscriptionSuccess1 runs the second block and can also trigger Boost.
    /// </summary>
    private void OnDisable()
    {
        if(gameObject.name.Contains("SubscriptionSuccess3"))
        {
            // The type-3 screen saves the rescue flags and, if a Rescue_New screen exists, marks
            // it as coming from here and completes its subscription rescue.
            GameController.instance.SubScriptionStartTime();
            PlayerPrefs.SetInt("SubscriptionFreeRescueCount", 1);
            PlayerPrefs.SetInt("SubscriptionRescueDoneSuccessFully", 2);
            if (GameController.instance.UICanvas.transform.Find("Rescue_New") != null)
            {
                GameController.instance.UICanvas.transform.Find("Rescue_New").GetComponent<Rescue>().IsFromSucessScreen = true;
                GameController.instance.UICanvas.transform.Find("Rescue_New").GetComponent<Rescue>().RescueSubscriptionDone();
            }
        }

        if (gameObject.name.Contains("SubscriptionSuccess2") || gameObject.name.Contains("SubscriptionSuccess1"))
        {
            GameController.instance.SubScriptionStartTime();
            PlayerPrefs.SetInt("SubscriptionBoosterRewardCount", 1);
            PlayerPrefs.SetInt("SubscriptionRescueRewardCount", 2);
            // Saves the power id picked by PowerAnimation, or the default "4".
            PlayerPrefs.SetString("SubscriptionGamePlayRewardCount", RewardPowerIndex);
        }
        if (gameObject.name.Contains("SubscriptionSuccess1") && GameController.instance.UICanvas.transform.Find("Boost") != null && GameController.instance.UICanvas.transform.Find("Boost").gameObject.activeSelf)
        {
            GameController.instance.UICanvas.transform.Find("Boost").GetComponent<Boost>().StartCoroutine("StartAnimationofVipPower");
        }
    }
}
