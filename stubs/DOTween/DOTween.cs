// Stand-in for DOTween (DG.Tweening, DG.Tweening.Core): tweens, their settings and the DOTween class, as the
// game's scripts call them. A tween runs on the engine stand-in's clock: it waits its delay, takes its start
// value, moves its value over its duration with its ease, sets the end value, then fires its callbacks; loops
// repeat (-1 = without end). Tweens are ticked each Update by a DOTweenComponent on a "[DOTween]"
// DontDestroyOnLoad object made on first use (and made again after the engine has destroyed it).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only the eases the game uses are listed. DOTween's Ease has many more, such as InOutQuad and
    /// InCubic, and begins with Unset, so an ease stored as a number here does not match DOTween's
    /// numbering.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, OutCubic, InElastic, InBack, OutBack, OutBounce }

    /// <summary>
    /// Yoyo is not listed. In DOTween, Yoyo makes each loop play back and forth, so only Restart
    /// and Incremental looping can be run here.
    /// </summary>
    public enum LoopType { Restart, Incremental }

    /// <summary>
    /// DOTween also has WorldAxisAdd and LocalAxisAdd. Only the two modes that DORotate handles are
    /// listed here.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Full3D, Sidescroller2D }

    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool useEaseCurve;
        internal bool speedBased;
        internal bool autoKill = true;
        internal TweenCallback onStart, onUpdate, onStepComplete, onComplete;

        internal bool active = true;      // false once killed
        internal bool isPlaying = true;
        internal bool started;            // start values taken and OnStart fired
        internal bool delayComplete;
        internal bool isComplete;
        internal float delayElapsed;
        internal float elapsed;           // time into the current loop
        internal int completedLoops;

        internal abstract void Startup();
        internal abstract void Apply(float easedPosition);
        internal abstract void ApplyEnd();
        internal abstract void NextIncrementalLoop();
        internal abstract void Rewind();

        internal bool TargetDestroyed()
        {
            return target is UnityEngine.Object o && o == null;
        }

        internal void Update(float dt)
        {
            if (!active || !isPlaying) return;
            if (TargetDestroyed()) { Kill(); return; }
            if (!delayComplete)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayComplete = true;
            }
            if (!started)
            {
                started = true;
                Startup();
                onStart?.Invoke();
                if (!active || !isPlaying) return;
            }
            elapsed += dt;
            while (true)
            {
                if (duration > 0f && elapsed < duration)
                {
                    Apply(Evaluate(elapsed / duration));
                    onUpdate?.Invoke();
                    return;
                }
                ApplyEnd();
                completedLoops++;
                onUpdate?.Invoke();
                if (!active) return;
                onStepComplete?.Invoke();
                if (!active) return;
                if (loops >= 0 && completedLoops >= loops)
                {
                    isComplete = true;
                    isPlaying = false;
                    onComplete?.Invoke();
                    if (autoKill && !isPlaying) Kill();
                    return;
                }
                elapsed = duration > 0f ? elapsed - duration : 0f;
                if (loopType == LoopType.Incremental) NextIncrementalLoop();
                if (duration <= 0f) return;   // a zero-length loop runs once a frame
            }
        }

        internal float Evaluate(float t)
        {
            if (useEaseCurve) return easeCurve != null ? easeCurve.Evaluate(t) : t;
            return EaseMath.Evaluate(ease, t);
        }

        internal void Kill()
        {
            active = false;
            isPlaying = false;
        }

        // Sends the tween to its end value and fires its completion, as DOTween.Kill(x, true) does.
        internal void Complete()
        {
            if (!active || isComplete || loops < 0) return;
            if (!started) { started = true; delayComplete = true; Startup(); onStart?.Invoke(); }
            ApplyEnd();
            completedLoops = loops;
            isComplete = true;
            isPlaying = false;
            onUpdate?.Invoke();
            onStepComplete?.Invoke();
            onComplete?.Invoke();
        }

        // Back to the start value with the delay to wait again, then playing.
        internal void Restart()
        {
            if (!active) return;
            if (started) Rewind();
            delayElapsed = 0f;
            delayComplete = false;
            elapsed = 0f;
            completedLoops = 0;
            isComplete = false;
            isPlaying = true;
        }

        internal void Play()
        {
            if (!active || isComplete) return;
            isPlaying = true;
        }

        internal bool Matches(object targetOrId)
        {
            if (targetOrId == null) return false;
            return ReferenceEquals(target, targetOrId) || (id != null && id.Equals(targetOrId));
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void SetFrom();
    }

    // A tween of one value of type T, read and written through a getter and a setter.
    internal sealed class TweenerCore<T> : Tweener
    {
        internal DOGetter<T> getter;
        internal DOSetter<T> setter;
        internal T startValue, endValue, changeValue;
        internal bool startFixed;                              // DOTween.To and From(): the start is given
        internal Func<T, T, float, T> evaluate;                // (start, change, eased position) → value
        internal Func<T, T, T> change;                         // (start, end) → change
        internal Func<T, T, T> add;
        internal Func<T, float> length;                        // for speed-based tweens
        internal Action<TweenerCore<T>> onStartup;             // shapes built from the start value (paths)

        internal override void Startup()
        {
            if (!startFixed) startValue = getter();
            changeValue = change(startValue, endValue);
            onStartup?.Invoke(this);
            if (speedBased)
            {
                float speed = duration;
                duration = speed > 0f ? length(changeValue) / speed : 0f;
            }
        }

        internal override void Apply(float easedPosition) { setter(evaluate(startValue, changeValue, easedPosition)); }
        internal override void ApplyEnd() { setter(evaluate(startValue, changeValue, 1f)); }
        internal override void NextIncrementalLoop() { startValue = add(startValue, changeValue); }
        internal override void Rewind() { setter(startValue); }

        internal override void SetFrom()
        {
            T current = getter();
            startValue = endValue;
            endValue = current;
            startFixed = true;
            setter(startValue);
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;
        static bool runnerMade;

        // Drops the tweens of an engine that has been torn down (its runner is gone).
        static void CheckEngine()
        {
            if (runnerMade && runner == null)
            {
                tweens.Clear();
                runnerMade = false;
            }
        }

        internal static void Add(Tween t)
        {
            CheckEngine();
            if (!runnerMade)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenComponent>();
                runnerMade = true;
            }
            tweens.Add(t);
        }

        internal static void Tick(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                try { t.Update(dt); }
                catch (Exception e) { t.Kill(); EngineLoop.Log(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static List<Tween> Find(object targetOrId)
        {
            CheckEngine();
            return tweens.FindAll(t => t.active && t.Matches(targetOrId));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            TweenerCore<float> t = Plugins.Float(null, null, setter, endValue, duration);
            t.startValue = startValue;
            t.startFixed = true;
            return t;
        }

        // Kills the tweens whose target or id is targetOrId; with complete they first jump to their end.
        public static int Kill(object targetOrId, bool complete = false)
        {
            List<Tween> found = Find(targetOrId);
            foreach (Tween t in found)
            {
                if (complete) t.Complete();
                t.Kill();
            }
            return found.Count;
        }

        public static bool IsTweening(object targetOrId)
        {
            return Find(targetOrId).Count > 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.useEaseCurve = false; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.easeCurve = animCurve; t.useEaseCurve = true; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetSpeedBased<T>(this T t) where T : Tween { t.speedBased = true; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        // Turns the tween into a FROM tween: the target jumps to the given value now and tweens back to where it was.
        public static Tweener From(this Tweener t)
        {
            if (!t.started) t.SetFrom();
            return t;
        }
    }

    // The eases the game uses (t from 0 to 1).
    internal static class EaseMath
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InElastic:
                    {
                        if (t <= 0f) return 0f;
                        if (t >= 1f) return 1f;
                        const float p = 0.3f;
                        float s = p / 4f;
                        float u = t - 1f;
                        return -(Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - s) * (2f * Mathf.PI) / p));
                    }
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f; }
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            }
            return t;
        }
    }

    // Builders of value tweens for the value types the shortcuts animate.
    internal static class Plugins
    {
        static TweenerCore<T> Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration)
        {
            TweenerCore<T> t = new TweenerCore<T> { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration };
            DOTween.Add(t);
            return t;
        }

        public static TweenerCore<float> Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            TweenerCore<float> t = Make(target, getter, setter, endValue, duration);
            t.evaluate = (s, c, p) => s + c * p;
            t.change = (s, e) => e - s;
            t.add = (a, b) => a + b;
            t.length = c => Mathf.Abs(c);
            return t;
        }

        public static TweenerCore<Vector2> Vec2(object target, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            TweenerCore<Vector2> t = Make(target, getter, setter, endValue, duration);
            t.evaluate = (s, c, p) => s + c * p;
            t.change = (s, e) => e - s;
            t.add = (a, b) => a + b;
            t.length = c => c.magnitude;
            return t;
        }

        public static TweenerCore<Vector3> Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            TweenerCore<Vector3> t = Make(target, getter, setter, endValue, duration);
            t.evaluate = (s, c, p) => s + c * p;
            t.change = (s, e) => e - s;
            t.add = (a, b) => a + b;
            t.length = c => c.magnitude;
            return t;
        }

        public static TweenerCore<Color> Col(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            TweenerCore<Color> t = Make(target, getter, setter, endValue, duration);
            t.evaluate = (s, c, p) => s + c * p;
            t.change = (s, e) => e - s;
            t.add = (a, b) => a + b;
            t.length = c => Mathf.Sqrt(c.r * c.r + c.g * c.g + c.b * c.b + c.a * c.a);
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // Ticks every tween once a frame, on the scaled clock.
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }
    }
}
