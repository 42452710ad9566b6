// Stand-in for the Unity engine: 3D physics queries (Collider, BoxCollider, SphereCollider, CapsuleCollider, Rigidbody state, Physics.Raycast, LayerMask).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static string LayerToName(int layer) => layer >= 0 && layer < names.Length ? names[layer] ?? "" : "";
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
        public static int GetMask(params string[] layerNames) { int m = 0; foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);
        internal bool Usable => !destroyed && m_Enabled && go.activeInHierarchy && !go.isAsset;
        /// <summary>Distance along the unit direction, or -1; a ray starting inside does not hit (as in Unity).</summary>
        internal virtual float Cast(Vector3 o, Vector3 d, out Vector3 normal) { normal = Vector3.zero; return -1; }
        internal virtual Bounds LocalBounds => new Bounds();
        public Bounds bounds => Rendering.WorldBounds(transform, LocalBounds);
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Usable) return false;
            float t = Cast(ray.origin, ray.direction, out var n);
            if (t < 0 || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = n, distance = t, collider = this };
            return true;
        }
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        /// <summary>Slab test of a ray against a box given in the transform's local space (rotation and lossy scale respected).</summary>
        internal float CastLocalBox(Vector3 o, Vector3 d, Vector3 center, Vector3 size, out Vector3 normal)
        {
            normal = Vector3.zero;
            var t = transform; var lo = t.InverseTransformPoint(o) - center; var ld = t.InverseTransformVector(d);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(size[i]) / 2;
                if (Math.Abs(ld[i]) < 1e-12f) { if (Math.Abs(lo[i]) > h) return -1; continue; }
                float t1 = (-h - lo[i]) / ld[i], t2 = (h - lo[i]) / ld[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tmin) { tmin = t1; axis = i; sign = -Math.Sign(ld[i]); }
                tmax = Math.Min(tmax, t2);
            }
            if (axis < 0 || tmin > tmax || tmin < 0) return -1;
            var ln = Vector3.zero; ln[axis] = sign;
            normal = t.TransformDirection(ln).normalized;
            return tmin;
        }
        internal static float CastSphere(Vector3 o, Vector3 d, Vector3 c, float r, out Vector3 normal)
        {
            normal = Vector3.zero;
            var m = o - c; float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - r * r;
            if (cc <= 0) return -1;
            float disc = b * b - cc;
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return -1;
            normal = (o + d * t - c).normalized; return t;
        }
        internal float Scale => Math.Max(Math.Abs(transform.lossyScale.x), Math.Max(Math.Abs(transform.lossyScale.y), Math.Abs(transform.lossyScale.z)));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center, m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override float Cast(Vector3 o, Vector3 d, out Vector3 n) => CastLocalBox(o, d, m_Center, m_Size, out n);
        internal override Bounds LocalBounds => new Bounds(m_Center, m_Size);
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override float Cast(Vector3 o, Vector3 d, out Vector3 n) => CastSphere(o, d, transform.TransformPoint(m_Center), m_Radius * Scale, out n);
        internal override Bounds LocalBounds => new Bounds(m_Center, Vector3.one * (2 * m_Radius));
    }

    /// <summary>Hit as its bounding box in local space (the rounded ends are not modelled).</summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f, m_Height = 2;
        [SerializeField] int m_Direction = 1;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }
        internal override Bounds LocalBounds { get { var s = Vector3.one * (2 * m_Radius); s[m_Direction] = Math.Max(m_Height, 2 * m_Radius); return new Bounds(m_Center, s); } }
        internal override float Cast(Vector3 o, Vector3 d, out Vector3 n) => CastLocalBox(o, d, m_Center, LocalBounds.size, out n);
    }

    /// <summary>3D rigidbody: state only, not simulated.</summary>
    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1, m_Drag, m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true, m_IsKinematic;
        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = value; }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void MovePosition(Vector3 position) => transform.position = position;
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!m_IsKinematic) velocity += mode == ForceMode.Impulse ? force / m_Mass : mode == ForceMode.VelocityChange ? force : force / (mode == ForceMode.Force ? m_Mass : 1) * Time.fixedDeltaTime; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        static readonly List<Collider> all = new List<Collider>();
        internal static void ResetWorld() => all.Clear();
        internal static void Register(Collider c) { all.RemoveAll(x => x.destroyed); all.Add(c); }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var d = ray.direction;
            if (d == Vector3.zero) return hits.ToArray();
            foreach (var c in all.ToArray())
            {
                if (!c.Usable || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                float t = c.Cast(ray.origin, d, out var n);
                if (t >= 0 && t <= maxDistance) hits.Add(new RaycastHit { point = ray.origin + d * t, normal = n, distance = t, collider = c });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var h = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = h.Length > 0 ? h[0] : default;
            return h.Length > 0;
        }
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) => Linecast(start, end, out _, layerMask);
    }
}
