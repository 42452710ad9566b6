// Stand-in for the Unity engine: 2D physics (Collider2D, Box/CircleCollider2D, Rigidbody2D, Physics2D queries, trigger messages).
// No collision response: bodies move by velocity with linear drag; triggers are detected each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Rigidbody2D, Collider2D and Physics2D share a registry that Ensure rebuilds only after a change,
/// and both the queries and the per-step trigger pass read from it; unlike Unity, RigidbodyType2D
/// has no Static value and RaycastHit2D has no normal or fraction.
/// </summary>
public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1 }
public enum ForceMode2D { Force = 0, Impulse = 1 }

internal struct Shape2D
{
    public bool circle;
    public Vector2 c, ax, ay, h, min, max;
    public float r;
    public bool Contains(Vector2 p)
    {
        var d = p - c;
        if (circle) return d.sqrMagnitude <= r * r;
        return Math.Abs(Vector2.Dot(d, ax)) <= h.x + 1e-6f && Math.Abs(Vector2.Dot(d, ay)) <= h.y + 1e-6f;
    }
    public static bool Overlap(in Shape2D a, in Shape2D b)
    {
        if (a.max.x < b.min.x || b.max.x < a.min.x || a.max.y < b.min.y || b.max.y < a.min.y) return false;
        if (a.circle && b.circle) { float rr = a.r + b.r; return (a.c - b.c).sqrMagnitude <= rr * rr; }
        if (a.circle) return BoxCircle(b, a);
        if (b.circle) return BoxCircle(a, b);
        var d = b.c - a.c;
        foreach (var n in new[] { a.ax, a.ay, b.ax, b.ay })
        {
            float ra = a.h.x * Math.Abs(Vector2.Dot(a.ax, n)) + a.h.y * Math.Abs(Vector2.Dot(a.ay, n));
            float rb = b.h.x * Math.Abs(Vector2.Dot(b.ax, n)) + b.h.y * Math.Abs(Vector2.Dot(b.ay, n));
            if (Math.Abs(Vector2.Dot(d, n)) > ra + rb) return false;
        }
        return true;
    }
    static bool BoxCircle(in Shape2D box, in Shape2D cir)
    {
        var d = cir.c - box.c;
        float lx = Mathf.Clamp(Vector2.Dot(d, box.ax), -box.h.x, box.h.x), ly = Mathf.Clamp(Vector2.Dot(d, box.ay), -box.h.y, box.h.y);
        return (box.c + box.ax * lx + box.ay * ly - cir.c).sqrMagnitude <= cir.r * cir.r;
    }
    // distance along the unit direction to the shape, 0 when the origin is inside; -1 on a miss
    public float Ray(Vector2 o, Vector2 dir, float maxDist)
    {
        if (Contains(o)) return 0;
        if (circle)
        {
            var m = o - c;
            float b = Vector2.Dot(m, dir), disc = b * b - (m.sqrMagnitude - r * r);
            if (disc < 0) return -1;
            float t = -b - (float)Math.Sqrt(disc);
            return t < 0 || t > maxDist ? -1 : t;
        }
        var lo = new Vector2(Vector2.Dot(o - c, ax), Vector2.Dot(o - c, ay));
        var ld = new Vector2(Vector2.Dot(dir, ax), Vector2.Dot(dir, ay));
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        for (int i = 0; i < 2; i++)
        {
            if (Math.Abs(ld[i]) < 1e-9f) { if (Math.Abs(lo[i]) > h[i]) return -1; continue; }
            float t1 = (-h[i] - lo[i]) / ld[i], t2 = (h[i] - lo[i]) / ld[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tmin) tmin = t1;
            tmax = Math.Min(tmax, t2);
        }
        return tmin > tmax || tmin < 0 || tmin > maxDist ? -1 : tmin;
    }
}

