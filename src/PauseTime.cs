/*
 * Freezes game time 1.2 seconds after being enabled; disabling cancels a pending freeze and
 * restores normal time.
 */
using UnityEngine;

public class PauseTime : MonoBehaviour {

    void OnEnable()
    {
        Invoke("SetTimeScaleZero", 1.2f);
    }

    void OnDisable()
    {
        if (IsInvoking("SetTimeScaleZero"))
            CancelInvoke("SetTimeScaleZero");
        Time.timeScale = 1;
    }

    void SetTimeScaleZero(){
        Time.timeScale = 0;
    }
}
