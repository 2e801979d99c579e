/*
 * Holds one AudioClip reference so it can be passed around as a single object.
 */
using UnityEngine;

public class AudioPriority {

    public AudioClip _clip_name;
    
    public AudioPriority(AudioClip clip_name) {
        this._clip_name = clip_name;
    }
}
