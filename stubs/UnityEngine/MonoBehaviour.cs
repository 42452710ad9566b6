// Stand-in for the Unity engine: MonoBehaviour, coroutines and their yield instructions, Invoke, and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// This MonoBehaviour has no StopCoroutine, CancelInvoke or IsInvoking. Unity's has all three,
/// while here only StopAllCoroutines ends coroutines and a scheduled Invoke cannot be cancelled.
/// </summary>
public class MonoBehaviour : Behaviour
{
    internal bool started, startQueued;
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (destroyed || !go.activeInHierarchy || go.isAsset)
        {
            Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
            return null;
        }
        var co = new Coroutine { owner = this };
        co.stack.Push(routine);
        StandInEngine.coroutines.Add(co);
        co.Step();
        return co;
    }
    public void StopAllCoroutines() => Life.StopCoroutines(this);
    public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        StandInEngine.invokes.Add(new StandInEngine.Invocation { owner = this, method = methodName, at = Time.timeAsDouble + Math.Max(0, time), rate = repeatRate, frame = Time.frameCount });
}

public class YieldInstruction { }

// a running coroutine; the wait state lives here, never in the (shareable) yield objects
public sealed class Coroutine : YieldInstruction
{
    internal enum Wait { Frame, Seconds, Realtime, EndOfFrame, Fixed, Other }
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    Wait wait;
    double until;
    Coroutine waitFor;
    int frame, phase;
    internal Coroutine() { }
    internal bool Due(int nowPhase)
    {
        if (done || !Object.Alive(owner)) return false;
        bool later = Time.frameCount > frame || phase < nowPhase;
        switch (wait)
        {
            case Wait.Fixed: return nowPhase == StandInEngine.PhaseFixed && later;
            case Wait.EndOfFrame: return nowPhase == StandInEngine.PhaseEndOfFrame && later;
            case Wait.Seconds: return nowPhase == StandInEngine.PhaseCoroutines && Time.frameCount > frame && Time.timeAsDouble + 1e-6 >= until;
            case Wait.Realtime: return nowPhase == StandInEngine.PhaseCoroutines && Time.frameCount > frame && Time.realtimeSinceStartupAsDouble + 1e-6 >= until;
            case Wait.Other: return nowPhase == StandInEngine.PhaseCoroutines && (waitFor == null || waitFor.done || !Object.Alive(waitFor.owner));
            default: return nowPhase == StandInEngine.PhaseCoroutines && Time.frameCount > frame;
        }
    }
    internal void Step()
    {
        while (!done)
        {
            if (!Object.Alive(owner)) { done = true; return; }
            var top = stack.Peek();
            bool moved;
            try { moved = top.MoveNext(); }
            catch (Exception e) { done = true; Debug.LogException(e); return; }
            if (!moved)
            {
                stack.Pop();
                if (stack.Count == 0) { done = true; return; }
                continue;
            }
            var y = top.Current;
            frame = Time.frameCount;
            phase = StandInEngine.phase;
            waitFor = null;
            switch (y)
            {
                case WaitForSeconds w: wait = Wait.Seconds; until = Time.timeAsDouble + w.m_Seconds; return;
                case WaitForSecondsRealtime r: wait = Wait.Realtime; until = Time.realtimeSinceStartupAsDouble + r.waitTime; return;
                case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
                case WaitForFixedUpdate _: wait = Wait.Fixed; return;
                case Coroutine c: if (c.done) continue; wait = Wait.Other; waitFor = c; return;
                case IEnumerator nested: stack.Push(nested); continue;
                default: wait = Wait.Frame; return;
            }
        }
    }
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal float m_Seconds;
    public WaitForSeconds(float seconds) { m_Seconds = seconds; }
}
public sealed class WaitForEndOfFrame : YieldInstruction { }
public sealed class WaitForFixedUpdate : YieldInstruction { }

public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}
public class WaitForSecondsRealtime : CustomYieldInstruction
{
    public float waitTime { get; set; }
    float until = -1;
    public WaitForSecondsRealtime(float time) { waitTime = time; }
    // the coroutine runner keeps its own deadline; this is for code that polls it directly
    public override bool keepWaiting
    {
        get
        {
            if (until < 0) until = Time.realtimeSinceStartup + waitTime;
            if (Time.realtimeSinceStartup < until) return true;
            until = -1;
            return false;
        }
    }
}
public sealed class WaitWhile : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => predicate();
}

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
/// <summary>
/// The header text is dropped here. Unity's HeaderAttribute keeps it in its public readonly field
/// header.
/// </summary>
public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
/// <summary>
/// The text is dropped here. Unity's TooltipAttribute keeps it in its public readonly field
/// tooltip.
/// </summary>
public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
/// <summary>
/// Both bounds are dropped here. Unity's RangeAttribute keeps them in its public readonly fields
/// min and max.
/// </summary>
public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

public class UnityException : Exception { public UnityException(string message) : base(message) { } }
