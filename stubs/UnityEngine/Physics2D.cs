// Stand-ins for the engine's 2D physics, in its plainest working form. Raycasts hit the active, enabled circle
// and box colliders (offset, size or radius, scale; boxes taken unrotated) on the layers of the mask, nearest
// first. Each frame (EngineLoop, after FixedUpdate) a body moves its transform by its velocity, which gravity
// and the forces added change for a dynamic one; a kinematic body moves where its script or a tween puts it.
// When two colliders start to overlap and one has a Rigidbody2D (on it or a parent), OnCollisionEnter2D, or
// OnTriggerEnter2D when either is a trigger, goes to both objects' scripts, once until they part (then the
// Exit message). No rotation, friction or collision response: the game's scripts stop or drop what they hit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
        public RigidbodyType2D bodyType { get; set; }
        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode) { velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        // Half the box's size, or the circle's radius on both axes, in world units.
        internal virtual Vector2 Extents { get { return Vector2.zero; } }
        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() != null) return t.GetComponent<Rigidbody2D>();
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 Extents
        {
            get { Vector3 s = transform.lossyScale; float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return new Vector2(r, r); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 Extents
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) / 2f; }
        }
    }

    public struct ContactPoint2D
    {
    }

    // What a collision message carries: the other object's collider and the contact points.
    public class Collision2D
    {
        public Collision2D(Collider2D collider, Collider2D otherCollider, params ContactPoint2D[] contacts)
        {
            this.collider = collider; this.otherCollider = otherCollider; this.contacts = contacts;
        }
        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);
        static readonly List<KeyValuePair<Collider2D, Collider2D>> contacts = new List<KeyValuePair<Collider2D, Collider2D>>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, ~(1 << 2)); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        // The project's layer collision matrix (its physics settings did not come with the scripts): the cannon's
        // bubbles (NewBall) do not touch each other, and falling bubbles (FallingBall) touch only the dead line's
        // Default layer.
        static bool Collide(int a, int b)
        {
            int falling = LayerMask.NameToLayer("FallingBall");
            if (a == falling || b == falling) return a == 0 || b == 0;
            return a != b || a != LayerMask.NameToLayer("NewBall");
        }

        static List<Collider2D> Colliders()
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in EngineLoop.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider2D col && col.enabled && Object.IsAlive(col)) list.Add(col);
            return list;
        }

        static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = Enter(c, origin, d, out Vector2 normal);
                if (t >= 0f && t <= distance) hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, normal = normal, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // Where the ray first meets the collider (0 when it starts inside, the normal then against the ray), or -1.
        static float Enter(Collider2D c, Vector2 o, Vector2 d, out Vector2 normal)
        {
            Vector2 center = c.Center, e = c.Extents, m = o - center;
            normal = -d;
            if (c is CircleCollider2D)
            {
                float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - e.x * e.x;
                if (cc <= 0f) return 0f;
                if (b >= 0f || b * b < cc) return -1f;
                float t = -b - (float)Math.Sqrt(b * b - cc);
                normal = (m + d * t) / e.x;
                return t;
            }
            if (Math.Abs(m.x) <= e.x && Math.Abs(m.y) <= e.y) return 0f;
            float near = 0f, far = float.MaxValue;
            if (!Slab(m.x, d.x, e.x, ref near, ref far, out _) || !Slab(m.y, d.y, e.y, ref near, ref far, out bool nearY)) return -1f;
            normal = nearY ? new Vector2(0f, -Math.Sign(d.y)) : new Vector2(-Math.Sign(d.x), 0f);
            return near;
        }

        static bool Slab(float m, float d, float e, ref float near, ref float far, out bool entered)
        {
            entered = false;
            if (Math.Abs(d) < 1e-9f) return Math.Abs(m) <= e;
            float t1 = (-e - m) / d, t2 = (e - m) / d;
            if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); entered = true; }
            far = Math.Min(far, Math.Max(t1, t2));
            return near <= far;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is BoxCollider2D && b is CircleCollider2D) return Overlap(b, a);
            Vector2 m = b.Center - a.Center, ea = a.Extents, eb = b.Extents;
            if (a is CircleCollider2D && b is CircleCollider2D) return m.sqrMagnitude < (ea.x + eb.x) * (ea.x + eb.x);
            if (a is CircleCollider2D)
            {
                Vector2 outside = new Vector2(Math.Max(Math.Abs(m.x) - eb.x, 0f), Math.Max(Math.Abs(m.y) - eb.y, 0f));
                return outside.sqrMagnitude < ea.x * ea.x;
            }
            return Math.Abs(m.x) < ea.x + eb.x && Math.Abs(m.y) < ea.y + eb.y;
        }

        // One physics step: bodies move, then the contacts begun and ended since the last step are sent.
        internal static void Simulate(float step)
        {
            if (step <= 0f) return;
            List<Collider2D> colliders = Colliders();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                Rigidbody2D body = go.activeInHierarchy ? go.GetComponent<Rigidbody2D>() : null;
                if (body == null) continue;
                if (!body.isKinematic) body.velocity += gravity * body.gravityScale * step;
                if (body.velocity != Vector2.zero) go.transform.position += (Vector3)(body.velocity * step);
            }

            List<KeyValuePair<Collider2D, Collider2D>> now = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Rigidbody2D body = colliders[i].Body;
                if (body == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D other = b.Body;
                    if (ReferenceEquals(other, body) || (other != null && j < i) || !Collide(a.gameObject.layer, b.gameObject.layer) || !Overlap(a, b)) continue;
                    now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            foreach (KeyValuePair<Collider2D, Collider2D> p in contacts.ToArray())
                if (Find(now, p) < 0)
                {
                    contacts.Remove(p);
                    Send(p.Key, p.Value, "Exit");
                }
            foreach (KeyValuePair<Collider2D, Collider2D> p in now)
                if (Find(contacts, p) < 0 && p.Key.isActiveAndEnabled && p.Value.isActiveAndEnabled)
                {
                    contacts.Add(p);
                    Send(p.Key, p.Value, "Enter");
                }
        }

        static int Find(List<KeyValuePair<Collider2D, Collider2D>> list, KeyValuePair<Collider2D, Collider2D> p)
        {
            return list.FindIndex(q => (ReferenceEquals(q.Key, p.Key) && ReferenceEquals(q.Value, p.Value)) || (ReferenceEquals(q.Key, p.Value) && ReferenceEquals(q.Value, p.Key)));
        }

        static void Send(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            if (Object.IsAlive(a)) a.gameObject.SendMessage(message, trigger ? (object)b : new Collision2D(b, a), SendMessageOptions.DontRequireReceiver);
            if (Object.IsAlive(b)) b.gameObject.SendMessage(message, trigger ? (object)a : new Collision2D(a, b), SendMessageOptions.DontRequireReceiver);
        }

    }
}
