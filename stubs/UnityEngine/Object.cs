// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour), Instantiate/Destroy and the serialising clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// The members of a destroyed object go on working in this stub; for example, SetActive just
/// returns. In Unity, most member access on a destroyed object throws MissingReferenceException.
/// </summary>
public class Object
{
    static int nextId;
    internal int id = ++nextId;
    internal bool destroyed;
    [SerializeField] string m_Name = "";
    internal virtual string NameGet() => m_Name;
    internal virtual void NameSet(string v) => m_Name = v ?? "";
    public string name { get => NameGet(); set => NameSet(value); }
    internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
    public static implicit operator bool(Object o) => Alive(o);
    public static bool operator ==(Object a, Object b)
    {
        bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
        if (an && bn) return true;
        if (an) return b.destroyed;
        if (bn) return a.destroyed;
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o == null ? destroyed : ReferenceEquals(this, o);
    public override int GetHashCode() => id;
    public override string ToString() => $"{name} ({GetType().FullName})";
    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t)
    {
        if (Alive(obj)) StandInEngine.destroyQueue.Add((obj, Time.timeAsDouble + Math.Max(0, t)));
    }
    public static void DontDestroyOnLoad(Object target)
    {
        var go = target as GameObject ?? (target as Component)?.gameObject;
        // For a child object, this stub marks the root of its hierarchy and says nothing. Unity
        // logs a warning that DontDestroyOnLoad only works for root GameObjects or components on
        // them.
        if (go != null) go.transform.root.gameObject.keep = true;
    }
    public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, (position, rotation));
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, (position, rotation));
    public static T FindObjectOfType<T>() where T : Object { foreach (var o in Life.FindAll(typeof(T))) return (T)o; return null; }
    public static T[] FindObjectsOfType<T>() where T : Object => Life.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal Transform tr;
    [SerializeField] internal bool m_IsActive = true;
    [SerializeField] string m_Tag = "Untagged";
    [SerializeField] int m_Layer;
    internal bool isAsset, keep;
    public GameObject(string name) : this(name, null) { }
    internal GameObject(string name, Transform parent)
    {
        this.name = name;
        tr = new Transform();
        Attach(tr);
        StandInEngine.objects.Add(this);
        if (parent == null) StandInEngine.roots.Add(tr); else { tr.parentT = parent; parent.children.Add(tr); }
    }
    internal void Attach(Component c) { c.go = this; comps.Add(c); }
    public Transform transform => tr;
    /// <summary>
    /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for any other
    /// value.
    /// </summary>
    public int layer { get => m_Layer; set { m_Layer = value; Physics2D.Dirty(); } }
    /// <summary>
    /// Any string is accepted here, and null becomes "Untagged". Unity throws a UnityException for
    /// a tag that is not defined in the project's tag list.
    /// </summary>
    public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
    public bool CompareTag(string t) => m_Tag == t;
    public bool activeSelf => m_IsActive;
    public bool activeInHierarchy { get { for (var t = tr; t != null; t = t.parentT) if (!t.go.m_IsActive) return false; return !destroyed; } }
    public void SetActive(bool value)
    {
        if (value == m_IsActive || destroyed) return;
        bool was = activeInHierarchy;
        m_IsActive = value;
        Physics2D.Dirty();
        if (!was && activeInHierarchy) Life.Activate(this);
        else if (was && !value) Life.Deactivate(this);
    }
    public T AddComponent<T>() where T : Component
    {
        // Here a request for a Transform returns the existing one. Unity refuses to add a second
        // Transform: it logs that such a component is already added and returns null.
        if (typeof(Transform).IsAssignableFrom(typeof(T))) return (T)(Component)tr;
        var c = (T)Activator.CreateInstance(typeof(T), true);
        Attach(c);
        Life.Registered(c);
        if (!StandInEngine.deferring && !isAsset && activeInHierarchy) Life.Wake(c);
        return c;
    }
    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) { foreach (var c in comps) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
    public T[] GetComponents<T>() { var l = new List<T>(); Collect(this, false, true, l); return l.ToArray(); }
    public T GetComponentInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(this, true, includeInactive, l, true); return l.Count > 0 ? l[0] : default; }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); Collect(this, true, includeInactive, l); return l.ToArray(); }
    public T GetComponentInParent<T>()
    {
        for (var t = tr; t != null; t = t.parentT)
            if (t.go.activeInHierarchy)
                foreach (var c in t.go.comps) if (!c.destroyed && c is T r) return r;
        return default;
    }
    static void Collect<T>(GameObject g, bool deep, bool includeInactive, List<T> into, bool first = false)
    {
        if (!includeInactive && !g.activeInHierarchy) return;
        foreach (var c in g.comps)
            if (!c.destroyed && c is T r) { into.Add(r); if (first) return; }
        if (!deep) return;
        foreach (var ch in g.tr.children.ToArray())
        {
            Collect(ch.go, true, includeInactive, into, first);
            if (first && into.Count > 0) return;
        }
    }
    public static GameObject Find(string name)
    {
        if (name == null) return null;
        bool rooted = name.StartsWith("/");
        var parts = name.Trim('/').Split('/');
        foreach (var g in StandInEngine.objects)
        {
            if (g.destroyed || g.isAsset || g.name != parts[parts.Length - 1] || !g.activeInHierarchy) continue;
            var t = g.tr;
            bool ok = true;
            for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parentT; ok = t != null && t.go.name == parts[i]; }
            if (ok && (!rooted || t.parentT == null)) return g;
        }
        return null;
    }
}

