/*
 * Scrolls two RawImage cloud layers by shifting their uvRect y when the scroll content moves, and
 * drifts them slowly when idle. OnValueChange also shows the go-to-last-unlock button when the
 * moving object sits more than 1 unit below it. A fast change sets the scroll direction, pushes
 * the offset and restarts a 0.05 s timer; when it fires, OnScrollEnd lets Update resume the idle
 * drift.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Scrolling : MonoBehaviour
{
    private float scrollDirection = -1;
    public float smotthing_factor = 1f;
    //front and back cloud uv
    public RawImage waveFront;
    public RawImage waveBack;
    [SerializeField]
    public List<MovePositionDetailsNew> objectDetails = new List<MovePositionDetailsNew>();

    /// <summary>
    /// Only y changes later; x and the size stay fixed.
    /// </summary>
    Rect uvRect_front = new Rect(0.0f, 0.0f, 0.99f, 7.5f);
    Rect uvRect_back = new Rect(0.0f, 0.0f, 0.99f, 7.5f);
    private float offset = 0;
    private float yPos = 0;
    private float lastpos = 0;
    public float velocity = 0;
    private bool isScrolling = false;
    private bool UpdateOffset = false;
    private ScrollRect currentScrollrect;
    private void Awake()
    {
        // Both layers are needed; without them the offset is still computed but never applied.
        if (waveFront != null && waveBack != null)
        {
            UpdateOffset = true;
        }
        currentScrollrect = GetComponent<ScrollRect>();
    }

    private void OnEnable()
    {
        yPos = Mathf.Abs(GetComponent<RectTransform>().anchoredPosition.y);
    }

    public void OnValueChange(Vector2 pos)
    {
        yPos = transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
        // The ScrollRect's vertical speed times frame time, roughly the distance moved this frame.
        velocity = Mathf.Abs(currentScrollrect.velocity.y) * Time.deltaTime;

        if (EpisodeScreenManager.instance._movingObject.transform.position.y < EpisodeScreenManager.instance.GoToLastUnlock.transform.position.y - 1f)
        {
            EpisodeScreenManager.instance.GoToLastUnlock.gameObject.SetActive(true);
        }
        else
        {
            EpisodeScreenManager.instance.GoToLastUnlock.gameObject.SetActive(false);
        }

        // Only a change of more than 1 unit this frame with content away from y 0 moves the
        // clouds; direction follows whether y rose since the last fast change. For example, speed
        // 1200 at 60 fps gives 20, then 20 / 10 × 1/60 ≈ 0.033 of UV offset.
        if (velocity > 1 && Mathf.RoundToInt(yPos) != 0)
        {
            isScrolling = true;
            if(yPos > lastpos){
                scrollDirection= 1;
            }else{
                scrollDirection = -1;
            }
            velocity = velocity/10 * Time.smoothDeltaTime;
            UpdateOffsetForClouds(velocity);
            yPos = transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
            // Re-arming the 0.05 s timer keeps isScrolling true while fast changes keep arriving.
            this.CancelInvoke("OnScrollEnd");
            this.Invoke("OnScrollEnd",0.05f);
            lastpos = yPos;
        }
    }

    private void OnScrollEnd()
    {
        isScrolling = false;
    }

    void Update()
    {
        if (!isScrolling && UpdateOffset)
        {
            // Idle drift is a tenth of the frame time per frame, in the last scroll direction (-1
            // before any scroll).
            UpdateOffsetForClouds(Time.deltaTime/10);
        }
    }

    private void UpdateOffsetForClouds(float velocity)
    {
        // Both layers get the same y, so they move together.
        offset -= velocity * scrollDirection;
        uvRect_front.y = -offset;
        uvRect_back.y = -offset;
        if (UpdateOffset)
        {
            waveFront.uvRect = uvRect_front;
            waveBack.uvRect = uvRect_back;
        }
    }
}

/// <summary>
/// Serializable pair of a transform and a factor for the objectDetails list; the parameterless
/// constructor lets Unity create instances when deserializing.
/// </summary>
[System.Serializable]
public class MovePositionDetailsNew
{
    public Transform ObjectToMove;
    public float MoveFactor;

    public MovePositionDetailsNew()
    {

    }
    public MovePositionDetailsNew(Transform _objectToMove, float _moveFactor)
    {
        ObjectToMove = _objectToMove;
        MoveFactor = _moveFactor;
    }

}