public class Collider2D : Behaviour
{
    [SerializeField] bool m_IsTrigger;
    [SerializeField] Vector2 m_Offset;
    internal bool inGrid;
    internal Shape2D shape;
    internal Rigidbody2D body;
    public bool isTrigger { get => m_IsTrigger; set { m_IsTrigger = value; Physics2D.Dirty(); } }
    public Vector2 offset { get => m_Offset; set { m_Offset = value; Changed(); } }
    internal void Changed() { if (inGrid) Physics2D.Dirty(); }
    internal bool Usable => !destroyed && m_Enabled && go.activeInHierarchy && !go.isAsset;
    internal virtual Shape2D ComputeShape() => Finish(new Shape2D { circle = true, c = transform.position, r = 0 });
    internal Shape2D Finish(Shape2D s)
    {
        if (s.circle) { s.min = s.c - new Vector2(s.r, s.r); s.max = s.c + new Vector2(s.r, s.r); }
        else
        {
            float ex = Math.Abs(s.ax.x) * s.h.x + Math.Abs(s.ay.x) * s.h.y, ey = Math.Abs(s.ax.y) * s.h.x + Math.Abs(s.ay.y) * s.h.y;
            s.min = s.c - new Vector2(ex, ey);
            s.max = s.c + new Vector2(ex, ey);
        }
        return s;
    }
    public Bounds bounds
    {
        get
        {
            if (!Usable) return new Bounds();
            var s = ComputeShape();
            var b = new Bounds();
            float z = transform.position.z;
            b.SetMinMax(new Vector3(s.min.x, s.min.y, z), new Vector3(s.max.x, s.max.y, z));
            return b;
        }
    }
}

public class BoxCollider2D : Collider2D
{
    [SerializeField] Vector2 m_Size = Vector2.one;
    public Vector2 size { get => m_Size; set { m_Size = value; Changed(); } }
    internal override Shape2D ComputeShape()
    {
        var t = transform;
        var ls = t.lossyScale;
        float a = t.rotation.eulerAngles.z * Mathf.Deg2Rad, cs = (float)Math.Cos(a), sn = (float)Math.Sin(a);
        return Finish(new Shape2D
        {
            c = t.TransformPoint(offset), ax = new Vector2(cs, sn), ay = new Vector2(-sn, cs),
            h = new Vector2(Math.Abs(m_Size.x * ls.x) / 2, Math.Abs(m_Size.y * ls.y) / 2),
        });
    }
}

public class CircleCollider2D : Collider2D
{
    [SerializeField] float m_Radius = 0.5f;
    public float radius { get => m_Radius; set { m_Radius = value; Changed(); } }
    internal override Shape2D ComputeShape()
    {
        var t = transform;
        var ls = t.lossyScale;
        return Finish(new Shape2D { circle = true, c = t.TransformPoint(offset), r = m_Radius * Math.Max(Math.Abs(ls.x), Math.Abs(ls.y)) });
    }
}

public class Rigidbody2D : Component
{
    [SerializeField] RigidbodyType2D m_BodyType;
    [SerializeField] float m_LinearDrag, m_GravityScale = 1;
    Vector2 v;
    public RigidbodyType2D bodyType { get => m_BodyType; set { m_BodyType = value; Physics2D.Dirty(); } }
    public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
    public float drag { get => m_LinearDrag; set => m_LinearDrag = Math.Max(0, value); }
    // kept but not applied: the game is seen from above
    public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
    public Vector2 velocity { get => v; set => v = value; }
    public Vector2 position
    {
        get => transform.position;
        set { var t = transform; t.position = new Vector3(value.x, value.y, t.position.z); }
    }
    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
    {
        if (m_BodyType != RigidbodyType2D.Dynamic) return;
        // every body has the default mass, 1
        v += mode == ForceMode2D.Force ? force * Time.fixedDeltaTime : force;
    }
    internal bool Usable => !destroyed && go.activeInHierarchy && !go.isAsset;
    internal void Step(float dt)
    {
        if (m_BodyType == RigidbodyType2D.Dynamic) v *= 1f / (1f + dt * m_LinearDrag);
        if (v != Vector2.zero) position = position + v * dt;
    }
}

