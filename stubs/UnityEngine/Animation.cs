// Stand-ins for the engine's animation side: animators and particle systems keep the
// state the scripts set (parameters, the state played, play/stop) and read it back; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) { return stateName == name || (stateName != null && stateName.EndsWith("." + name)); }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        string state = "";
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        /// <summary>
        /// layerIndex is ignored, and Play ignores its layer and normalizedTime, so this returns
        /// the last state played on any layer; Unity keeps a separate current state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { stateName = state }; }
    }
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public struct Keyframe
    {
        /// <summary>
        /// Keyframe here holds only time and value. Unity's Keyframe also carries in and out
        /// tangents, and Unity's AnimationCurve.Evaluate uses them to shape the curve between keys,
        /// so values between keys can differ from this linear version.
        /// </summary>
        public float time, value;
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;
        // Linear between the keys, held at the ends.
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    return b.time > a.time ? a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time) : b.value;
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public class MainModule
        {
            public float duration { get; set; } = 5f;
        }
        readonly MainModule mainModule = new MainModule();
        public MainModule main { get { return mainModule; } }
        public bool isPlaying { get; private set; }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { isPlaying = true; if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.isPlaying = true; }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { isPlaying = false; if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) p.isPlaying = false; }
    }
}
