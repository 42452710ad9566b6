// Stand-in for the Unity engine: legacy Animation (clips with a length, play/queue/stop, no curves) and audio state (AudioClip, AudioSource, AudioListener); nothing is animated or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public sealed class AnimationClip : Object
{
    [SerializeField] internal float m_Length;
    // seconds, set by StandInEngine.SetClipLength
    public float length => m_Length;
    public bool legacy { get; set; } = true;
}

public sealed class AnimationState
{
    internal AnimationState() { }
}

public sealed class Animation : Behaviour
{
    [SerializeField] AnimationClip m_Animation;
    [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
    [SerializeField] List<string> m_Names = new List<string>();
    [SerializeField] bool m_PlayAutomatically = true;
    readonly Queue<string> queued = new Queue<string>();
    string playing;
    double started;
    public AnimationClip clip { get => m_Animation; set { m_Animation = value; if (value != null && !m_Clips.Contains(value)) AddClip(value, value.name); } }
    public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }
    public void AddClip(AnimationClip clip, string newName)
    {
        if (clip == null) return;
        int i = m_Names.IndexOf(newName);
        if (i >= 0) m_Clips[i] = clip; else { m_Clips.Add(clip); m_Names.Add(newName); }
    }
    AnimationClip GetClip(string name) { int i = m_Names.IndexOf(name); return i >= 0 ? m_Clips[i] : null; }
    // moves on through finished clips and the queue; true while something plays
    bool Advance()
    {
        // Each clip plays once for its length and then gives way to the queue; this stub has no
        // wrap mode, unlike Unity, where a looping clip keeps playing.
        while (playing != null)
        {
            var c = GetClip(playing);
            if (c == null) { playing = null; break; }
            double end = started + c.length;
            if (Time.timeAsDouble + 1e-6 < end) return true;
            playing = queued.Count > 0 ? queued.Dequeue() : null;
            started = end;
        }
        return false;
    }
    public bool isPlaying => Advance();
    public bool IsPlaying(string name) => Advance() && playing == name;
    public bool Play()
    {
        if (m_Animation == null) return false;
        int i = m_Clips.IndexOf(m_Animation);
        return Play(i >= 0 ? m_Names[i] : m_Animation.name);
    }
    public bool Play(string animation)
    {
        if (GetClip(animation) == null) { Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!\nPlease attach an animation clip with the name '{animation}' or call this function only for existing animations."); return false; }
        queued.Clear();
        playing = animation;
        started = Time.timeAsDouble;
        return true;
    }
    public AnimationState PlayQueued(string animation)
    {
        if (GetClip(animation) == null) return null;
        if (!Advance()) Play(animation); else queued.Enqueue(animation);
        // The returned state is an empty object in this stub, unlike Unity, whose AnimationState
        // carries time, speed and weight.
        return new AnimationState();
    }
    public void Stop() { playing = null; queued.Clear(); }
    internal override void OnEngineEnable() { if (m_PlayAutomatically && m_Animation != null && !isPlaying) Play(); }
    internal override void OnEngineDisable() => Stop();
}

public sealed class AudioClip : Object
{
    [SerializeField] int m_Samples, m_Frequency = 44100;
    AudioClip() { }
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
    {
        if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("Invalid AudioClip parameters");
        return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
    }
    public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0;
}

public class AudioListener : Behaviour
{
    public static bool pause { get; set; }
}

// plays in real (unscaled) time; AudioListener.pause holds the clock
public class AudioSource : Behaviour
{
    [SerializeField] AudioClip m_Clip;
    bool playing;
    double elapsed;
    static readonly HashSet<AudioSource> active = new HashSet<AudioSource>();
    public AudioClip clip { get => m_Clip; set => m_Clip = value; }
    public bool isPlaying => playing;
    public float time => playing && m_Clip != null ? (float)Math.Min(elapsed, m_Clip.length) : 0;
    public void Play()
    {
        if (destroyed || !enabled || !go.activeInHierarchy || go.isAsset || m_Clip == null) return;
        playing = true;
        elapsed = 0;
        active.Add(this);
    }
    public void Stop() { playing = false; elapsed = 0; active.Remove(this); }
    /// <summary>
    /// Enabling the source plays any set clip in this stub, ignoring playOnAwake, which Unity
    /// checks.
    /// </summary>
    internal override void OnEngineEnable() { if (m_Clip != null) Play(); }
    internal override void OnEngineDisable() => Stop();
    internal static void Tick()
    {
        double dt = Time.unscaledDeltaTime;
        foreach (var s in new List<AudioSource>(active))
        {
            if (s.destroyed) { active.Remove(s); continue; }
            if (AudioListener.pause) continue;
            if (s.playing)
            {
                s.elapsed += dt;
                // A clip always stops at its end here; Unity's AudioSource can loop it, which this
                // stub lacks.
                if (s.m_Clip == null || s.elapsed >= s.m_Clip.length) { s.playing = false; s.elapsed = 0; }
            }
            if (!s.playing) active.Remove(s);
        }
    }
    internal static void ResetAll() => active.Clear();
}
