/*
 * Spins the attached object endlessly about its local z axis at a constant rate.
 */
using UnityEngine;

public class BlackHoleRotate : MonoBehaviour {

    // Use this for initialization
    void Start () {

        // Linear easing with looping restarts the two-turn rotation each pass, so the spin never
        // stops.
        iTween.RotateTo(gameObject, iTween.Hash("z" , 720, "looptype", iTween.LoopType.loop, "speed", 150, "local", true, "easetype", iTween.EaseType.linear));

    }

}
