// Stand-in for the Unity engine: 3D physics queries (Collider, BoxCollider, Physics.Raycast).
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Finds the nearest hit by trying each registered, usable collider whose layer is in the mask and
/// sorting the hits by distance; unlike Unity's, this RaycastHit has no surface normal.
/// </summary>
public struct RaycastHit
{
    public Vector3 point { get; set; }
    public float distance { get; set; }
    public Collider collider { get; set; }
    public Transform transform => collider != null ? collider.transform : null;
}

public class Collider : Component
{
    internal bool Usable => !destroyed && go.activeInHierarchy && !go.isAsset;
    // distance along the unit direction, or -1; a ray starting inside does not hit (as in Unity)
    internal virtual float Cast(Vector3 o, Vector3 d) => -1;
}

public class BoxCollider : Collider
{
    [SerializeField] Vector3 m_Center, m_Size = Vector3.one;
    public Vector3 center { get => m_Center; set => m_Center = value; }
    public Vector3 size { get => m_Size; set => m_Size = value; }
    internal override float Cast(Vector3 o, Vector3 d)
    {
        var t = transform;
        var lo = t.InverseTransformPoint(o) - m_Center;
        var ld = t.InverseTransformVector(d);
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        bool any = false;
        for (int i = 0; i < 3; i++)
        {
            float h = Math.Abs(m_Size[i]) / 2;
            if (Math.Abs(ld[i]) < 1e-12f) { if (Math.Abs(lo[i]) > h) return -1; continue; }
            float t1 = (-h - lo[i]) / ld[i], t2 = (h - lo[i]) / ld[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tmin) { tmin = t1; any = true; }
            tmax = Math.Min(tmax, t2);
        }
        return !any || tmin > tmax || tmin < 0 ? -1 : tmin;
    }
}

public static class Physics
{
    public const int DefaultRaycastLayers = -5;
    static readonly List<Collider> all = new List<Collider>();
    internal static void ResetWorld() => all.Clear();
    internal static void Register(Collider c) { all.RemoveAll(x => x.destroyed); all.Add(c); }
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
        var hits = new List<RaycastHit>();
        var d = ray.direction;
        if (d != Vector3.zero)
            foreach (var c in all.ToArray())
            {
                if (!c.Usable || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Cast(ray.origin, d);
                if (t >= 0 && t <= maxDistance) hits.Add(new RaycastHit { point = ray.origin + d * t, distance = t, collider = c });
            }
        hits.Sort((a, b) => a.distance.CompareTo(b.distance));
        hitInfo = hits.Count > 0 ? hits[0] : default;
        return hits.Count > 0;
    }
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
}
