// Stand-in for UnityEngine.Transform and RectTransform: the parent/child hierarchy with sibling order,
// Find by "a/b" path, and local/world position, rotation and scale. Every GameObject here carries a
// RectTransform, so UI code that asks for one always gets it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 _localPosition = Vector3.zero;
        Quaternion _localRotation = Quaternion.identity;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return parentInternal; }
            set { SetParent(value, true); }
        }
        public Transform root
        {
            get { Transform t = this; while (t.parentInternal != null) t = t.parentInternal; return t; }
        }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = parentInternal != null ? parentInternal.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (!wasActive && nowActive) gameObject.AwakeTree();
            else if (wasActive && !nowActive) GameObject.DisableTree(gameObject);
        }
        static float Div(float a, float b) { return b == 0f ? a : a / b; }

        internal void SetParentRaw(Transform p)
        {
            if (parentInternal != null) parentInternal.children.Remove(this);
            parentInternal = p;
            if (p != null) p.children.Add(this);
        }

        internal void CopyLocal(Transform src)
        {
            _localPosition = src._localPosition; _localRotation = src._localRotation; _localScale = src._localScale;
            if (this is RectTransform rt && src is RectTransform srt) rt.CopyRect(srt);
        }

        public void DetachChildren()
        {
            foreach (Transform c in children.ToArray()) c.SetParent(null, true);
        }
        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike Unity, which reorders root objects
            // among the scene's roots.
            if (parentInternal == null) return;
            List<Transform> list = parentInternal.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.children)
                    if (c.gameObject.name == part && IsAlive(c)) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentInternal == null ? _localPosition : parentInternal.TransformPoint(_localPosition); }
            set { _localPosition = parentInternal == null ? value : parentInternal.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentInternal == null ? _localRotation : parentInternal.rotation * _localRotation; }
            set { _localRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = _localScale;
                for (Transform t = parentInternal; t != null; t = t.parentInternal) s = Vector3.Scale(s, t._localScale);
                return s;
            }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) _localRotation = _localRotation * q;
            else rotation = q * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        internal void CopyRect(RectTransform src)
        {
            anchorMin = src.anchorMin; anchorMax = src.anchorMax; pivot = src.pivot; sizeDelta = src.sizeDelta;
        }

        // The anchored position is the local position measured from the anchors' reference point.
        public Vector2 anchoredPosition
        {
            // Reads and writes localPosition as is, ignoring the anchors and the parent's rect,
            // unlike Unity, which offsets localPosition by the anchors' reference point in the
            // parent's rect.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public Rect rect
        {
            // Built from pivot and sizeDelta alone, unlike Unity, which also adds the parent's
            // size times (anchorMax - anchorMin), so stretched anchors give a larger rect there.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public enum Space { World = 0, Self = 1 }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
