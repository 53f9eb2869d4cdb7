// Stand-in for the Unity engine's physics (not rebuilt): Physics.Raycast onto BoxColliders (the
// nearest to the camera wins), 2D colliders with OverlapPoint (a disabled one overlaps nothing),
// Rigidbody2D velocity and AddForce moving the body each frame, and OnCollisionEnter2D when two
// enabled 2D colliders begin to overlap. No collision response: bodies pass through each other.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Approximates Unity physics by scanning Engine's scene objects on each call. Raycast tests
    /// BoxColliders as axis-aligned boxes. Physics2D.Step moves each object's Rigidbody2D, then
    /// tests every pair of enabled 2D colliders where at least one has a body. It sends
    /// OnCollisionEnter2D only on the step a pair starts touching, and it tracks pairs by component
    /// id.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    /// <summary>A box in the object's local units (NGUI pixels under the UI root).</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center;
        /// <summary>
        /// Unity's BoxCollider defaults to a size of one unit on each axis, whereas this stub
        /// starts at 100 by 100 by 0.
        /// </summary>
        public Vector3 size = new Vector3(100, 100, 0);
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The ray runs along +z from the camera; the enabled box of an active object nearest the
        /// camera wins, and of two at the same depth the one made later (drawn on top).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // ray.direction is never read and there is no layer mask, whereas Unity's Raycast
            // follows the ray in any direction.
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (var go in Engine.SceneObjects())
                foreach (var c in go.components)
                    if (c is BoxCollider box && box.enabled && !box.destroyed)
                    {
                        var t = box.transform;
                        var s = t.lossyScale;
                        var centre = t.TransformPoint(box.center);
                        float hx = Math.Abs(box.size.x * s.x) / 2, hy = Math.Abs(box.size.y * s.y) / 2;
                        if (hx == 0 || hy == 0) continue;
                        if (Math.Abs(ray.origin.x - centre.x) > hx || Math.Abs(ray.origin.y - centre.y) > hy) continue;
                        float d = centre.z - Math.Abs(box.size.z * s.z) / 2 - ray.origin.z;
                        if (d < 0 || d > maxDistance) continue;
                        if (found && d > hitInfo.distance) continue;
                        found = true;
                        hitInfo = new RaycastHit { collider = box, distance = d };
                    }
            return found;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        internal Vector2 Centre { get { return transform.TransformPoint(offset); } }
        internal abstract Vector2 HalfExtents { get; }
        public abstract bool OverlapPoint(Vector2 point);

        internal bool Overlaps(Collider2D other)
        {
            if (this is CircleCollider2D a && other is CircleCollider2D b)
                return (a.Centre - b.Centre).magnitude <= a.WorldRadius + b.WorldRadius;
            var d = Centre - other.Centre;
            var e = HalfExtents;
            var f = other.HalfExtents;
            return Math.Abs(d.x) <= e.x + f.x && Math.Abs(d.y) <= e.y + f.y;
        }
    }

    /// <summary>A polygon in local units; pairs are tested by its bounding box.</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-50, -50), new Vector2(50, -50), new Vector2(50, 50), new Vector2(-50, 50) };

        internal override Vector2 HalfExtents
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(points.Max(p => Math.Abs(p.x)) * Math.Abs(s.x), points.Max(p => Math.Abs(p.y)) * Math.Abs(s.y));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var s = transform.lossyScale;
            if (!enabled || s.x == 0 || s.y == 0) return false;
            var c = Centre;
            var p = new Vector2((point.x - c.x) / s.x, (point.y - c.y) / s.y);
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
                if ((points[i].y > p.y) != (points[j].y > p.y)
                    && p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        /// <summary>
        /// Unity's default radius is 0.5.
        /// </summary>
        public float radius = 50f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 HalfExtents { get { return new Vector2(WorldRadius, WorldRadius); } }
        public override bool OverlapPoint(Vector2 point) { return enabled && (point - Centre).magnitude <= WorldRadius; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        /// <summary>Linear drag: the share of speed lost per second.</summary>
        public float drag;
        Vector2 force;

        public void AddForce(Vector2 f) { force += f; }

        internal void Step(float dt)
        {
            // No gravity is applied here, whereas a dynamic Rigidbody2D in Unity falls under
            // gravity unless its gravity scale is zero.
            velocity += force / mass * dt;
            force = Vector2.zero;
            velocity *= Math.Max(0f, 1f - drag * dt);
            transform.position = transform.position + (Vector3)(velocity * dt);
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    internal static class Physics2D
    {
        static HashSet<(int, int)> touching = new HashSet<(int, int)>();

        internal static void Step(float dt)
        {
            var live = Engine.SceneObjects().ToList();
            foreach (var go in live)
            {
                var body = go.GetComponent<Rigidbody2D>();
                if (body != null) body.Step(dt);
            }
            var colliders = live.SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (a.GetComponent<Rigidbody2D>() == null && b.GetComponent<Rigidbody2D>() == null) continue;
                    if (!a.Overlaps(b)) continue;
                    var key = (a.id, b.id);
                    now.Add(key);
                    if (touching.Contains(key)) continue;
                    Send(a, b);
                    Send(b, a);
                }
            touching = now;
        }

        static void Send(Collider2D to, Collider2D other)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            var collision = new Collision2D { collider = other };
            foreach (var c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && mb.awakened)
                {
                    var r = Engine.Invoke(mb, "OnCollisionEnter2D", collision);
                    if (r is IEnumerator e) mb.StartCoroutine(e);
                }
        }
    }
}
