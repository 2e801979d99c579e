// Stand-in for DOTween's shortcut extension methods (DG.Tweening.ShortcutExtensions, ShortcutExtensions43 for
// sprites, ShortcutExtensions46 for uGUI): the DO... calls the game makes on Transform, Camera, RectTransform,
// SpriteRenderer, Image and Text. Each makes a tween of the member it names (see DOTween.cs).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static readonly System.Random shakeRandom = new System.Random();

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Plugins.Vec3(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Plugins.Float(target, () => target.position.y, v =>
            {
                Vector3 p = target.position; p.y = snapping ? Mathf.Round(v) : v; target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Plugins.Vec3(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Plugins.Float(target, () => target.localPosition.x, v =>
            {
                Vector3 p = target.localPosition; p.x = snapping ? Mathf.Round(v) : v; target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Plugins.Float(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition; p.y = snapping ? Mathf.Round(v) : v; target.localPosition = p;
            }, endValue, duration);
        }

        // Fast takes the short way round on each axis; FastBeyond360 turns the whole difference.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3> t = Plugins.Vec3(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
            if (mode == RotateMode.Fast)
                t.change = (s, e) => new Vector3(ShortAngle(e.x - s.x), ShortAngle(e.y - s.y), ShortAngle(e.z - s.z));
            return t;
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Plugins.Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Plugins.Float(target, () => target.localScale.x, v =>
            {
                Vector3 s = target.localScale; s.x = v; target.localScale = s;
            }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Plugins.Float(target, () => target.localScale.y, v =>
            {
                Vector3 s = target.localScale; s.y = v; target.localScale = s;
            }, endValue, duration);
        }

        // The scale swings about where it was, vibrato half-swings dying away, and ends where it started.
        // elasticity (0..1) is how far it swings back past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            TweenerCore<Vector3> t = Plugins.Vec3(target, () => target.localScale, v => target.localScale = v, punch, duration);
            t.change = (s, e) => e;
            t.evaluate = (s, c, p) =>
            {
                float f = Mathf.Sin(Mathf.PI * vibrato * p) * (1f - p);
                if (f < 0f) f *= Mathf.Clamp01(elasticity);
                return s + c * f;
            };
            t.ease = Ease.Linear;
            return t;
        }

        // The camera's local position jumps about within strength, less and less, and ends where it started.
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Transform tr = target.transform;
            TweenerCore<Vector3> t = Plugins.Vec3(target, () => tr.localPosition, v => tr.localPosition = v, Vector3.zero, duration);
            t.change = (s, e) => strength;
            t.evaluate = (s, c, p) =>
            {
                if (p >= 1f) return s;
                float k = fadeOut ? 1f - p : 1f;
                // vibrato and randomness are not used here. Each frame draws a fresh random
                // offset, up to strength on each axis and scaled down over time when fadeOut is
                // on. DOTween instead uses vibrato for how many shakes there are and randomness as
                // an angle in degrees.
                Vector3 r = new Vector3((float)(shakeRandom.NextDouble() * 2.0 - 1.0), (float)(shakeRandom.NextDouble() * 2.0 - 1.0), (float)(shakeRandom.NextDouble() * 2.0 - 1.0));
                return s + Vector3.Scale(c, r) * k;
            };
            t.ease = Ease.Linear;
            return t;
        }

        // Moves along the path that starts at the current position and goes through the waypoints
        // (straight lines, or a Catmull-Rom curve), at an even speed along its length.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode and gizmoColor are taken but not used here. In DOTween, pathMode sets how a
            // look-at orientation is worked out along the path, and gizmoColor colours the path
            // drawn in the editor.
            return Path(target, () => target.position, v => target.position = v, path, duration, pathType, resolution);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, () => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution);
        }

        static Tweener Path(Transform target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3[] waypoints, float duration, PathType pathType, int resolution)
        {
            Vector3 end = waypoints.Length > 0 ? waypoints[waypoints.Length - 1] : Vector3.zero;
            TweenerCore<Vector3> t = Plugins.Vec3(target, getter, setter, end, duration);
            List<Vector3> points = null;
            List<float> lengths = null;
            t.onStartup = tw =>
            {
                List<Vector3> controls = new List<Vector3> { tw.startValue };
                controls.AddRange(waypoints);
                points = pathType == PathType.CatmullRom ? CatmullRom(controls, Math.Max(1, resolution)) : controls;
                lengths = new List<float> { 0f };
                for (int i = 1; i < points.Count; i++) lengths.Add(lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]));
            };
            t.length = c => lengths[lengths.Count - 1];
            t.evaluate = (s, c, p) =>
            {
                float total = lengths[lengths.Count - 1];
                if (points.Count == 1 || total <= 0f) return points[points.Count - 1];
                float d = total * p;
                for (int i = 1; i < points.Count; i++)
                {
                    if (d <= lengths[i] || i == points.Count - 1)
                    {
                        float seg = lengths[i] - lengths[i - 1];
                        return Vector3.LerpUnclamped(points[i - 1], points[i], seg > 0f ? (d - lengths[i - 1]) / seg : 1f);
                    }
                }
                return points[points.Count - 1];
            };
            t.add = (a, b) => a;
            return t;
        }

        static List<Vector3> CatmullRom(List<Vector3> c, int resolution)
        {
            List<Vector3> result = new List<Vector3> { c[0] };
            for (int i = 0; i < c.Count - 1; i++)
            {
                Vector3 p0 = c[Math.Max(i - 1, 0)], p1 = c[i], p2 = c[i + 1], p3 = c[Math.Min(i + 2, c.Count - 1)];
                for (int k = 1; k <= resolution; k++)
                {
                    float u = k / (float)resolution, u2 = u * u, u3 = u2 * u;
                    result.Add(0.5f * ((2f * p1) + (-1f * p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (-1f * p0 + 3f * p1 - 3f * p2 + p3) * u3));
                }
            }
            return result;
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        static float ShortAngle(float d)
        {
            d %= 360f;
            if (d > 180f) d -= 360f;
            else if (d < -180f) d += 360f;
            return d;
        }
    }

    public static class ShortcutExtensions43
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Plugins.Float(target, () => target.color.a, v =>
            {
                Color c = target.color; c.a = v; target.color = c;
            }, endValue, duration);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Plugins.Float(target, () => target.color.a, v =>
            {
                Color c = target.color; c.a = v; target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return Plugins.Float(target, () => target.color.a, v =>
            {
                Color c = target.color; c.a = v; target.color = c;
            }, endValue, duration);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return Plugins.Col(target, () => target.color, v => target.color = v, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Plugins.Float(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Plugins.Vec2(target, () => target.anchoredPosition, v =>
                target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Plugins.Float(target, () => target.anchoredPosition.x, v =>
            {
                Vector2 p = target.anchoredPosition; p.x = snapping ? Mathf.Round(v) : v; target.anchoredPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Plugins.Float(target, () => target.anchoredPosition.y, v =>
            {
                Vector2 p = target.anchoredPosition; p.y = snapping ? Mathf.Round(v) : v; target.anchoredPosition = p;
            }, endValue, duration);
        }
    }
}
