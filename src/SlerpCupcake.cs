using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlerpCupcake : MonoBehaviour
{
    // we need two points between which we will move our object
    // it can be destination direction or some other local object
    // up to you
    private Vector3 startPos;
    private Vector3 endPos;
    private GameObject targetObj;
    private Vector3 startPosition;
    private Vector3 endPosition;
    private Vector3 bending = Vector3.down;
    //set movement time constraint
    private float timeToTravel = 0.6f;
    // you call animation with this method
    public void startAnimation(Vector3 sPos, Vector3 ePos, GameObject target = null, int tag = 0, float TravelTime = 0)
    {
        if (TravelTime != 0)
        {
            timeToTravel = TravelTime;
        }
        // start position (transform.position in most cases)
        startPos = sPos;
        // end position (where you want to object to end)
        endPos = ePos;
        targetObj = target;
        // this method allows us to execute method by enumerator in
        // game time and not by Update method that make it pretty hard to control
        StartCoroutine(MoveToPosition(tag));
    }

    void Update()
    {

    }
    // pretty casual bezier curve made by coroutine
    private IEnumerator MoveToPosition(int tag = 0)
    {
        yield return new WaitForSeconds(0.00f);
        // for better visualization
        startPosition = startPos;
        // the bending of our path
        // randomized just for fun


        bending = new Vector3(UnityEngine.Random.Range(-2.5f, 2.5f), UnityEngine.Random.Range(-2.5f, 2.5f), 0);
        // for better visualization
        endPosition = endPos;
        // time sample
        float timeStamp = Time.time;
        // helper var that keeps our current position
        Vector3 currentPos = Vector3.zero;
        //helper to remember our bending motion between 0 - 1 points
        float CalculationValue = 0;

        //      calculate time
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
            currentPos.x += bending.x* CalculationValue;
            currentPos.y += bending.y* CalculationValue;
            transform.position = new Vector3(currentPos.x, currentPos.y, transform.position.z);
            // delay it a bit
            yield return new WaitForSeconds(0.0001f);
        }
        currentPos = (targetObj != null) ? targetObj.transform.position : endPosition;
        transform.position = new Vector3(currentPos.x, currentPos.y, transform.position.z);
    }
    void OnDisable()
    {
        Destroy(this.gameObject.GetComponent<SlerpCupcake>());
    }
}
