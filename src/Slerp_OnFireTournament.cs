/*
 * Flies a UI object along a bent path from a start to an end position, then reveals a target
 * object and destroys itself. startAnimation stores the inputs and starts MoveToPosition, which
 * picks a sideways and upward bend from the target's x sign and the rank, then lerps the position
 * each frame while adding a sine-shaped offset. Helper coroutines bring the object to the front
 * after 0.3 s and tween its scale and image alpha. On arrival a pooled particle effect spawns at
 * the target, the target is activated and this object is destroyed.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class Slerp_OnFireTournament : MonoBehaviour
{
    private Vector3 startPosition;
    private Vector3 endPosition;
    float timeToTravel = 1.0f;

    Vector3 bending = Vector3.down;
    Vector3 startPos;
    Vector3 endPos;

    BlockManager BM;
    int candyTag;
    int candyNO;

    int RankNo = 1;
    private bool isBoostVideoPower;
    private GameObject TragetObject;

    /// <summary>
    /// The default Rank of 0 falls into the else cases: bend height 3.7 and final scale 1.
    /// </summary>
    public void startAnimation(Vector3 sPos, Vector3 ePos, GameObject _tragetObject,float _time = 1.0f, int Rank = 0)
    {
        startPos = sPos;
        endPos = ePos;
        timeToTravel = _time;
        RankNo = Rank;
        TragetObject = _tragetObject;
        StartCoroutine(MoveToPosition());
    }

    /// <summary>
    /// moving the object to the target position..
    /// </summary>
    /// <returns></returns>
    IEnumerator MoveToPosition()
    {
        yield return new WaitForSeconds(0);

        startPosition = startPos;
        endPosition = endPos;

        StartCoroutine("ChangeSibling");

        // Bend x follows the target's side of world x = 0, -0.5 on the left and +0.5 otherwise;
        // ranks 4 and up get a lower arc, 3 instead of 3.7.
        if (TragetObject.transform.position.x < 0)
        {
            if (RankNo >= 4)
            {
                bending = new Vector3(-0.5f, 3f, 0);
            }
            else
            {
                bending = new Vector3(-0.5f, 3.7f, 0);
            }
        }
        else
        {
            if (RankNo >= 4)
            {
                bending = new Vector3(0.5f, 3f, 0);
            }
            else
            {
                bending = new Vector3(0.5f, 3.7f, 0);
            }
        }

        float timeStamp = Time.time;
        Vector3 currentPos = Vector3.zero;

        StartCoroutine(OnStartAnim());
        // If endPosition is the zero vector, the loop body never runs and the object finishes at
        // once without moving; otherwise Unity's approximate Vector3 comparison lets the loop end
        // once the time ratio reaches 1, despite the tiny residue of sin(π).
        while (currentPos != endPosition)
        {
            currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);

            // The offset is sin(πt) with t clamped to 0..1: zero at both ends and largest halfway,
            // so at t = 0.5 a rank-1 flyer sits 3.7 above the straight line.
            currentPos.x += bending.x * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);
            currentPos.y += bending.y * Mathf.Sin(Mathf.Clamp01((Time.time - timeStamp) / timeToTravel) * Mathf.PI);

            transform.position = currentPos;
            // Resumes about once per frame.
            yield return new WaitForSeconds(0.0001f);
        }

        StartCoroutine(OnCompleteAnim());
    }

    IEnumerator ChangeSibling()
    {
        yield return new WaitForSeconds(0.3f);
        transform.SetAsLastSibling();
    }

    IEnumerator OnCompleteAnim()
    {

        // Places the effect and activates the target before this flyer is destroyed.
        Transform PowerSet_Partilces = ParticleSpawner.ParticlePool.Spawn("set_Purcahse_mold");
        PowerSet_Partilces.transform.position = TragetObject.transform.position;
        TragetObject.gameObject.SetActive(true);

        Destroy(transform.gameObject);

        yield return null;

    }

    IEnumerator OnStartAnim()
    {
        // Final scale by rank is 0.7 for 1, 0.8 for 2 and 1 otherwise, tweened over the full
        // travel time, while alpha reaches 1 in half of it.
        if (RankNo == 1)
            transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), timeToTravel).SetEase(Ease.Linear);
        else if (RankNo == 2)
            transform.DOScale(new Vector3(0.8f, 0.8f, 0.8f), timeToTravel).SetEase(Ease.Linear);
        else
            transform.DOScale(new Vector3(1f, 1f, 1f), timeToTravel).SetEase(Ease.Linear);

        transform.GetComponent<Image>().DOFade(1, timeToTravel / 2).SetEase(Ease.Linear);

        yield return null;
    }

    /// <summary>
    /// Disabling also destroys the object and stops its coroutines, so a flyer disabled mid-flight
    /// never activates its target.
    /// </summary>
    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
