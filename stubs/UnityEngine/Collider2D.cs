// Stand-in for Unity's Collider2D, CircleCollider2D, BoxCollider2D and PolygonCollider2D (the Unity engine is not here): world shapes from the transform for overlap and ray tests.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only shape and overlap queries are kept; Unity's Collider2D also has a physics material,
    /// density, contact lists and shape casts.
    /// </summary>
    public abstract class Collider2D : Behaviour
    {
        /// <summary>
        /// Plain fields in this stub, where Unity exposes isTrigger and offset as properties, so
        /// reflection finds them as fields rather than properties.
        /// </summary>
        public bool isTrigger;
        public Vector2 offset;

        /// <summary>The Rigidbody2D on this object or the nearest parent holding one.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>World-space axis-aligned bounds of the shape.</summary>
        public Bounds bounds
        {
            get
            {
                Shape2D s = WorldShape();
                Vector2 c = (s.min + s.max) / 2f, size = s.max - s.min;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(size.x, size.y, 0f));
            }
        }

        public bool OverlapPoint(Vector2 point)
        {
            return enabled && gameObject.activeInHierarchy && WorldShape().Contains(point);
        }

        internal abstract Shape2D WorldShape();

        // A local point of this collider (offset included) in world space: the transform's position, rotation and lossyScale.
        internal Vector2 ToWorld(Vector2 local)
        {
            Vector3 s = transform.lossyScale;
            Vector3 p = new Vector3((local.x + offset.x) * s.x, (local.y + offset.y) * s.y, 0f);
            return transform.position + transform.rotation * p;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(ToWorld(Vector2.zero), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        /// <summary>
        /// Sharp corners only: Unity's BoxCollider2D also has edgeRadius, which rounds them, and
        /// autoTiling.
        /// </summary>
        public Vector2 size = new Vector2(1f, 1f);

        internal override Shape2D WorldShape()
        {
            float hx = size.x / 2f, hy = size.y / 2f;
            return Shape2D.Polygon(new[]
            {
                ToWorld(new Vector2(-hx, -hy)), ToWorld(new Vector2(hx, -hy)),
                ToWorld(new Vector2(hx, hy)), ToWorld(new Vector2(-hx, hy)),
            });
        }
    }

    /// <summary>
    /// A single outline here; Unity's PolygonCollider2D can hold several paths through pathCount,
    /// GetPath and SetPath.
    /// </summary>
    public sealed class PolygonCollider2D : Collider2D
    {
        /// <summary>The outline in local space (a closed path).</summary>
        public Vector2[] points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f),
        };

        internal override Shape2D WorldShape()
        {
            Vector2[] world = new Vector2[points.Length];
            for (int i = 0; i < points.Length; i++) world[i] = ToWorld(points[i]);
            return Shape2D.Polygon(world);
        }
    }

    /// <summary>A collider's shape in world space: a circle or a closed polygon (any outline, concave allowed).</summary>
    internal sealed class Shape2D
    {
        public bool isCircle;
        public Vector2 center;
        public float radius;
        public Vector2[] points;
        public Vector2 min, max;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            return new Shape2D
            {
                isCircle = true, center = center, radius = radius,
                min = center - new Vector2(radius, radius), max = center + new Vector2(radius, radius),
            };
        }

        public static Shape2D Polygon(Vector2[] points)
        {
            var s = new Shape2D { points = points };
            if (points.Length == 0) return s;
            s.min = s.max = points[0];
            foreach (Vector2 p in points) { s.min = Vector2.Min(s.min, p); s.max = Vector2.Max(s.max, p); }
            return s;
        }

        public bool Contains(Vector2 p)
        {
            if (isCircle) return (p - center).sqrMagnitude <= radius * radius;
            if (p.x < min.x || p.x > max.x || p.y < min.y || p.y > max.y) return false;
            bool inside = false; // even-odd rule
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                Vector2 a = points[i], b = points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            if (inside) return true;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++) // on the outline counts as inside
                if (SegmentDistanceSq(p, points[j], points[i]) < 1e-10f) return true;
            return false;
        }

        public bool OverlapsCircle(Vector2 c, float r)
        {
            if (c.x + r < min.x || c.x - r > max.x || c.y + r < min.y || c.y - r > max.y) return false;
            if (isCircle) return (c - center).sqrMagnitude <= (r + radius) * (r + radius);
            if (Contains(c)) return true;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if (SegmentDistanceSq(c, points[j], points[i]) <= r * r) return true;
            return false;
        }

        public bool Overlaps(Shape2D o)
        {
            if (o.max.x < min.x || o.min.x > max.x || o.max.y < min.y || o.min.y > max.y) return false;
            if (isCircle) return o.OverlapsCircle(center, radius);
            if (o.isCircle) return OverlapsCircle(o.center, o.radius);
            if (points.Length == 0 || o.points.Length == 0) return false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                for (int k = 0, l = o.points.Length - 1; k < o.points.Length; l = k++)
                    if (SegmentsIntersect(points[j], points[i], o.points[l], o.points[k])) return true;
            return Contains(o.points[0]) || o.Contains(points[0]);
        }

        /// <summary>Distance along a ray (unit direction, or zero to test the origin only) to where it meets the shape; 0 when it starts inside.</summary>
        public bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance)
        {
            distance = 0f;
            if (Contains(origin)) return true;
            if (dir == Vector2.zero) return false;
            float best = float.PositiveInfinity;
            if (isCircle)
            {
                Vector2 f = origin - center;
                float b = Vector2.Dot(f, dir), disc = b * b - (f.sqrMagnitude - radius * radius);
                if (disc >= 0f) { float t = -b - (float)Math.Sqrt(disc); if (t >= 0f) best = t; }
            }
            else
            {
                for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                {
                    Vector2 a = points[j], e = points[i] - a, ao = a - origin;
                    float denom = Cross(dir, e);
                    if (Math.Abs(denom) < 1e-12f) continue; // parallel: the neighbouring edges catch it
                    float t = Cross(ao, e) / denom, u = Cross(ao, dir) / denom;
                    if (t >= 0f && u >= 0f && u <= 1f && t < best) best = t;
                }
            }
            if (best > maxDistance) return false;
            distance = best;
            return true;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static float SegmentDistanceSq(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0f;
            return (a + ab * t - p).sqrMagnitude;
        }

        static bool SegmentsIntersect(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
            if (((d1 > 0f && d2 < 0f) || (d1 < 0f && d2 > 0f)) && ((d3 > 0f && d4 < 0f) || (d3 < 0f && d4 > 0f))) return true;
            // touching or collinear cases
            return (d1 == 0f && SegmentDistanceSq(c, a, b) < 1e-10f) || (d2 == 0f && SegmentDistanceSq(d, a, b) < 1e-10f)
                || (d3 == 0f && SegmentDistanceSq(a, c, d) < 1e-10f) || (d4 == 0f && SegmentDistanceSq(b, c, d) < 1e-10f);
        }
    }
}
