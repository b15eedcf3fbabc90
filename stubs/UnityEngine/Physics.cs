// Plain stand-in for Unity's physics (UnityEngine): sphere queries, layers and the step that integrates
// bodies, separates solid contacts and sends trigger/collision messages. Not PhysX.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every collider is treated as the sphere given by its WorldCenter and WorldRadius, in the
    /// queries and in Simulate alike, unlike Unity, which uses each collider's own shape for both.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "World", "Player", "Enemy", "WpnEnemy", "WpnEnemy2WpnPlayerHit", "WpnPlayer", "Comet",
        };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
    }

    public class Physics
    {
        const int DefaultRaycastLayers = ~4, AllLayers = -1;
        const float Skin = 0.01f; // solid contacts hold within this gap (Unity's contact offset), so resting bodies don't flicker

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(start, end - start, 0f, (end - start).magnitude, layerMask, queryTriggerInteraction, out hitInfo);

        // like Unity, colliders the sphere already overlaps at its origin are not hit
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, out hitInfo);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            foreach (var c in Collider.all)
                if (Usable(c, layerMask, queryTriggerInteraction) && Touches(c, position, position, radius)) return true;
            return false;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => OverlapCapsuleNonAlloc(position, position, radius, results, layerMask, queryTriggerInteraction);

        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            int n = 0;
            foreach (var c in Collider.all)
                if (n < results.Length && Usable(c, layerMask, queryTriggerInteraction) && Touches(c, point0, point1, radius)) results[n++] = c;
            return n;
        }

        static bool Usable(Collider c, int mask, QueryTriggerInteraction q) =>
            c != null && c.Active && (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);

        // does the collider's sphere overlap the capsule a-b of radius r
        static bool Touches(Collider c, Vector3 a, Vector3 b, float r)
        {
            Vector3 p = c.WorldCenter, ab = b - a;
            float l2 = ab.sqrMagnitude, t = l2 > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2) : 0f, R = c.WorldRadius + r;
            return (a + ab * t - p).sqrMagnitude < R * R;
        }

        static bool Cast(Vector3 o, Vector3 dir, float r, float max, int mask, QueryTriggerInteraction q, out RaycastHit hit)
        {
            hit = default;
            bool found = false;
            foreach (var c in Collider.all)
                if (Usable(c, mask, q) && CastOne(c, o, dir, r, max, ref hit)) { found = true; max = hit.distance; }
            return found;
        }

        // sphere of radius r swept from o along dir against one collider; a cast starting inside it misses
        internal static bool CastOne(Collider c, Vector3 o, Vector3 dir, float r, float max, ref RaycastHit hit)
        {
            float len = dir.magnitude, R = c.WorldRadius, rr = R + r;
            if (len < 1e-12f || rr <= 0f) return false;
            Vector3 d = dir / len, cc = c.WorldCenter, m = o - cc;
            float b = Vector3.Dot(m, d), k = m.sqrMagnitude - rr * rr;
            if (k < 0f || b > 0f) return false;
            float disc = b * b - k;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t > max) return false;
            Vector3 n = (m + d * t) / rr;
            hit = new RaycastHit { point = cc + n * R, normal = n, distance = t, collider = c };
            return true;
        }

        // ---- the step ----
        struct Body { public Collider c; public Rigidbody rb; public bool dyn; public Vector3 p; public float r; }
        sealed class Pair { public Collider a, b; public bool trigger; }
        struct Event { public Pair pair; public bool enter; public Vector3 point, n, va, vb; }
        static Dictionary<long, Pair> contacts = new Dictionary<long, Pair>();
        static readonly List<Body> bodies = new List<Body>();

        /// <summary>
        /// Only Enter and Exit messages are sent; unlike Unity, no OnTriggerStay or OnCollisionStay
        /// message follows while a contact lasts from step to step.
        /// </summary>
        public static void Simulate(float step)
        {
            if (step <= 0f) return;
            Rigidbody.all.RemoveAll(b => b == null);
            Collider.all.RemoveAll(c => c == null);
            foreach (var rb in Rigidbody.all)
                if (rb.gameObject != null && rb.gameObject.activeInHierarchy) rb.Integrate(step);

            bodies.Clear();
            foreach (var c in Collider.all)
            {
                if (!c.Active) continue;
                var rb = c.attachedRigidbody;
                bodies.Add(new Body { c = c, rb = rb, dyn = rb != null, p = c.WorldCenter, r = c.WorldRadius });
            }
            bodies.Sort((x, y) => (x.p.x - x.r).CompareTo(y.p.x - y.r));

            var now = new Dictionary<long, Pair>();
            var events = new List<Event>();
            for (int i = 0; i < bodies.Count; i++)
            {
                Body A = bodies[i];
                for (int j = i + 1; j < bodies.Count && bodies[j].p.x - bodies[j].r <= A.p.x + A.r + Skin; j++)
                {
                    Body B = bodies[j];
                    if (A.rb is null && B.rb is null || ReferenceEquals(A.rb, B.rb)) continue;
                    bool trig = A.c.isTrigger || B.c.isTrigger;
                    if (!trig && !A.dyn && !B.dyn) continue;
                    Vector3 d = B.p - A.p;
                    float dist = d.magnitude, sum = A.r + B.r;
                    if (dist >= sum + (trig ? 0f : Skin)) continue;
                    long key = A.c.id < B.c.id ? (long)A.c.id << 32 | (uint)B.c.id : (long)B.c.id << 32 | (uint)A.c.id;
                    Vector3 n = dist > 1e-6f ? d / dist : Vector3.up;
                    if (!contacts.TryGetValue(key, out var pair))
                    {
                        pair = new Pair { a = A.c, b = B.c, trigger = trig };
                        events.Add(new Event { pair = pair, enter = true, point = A.p + n * (A.r - (sum - dist) * 0.5f), n = n,
                            va = A.rb != null ? A.rb.velocity : Vector3.zero, vb = B.rb != null ? B.rb.velocity : Vector3.zero });
                    }
                    now[key] = pair;
                    if (!trig) Separate(A, B, n, sum - dist);
                }
            }

            var exits = new List<Event>();
            foreach (var kv in contacts)
                if (!now.ContainsKey(kv.Key) && kv.Value.a != null && kv.Value.a.Active && kv.Value.b != null && kv.Value.b.Active)
                    exits.Add(new Event { pair = kv.Value });
            contacts = now;
            exits.AddRange(events);
            foreach (var e in exits) Dispatch(e);
        }

        // pushes the dynamic side(s) apart along n (A to B), by inverse mass, and removes the approaching speed
        static void Separate(Body A, Body B, Vector3 n, float pen)
        {
            // Unlike Unity, a contact here applies no friction and no spin: it only moves the
            // bodies apart and cancels their approaching speed along n, while Unity also applies
            // friction from the colliders' materials and turns bodies hit away from their centre.
            Rigidbody ra = A.dyn ? A.rb : null, rb = B.dyn ? B.rb : null;
            float wa = ra != null ? ra.InvMass : 0f, wb = rb != null ? rb.InvMass : 0f, w = wa + wb;
            if (w <= 0f) return;
            if (pen > 0f)
            {
                if (ra != null) ra.transform.position -= n * (pen * wa / w);
                if (rb != null) rb.transform.position += n * (pen * wb / w);
            }
            float vn = Vector3.Dot((rb != null ? rb.velocity : Vector3.zero) - (ra != null ? ra.velocity : Vector3.zero), n);
            if (vn >= 0f) return;
            float j = -vn / w;
            if (ra != null) ra.velocity -= n * (j * wa);
            if (rb != null) rb.velocity += n * (j * wb);
        }

        static void Dispatch(Event e)
        {
            Pair p = e.pair;
            string msg = (p.trigger ? "OnTrigger" : "OnCollision") + (e.enter ? "Enter" : "Exit");
            Send(p.a, p.b, p.trigger, msg, e.enter, e.point, -e.n, e.vb - e.va);
            Send(p.b, p.a, p.trigger, msg, e.enter, e.point, e.n, e.va - e.vb);
        }

        // to the collider's object and, when the body is on a parent, to the body's object too (as Unity does)
        static void Send(Collider self, Collider other, bool trigger, string msg, bool enter, Vector3 point, Vector3 normal, Vector3 relVel)
        {
            if (self == null || other == null || !self.Active || !other.Active) return;
            object arg = trigger ? other : new Collision(other, relVel,
                enter ? new[] { new ContactPoint(point, normal) } : Array.Empty<ContactPoint>());
            GameObject go = self.gameObject;
            go.SendMessage(msg, arg);
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go && rb.gameObject.activeInHierarchy) rb.gameObject.SendMessage(msg, arg);
        }
    }
}
