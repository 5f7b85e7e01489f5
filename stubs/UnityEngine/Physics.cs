// Stand-in for the Unity engine: colliders, layers and Physics.Raycast against the active colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The project's layer table: Unity's built-in layers and the game's own.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Field", "Start" };

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    /// <summary>
    /// Only the collider is filled in; Unity's RaycastHit also reports point, normal and distance,
    /// which this stub never computes.
    /// </summary>
    public struct RaycastHit
    {
        internal Collider hitCollider;
        public Collider collider { get { return hitCollider; } }
    }

    /// <summary>
    /// Only BoxCollider and SphereCollider give a ray test in this stub, so Unity's other collider
    /// shapes cannot be hit.
    /// </summary>
    public abstract class Collider : Component
    {
        internal static readonly List<Collider> live = new List<Collider>();

        internal override void Attach(GameObject owner)
        {
            base.Attach(owner);
            live.Add(this);
        }

        public bool enabled { get; set; } = true;
        public abstract Bounds bounds { get; }
        // Distance along the normalized world ray to the first surface in front of its origin.
        internal abstract bool Hit(Ray ray, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 c = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.PointToWorld(c);
                    for (int a = 0; a < 3; a++) { min[a] = Mathf.Min(min[a], w[a]); max[a] = Mathf.Max(max[a], w[a]); }
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 o = transform.PointToLocal(ray.origin) - center, d = transform.DirectionToLocal(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0f;
            for (int a = 0; a < 3; a++)
            {
                float half = Mathf.Abs(size[a]) * 0.5f;
                if (Mathf.Abs(d[a]) < 1e-9f)
                {
                    if (o[a] < -half || o[a] > half) return false;
                    continue;
                }
                float t1 = (-half - o[a]) / d[a], t2 = (half - o[a]) / d[a];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near < 0f) return false;
            distance = near;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        float WorldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        }

        public override Bounds bounds { get { float r = WorldRadius; return new Bounds(transform.PointToWorld(center), new Vector3(2 * r, 2 * r, 2 * r)); } }

        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 m = ray.origin - transform.PointToWorld(center);
            float r = WorldRadius, b = Vector3.Dot(m, ray.direction), c = Vector3.Dot(m, m) - r * r;
            distance = 0f;
            if (c <= 0f) return false;
            float disc = b * b - c;
            if (b > 0f || disc < 0f) return false;
            distance = -b - Mathf.Sqrt(disc);
            return true;
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = maxDistance;
            bool any = false;
            Collider.live.RemoveAll(x => x.destroyed);
            foreach (Collider c in Collider.live.ToArray())
            {
                float d;
                // Unity's Raycast can also skip trigger colliders; Collider here has no trigger
                // flag, so every enabled collider that is active in the hierarchy and on a layer
                // in the mask is tested.
                if (!c.enabled || (layerMask & (1 << c.go.layer)) == 0 || !c.go.activeInHierarchy || Engine.RootHandle(c.go) == 0) continue;
                if (!c.Hit(ray, out d) || d > best) continue;
                best = d;
                any = true;
                hitInfo = new RaycastHit { hitCollider = c };
            }
            return any;
        }
    }
}
