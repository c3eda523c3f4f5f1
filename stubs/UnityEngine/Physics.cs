// Stand-in for the Unity engine's physics (no Unity here): collider shapes in world space for raycasts, overlap
// queries and trigger messages; nothing is simulated, bodies move only when code moves them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only point, distance and collider are kept here; Unity's RaycastHit also has normal,
    /// transform and rigidbody, which this stub lacks.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    // A world shape is a core (point, segment or box) grown by a radius.
    public abstract class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();
        internal abstract Vector3 Core(Vector3 p);
        internal virtual float Radius => 0f;
        public abstract Bounds bounds { get; }
        public Vector3 ClosestPointOnBounds(Vector3 p) => bounds.ClosestPoint(p);
        internal Vector3 Scale { get { var s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }
        internal float Distance(Vector3 p) => (p - Core(p)).magnitude - Radius;
        // Round shapes: sphere tracing along the ray inside its span over the bounds; an origin inside gives no hit.
        internal virtual bool Cast(Ray ray, float max, out float t)
        {
            t = 0;
            var b = bounds;
            if (Distance(ray.origin) <= 0 || !Physics.Slab(ray.origin - b.center, ray.direction, b.extents, out float t0, out float t1) || t0 > max) return false;
            t = Mathf.Max(t0, 0f);
            for (int i = 0; i < 200 && t <= Mathf.Min(t1, max) + 1e-3f; i++)
            {
                Vector3 p = ray.GetPoint(t);
                float d = Distance(p);
                if (d < 1e-4f) return true;
                t += d;
            }
            return false;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Core(Vector3 p) => transform.TransformPoint(center);
        internal override float Radius { get { var s = Scale; return radius * Mathf.Max(s.x, s.y, s.z); } }
        public override Bounds bounds => new Bounds(Core(Vector3.zero), Vector3.one * (2 * Radius));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        internal override float Radius { get { var s = Scale; return radius * Mathf.Max(s[(direction + 1) % 3], s[(direction + 2) % 3]); } }
        void Ends(out Vector3 a, out Vector3 b)
        {
            Vector3 axis = Vector3.zero; axis[direction] = 1;
            float half = Mathf.Max(0f, height * Scale[direction] * 0.5f - Radius);
            Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis * half;
            a = c - d; b = c + d;
        }
        internal override Vector3 Core(Vector3 p)
        {
            Ends(out var a, out var b);
            Vector3 ab = b - a;
            float l = ab.sqrMagnitude;
            return l == 0 ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
        }
        public override Bounds bounds
        {
            get
            {
                Ends(out var a, out var b);
                var r = Vector3.one * Radius;
                var bb = new Bounds(a, r * 2); bb.Encapsulate(new Bounds(b, r * 2));
                return bb;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        Vector3 Half => Vector3.Scale(size, Scale) * 0.5f;
        internal override Vector3 Core(Vector3 p)
        {
            Quaternion r = transform.rotation; Vector3 c = transform.TransformPoint(center), h = Half;
            Vector3 l = Quaternion.Inverse(r) * (p - c);
            return c + r * new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
        }
        public override Bounds bounds
        {
            get
            {
                Quaternion r = transform.rotation; Vector3 h = Half, e = Vector3.zero;
                foreach (var ax in new[] { r * new Vector3(h.x, 0, 0), r * new Vector3(0, h.y, 0), r * new Vector3(0, 0, h.z) })
                    e += new Vector3(Mathf.Abs(ax.x), Mathf.Abs(ax.y), Mathf.Abs(ax.z));
                return new Bounds(transform.TransformPoint(center), e * 2);
            }
        }
        internal override bool Cast(Ray ray, float max, out float t)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            return Physics.Slab(inv * (ray.origin - transform.TransformPoint(center)), inv * ray.direction, Half, out t, out _) && t > 0 && t <= max;
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// A fixed table of layer names stands in for the project's layer settings; any other name,
        /// or null, gives -1, as Unity gives for an undefined layer.
        /// </summary>
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Player", "Portal" };
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2, DefaultRaycastLayers = ~IgnoreRaycastLayer, AllLayers = ~0;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        // Queries hit triggers too, as Unity's default (Physics.queriesHitTriggers).
        static IEnumerable<Collider> Live(int mask) =>
            Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (mask & 1 << c.gameObject.layer) != 0);

        // Ray against an axis-aligned box of half size h centred at the origin: entry and exit.
        internal static bool Slab(Vector3 o, Vector3 d, Vector3 h, out float t0, out float t1)
        {
            t0 = float.NegativeInfinity; t1 = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (Mathf.Abs(o[i]) > h[i]) return false; continue; }
                float a = (-h[i] - o[i]) / d[i], b = (h[i] - o[i]) / d[i];
                if (a > b) (a, b) = (b, a);
                t0 = Mathf.Max(t0, a);
                t1 = Mathf.Min(t1, b);
            }
            return t0 <= t1 && t1 >= 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool any = false;
            foreach (var c in Live(layerMask))
                if (CastOn(c, ray, maxDistance, out float t) && (!any || t < hitInfo.distance || t == 0))
                {
                    any = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
                }
            return any;
        }
        // A collider on a Screen Space - Camera canvas (a UI object's position is its screen pixel) stands just before the
        // main camera: a ray from it hits the collider where the ray's screen point falls inside (the later drawn on top).
        // One on another canvas is not in the world.
        static bool CastOn(Collider c, Ray ray, float max, out float t)
        {
            var canvas = c.transform.root.GetComponent<Canvas>();
            if (canvas == null) return c.Cast(ray, max, out t);
            // A hit on a canvas collider comes back at distance 0, with its point at the ray's
            // origin, unlike Unity's measured distance; Raycast's t == 0 test then lets the last
            // such hit win over any world hit.
            t = 0;
            if (canvas.renderMode != RenderMode.ScreenSpaceCamera || Camera.main == null) return false;
            Vector3 s = Camera.main.WorldToScreenPoint(ray.GetPoint(1));
            Bounds b = c.bounds;
            return s.x >= b.min.x && s.x <= b.max.x && s.y >= b.min.y && s.y <= b.max.y;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(new Ray(origin, direction), out hitInfo);

        public static Collider[] OverlapSphere(Vector3 position, float radius) => Live(AllLayers).Where(c => c.Distance(position) <= radius).ToArray();

        // Distance between two shapes: alternating projection between the convex cores.
        static bool Overlap(Collider a, Collider b)
        {
            if (!a.bounds.Intersects(b.bounds)) return false;
            Vector3 p = a.bounds.center, q = p;
            for (int i = 0; i < 24; i++) { q = b.Core(p); p = a.Core(q); }
            return (p - q).magnitude <= a.Radius + b.Radius + 1e-4f;
        }

        // Run once a frame after FixedUpdate: OnTriggerEnter to both sides of each new pair (one a trigger, one with a Rigidbody).
        internal static void StepTriggers()
        {
            var all = Live(AllLayers).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra != null && ra == rb || !Overlap(a, b)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a))) entered.Add((a, b));
                }
            // Only OnTriggerEnter is ever sent; Unity also sends OnTriggerStay and OnTriggerExit,
            // which this stub never does, so a pair that separates just drops out of touching.
            touching = now;
            foreach (var (a, b) in entered)
            {
                if (a && b) a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                if (a && b) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }

#pragma warning disable CA2255 // a library's module initializer: hooks the frame and CreatePrimitive before any use
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install() { Host.PhysicsStep += StepTriggers; GameObject.PrimitiveFactory += MakePrimitive; }
#pragma warning restore CA2255

        // GameObject.CreatePrimitive: the collider Unity gives each primitive (MeshFilter/MeshRenderer: Rendering.cs).
        static void MakePrimitive(GameObject go, PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                // Unity gives Plane and Quad a MeshCollider; this stub gives each a flat
                // BoxCollider of the same extent instead.
                case PrimitiveType.Plane: go.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10); break;
                case PrimitiveType.Quad: go.AddComponent<BoxCollider>().size = new Vector3(1, 1, 0); break;
            }
        }
    }
}
