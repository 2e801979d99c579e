// Stand-in for the Spine runtime (spine-csharp: Animation, AnimationState, TrackEntry) and spine-unity's
// SkeletonAnimation component, as the game's scripts drive them. Nothing is drawn: the state keeps the animation
// set on each track and advances its time on the engine clock; an animation lasts Animation.DefaultDuration
// (the skeleton data with the real lengths is not here), and Complete is raised each time one plays to its end
// (each loop for a looping one). The scripts read the fields that spine-csharp keeps internal to their assembly
// (animation.name, trackTime), so here they are public.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Spine
{
    public delegate void TrackEntryDelegate(TrackEntry trackEntry);

    public class Animation
    {
        public const float DefaultDuration = 1f;

        public string name;
        public float duration;

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class TrackEntry
    {
        public Animation animation;
        public bool loop;
        public float trackTime;

        public override string ToString() { return animation == null ? "<none>" : animation.name; }
    }

    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Complete;

        // Sets the animation on the track, in place of the one playing there, from its start.
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry
            {
                animation = new Animation(animationName, Animation.DefaultDuration),
                loop = loop
            };
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = entry;
            return entry;
        }

        public void ClearTracks()
        {
            tracks.Clear();
        }

        // Advances every track by delta seconds and raises Complete for each animation that reached its end.
        public void Update(float delta)
        {
            foreach (TrackEntry entry in tracks.ToArray())
            {
                if (entry == null) continue;
                float last = entry.trackTime;
                entry.trackTime += delta;
                float d = entry.animation.duration;
                bool complete = entry.loop
                    ? d > 0f && Mathf.FloorToInt(entry.trackTime / d) > Mathf.FloorToInt(last / d)
                    : last < d && entry.trackTime >= d;
                if (complete && tracks.Contains(entry)) Complete?.Invoke(entry);
            }
        }

        // The names of the animations on the tracks, as ", "-separated text ("<none>" when there is none).
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            foreach (TrackEntry entry in tracks)
            {
                if (entry == null) continue;
                if (buffer.Length > 0) buffer.Append(", ");
                buffer.Append(entry.ToString());
            }
            return buffer.Length == 0 ? "<none>" : buffer.ToString();
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state;
        public float timeScale = 1f;

        void Awake()
        {
            state = new Spine.AnimationState();
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
