// Stand-in for the Unity engine: Transform (parent chain, sibling order, local/world pose with cached matrices).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component, IEnumerable
{
    [SerializeField] internal Vector3 lp;
    [SerializeField] internal Quaternion lr = Quaternion.identity;
    [SerializeField] internal Vector3 ls = Vector3.one;
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    bool valid, invValid;
    Vector3 wpos, wscale;
    Quaternion wrot;
    M3 lin, inv;
    protected internal Transform() { awoken = true; }
    void Invalidate()
    {
        if (go != null) foreach (var c in go.comps) if (c is Collider2D col && col.inGrid) Physics2D.Dirty();
        if (!valid) return;
        valid = false;
        invValid = false;
        foreach (var ch in children) ch.Invalidate();
    }
    void Compute()
    {
        if (valid) return;
        var local = M3.TRS(lr, ls);
        if (parentT == null) { wpos = lp; wrot = lr; wscale = ls; lin = local; }
        else
        {
            parentT.Compute();
            wpos = parentT.wpos + parentT.lin.Mul(lp);
            wrot = parentT.wrot * lr;
            wscale = Vector3.Scale(parentT.wscale, ls);
            lin = parentT.lin.Mul(local);
        }
        valid = true;
        invValid = false;
    }
    M3 Inv() { Compute(); if (!invValid) { inv = lin.Inverse(); invValid = true; } return inv; }
    public Vector3 localPosition { get => lp; set { lp = value; Invalidate(); } }
    public Quaternion localRotation { get => lr; set { lr = value.normalized; Invalidate(); } }
    public Vector3 localScale { get => ls; set { ls = value; Invalidate(); } }
    public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 position
    {
        get { Compute(); return wpos; }
        set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); Invalidate(); }
    }
    public Quaternion rotation
    {
        get { Compute(); return wrot; }
        set { lr = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).normalized; Invalidate(); }
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale { get { Compute(); return wscale; } }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 TransformPoint(Vector3 p) { Compute(); return wpos + lin.Mul(p); }
    public Vector3 InverseTransformPoint(Vector3 p) => Inv().Mul(p - position);
    public Vector3 InverseTransformVector(Vector3 v) => Inv().Mul(v);
    public Transform parent { get => parentT; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, parentT)) return;
        if (!Alive(p)) p = null;
        for (var a = p; a != null; a = a.parentT) if (a == this) { Debug.LogError("Cannot set a transform as a child of itself"); return; }
        bool wasActive = go.activeInHierarchy;
        Vector3 wp = position, sc = lossyScale;
        Quaternion wr = rotation;
        var from = parentT != null ? parentT.children : StandInEngine.roots;
        int at = from.LastIndexOf(this);
        if (at >= 0) from.RemoveAt(at);
        parentT = p;
        if (p != null) p.children.Add(this); else StandInEngine.roots.Add(this);
        if (p != null && p.go.isAsset) MarkAsset(go);
        if (worldPositionStays)
        {
            lp = p == null ? wp : p.InverseTransformPoint(wp);
            lr = (p == null ? wr : Quaternion.Inverse(p.rotation) * wr).normalized;
            var ps = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(ps.x != 0 ? sc.x / ps.x : sc.x, ps.y != 0 ? sc.y / ps.y : sc.y, ps.z != 0 ? sc.z / ps.z : sc.z);
        }
        valid = true;
        Invalidate();
        Physics2D.Dirty();
        bool nowActive = go.activeInHierarchy;
        if (!wasActive && nowActive) Life.Activate(go); else if (wasActive && !nowActive) Life.Deactivate(go);
    }
    internal static void MarkAsset(GameObject g)
    {
        g.isAsset = true;
        foreach (var c in g.comps) { if (c is Behaviour b) b.enabledCalled = false; if (c is MonoBehaviour mb) Life.StopCoroutines(mb); }
        foreach (var ch in g.tr.children) MarkAsset(ch.go);
    }
    public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
    public int childCount => children.Count;
    public Transform GetChild(int index) => index >= 0 && index < children.Count ? children[index] : throw new UnityException("Transform child out of bounds");
    List<Transform> Siblings => parentT != null ? parentT.children : StandInEngine.roots;
    public int GetSiblingIndex() { int n = 0; foreach (var t in Siblings) { if (t == (object)this) return n; if (!t.destroyed) n++; } return -1; }
    public void SetSiblingIndex(int index)
    {
        var s = Siblings;
        s.Remove(this);
        s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
    }
    public Transform Find(string n)
    {
        var t = this;
        foreach (var part in n.Split('/'))
        {
            if (part.Length == 0) continue;
            if (part == "..") { t = t.parentT; if (t == null) return null; continue; }
            t = t.children.Find(c => c.go.name == part);
            if (t == null) return null;
        }
        return t;
    }
    public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }
}

// 3x3 linear part of a transform (rotation times scale), row-major
internal struct M3
{
    float a, b, c, d, e, f, g, h, i;
    internal static M3 TRS(Quaternion q, Vector3 s)
    {
        Vector3 x = q * new Vector3(s.x, 0, 0), y = q * new Vector3(0, s.y, 0), z = q * new Vector3(0, 0, s.z);
        return new M3 { a = x.x, b = y.x, c = z.x, d = x.y, e = y.y, f = z.y, g = x.z, h = y.z, i = z.z };
    }
    internal Vector3 Mul(Vector3 v) => new Vector3(a * v.x + b * v.y + c * v.z, d * v.x + e * v.y + f * v.z, g * v.x + h * v.y + i * v.z);
    internal M3 Mul(M3 m) => new M3
    {
        a = a * m.a + b * m.d + c * m.g, b = a * m.b + b * m.e + c * m.h, c = a * m.c + b * m.f + c * m.i,
        d = d * m.a + e * m.d + f * m.g, e = d * m.b + e * m.e + f * m.h, f = d * m.c + e * m.f + f * m.i,
        g = g * m.a + h * m.d + i * m.g, h = g * m.b + h * m.e + i * m.h, i = g * m.c + h * m.f + i * m.i,
    };
    internal M3 Inverse()
    {
        float A = e * i - f * h, B = -(d * i - f * g), C = d * h - e * g, det = a * A + b * B + c * C;
        if (Math.Abs(det) < 1e-20f) return new M3();
        float k = 1 / det;
        return new M3
        {
            a = A * k, b = -(b * i - c * h) * k, c = (b * f - c * e) * k,
            d = B * k, e = (a * i - c * g) * k, f = -(a * f - c * d) * k,
            g = C * k, h = -(a * h - b * g) * k, i = (a * e - b * d) * k,
        };
    }
}
