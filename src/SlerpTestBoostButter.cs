using System.Collections;
using UnityEngine;

public class SlerpTestBoostButter : MonoBehaviour
{
    private Vector3 startPos;
    private Vector3 endPos;
    private GameObject targetObj;
    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 bending = Vector3.down;
    //set movement time constraint
    private float timeToTravel = 1f;
    public void startAnimation(Vector3 sPos, Vector3 ePos, GameObject target = null, float delay = 0)
    {
        // start position (transform.position in most cases)
        startPos = sPos;
        // end position (where you want to object to end)
        endPos = ePos;
        targetObj = target;
        // this method allows us to execute method by enumerator in
        // game time and not by Update method that make it pretty hard to control

        this.StartCoroutine(MoveToPosition(delay));
    }

    // pretty casual bezier curve made by coroutine
    private IEnumerator MoveToPosition(float delay)
    {
        yield return new WaitForSeconds(delay);
        // for better visualization
        startPosition = startPos;
        // the bending of our path
        float bend = -1.6f;
        bending = new Vector3(bend, 0, 0);
        // for better visualization
        endPosition = endPos;
        // time sample
        float timeStamp = Time.time;
        // helper var that keeps our current position
        Vector3 currentPos = Vector3.zero;
        //helper to remember our bending motion between 0 - 1 points
        float CalculationValue = 0;

        float addition = timeStamp + timeToTravel;
        // lerp between start and end position, prevent moving forward the target object
        while (Time.time < addition)
        {
            // custom lerp incorporating bending

            if (targetObj != null)
            {
                currentPos = Vector3.Lerp(startPosition, targetObj.transform.position, (Time.time - timeStamp) / timeToTravel);
            }
            else
            {
                currentPos = Vector3.Lerp(startPosition, endPosition, (Time.time - timeStamp) / timeToTravel);
            }
            CalculationValue = Mathf.Sin(Mathf.Clamp01(((Time.time - timeStamp) / timeToTravel)) * Mathf.PI);
            currentPos.x += bending.x * CalculationValue;
            currentPos.y += bending.y * CalculationValue;
            transform.position = new Vector3(currentPos.x, currentPos.y, transform.position.z);
            // delay it a bit
            yield return new WaitForSeconds(0.0001f);
        }
        currentPos = (targetObj != null) ? targetObj.transform.position : endPosition;
        transform.position = new Vector3(currentPos.x, currentPos.y, transform.position.z);
    }

    void OnDisable()
    {
        Destroy(this.gameObject.GetComponent<SlerpTestBoostButter>());
    }
}
