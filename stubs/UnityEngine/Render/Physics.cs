// Stand-in for UnityEngine colliders, rigidbodies, Physics and RaycastHit (Unity engine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Raycasts test each enabled, active collider found in the scene against its world-space
    /// axis-aligned bounding box, unlike Unity, which hits the exact box, sphere or capsule shape.
    /// Only mesh colliders are tested triangle by triangle, and 2D distances are also taken between
    /// bounding boxes.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5 }
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f, min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                var local = new Vector3(center.x + ((i & 1) == 0 ? -h.x : h.x), center.y + ((i & 2) == 0 ? -h.y : h.y), center.z + ((i & 4) == 0 ? -h.z : h.z));
                Vector3 w = t.TransformPoint(local);
                if (i == 0) { min = w; max = w; continue; }
                min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }

        internal Bounds FitMesh(out bool found)
        {
            var f = GetComponent<MeshFilter>();
            found = f != null && f.sharedMesh != null;
            return found ? f.sharedMesh.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 1));
        }
    }

    public class BoxCollider : Collider
    {
        Vector3? m_Center, m_Size;

        void Fit()
        {
            if (m_Size.HasValue) return;
            Bounds b = FitMesh(out _);
            m_Center = b.center; m_Size = b.size;
        }

        public Vector3 center { get { Fit(); return m_Center.Value; } set { Fit(); m_Center = value; } }
        public Vector3 size { get { Fit(); return m_Size.Value; } set { Fit(); m_Size = value; } }
        public override Bounds bounds => WorldBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        Vector3? m_Center; float m_Radius = -1f;

        void Fit()
        {
            if (m_Center.HasValue) return;
            Bounds b = FitMesh(out bool found);
            m_Center = b.center;
            m_Radius = found ? 0.5f * Mathf.Max(b.size.x, Mathf.Max(b.size.y, b.size.z)) : 0.5f;
        }

        public Vector3 center { get { Fit(); return m_Center.Value; } set { Fit(); m_Center = value; } }
        public float radius { get { Fit(); return m_Radius; } set { Fit(); m_Radius = value; } }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh; bool m_Set;

        public Mesh sharedMesh
        {
            get
            {
                if (!m_Set) { var f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Set = true; }
        }

        public override Bounds bounds
        {
            get
            {
                Mesh m = sharedMesh;
                return m == null ? new Bounds(transform.position, Vector3.zero) : WorldBox(transform, m.bounds.center, m.bounds.size);
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var all = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var hits = new List<RaycastHit>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                float d; Vector3 n;
                bool hit = c is MeshCollider mc ? IntersectMesh(ray, mc, out d, out n) : IntersectBox(ray, c.bounds, out d, out n);
                if (hit && d <= maxDistance)
                    hits.Add(new RaycastHit { point = ray.origin + ray.direction * d, normal = n, distance = d, collider = c });
            }
            // Hits come back sorted nearest first, unlike Unity, whose RaycastAll gives no
            // guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // A mesh collider is hit on the front faces of its triangles (the engine's queries skip back faces).
        static bool IntersectMesh(Ray ray, MeshCollider c, out float dist, out Vector3 normal)
        {
            dist = float.PositiveInfinity; normal = Vector3.zero;
            Mesh m = c.sharedMesh;
            if (m == null) return false;
            Vector3[] v = System.Array.ConvertAll(m.vertices, c.transform.TransformPoint); int[] t = m.triangles;
            bool hit = false;
            Vector3 ro = ray.origin, rd = ray.direction;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a;
                Vector3 face = Vector3.Cross(e1, e2);
                if (Vector3.Dot(rd, face) >= 0f) continue;
                Vector3 p = Vector3.Cross(rd, e2), o = ro - a, q = Vector3.Cross(o, e1);
                float inv = 1f / Vector3.Dot(e1, p), u = Vector3.Dot(o, p) * inv, w = Vector3.Dot(rd, q) * inv, s = Vector3.Dot(e2, q) * inv;
                if (u < 0f || w < 0f || u + w > 1f || s < 0f || s >= dist) continue;
                dist = s; normal = face.normalized; hit = true;
            }
            return hit;
        }

        static bool IntersectBox(Ray ray, Bounds b, out float dist, out Vector3 normal)
        {
            dist = 0f; normal = Vector3.zero;
            Vector3 ro = ray.origin, rd = ray.direction, bmin = b.min, bmax = b.max;
            float[] o = { ro.x, ro.y, ro.z }, d = { rd.x, rd.y, rd.z }, min = { bmin.x, bmin.y, bmin.z }, max = { bmax.x, bmax.y, bmax.z };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = o[i], di = d[i], lo = min[i], hi = max[i];
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            dist = tmin;
            normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Vector3 w = transform.rotation * torque;
            // Force and Acceleration are both treated as an acceleration over a fixed 0.02 s step
            // and added to angularVelocity at once. Unity instead divides Force by the inertia
            // tensor, uses the fixed timestep and applies the torque in the next physics step.
            float dt = 0.02f;
            switch (mode)
            {
                case ForceMode.Force: case ForceMode.Acceleration: w = w * dt; break;
            }
            Vector3 v = angularVelocity + w;
            angularVelocity = v.magnitude > maxAngularVelocity ? v.normalized * maxAngularVelocity : v;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public ColliderDistance2D Distance(Collider2D collider)
        {
            Bounds a = bounds, b = collider.bounds;
            float gx = Mathf.Max(a.min.x - b.max.x, b.min.x - a.max.x);
            float gy = Mathf.Max(a.min.y - b.max.y, b.min.y - a.max.y);
            // The gap is measured between axis-aligned bounds, and isValid is always true, unlike
            // Unity, which measures the collider shapes and also fills in points and a normal.
            float d = (gx > 0f && gy > 0f ? Mathf.Sqrt(gx * gx + gy * gy) : Mathf.Max(gx, gy));
            return new ColliderDistance2D { distance = d, isValid = true };
        }
    }

    public struct ColliderDistance2D
    {
        public float distance { get; set; }
        public bool isValid { get; set; }
        public bool isOverlapped => distance < 0f;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public float edgeRadius { get; set; }

        public override Bounds bounds
        {
            get
            {
                Bounds b = Collider.WorldBox(transform, new Vector3(offset.x, offset.y, 0f), new Vector3(size.x, size.y, 0f));
                Vector3 s = transform.lossyScale;
                float e = edgeRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
                return new Bounds(b.center, b.size + new Vector3(e, e, 0f) * 2f);
            }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
    }
}
