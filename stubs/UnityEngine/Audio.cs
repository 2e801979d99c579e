// Stand-ins for the engine's audio: nothing is heard; sources keep their clip, volume and play state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = clip != null; }
        public void PlayOneShot(AudioClip c) { PlayedOneShots.Add(c); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}