public class Component : Object
{
    internal GameObject go;
    internal bool awoken;
    internal override string NameGet() => go != null ? go.name : base.NameGet();
    internal override void NameSet(string v) { if (go != null) go.name = v; else base.NameSet(v); }
    public GameObject gameObject => go;
    public Transform transform => go?.tr;
    /// <summary>
    /// Read-only here. Unity's Component.tag also has a setter, which sets the tag of the
    /// component's GameObject.
    /// </summary>
    public string tag => go.tag;
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    internal virtual void OnEngineEnable() { }
    internal virtual void OnEngineDisable() { }
}

public class Behaviour : Component
{
    [SerializeField] internal bool m_Enabled = true;
    internal bool enabledCalled;
    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            if (this is Collider2D) Physics2D.Dirty();
            if (destroyed || !awoken || go == null || !go.activeInHierarchy || go.isAsset) return;
            if (value) Life.Enable(this); else Life.Disable(this);
        }
    }
    public bool isActiveAndEnabled => m_Enabled && go != null && go.activeInHierarchy;
}

internal static class Life
{
    internal sealed class Messages
    {
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnDestroy, Enter, Exit, Stay;
    }
    static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
    internal static Messages Of(Type t)
    {
        if (cache.TryGetValue(t, out var m)) return m;
        m = new Messages
        {
            Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), OnDisable = Find(t, "OnDisable"), Start = Find(t, "Start"),
            Update = Find(t, "Update"), FixedUpdate = Find(t, "FixedUpdate"), LateUpdate = Find(t, "LateUpdate"), OnDestroy = Find(t, "OnDestroy"),
            Enter = Find(t, "OnTriggerEnter2D", typeof(Collider2D)), Exit = Find(t, "OnTriggerExit2D", typeof(Collider2D)), Stay = Find(t, "OnTriggerStay2D", typeof(Collider2D)),
        };
        return cache[t] = m;
    }
    internal static MethodInfo Find(Type t, string name, Type arg = null)
    {
        const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var mi in t.GetMethods(F))
            {
                if (mi.Name != name || mi.IsGenericMethod) continue;
                var ps = mi.GetParameters();
                if (ps.Length == 0 || (arg != null && ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg))) return mi;
            }
        return null;
    }
    // calls a message; an exception is logged as Unity does and the frame goes on
    internal static object Call(Component c, MethodInfo mi, object arg = null)
    {
        if (mi == null || c.destroyed) return null;
        try { return mi.Invoke(c, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
    }
    internal static void Registered(Component c)
    {
        if (c is MonoBehaviour mb) StandInEngine.behaviours.Add(mb);
        if (c is Collider2D || c is Rigidbody2D) Physics2D.Register(c);
        else if (c is Collider col) Physics.Register(col);
        else if (c is Camera cam) Camera.Register(cam);
    }
    internal static void Wake(Component c)
    {
        if (c.destroyed || c.go.isAsset) return;
        if (!c.awoken)
        {
            c.awoken = true;
            if (c is MonoBehaviour) Call(c, Of(c.GetType()).Awake);
        }
        if (c is Behaviour b && b.m_Enabled && !b.enabledCalled && !c.destroyed && c.go.activeInHierarchy) Enable(b);
    }
    internal static void Enable(Behaviour b)
    {
        b.enabledCalled = true;
        b.OnEngineEnable();
        if (b is MonoBehaviour mb)
        {
            Call(mb, Of(mb.GetType()).OnEnable);
            if (!mb.started && !mb.startQueued && !mb.destroyed) { mb.startQueued = true; StandInEngine.startQueue.Add(mb); }
        }
    }
    internal static void Disable(Behaviour b)
    {
        if (!b.enabledCalled) return;
        b.enabledCalled = false;
        b.OnEngineDisable();
        if (b is MonoBehaviour mb) Call(mb, Of(mb.GetType()).OnDisable);
    }
    internal static void Activate(GameObject g)
    {
        if (StandInEngine.deferring || g.isAsset || g.destroyed || !g.activeInHierarchy) return;
        foreach (var c in g.comps.ToArray()) if (c.go == g) Wake(c);
        foreach (var ch in g.tr.children.ToArray()) if (ch.go.m_IsActive) Activate(ch.go);
    }
    internal static void Deactivate(GameObject g)
    {
        foreach (var c in g.comps.ToArray())
        {
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb) StopCoroutines(mb);
        }
        foreach (var ch in g.tr.children.ToArray()) if (ch.go.m_IsActive) Deactivate(ch.go);
    }
    internal static void StopCoroutines(MonoBehaviour mb)
    {
        foreach (var co in StandInEngine.coroutines) if (co.owner == mb) co.done = true;
    }
    internal static void DestroyNow(Object o)
    {
        if (!Object.Alive(o)) return;
        if (o is GameObject g)
        {
            if (g.activeInHierarchy) Deactivate(g);
            Kill(g);
            var t = g.tr;
            if (t.parentT != null) t.parentT.children.Remove(t);   // roots are compacted at the frame's end
            t.parentT = null;
            Physics2D.Dirty();
        }
        else if (o is Transform t) DestroyNow(t.go);
        else if (o is Component c)
        {
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.awoken && c is MonoBehaviour) Call(c, Of(c.GetType()).OnDestroy);
            c.destroyed = true;
            c.go.comps.Remove(c);
            if (c is Collider2D || c is Rigidbody2D) Physics2D.Dirty();
        }
        else o.destroyed = true;
    }
    static void Kill(GameObject g)
    {
        foreach (var ch in g.tr.children.ToArray()) Kill(ch.go);
        foreach (var c in g.comps.ToArray())
        {
            if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c.awoken && c is MonoBehaviour) Call(c, Of(c.GetType()).OnDestroy);
            c.destroyed = true;
        }
        g.destroyed = true;
    }
    internal static List<Object> FindAll(Type type)
    {
        var r = new List<Object>();
        foreach (var g in StandInEngine.objects)
        {
            if (g.destroyed || g.isAsset || !g.activeInHierarchy) continue;
            if (type.IsInstanceOfType(g)) r.Add(g);
            foreach (var c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) r.Add(c);
        }
        return r;
    }
}

