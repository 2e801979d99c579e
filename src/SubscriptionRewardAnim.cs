/*
 * Runs a weekly three-card reward reveal. Each enable advances a PlayerPrefs week counter, and
 * Start plays a timed intro that animates in the first card stack. Each card click grants coins or
 * power-ups picked by the card's stack and the current week, then opens the next stack; after the
 * third stack, claimAnim slides the content and shows the button that closes the screen. On
 * disable, the screen clears the reward flag on SubscriptionController, may restart its week
 * timer, and resets the counter after week 4, so the counter runs 1, 2, 3, 4, 1.
 */
using DG.Tweening;
using LannoLin.Controllers;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionRewardAnim : MonoBehaviour
{
    /// <summary>
    /// Stacks open in the order 1, 2, 3, and each one's Animator is enabled only when its turn
    /// comes.
    /// </summary>
    public Transform cardStack1;
    public Transform cardStack2;
    public Transform cardStack3;

    [SerializeField] Sprite gameplay_rainbow;
    [SerializeField] Sprite gameplay_bomb;
    [SerializeField] Sprite onfire_bomb;
    [SerializeField] Sprite boost_rainbow;
    [SerializeField] Sprite Img_Coin;
    [SerializeField] Sprite boost_powerpumper;
    [SerializeField] Sprite boost_bubbleblower;
    [SerializeField] Sprite gameplay_swap;
    [SerializeField] AudioClip CardFlip;
    [SerializeField] AudioClip CardWoosh;
    [SerializeField] AudioClip CardWoosh1;
    [SerializeField] AudioClip PowerDisplay;
    [SerializeField] AudioClip CardLeftSide;
    [SerializeField] AudioClip TreasureBoxBounce;
    [SerializeField] AudioClip TreasureBoxAppear;
    [SerializeField] AudioClip CardShow;


    /// <summary>
    /// Incremented once for each card click.
    /// </summary>
    int counter;
    System.Collections.Generic.List<SubscriptionRewardDetails> subscription_reward_list = new System.Collections.Generic.List<SubscriptionRewardDetails>();
   
    private void OnEnable()
    {
        // A missing or zero counter becomes 1; any other value goes up by one. For example, the
        // value 3 becomes 4, while 4 has already been reset to 0 by OnDisable, so it becomes 1.
        if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 0) { PlayerPrefs.SetInt("WeeklyGiftWeekCount", 1); } else { PlayerPrefs.SetInt("WeeklyGiftWeekCount", PlayerPrefs.GetInt("WeeklyGiftWeekCount") + 1);  }
       
     }

    IEnumerator Start()
    {
        // Intro timeline: the box sound plays at 0.5 s, the first stack animates at 2.0 s, and the
        // card-show sound plays at 3.0 s.
        Singleton<InputController>.Instance.DisableInput();
        yield return new WaitForSeconds(.5f);
        PlayAudioClip(TreasureBoxAppear);
        yield return new WaitForSeconds(1);
        PlayAudioClip(CardWoosh1);
        yield return new WaitForSeconds(.5f);
        cardStack1.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(0.7f);
        PlayAudioClip(CardWoosh);
        yield return new WaitForSeconds(0.3f);
        PlayAudioClip(CardShow);
        // The pointing-hand hint on the first stack appears only in week 1.
        if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 1) 
        {
            cardStack1.Find("Image-2/handParent").gameObject.SetActive(true);
        }
    }
  
    /// <summary>
    /// Follows the same pattern as the quit screen's close button: it does nothing while input is
    /// blocked, otherwise it blocks input for a second and despawns the screen.
    /// </summary>
    public void OnGreatButtonPressed(Transform clicked)
    {
        if (InputController.canInput)
        {
            Singleton<InputController>.Instance.DisableInputForDelay(1);
            GameUIController.instance.OnButtonTap(clicked.transform, GameUIController.ButtonType.close_button);
            GameController.instance.DespawnUIScreen();
        }
    }
    /// <summary>
    /// The parent's name picks the reward table, and "2" is tested before "1", so a parent name
    /// holding both digits takes the "2" branch. A week value outside 1 to 4 grants nothing, but
    /// the card still flips and the next stack still opens.
    /// </summary>
    public void onCardClick(Transform card)
    {
        // Shown first for every case; the branches that pay a coin-plus-power pair hide it again
        // and use the two-slot reward_img2 instead.
        card.Find("Image-inner/reward_img").gameObject.SetActive(true);
        // Find may return null when the hint path is absent, so the hint is hidden only when it
        // exists, on any click.
        if (cardStack1.Find("Image-2/handParent") != null) { cardStack1.Find("Image-2/handParent").gameObject.SetActive(false); }
        PlayAudioClip(CardFlip);
        if (card.parent.name.Contains("2"))
        {
            // Stack "2" table: weeks 1 and 4 give 5 coins plus one of power 6, week 2 gives two of
            // power 8, and week 3 gives two of power 9.
            if( PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 1 || PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 4)
            {
                card.transform.Find("Image-inner/reward_img").gameObject.SetActive(false);
                card.transform.Find("Image-inner/reward_img2").gameObject.SetActive(true);
                card.transform.Find("Image-inner/reward_img2/reward_1").GetComponent<Image>().sprite = Img_Coin;
                card.transform.Find("Image-inner/reward_img2/reward_1/txt_header (1)").GetComponent<Text>().text = "5";
                // Credits the coins the moment the card is flipped, not when the great button is
                // pressed.
                UserProfile.AddCoins(5, true, "free");
#pragma warning disable CS0618 // Type or member is obsolete
                // Power counts are updated by reading the current value and writing it back plus
                // the bonus, for example 3 becomes 4 here.
                UserProfile.instance.SetPowerCount(6, UserProfile.instance.GetPowerCount(6) + 1, false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img2/reward_2").GetComponent<Image>().sprite = boost_rainbow;
                card.transform.Find("Image-inner/reward_img2/reward_2/txt_header (1)").GetComponent<Text>().text = "1";
                card.transform.Find("Image-inner/reward_img2/reward_2").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
            } else if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 2)
            {
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().sprite = boost_powerpumper;
                card.transform.Find("Image-inner/reward_img/txt_header (1)").GetComponent<Text>().text = "2";
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(8, UserProfile.instance.GetPowerCount(8) + 2, false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 120);
            }
            else if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 3)
            {
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().sprite = boost_bubbleblower;
                card.transform.Find("Image-inner/reward_img/txt_header (1)").GetComponent<Text>().text = "2";
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(9, UserProfile.instance.GetPowerCount(9) + 2, false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 120);
            }
            
        }
        else if (card.parent.name.Contains("1"))
        {
            // Stack "1" table: weeks 1 and 2 give two of power 7, week 3 gives 5 coins plus one of
            // power 5, and week 4 gives two of power 4.
            if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 1 || PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 2)
            {
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().sprite = gameplay_bomb;
                card.transform.Find("Image-inner/reward_img/txt_header (1)").GetComponent<Text>().text = "2";
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(7, UserProfile.instance.GetPowerCount(7) + 2, false);
#pragma warning restore CS0618 // Type or member is obsolete
                // SetNativeSize is followed by an explicit sizeDelta, so the final icon size is 95
                // by 95 whatever the sprite's own size is.
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().SetNativeSize();
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95,95);
            }
            else if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 3)
            {
                card.transform.Find("Image-inner/reward_img").gameObject.SetActive(false);
                card.transform.Find("Image-inner/reward_img2").gameObject.SetActive(true);
                card.transform.Find("Image-inner/reward_img2/reward_1").GetComponent<Image>().sprite = Img_Coin;
                card.transform.Find("Image-inner/reward_img2/reward_1/txt_header (1)").GetComponent<Text>().text = "5";
                UserProfile.AddCoins(5, true, "free");
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(5, UserProfile.instance.GetPowerCount(5) + 1, false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img2/reward_2").GetComponent<Image>().sprite = gameplay_swap;
                card.transform.Find("Image-inner/reward_img2/reward_2/txt_header (1)").GetComponent<Text>().text = "1";
                card.transform.Find("Image-inner/reward_img2/reward_2").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 95);
            }
            else if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 4)
            {
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().sprite = gameplay_rainbow;
                card.transform.Find("Image-inner/reward_img/txt_header (1)").GetComponent<Text>().text = "2";
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(4, UserProfile.instance.GetPowerCount(4) + 2,false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 95);
            }
           
        }
        else
        {
            // Remaining stack table: weeks 1 and 3 give two of power 4, week 2 gives 5 coins plus
            // one of power 5, and week 4 gives two of power 7. Across the three stacks, every week
            // from 1 to 4 pays out one coin-plus-power pair.
            if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 1 || PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 3)
            {
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().sprite = gameplay_rainbow;
                card.transform.Find("Image-inner/reward_img/txt_header (1)").GetComponent<Text>().text = "2";
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(4, UserProfile.instance.GetPowerCount(4) + 2,false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().SetNativeSize();
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 95);
            }
            else if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 2)
            {
                card.transform.Find("Image-inner/reward_img").gameObject.SetActive(false);
                card.transform.Find("Image-inner/reward_img2").gameObject.SetActive(true);
                card.transform.Find("Image-inner/reward_img2/reward_1").GetComponent<Image>().sprite = Img_Coin;
                card.transform.Find("Image-inner/reward_img2/reward_1/txt_header (1)").GetComponent<Text>().text = "5";
                UserProfile.AddCoins(5, true, "free");
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(5, UserProfile.instance.GetPowerCount(5) + 1,false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img2/reward_2").GetComponent<Image>().sprite = gameplay_swap;
                card.transform.Find("Image-inner/reward_img2/reward_2/txt_header (1)").GetComponent<Text>().text = "1";
                card.transform.Find("Image-inner/reward_img2/reward_2").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 95);
            }
            else if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 4)
            {
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().sprite = gameplay_bomb;
                card.transform.Find("Image-inner/reward_img/txt_header (1)").GetComponent<Text>().text = "2";
#pragma warning disable CS0618 // Type or member is obsolete
                UserProfile.instance.SetPowerCount(7, UserProfile.instance.GetPowerCount(7) + 2,false);
#pragma warning restore CS0618 // Type or member is obsolete
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().SetNativeSize();
                card.transform.Find("Image-inner/reward_img").GetComponent<Image>().GetComponent<RectTransform>().sizeDelta = new Vector2(95, 95);
            }
            
        }
        counter++;
        // The select trigger comes from the card's own name, tested as "3", then "2", then "1"; a
        // card name with none of these digits fires no trigger.
        if (card.name.Contains("3"))
        {
            card.parent.GetComponent<Animator>().SetTrigger("CardSelect3");
        }
        else if (card.name.Contains("2"))
        {
            card.parent.GetComponent<Animator>().SetTrigger("CardSelect2");
        }
        else if (card.name.Contains("1"))
        {
            card.parent.GetComponent<Animator>().SetTrigger("CardSelect1");
        }
        // Chains the reveal: stack 1 opens stack 2, stack 2 opens stack 3, and stack 3 starts the
        // claim. Stack 2 is tested first, so when one stack name is contained in another, the
        // earlier test wins.
        if (card.parent.name.Contains(cardStack2.name))
        {
            StartCoroutine(openNextCard(cardStack3));
        }
        else if (card.parent.name.Contains(cardStack3.name))
        {
            StartCoroutine(claimAnim()); 
        }
        else if (card.parent.name.Contains(cardStack1.name))
        {
            StartCoroutine(openNextCard(cardStack2));
        }
    }
    /// <summary>
    /// Timeline after a click: the power sound plays at 0.5 s, the slide-left sound at 0.8 s, the
    /// next stack's Animator starts at 1.5 s, the woosh plays at 1.8 s, and the show sound plays at
    /// 2.5 s.
    /// </summary>
    IEnumerator openNextCard(Transform openCard)
    {
        yield return new WaitForSeconds(0.5f);
        PlayAudioClip(PowerDisplay);
        yield return new WaitForSeconds(0.3f);
        PlayAudioClip(CardLeftSide);
        yield return new WaitForSeconds(0.7f);
        openCard.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(0.3f);
        PlayAudioClip(CardWoosh);
        yield return new WaitForSeconds(0.7f);
        PlayAudioClip(CardShow);
    }
    /// <summary>
    /// Runs after the third card. The two sounds play at 0.5 s and 1.5 s, and at 2.0 s the content
    /// slides down while the great button appears.
    /// </summary>
    IEnumerator claimAnim()
    {
        yield return new WaitForSeconds(0.5f);
        PlayAudioClip(PowerDisplay);
        yield return new WaitForSeconds(1f);
        PlayAudioClip(CardLeftSide);
        yield return new WaitForSeconds(0.5f);
        // Tweens the reward panel to local Y -150 over 0.5 s; the completion callback is empty.
        transform.Find("Main-Content/SubscriptionRewardAnim").DOLocalMoveY(-150, .5f).OnComplete(()=> { });
        // Blocks input for the same 0.5 s as the slide, so the button that appears next cannot be
        // pressed mid-tween.
        Singleton<InputController>.Instance.DisableInputForDelay(.5f);
        transform.Find("Main-Content/SubscriptionRewardAnim/btn-great").gameObject.SetActive(true);
    }
    private void OnDisable()
    {
        // Clears the reward flag however the screen is closed, and restarts the week timer only
        // while a subscription is available.
        Singleton<SubscriptionController>.Instance.isRewardAvailable = false;
        if (Singleton<SubscriptionController>.Instance.isSubscriptionAvailable)
        {
            Singleton<SubscriptionController>.Instance.ReStartWeekTimer();
        }
        // The episode screen may not exist in the current scene, so it is notified only when its
        // instance is set.
        if (EpisodeScreenManager.instance != null)
        {
            EpisodeScreenManager.instance.OnFreeCoinsPopupClose();
        }

        // Resets only after week 4, so the next OnEnable sets the counter to 1 and the four-week
        // reward cycle starts over.
        if (PlayerPrefs.GetInt("WeeklyGiftWeekCount", 0) == 4) { PlayerPrefs.SetInt("WeeklyGiftWeekCount", 0); }
    }
    /// <summary>
    /// Plays through the AudioSource on the GameUIController object with PlayOneShot, so rapid
    /// clips overlap instead of cutting each other off.
    /// </summary>
    private void PlayAudioClip(AudioClip clip)
    {
        LannoLin.Controllers.GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(clip);
    }
}
