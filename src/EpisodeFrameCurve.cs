/*
 * Moves the episode map's level marker (the moving frame) to another level along an arc.
 */
using System.Collections;
using UnityEngine;

public class EpisodeFrameCurve : MonoBehaviour
{
    /// <summary>
    /// Seconds the move takes; callers wait the same before the next step.
    /// </summary>
    public float delay = 1.5f;

    /// <summary>
    /// How high the arc rises over the straight line, as a share of the distance.
    /// </summary>
    public float curveHeight = 0.3f;

    /// <summary>
    /// Starts the marker towards the target's position; a move still running is replaced.
    /// </summary>
    public void TransitObject(GameObject TransitObject)
    {
        StopCoroutine("MoveAlongCurve");
        StartCoroutine("MoveAlongCurve", TransitObject.transform);
    }

    IEnumerator MoveAlongCurve(Transform target)
    {
        Vector3 start = transform.position;
        Vector3 end = target.position;
        Vector3 control = (start + end) * 0.5f + Vector3.up * (Vector3.Distance(start, end) * curveHeight);
        float elapsed = 0f;
        while (elapsed < delay)
        {
            float t = elapsed / delay;
            transform.position = Vector3.Lerp(Vector3.Lerp(start, control, t), Vector3.Lerp(control, end, t), t);
            yield return null;
            elapsed += Time.deltaTime;
        }
        transform.position = end;
    }
}