// Instantiate: copies a hierarchy and its components the way Unity serialises them
internal static class Cloner
{
    internal static Object Clone(Object original, Transform parent, (Vector3 p, Quaternion r)? pose)
    {
        if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        var srcGo = original as GameObject ?? (original as Component)?.gameObject;
        if (srcGo == null)
        {
            var copy = original is Material mat ? new Material(mat) : (Object)Activator.CreateInstance(original.GetType(), true);
            if (!(original is Material)) CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
            copy.name = original.name + "(Clone)";
            if (original is Texture2D srcTex && copy is Texture2D ct) ct.CopyPixelsFrom(srcTex);
            return copy;
        }
        var map = new Dictionary<Object, Object>();
        var root = Make(srcGo, map, null);
        root.name = srcGo.name + "(Clone)";
        foreach (var kv in map) if (!(kv.Key is GameObject)) CopyFields(kv.Key, kv.Value, map, 0);
        foreach (var kv in map) if (kv.Value is Component c) Life.Registered(c);
        var rt = root.tr;
        var st = srcGo.tr;
        if (pose.HasValue) { rt.SetParent(parent, false); rt.position = pose.Value.p; rt.rotation = pose.Value.r; }
        else if (parent != null) rt.SetParent(parent, false);
        else if (st.parentT != null) { rt.localPosition = st.position; rt.localRotation = st.rotation; rt.localScale = st.lossyScale; }
        Physics2D.Dirty();
        Life.Activate(root);
        return map[original];
    }
    static GameObject Make(GameObject src, Dictionary<Object, Object> map, Transform parent)
    {
        var g = new GameObject(src.name, parent);
        map[src] = g;
        g.tag = src.tag;
        g.layer = src.layer;
        g.m_IsActive = src.m_IsActive;
        map[src.tr] = g.tr;
        foreach (var c in src.comps)
        {
            if (c is Transform || c.destroyed) continue;
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            g.Attach(n);
            map[c] = n;
        }
        foreach (var ch in src.tr.children) if (!ch.go.destroyed) Make(ch.go, map, g.tr);
        return g;
    }
    const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
    // the serialised fields: public or [SerializeField], not [NonSerialized], of a serialisable type
#pragma warning disable SYSLIB0050
    static List<FieldInfo> Fields(Type type)
    {
        if (fieldCache.TryGetValue(type, out var l)) return l;
        l = new List<FieldInfo>();
        for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(F))
                if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, true))
                    l.Add(f);
        return fieldCache[type] = l;
    }
