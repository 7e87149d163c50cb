// Stands in for Unity's 2D physics: colliders as world-space boxes or circles, Rigidbody2D moved by its velocity,
// Physics2D queries with layer masks, and the OnTrigger*2D / OnCollision*2D messages when colliders start, keep and stop overlapping.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return gameObject != null ? GetComponentInParent<Rigidbody2D>() : null; } }
        /// <summary>
        /// Rotation is ignored. The offset is scaled per axis and added to the position, and every
        /// box stays axis-aligned. Unity rotates collider shapes with their transform, so raycasts,
        /// overlaps and contacts on rotated objects differ from Unity.
        /// </summary>
        internal virtual Vector2 Center { get { Vector3 s = transform.lossyScale; Vector3 p = transform.position; return new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y); } }
        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }
        internal virtual float Radius { get { return -1f; } }
        public Bounds bounds
        {
            get
            {
                Vector2 c = Center, h = Radius >= 0f ? new Vector2(Radius, Radius) : HalfSize;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(h.x * 2f, h.y * 2f, 0f));
            }
        }
        public bool OverlapPoint(Vector2 p)
        {
            Vector2 c = Center;
            if (Radius >= 0f) return (p - c).sqrMagnitude <= Radius * Radius;
            Vector2 h = HalfSize;
            return Mathf.Abs(p.x - c.x) <= h.x && Mathf.Abs(p.y - c.y) <= h.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 HalfSize { get { Vector3 s = transform.lossyScale; return new Vector2(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y)) * 0.5f; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
    }

    // A polygon is taken as the box around its points.
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = new Vector2[0];
        Vector2 Min { get { Vector2 m = points.Length > 0 ? points[0] : Vector2.zero; foreach (var p in points) m = new Vector2(Math.Min(m.x, p.x), Math.Min(m.y, p.y)); return m; } }
        Vector2 Max { get { Vector2 m = points.Length > 0 ? points[0] : Vector2.zero; foreach (var p in points) m = new Vector2(Math.Max(m.x, p.x), Math.Max(m.y, p.y)); return m; } }
        internal override Vector2 HalfSize { get { Vector3 s = transform.lossyScale; Vector2 d = Max - Min; return new Vector2(Mathf.Abs(d.x * s.x), Mathf.Abs(d.y * s.y)) * 0.5f; } }
        internal override Vector2 Center { get { Vector3 s = transform.lossyScale; Vector2 m = (Min + Max) * 0.5f; return base.Center + new Vector2(m.x * s.x, m.y * s.y); } }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { if (collider == null) return null; var rb = collider.attachedRigidbody; return rb != null ? rb.transform : collider.transform; } }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { var rb = collider.attachedRigidbody; return rb != null ? rb.gameObject : collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct ContactFilter2D
    {
        public bool useLayerMask;
        public bool useTriggers;
        public LayerMask layerMask;
        public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        [ModuleInitializer]
        internal static void Hook() { StubEngine.FixedStep += Step; }

        static List<Collider2D> Live(int mask, bool triggers = true)
        {
            var list = new List<Collider2D>();
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && c.gameObject.activeInHierarchy && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) list.Add(c);
            return list;
        }

        // Distance along the ray (direction of length 1) to where it enters the collider, or -1 when it misses.
        static float Cast(Collider2D c, Vector2 o, Vector2 d, out Vector2 normal)
        {
            normal = -d;
            if (c.OverlapPoint(o)) return 0f;
            Vector2 ctr = c.Center;
            float r = c.Radius;
            if (r >= 0f)
            {
                Vector2 m = o - ctr;
                float b = Vector2.Dot(m, d), q = m.sqrMagnitude - r * r, disc = b * b - q;
                if (disc < 0f) return -1f;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f) return -1f;
                normal = (o + d * t - ctr).normalized;
                return t;
            }
            Vector2 h = c.HalfSize, lo = ctr - h, hi = ctr + h;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, l = i == 0 ? lo.x : lo.y, u = i == 0 ? hi.x : hi.y;
                if (Mathf.Abs(di) < 1e-9f) { if (oi < l || oi > u) return -1f; continue; }
                float t1 = (l - oi) / di, t2 = (u - oi) / di;
                Vector2 axis = i == 0 ? Vector2.right : Vector2.up;
                Vector2 n1 = -axis;
                if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; n1 = axis; }
                if (t1 > tmin) { tmin = t1; n = n1; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1f;
            }
            if (tmin < 0f) return -1f;
            normal = n;
            return tmin;
        }

        static List<RaycastHit2D> CastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 d = direction.normalized;
            foreach (var c in Live(layerMask))
            {
                Vector2 n;
                float t = Cast(c, origin, d, out n);
                if (t >= 0f && t <= distance)
                    hits.Add(new RaycastHit2D { collider = c, point = origin + d * t, normal = n, distance = t, fraction = float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = CastAll(origin, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return CastAll(origin, direction, distance, layerMask).ToArray();
        }
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(CastAll(origin, direction, distance, layerMask), results);
        }
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }
        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(start, end - start, (end - start).magnitude, layerMask);
        }

        static List<Collider2D> Overlapping(Func<Collider2D, bool> test, int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (var c in Live(layerMask)) if (test(c)) found.Add(c);
            return found;
        }
        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }
        static bool CircleTouches(Collider2D c, Vector2 p, float r)
        {
            Vector2 ctr = c.Center;
            if (c.Radius >= 0f) return (p - ctr).magnitude <= r + c.Radius;
            Vector2 h = c.HalfSize;
            Vector2 q = new Vector2(Mathf.Clamp(p.x, ctr.x - h.x, ctr.x + h.x), Mathf.Clamp(p.y, ctr.y - h.y, ctr.y + h.y));
            return (p - q).magnitude <= r;
        }
        static bool AreaTouches(Collider2D c, Vector2 a, Vector2 b)
        {
            Vector2 lo = new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y)), hi = new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y)), ctr = (lo + hi) * 0.5f, h = (hi - lo) * 0.5f;
            return Touch(c, ctr, h, -1f);
        }
        // Does c touch the shape at center with half size h (a box) or radius r (a circle when r >= 0)?
        static bool Touch(Collider2D c, Vector2 center, Vector2 h, float r)
        {
            if (r >= 0f) return CircleTouches(c, center, r);
            if (c.Radius >= 0f)
            {
                Vector2 p = c.Center;
                Vector2 q = new Vector2(Mathf.Clamp(p.x, center.x - h.x, center.x + h.x), Mathf.Clamp(p.y, center.y - h.y, center.y + h.y));
                return (p - q).magnitude <= c.Radius;
            }
            Vector2 cc = c.Center, ch = c.HalfSize;
            return Mathf.Abs(cc.x - center.x) <= ch.x + h.x && Mathf.Abs(cc.y - center.y) <= ch.y + h.y;
        }
        static bool Touch(Collider2D a, Collider2D b) { return Touch(a, b.Center, b.HalfSize, b.Radius); }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            // This returns the first live collider in search order. Unity returns the collider
            // with the lowest Z when several overlap the point.
            var f = Overlapping(c => c.OverlapPoint(point), layerMask);
            return f.Count > 0 ? f[0] : null;
        }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) { return Overlapping(c => c.OverlapPoint(point), layerMask).ToArray(); }
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlapping(c => c.OverlapPoint(point), layerMask), results); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return Overlapping(c => CircleTouches(c, point, radius), layerMask).ToArray(); }
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlapping(c => CircleTouches(c, point, radius), layerMask), results); }
        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(Overlapping(c => AreaTouches(c, pointA, pointB), layerMask), results); }
        public static int OverlapCollider(Collider2D collider, ContactFilter2D contactFilter, Collider2D[] results)
        {
            var found = new List<Collider2D>();
            foreach (var c in Live(contactFilter.useLayerMask ? contactFilter.layerMask.value : ~0, contactFilter.useTriggers))
                if (c != collider && Touch(c, collider)) found.Add(c);
            return Fill(found, results);
        }

        // Pairs of colliders (either order) that overlapped at the last step, and whether a trigger took part.
        sealed class PairComparer : IEqualityComparer<KeyValuePair<Collider2D, Collider2D>>
        {
            public bool Equals(KeyValuePair<Collider2D, Collider2D> a, KeyValuePair<Collider2D, Collider2D> b)
            {
                return ReferenceEquals(a.Key, b.Key) && ReferenceEquals(a.Value, b.Value) || ReferenceEquals(a.Key, b.Value) && ReferenceEquals(a.Value, b.Key);
            }
            public int GetHashCode(KeyValuePair<Collider2D, Collider2D> p) { return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value); }
        }
        static Dictionary<KeyValuePair<Collider2D, Collider2D>, bool> touching = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>(new PairComparer());

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb.velocity != Vector2.zero) rb.position += rb.velocity * dt;
            var cols = Live(~0);
            var now = new Dictionary<KeyValuePair<Collider2D, Collider2D>, bool>(new PairComparer());
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject) continue;
                    var ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody) continue;
                    // Any two touching colliders form a reported pair, even when neither has a
                    // Rigidbody2D. Unity reports no trigger or collision contact between two
                    // static colliders.
                    if (Touch(a, b)) now[new KeyValuePair<Collider2D, Collider2D>(a, b)] = a.isTrigger || b.isTrigger;
                }
            var sends = new List<Action>();
            foreach (var p in now)
            {
                string when = touching.ContainsKey(p.Key) ? "Stay" : "Enter";
                sends.Add(() => Send(p.Key.Key, p.Key.Value, p.Value, when));
            }
            foreach (var p in touching)
                if (!now.ContainsKey(p.Key)) sends.Add(() => Send(p.Key.Key, p.Key.Value, p.Value, "Exit"));
            touching = now;
            foreach (var s in sends) s();
        }

        static void Send(Collider2D a, Collider2D b, bool trigger, string when)
        {
            SendTo(a, b, trigger, when);
            SendTo(b, a, trigger, when);
        }

        static void SendTo(Collider2D self, Collider2D other, bool trigger, string when)
        {
            if (!self || self.gameObject == null) return;
            object arg = other;
            if (!trigger)
            {
                // A destroyed collider still gets its exit sent; the contact is then taken at this one's centre.
                Vector2 point = other ? (self.Center + other.Center) * 0.5f : self.Center;
                // The single contact point is the midpoint of the two centres. Unity computes
                // points on the touching surfaces and can report several of them.
                arg = new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = point } } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + when + "2D";
            self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
