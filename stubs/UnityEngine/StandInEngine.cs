// Stand-in for the Unity engine: the harness. What real Unity has no public call for (running frames, registering
// scene set-ups, marking prefabs, feeding input, catching printed lines) lives only here, in StandInEngine.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class StandInEngine
{
    public static Action<string> Print = Console.WriteLine;
    public static bool QuitRequested;
    public static int ScreenWidth = 1920, ScreenHeight = 1080;
    public static Vector3 MousePosition { get; set; }
    // Input's Down/Up come from the change since the previous frame; a pressed key is down for the next frame only
    public static void SetMouseButton(int button, bool down) { if (button >= 0 && button < 3) mouseNow[button] = down; }
    public static void PressKey(KeyCode key) => keysPending.Add(key);
    public static void RegisterScene(int index, Action setUp, string name = null) { scenes[index] = setUp; if (name != null) sceneNames[index] = name; }
    // a prefab asset (and its children): outside the scene, no messages, not found, not simulated
    public static void MarkAsset(GameObject prefab)
    {
        if (prefab == null) return;
        Transform.MarkAsset(prefab);
        startQueue.RemoveAll(m => m.go.isAsset);
        Physics2D.Dirty();
    }
    public static void SetClipLength(AnimationClip clip, float seconds) => clip.m_Length = seconds;
    public static void Reset()
    {
        foreach (var g in objects) { foreach (var c in g.comps) c.destroyed = true; g.destroyed = true; }
        objects.Clear(); roots.Clear(); behaviours.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
        Physics2D.ResetWorld(); Physics.ResetWorld(); Camera.ResetAll(); AudioSource.ResetAll();
        pendingScene = null; sceneIndex = -1; deferring = false; phase = PhaseIdle; fixedAccumulator = 0;
        Time.ResetClock();
        keysPending.Clear(); keysNow.Clear(); keysPrev.Clear(); Array.Clear(mouseNow, 0, 3); Array.Clear(mousePrev, 0, 3); MousePosition = Vector3.zero;
        AudioListener.pause = false;
        QuitRequested = false;
        Application.targetFrameRate = -1;
        Debug.unityLogger.logEnabled = true;
        Random.Reseed();
        Application.ReadSettings();
        PlayerPrefs.Reload();
    }
    // loads the scene now, as the end-of-frame load does
    public static void LoadScene(int index)
    {
        Application.EnsureSettings();
        pendingScene = null;
        foreach (var t in roots.ToArray()) if (!t.go.keep && !t.go.isAsset) Life.DestroyNow(t.go);
        Compact();
        sceneIndex = index;
        Time.timeSinceLevelLoad = 0;
        if (scenes.TryGetValue(index, out var setUp) && setUp != null)
        {
            bool was = deferring; deferring = true;
            try { setUp(); }
            finally { deferring = was; }
            if (!deferring) foreach (var g in objects.ToArray()) Life.Activate(g);
        }
        else Debug.LogError($"Scene with build index {index} is not registered");
        Print("Scene loaded: " + index + (sceneNames.TryGetValue(index, out var n) ? " " + n : ""));
    }
    public static void RunFrames(int n)
    {
        Application.EnsureSettings();
        // Frames run back to back with no waiting, so neither wall time nor
        // Application.targetFrameRate paces them as in Unity.
        for (int i = 0; i < n && !QuitRequested; i++) Frame();
    }
    internal const int PhaseIdle = 0, PhaseFixed = 1, PhaseUpdate = 2, PhaseCoroutines = 3, PhaseLate = 4, PhaseEndOfFrame = 5;
    internal static int phase;
    internal static bool deferring;
    internal static int sceneIndex = -1;
    internal static int? pendingScene;
    internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
    internal static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string>();
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Transform> roots = new List<Transform>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Invocation> invokes = new List<Invocation>();
    internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
    internal sealed class Invocation { public MonoBehaviour owner; public string method; public double at; public float rate; public int frame; }
    internal static readonly bool[] mouseNow = new bool[3], mousePrev = new bool[3];
    internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>(), keysPrev = new HashSet<KeyCode>();
    static double fixedAccumulator;
    static void Frame()
    {
        Time.BeginFrame();
        keysNow.Clear(); keysNow.UnionWith(keysPending); keysPending.Clear();
        RunStarts();
        fixedAccumulator += Time.deltaTime;
        while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
        {
            fixedAccumulator -= Time.fixedDeltaTime;
            phase = PhaseFixed;
            Time.inFixed = true;
            try
            {
                Broadcast(m => m.FixedUpdate);
                Physics2D.Step(Time.fixedDeltaTime);
                ResumeCoroutines(PhaseFixed);
            }
            finally { Time.inFixed = false; }
            RunStarts();
        }
        if (Time.timeScale <= 0) fixedAccumulator = 0;
        phase = PhaseUpdate;
        Broadcast(m => m.Update);
        phase = PhaseCoroutines;
        RunInvokes();
        ResumeCoroutines(PhaseCoroutines);
        RunStarts();
        phase = PhaseLate;
        Broadcast(m => m.LateUpdate);
        phase = PhaseEndOfFrame;
        ResumeCoroutines(PhaseEndOfFrame);
        AudioSource.Tick();
        // pending destroys that are due (Destroy(obj) at the end of this frame, Destroy(obj, t) after t seconds)
        var due = destroyQueue.FindAll(d => d.at <= Time.timeAsDouble + 1e-6);
        destroyQueue.RemoveAll(d => d.at <= Time.timeAsDouble + 1e-6);
        foreach (var d in due) Life.DestroyNow(d.obj);
        Compact();
        phase = PhaseIdle;
        Array.Copy(mouseNow, mousePrev, 3);
        keysPrev.Clear(); keysPrev.UnionWith(keysNow);
        if (pendingScene.HasValue) LoadScene(pendingScene.Value);
    }
    static void RunStarts()
    {
        while (startQueue.Count > 0)
        {
            var batch = startQueue.ToArray(); startQueue.Clear();
            foreach (var mb in batch)
            {
                mb.startQueued = false;
                if (mb.destroyed || mb.started || !mb.enabledCalled) continue;
                mb.started = true;
                var r = Life.Call(mb, Life.Of(mb.GetType()).Start);
                if (r is System.Collections.IEnumerator e && !mb.destroyed && mb.go.activeInHierarchy) mb.StartCoroutine(e);
            }
        }
    }
    static void Broadcast(Func<Life.Messages, System.Reflection.MethodInfo> pick)
    {
        foreach (var mb in behaviours.ToArray())
        {
            if (mb.destroyed || !mb.started || !mb.enabledCalled || mb.go.isAsset) continue;
            var mi = pick(Life.Of(mb.GetType()));
            if (mi != null) Life.Call(mb, mi);
        }
    }
    static void ResumeCoroutines(int p)
    {
        foreach (var co in coroutines.ToArray()) if (co.Due(p)) co.Step();
        coroutines.RemoveAll(c => c.done || !Object.Alive(c.owner));
    }
    static void RunInvokes()
    {
        foreach (var inv in invokes.ToArray())
        {
            if (!Object.Alive(inv.owner)) { invokes.Remove(inv); continue; }
            if (Time.timeAsDouble + 1e-6 < inv.at || inv.frame >= Time.frameCount || !invokes.Contains(inv)) continue;
            if (inv.rate > 0) { inv.at += inv.rate; inv.frame = Time.frameCount; } else invokes.Remove(inv);
            var mi = Life.Find(inv.owner.GetType(), inv.method);
            if (mi == null) { Debug.LogError($"Trying to Invoke method: {inv.owner.GetType().Name}.{inv.method} couldn't be called."); continue; }
            var r = Life.Call(inv.owner, mi);
            if (r is System.Collections.IEnumerator e && Object.Alive(inv.owner)) inv.owner.StartCoroutine(e);
        }
    }
    static void Compact()
    {
        objects.RemoveAll(g => g.destroyed);
        roots.RemoveAll(t => t.destroyed);
        behaviours.RemoveAll(b => b.destroyed);
        coroutines.RemoveAll(c => c.done || !Object.Alive(c.owner));
        invokes.RemoveAll(i => !Object.Alive(i.owner));
    }
}