public struct RaycastHit2D
{
    public Collider2D collider { get; set; }
    public Vector2 point { get; set; }
    public float distance { get; set; }
    public Transform transform => collider != null ? collider.transform : null;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public static class Physics2D
{
    public const int DefaultRaycastLayers = -5;
    static readonly bool[,] ignored = new bool[32, 32];
    public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { ignored[layer1, layer2] = ignored[layer2, layer1] = ignore; }
    // the world: dynamic colliders (with a rigidbody) checked one by one, static ones in a uniform grid
    const float Cell = 4f;
    static bool dirty = true;
    static readonly List<Collider2D> all = new List<Collider2D>(), dyn = new List<Collider2D>(), statics = new List<Collider2D>(), big = new List<Collider2D>();
    static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
    static readonly Dictionary<long, List<Collider2D>> grid = new Dictionary<long, List<Collider2D>>();
    static Dictionary<long, (Collider2D a, Collider2D b)> touching = new Dictionary<long, (Collider2D, Collider2D)>();
    static int stamp;
    static readonly Dictionary<Collider2D, int> seen = new Dictionary<Collider2D, int>();
    internal static void Dirty() => dirty = true;
    internal static void ResetWorld()
    {
        all.Clear(); dyn.Clear(); statics.Clear(); big.Clear(); bodies.Clear(); grid.Clear(); touching.Clear(); seen.Clear();
        Array.Clear(ignored, 0, ignored.Length);
        dirty = true;
    }
    internal static void Register(Component c) { if (c is Collider2D col) all.Add(col); else if (c is Rigidbody2D rb) bodies.Add(rb); dirty = true; }
    static Rigidbody2D BodyOf(Collider2D c)
    {
        for (var t = c.transform; t != null; t = t.parentT)
            foreach (var k in t.go.comps) if (k is Rigidbody2D rb && !rb.destroyed) return rb;
        return null;
    }
    static long Key(int x, int y) => ((long)x << 32) ^ (uint)y;
    static void Ensure()
    {
        if (!dirty) return;
        dirty = false;
        all.RemoveAll(c => c.destroyed);
        bodies.RemoveAll(b => b.destroyed);
        dyn.Clear(); statics.Clear(); big.Clear(); grid.Clear();
        foreach (var c in all)
        {
            c.inGrid = false;
            if (!c.Usable) continue;
            c.body = BodyOf(c);
            if (c.body != null) { dyn.Add(c); continue; }
            c.shape = c.ComputeShape();
            c.inGrid = true;
            statics.Add(c);
            int x0 = (int)Math.Floor(c.shape.min.x / Cell), x1 = (int)Math.Floor(c.shape.max.x / Cell), y0 = (int)Math.Floor(c.shape.min.y / Cell), y1 = (int)Math.Floor(c.shape.max.y / Cell);
            if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > 64) { big.Add(c); continue; }
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                {
                    if (!grid.TryGetValue(Key(x, y), out var l)) grid[Key(x, y)] = l = new List<Collider2D>();
                    l.Add(c);
                }
        }
    }
    static IEnumerable<Collider2D> StaticsNear(Vector2 min, Vector2 max)
    {
        long cells = (long)(Math.Floor(max.x / Cell) - Math.Floor(min.x / Cell) + 1) * (long)(Math.Floor(max.y / Cell) - Math.Floor(min.y / Cell) + 1);
        if (float.IsInfinity(min.x + min.y + max.x + max.y) || cells > statics.Count || cells > 4096) { foreach (var c in statics) yield return c; yield break; }
        int s = ++stamp;
        foreach (var c in big) { seen[c] = s; yield return c; }
        int x0 = (int)Math.Floor(min.x / Cell), x1 = (int)Math.Floor(max.x / Cell), y0 = (int)Math.Floor(min.y / Cell), y1 = (int)Math.Floor(max.y / Cell);
        for (int x = x0; x <= x1; x++)
            for (int y = y0; y <= y1; y++)
                if (grid.TryGetValue(Key(x, y), out var l))
                    foreach (var c in l) if (!seen.TryGetValue(c, out var v) || v != s) { seen[c] = s; yield return c; }
    }
    // usable colliders on the mask that may touch the box min..max, in creation order
    static List<Collider2D> Query(Vector2 min, Vector2 max, int mask)
    {
        Ensure();
        var r = new List<Collider2D>();
        foreach (var c in dyn) if (Fits(c, mask)) r.Add(c);
        foreach (var c in StaticsNear(min, max)) if (Fits(c, mask)) r.Add(c);
        r.Sort((a, b) => a.id.CompareTo(b.id));
        return r;
    }
    static bool Fits(Collider2D c, int mask) => c.Usable && (mask & (1 << c.gameObject.layer)) != 0;
    static Shape2D ShapeOf(Collider2D c) => c.inGrid ? c.shape : c.ComputeShape();
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
    {
        var dir = direction.normalized;
        var hits = new List<RaycastHit2D>();
        if (dir == Vector2.zero || distance < 0) return default;
        var end = origin + dir * (float.IsInfinity(distance) ? 1e7f : distance);
        foreach (var c in Query(Vector2.Min(origin, end), Vector2.Max(origin, end), layerMask))
        {
            float t = ShapeOf(c).Ray(origin, dir, distance);
            if (t >= 0) hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t });
        }
        hits.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance) : a.collider.id.CompareTo(b.collider.id));
        return hits.Count > 0 ? hits[0] : default;
    }
    static Collider2D[] Overlapping(Shape2D s, int mask)
    {
        var r = new List<Collider2D>();
        foreach (var c in Query(s.min, s.max, mask)) if (Shape2D.Overlap(s, ShapeOf(c))) r.Add(c);
        return r.ToArray();
    }
    public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
    {
        foreach (var c in Query(point, point, layerMask)) if (ShapeOf(c).Contains(point)) return c;
        return null;
    }
    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        => Overlapping(new Shape2D { circle = true, c = point, r = radius, min = point - new Vector2(radius, radius), max = point + new Vector2(radius, radius) }, layerMask);
    public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
    {
        float a = angle * Mathf.Deg2Rad, cs = (float)Math.Cos(a), sn = (float)Math.Sin(a);
        var s = new Shape2D { c = point, ax = new Vector2(cs, sn), ay = new Vector2(-sn, cs), h = new Vector2(Math.Abs(size.x) / 2, Math.Abs(size.y) / 2) };
        float ex = Math.Abs(cs) * s.h.x + Math.Abs(sn) * s.h.y, ey = Math.Abs(sn) * s.h.x + Math.Abs(cs) * s.h.y;
        s.min = point - new Vector2(ex, ey);
        s.max = point + new Vector2(ex, ey);
        return Overlapping(s, layerMask);
    }
    internal static void Step(float dt)
    {
        Ensure();
        foreach (var b in bodies.ToArray()) if (b.Usable) b.Step(dt);
        Ensure();
        var now = new Dictionary<long, (Collider2D a, Collider2D b)>();
        var shapes = new Shape2D[dyn.Count];
        for (int i = 0; i < dyn.Count; i++) shapes[i] = dyn[i].ComputeShape();
        for (int i = 0; i < dyn.Count; i++)
        {
            var a = dyn[i];
            for (int j = i + 1; j < dyn.Count; j++)
            {
                var b = dyn[j];
                // A pair with no trigger on either side is skipped, so no messages are sent for
                // contacts between two solid colliders, where Unity would raise
                // OnCollisionEnter2D, OnCollisionStay2D and OnCollisionExit2D.
                if (a.body == b.body || !(a.isTrigger || b.isTrigger) || !Interacts(a, b)) continue;
                if (Shape2D.Overlap(shapes[i], shapes[j])) Add(now, a, b);
            }
            foreach (var s in StaticsNear(shapes[i].min, shapes[i].max))
                if ((a.isTrigger || s.isTrigger) && Interacts(a, s) && Shape2D.Overlap(shapes[i], s.shape)) Add(now, a, s);
        }
        var old = touching;
        touching = now;
        var keys = new List<long>(old.Keys);
        keys.Sort();
        foreach (var k in keys) if (!now.ContainsKey(k)) { var p = old[k]; Send(p.a, p.b, 2); Send(p.b, p.a, 2); }
        keys = new List<long>(now.Keys);
        keys.Sort();
        foreach (var k in keys)
        {
            var p = now[k];
            int kind = old.ContainsKey(k) ? 1 : 0;
            if (!p.a.Usable || !p.b.Usable) continue;
            Send(p.a, p.b, kind);
            Send(p.b, p.a, kind);
        }
    }
    static bool Interacts(Collider2D a, Collider2D b) => !ignored[a.gameObject.layer & 31, b.gameObject.layer & 31];
    static void Add(Dictionary<long, (Collider2D, Collider2D)> d, Collider2D a, Collider2D b)
    {
        if (a.id > b.id) (a, b) = (b, a);
        d[((long)a.id << 32) | (uint)b.id] = (a, b);
    }
    // kind 0 enter, 1 stay, 2 exit: to the collider's object and, if it differs, its rigidbody's object
    static void Send(Collider2D self, Collider2D other, int kind)
    {
        if (self.destroyed || !self.go.activeInHierarchy) return;
        Deliver(self.go, other, kind);
        var rb = self.body;
        if (rb != null && !rb.destroyed && rb.go != self.go && rb.go.activeInHierarchy) Deliver(rb.go, other, kind);
    }
    static void Deliver(GameObject g, Collider2D other, int kind)
    {
        foreach (var c in g.comps.ToArray())
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.awoken) continue;
            var m = Life.Of(mb.GetType());
            Life.Call(mb, kind == 0 ? m.Enter : kind == 1 ? m.Stay : m.Exit, other);
        }
    }
}
