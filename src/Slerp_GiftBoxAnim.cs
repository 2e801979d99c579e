/*
 * Moves a gift-box object along an arc from a start to an end position while scaling and fading it
 * in, then reveals images on a target object, spawns purchase particles there and destroys itself.
 * startAnimation stores the arguments and starts MoveToPosition, which starts OnStartAnim for the
 * tweens and, on arrival, OnCompleteAnim. Disabling the object destroys it, which ends a flight
 * still under way.
 */
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine;
using DG.Tweening;
using LannoLin; 
using UnityEngine.UI;

public class Slerp_GiftBoxAnim : MonoBehaviour
{
    Vector3 startPos;
    Vector3 endPos;
    private float timeToTravel = 1.0f;
    private Vector3 bending = Vector3.down;
    private BlockManager BM;
    private int candyTag;
    private int candyNO;
    private int GiftNo = 1;

    private bool isBoostVideoPower;

    GameObject TragetObject;

    /// <summary>
    /// _GiftNo only sets the final scale: 3 gives 0.8, any other value gives 1.
    /// </summary>
    public void startAnimation(Vector3 sPos, Vector3 ePos, GameObject _tragetObject, float _time = 1.0f, int _GiftNo = 1)
    {
        this.startPos = sPos;
        this.endPos = ePos;
        this.timeToTravel = _time;
        GiftNo = _GiftNo;
        TragetObject = _tragetObject;
        StartCoroutine(MoveToPosition());
    }

    Vector3 startPosition;
    Vector3 endPosition;
    //Co-routine for traversing from start position to end position
    IEnumerator MoveToPosition()
    {
        yield return new WaitForSeconds(0f);
        this.startPosition = this.startPos;
        this.endPosition = this.endPos;
        this.bending = new Vector3(0, 2.5f, 0);
        float timeStamp = Time.time;
        Vector3 currentPos = Vector3.zero;

        StartCoroutine(OnStartAnim());

        // Vector3.Lerp clamps its fraction, so once timeToTravel has passed the position settles
        // on endPosition and the approximate Vector3 comparison ends the loop.
        while (currentPos != endPosition)
        {
            currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
            // The sine of the clamped fraction times π is zero at both ends and peaks midway, so
            // with bending (0, 2.5, 0) the box is 2.5 units above the straight-line midpoint at
            // half time.
            currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
            currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
            transform.position = currentPos;
            yield return new WaitForSeconds(0.0001f);
        }

        StartCoroutine(OnCompleteAnim());
    }

    /// <summary>
    /// For the "InfiniteLife" target, the first child image and the Text and Img_Infinite objects
    /// under "Image" are shown; any other target has its first two child images enabled, with the
    /// second faded to full alpha over 0.3 seconds.
    /// </summary>
    IEnumerator OnCompleteAnim()
    {
        if (TragetObject.name == "InfiniteLife")
        {
            TragetObject.transform.GetChild(0).GetComponent<Image>().enabled = true;

            TragetObject.transform.GetChild(0).GetComponent<Image>().enabled = true;

            TragetObject.transform.Find("Image/Text").gameObject.SetActive(true);
            TragetObject.transform.Find("Image/Img_Infinite").gameObject.SetActive(true);
        }
        else
        {
            TragetObject.transform.GetChild(0).GetComponent<Image>().enabled = true;
            TragetObject.transform.GetChild(1).GetComponent<Image>().enabled = true;

            TragetObject.transform.GetChild(1).GetComponent<Image>().DOFade(1f, 0.3f).SetEase(Ease.Linear);
        }

        var PowerSet_Partilces = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
        PowerSet_Partilces.transform.position = TragetObject.transform.position;

        Destroy(transform.gameObject);

        yield return null;
    }


    IEnumerator OnStartAnim()
    {
        if (GiftNo == 3)
            this.transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), timeToTravel).SetEase(Ease.Linear);
        else
            this.transform.DOScale(Vector3.one, timeToTravel).SetEase(Ease.Linear);

        this.transform.Find("Image").GetComponent<Image>().DOFade(1f, timeToTravel / 2f).SetEase(Ease.Linear);


        yield return null;
    }

    private void OnDisable()
    {
        Destroy(gameObject);
    }


}
