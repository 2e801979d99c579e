/*
 * Plays a tick when this body hits a collider named differently from the last one, so repeated
 * contacts with the same object stay silent.
 */
using UnityEngine;
using LannoLin.Controllers;

public class SpinTikSound : MonoBehaviour
{
    public AudioClip collisionSound;
    string s = "1";
    void OnCollisionEnter2D(Collision2D coll)
    {
        if (s != coll.gameObject.name)
        {
            if (AudioManager.isSoundEnabled)
                GameUIController.instance.GetComponent<AudioSource>().PlayOneShot(collisionSound);
            s = coll.gameObject.name;
        }
    }
}