#pragma warning restore SYSLIB0050
    static bool Serializable(Type t, bool collection)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
        if (t.IsArray) return collection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
        if (t.IsGenericType) return collection && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0], false);
        if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
        // This accepts every value type from the core library, including DateTime, decimal and
        // Guid. Unity's serializer skips fields of those types, so after an Instantiate in Unity
        // they keep their default values rather than being copied.
        if (t.IsValueType && (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly)) return true;
        if (t.Assembly == typeof(object).Assembly || t.IsGenericTypeDefinition) return false;
        return t.IsDefined(typeof(SerializableAttribute), false);
    }
    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        foreach (var f in Fields(src.GetType())) f.SetValue(dst, Copy(f.GetValue(src), f.FieldType, map, depth));
    }
    static object Copy(object v, Type t, Dictionary<Object, Object> map, int depth)
    {
        // Here a null field stays null in the copy, whatever its type. In Unity, a null string is
        // serialized as an empty string. A null array or List becomes an empty one, and a null
        // field of a [Serializable] class type becomes a new default instance.
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
        if (t.IsPrimitive || t.IsEnum || v is string) return v;
        if (t.IsArray)
        {
            var a = (Array)v;
            var et = t.GetElementType();
            var r = Array.CreateInstance(et, a.Length);
            for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), et, map, depth), i);
            return r;
        }
        if (v is IList list)
        {
            var et = t.GetGenericArguments()[0];
            var r = (IList)Activator.CreateInstance(t);
            foreach (var e in list) r.Add(Copy(e, et, map, depth));
            return r;
        }
        if (depth >= 10) return t.IsValueType ? v : null;
        if (t.IsValueType && (t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly)) return v;
        var n = Activator.CreateInstance(t, true);
        CopyFields(v, n, map, depth + 1);
        return n;
    }
}
