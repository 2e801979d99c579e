/*
 * A Bezier path through control points given in this object's local space, such as an episode's
 * "Path" on the friends map.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    public Vector3[] points = new Vector3[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f), new Vector3(3f, 0f, 0f) };

    /// <summary>
    /// The world position at t along the path (0 is the first point, 1 the last), worked out by
    /// repeated interpolation between the control points.
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        t = Mathf.Clamp01(t);
        Vector3[] work = (Vector3[])points.Clone();
        for (int count = work.Length - 1; count > 0; count--)
        {
            for (int i = 0; i < count; i++)
            {
                work[i] = Vector3.Lerp(work[i], work[i + 1], t);
            }
        }
        return transform.TransformPoint(work[0]);
    }
}
