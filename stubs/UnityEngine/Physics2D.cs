// Stand-in for Unity's Physics2D and RaycastHit2D (the Unity engine is not here): the plain fixed step (bodies move, overlaps send trigger/collision messages) and queries on the same shapes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Collider2D collider { get; }
        public float distance { get; }

        internal RaycastHit2D(Collider2D collider, float distance)
        {
            this.collider = collider;
            this.distance = distance;
        }
    }

    public static class Physics2D
    {
        const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>The project's physics settings are top-down: no gravity.</summary>
        public static Vector2 gravity { get; set; } = Vector2.zero;

        static readonly HashSet<Pair> ignored = new HashSet<Pair>();
        static Dictionary<Pair, Pair> touching = new Dictionary<Pair, Pair>(); // pairs overlapping after the last step

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            var pair = new Pair(collider1, collider2);
            if (ignore) ignored.Add(pair);
            else ignored.Remove(pair);
        }

        /// <summary>One fixed step: moves the bodies, then sends Enter/Stay/Exit messages for the pairs of colliders whose shapes overlap.</summary>
        public static bool Simulate(float step)
        {
            // Every body's new pose comes from where things were before the step; written parents first, so a
            // child body keeps its own simulated pose whatever its parent body did.
            Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
            var poses = bodies.Select(b => b.Integrate(step)).ToArray();
            foreach (int i in Enumerable.Range(0, bodies.Length).OrderBy(i => Depth(bodies[i].transform)))
                bodies[i].Apply(poses[i]);

            Collider2D[] cols = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
            Shape2D[] shapes = cols.Select(c => c.WorldShape()).ToArray();
            Rigidbody2D[] owners = cols.Select(c => c.attachedRigidbody).ToArray();
            ignored.RemoveWhere(p => p.a == null || p.b == null);

            var now = new Dictionary<Pair, Pair>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Rigidbody2D ri = owners[i], rj = owners[j];
                    if (ri == null && rj == null) continue;            // static against static
                    if (ReferenceEquals(ri, rj)) continue;              // parts of one body
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && !IsDynamic(ri) && !IsDynamic(rj)) continue; // kinematic/static pairs only trigger
                    var pair = new Pair(cols[i], cols[j], ri, rj, trigger);
                    if (ignored.Contains(pair) || !shapes[i].Overlaps(shapes[j])) continue;
                    now[pair] = pair;
                }

            var before = touching;
            touching = now;
            foreach (Pair old in before.Values)
                if (!now.TryGetValue(old, out Pair cur) || cur.trigger != old.trigger) Send(old, "Exit");
            foreach (Pair cur in now.Values)
                Send(cur, before.TryGetValue(cur, out Pair old) && old.trigger == cur.trigger ? "Stay" : "Enter");
            return true;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        /// <summary>Every collider the ray meets, nearest first; a collider holding the origin is hit at distance 0. A zero direction tests the origin only.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Queryable(layerMask))
                if (c.WorldShape().Raycast(origin, dir, distance, out float d)) hits.Add(new RaycastHit2D(c, d));
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(start, end - start, (end - start).magnitude, layerMask);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Queryable(layerMask).Where(c => c.WorldShape().OverlapsCircle(point, radius)).ToArray();
        }

        // Enabled colliders on active objects in the given layers (triggers included, as queriesHitTriggers defaults to true).
        static IEnumerable<Collider2D> Queryable(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        static bool IsDynamic(Rigidbody2D rb) => rb != null && !rb.isKinematic;

        static int Depth(Transform t)
        {
            int d = 0;
            for (Transform p = t.parent; p != null; p = p.parent) d++;
            return d;
        }

        static void Send(Pair p, string phase)
        {
            string message = (p.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            SendSide(p.a, p.rbA, p.b, p.rbB, message, p.trigger);
            SendSide(p.b, p.rbB, p.a, p.rbA, message, p.trigger);
        }

        // To the collider's object and, when different, its rigidbody's object; the argument names the other side.
        static void SendSide(Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody, string message, bool trigger)
        {
            if (self == null) return;
            object arg = trigger ? other : new Collision2D(other, otherBody);
            GameObject own = self.gameObject;
            SendTo(own, message, arg);
            if (selfBody != null && selfBody.gameObject != own) SendTo(selfBody.gameObject, message, arg);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver); // inactive objects get nothing
        }

        /// <summary>Two colliders in either order (compared by reference), with the bodies and kind they had when found.</summary>
        readonly struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public readonly Rigidbody2D rbA, rbB;
            public readonly bool trigger;

            public Pair(Collider2D a, Collider2D b, Rigidbody2D rbA = null, Rigidbody2D rbB = null, bool trigger = false)
            {
                this.a = a; this.b = b; this.rbA = rbA; this.rbB = rbB; this.trigger = trigger;
            }

            public bool Equals(Pair o) =>
                (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            public override bool Equals(object obj) => obj is Pair o && Equals(o);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
    }
}
