/*
 * Drives the carousel of the promotion popup. Every 5 seconds StartAnimation slides the banner
 * strip by 562 units, bouncing between the first and last banner, and a horizontal drag makes an
 * immediate step in the dragged direction. onScreenBannerNumber tracks the visible banner and is
 * read by TryOtherGameScreen when the shared button is pressed; circleEnableCount chooses the lit
 * index circle. animComp runs 0.5 s after each step, when the tween ends, to refresh the circles
 * and set the next automatic direction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class TryOtherGameSwip : MonoBehaviour, IDragHandler, IBeginDragHandler
{
    private Vector2 touchDownPos = Vector2.zero;
    private Vector2 SwipeMovePosition = Vector2.zero;
    public GameObject circlePanel;
    public GameObject btnDownload;
    public Sprite circleEnable, circleDisable;

    /// <summary>
    /// The value +1 steps to the next banner and -1 to the previous one.
    /// </summary>
    private int direction = 1;
    /// <summary>
    /// Set when a drag goes against the automatic direction, so animComp can restore the earlier
    /// direction after that single step.
    /// </summary>
    private bool directionChangedThroughSwipe;
    private int circleEnableCount = 0;


    public int onScreenBannerNumber;

	#region Animator
	/// <summary>
	/// Lights the circle at circleEnableCount and reverses direction at either end. Example with 3
	/// circles moving forward: the count goes 0, 1, 2; at 2 the direction turns to -1, the count
	/// runs back to 1 and 0, and the direction turns forward again.
	/// </summary>
	void animComp() {


        for (int i = 0; i < circlePanel.transform.childCount; i++)
        {
            if (i == circleEnableCount)
                circlePanel.transform.GetChild(i).transform.GetComponent<Image>().sprite = circleEnable;
            else
                circlePanel.transform.GetChild(i).transform.GetComponent<Image>().sprite = circleDisable;
        }
        if (directionChangedThroughSwipe)
        {
            // Undoing the swipe's direction here lets autoplay carry on the way it was going
            // before the swipe.
            direction = -direction;
            directionChangedThroughSwipe = false;
        }
        if (direction == 1)
        {
            if (circleEnableCount == circlePanel.transform.childCount - 1)
                direction = -direction;
        }
        else if (circleEnableCount == 0)
            direction = -direction;
	}
    #endregion

    void OnEnable()
    {
        if (Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay[onScreenBannerNumber].isApplicationInstall)
        {
            btnDownload.transform.Find("Text").GetComponent<Text>().setTextWithID("txtPlayNow1");
        }
        else
        {
            btnDownload.transform.Find("Text").GetComponent<Text>().setTextWithID("txtPlayNow");
        }
        // Cancelled first so that re-enabling does not stack a second repeating timer.
        CancelInvoke("StartAnimation");
        Invoke("StartAnimation", 5f);
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (LannoLin.Controllers.InputController.canInput)
        {
            touchDownPos = eventData.position;
        }
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (LannoLin.Controllers.InputController.canInput)
        {
            SwipeMovePosition = eventData.position;
            // Dragging right steps back unless the first banner is shown, and dragging left steps
            // forward while a later banner exists. The 1 s input lock stops one drag from stepping
            // more than once.
            if (SwipeMovePosition.x - touchDownPos.x > 0 && circleEnableCount >= 1)
            {
                Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(1f);
                OnSwipe(-1);
            }

            else if (SwipeMovePosition.x - touchDownPos.x < 0 && circleEnableCount <= transform.childCount - 2)
            {
                Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(1f);
                OnSwipe(1);
            }
        }
    }

    private void OnSwipe(int SwipeDirection)
    {
        if (SwipeDirection == 1)
        {
            float a = GetComponent<RectTransform>().anchoredPosition.x;
            if (a != transform.childCount * 562)
            {
                // The pending automatic step is cancelled because StartAnimation reschedules it,
                // which restarts the 5 s wait from this swipe.
                CancelInvoke("StartAnimation");

                if (direction != SwipeDirection)
                {
                    directionChangedThroughSwipe = true;
                }
                direction = SwipeDirection;
                StartAnimation();
            }
        }
        else
        {
            float a = GetComponent<RectTransform>().anchoredPosition.x;
            if (a != 0)
            {
                CancelInvoke("StartAnimation");
                if (direction != SwipeDirection)
                {
                    directionChangedThroughSwipe = true;
                }
                direction = SwipeDirection;
                StartAnimation();
            }
        }
    }

    private void StartAnimation()
    {
        // Input stays locked for 0.8 s, which outlasts the 0.5 s linear tween.
        Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.8f);
        float a = GetComponent<RectTransform>().anchoredPosition.x;
        if (direction == 1)
        {
            circleEnableCount++;
            onScreenBannerNumber++;
            transform.GetComponent<RectTransform>().DOAnchorPosX(a - 562, 0.5f).SetEase(Ease.Linear);
        }
        else
        {
            circleEnableCount--;
            onScreenBannerNumber--;
            transform.GetComponent<RectTransform>().DOAnchorPosX(a + 562, 0.5f).SetEase(Ease.Linear);
        }
        // The shared button's label follows the install state of the newly visible game.
        if (Singleton<SpotAdsManager>.Instance.lstSpotAdsDisplay[onScreenBannerNumber].isApplicationInstall)
        {
            btnDownload.transform.Find("Text").GetComponent<Text>().setTextWithID("txtPlayNow1");
        }
        else
        {
            btnDownload.transform.Find("Text").GetComponent<Text>().setTextWithID("txtPlayNow");
        }
        Invoke("animComp", 0.5f);
        Invoke("StartAnimation", 5f);
    }
}
