// Stand-in for the Unity engine: legacy Animation (clips with a length, play/queue/stop, no curves) and audio state (AudioClip, AudioSource, AudioListener); nothing is animated or heard.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length;
        [SerializeField] float m_FrameRate = 60;
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_Legacy = true;
        /// <summary>Seconds; settable here because the stand-in has no curves to measure.</summary>
        public float length { get => m_Length; set => m_Length = Math.Max(0, value); }
        public float frameRate { get => m_FrameRate; set => m_FrameRate = value; }
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public bool legacy { get => m_Legacy; set => m_Legacy = value; }
        public bool empty => m_Length <= 0;
    }

    public sealed class AnimationState
    {
        internal Animation owner;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float length => clip != null ? clip.length : 0;
        public float speed { get; set; } = 1;
        public WrapMode wrapMode { get; set; }
        public float weight { get; set; } = 1;
        public bool enabled { get => owner.IsPlaying(name); set { if (!value && owner.IsPlaying(name)) owner.Stop(name); } }
        public float time { get => owner.TimeOf(this); set => owner.SetTime(this, value); }
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Animation;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_Names = new List<string>();
        [SerializeField] bool m_PlayAutomatically = true;
        [SerializeField] WrapMode m_WrapMode;
        [SerializeField] bool m_AnimatePhysics;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly Queue<string> queued = new Queue<string>();
        string playing;
        double started;

        public AnimationClip clip { get => m_Animation; set { m_Animation = value; if (value != null && !m_Clips.Contains(value)) AddClip(value, value.name); } }
        public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }
        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
        public bool animatePhysics { get => m_AnimatePhysics; set => m_AnimatePhysics = value; }
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            int i = m_Names.IndexOf(newName);
            if (i >= 0) m_Clips[i] = clip; else { m_Clips.Add(clip); m_Names.Add(newName); }
            states.Remove(newName);
        }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame = false) => AddClip(clip, newName);
        public void RemoveClip(string clipName) { int i = m_Names.IndexOf(clipName); if (i >= 0) { m_Names.RemoveAt(i); m_Clips.RemoveAt(i); states.Remove(clipName); if (playing == clipName) Stop(); } }
        public void RemoveClip(AnimationClip clip) { int i = m_Clips.IndexOf(clip); if (i >= 0) RemoveClip(m_Names[i]); }
        public int GetClipCount() => m_Clips.Count;
        public AnimationClip GetClip(string name) { int i = m_Names.IndexOf(name); return i >= 0 ? m_Clips[i] : null; }
        public AnimationState this[string name] => State(name);
        AnimationState State(string name)
        {
            var c = GetClip(name);
            if (c == null) return null;
            if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { owner = this, clip = c, name = name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode };
            return s;
        }
        string DefaultName() { if (m_Animation == null) return null; int i = m_Clips.IndexOf(m_Animation); return i >= 0 ? m_Names[i] : m_Animation.name; }

        double Now => Time.timeAsDouble;
        /// <summary>Moves on through finished clips and the queue; true while something plays.</summary>
        bool Advance()
        {
            while (playing != null)
            {
                var s = State(playing);
                if (s == null) { playing = null; break; }
                if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever) return true;
                double end = started + s.length / Math.Max(1e-6, Math.Abs(s.speed));
                if (Now + 1e-6 < end) return true;
                playing = queued.Count > 0 ? queued.Dequeue() : null;
                started = end;
            }
            return false;
        }
        public bool isPlaying => Advance();
        public bool IsPlaying(string name) => Advance() && playing == name;
        public bool Play() => Play(PlayMode.StopSameLayer);
        public bool Play(PlayMode mode) { var n = DefaultName(); return n != null && Play(n, mode); }
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            if (State(animation) == null) { Debug.LogWarning($"The animation state {animation} could not be played because it couldn't be found!\nPlease attach an animation clip with the name '{animation}' or call this function only for existing animations."); return false; }
            queued.Clear(); playing = animation; started = Now;
            return true;
        }
        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queue) => PlayQueued(animation, queue, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            var s = State(animation);
            if (s == null) return null;
            if (queue == QueueMode.PlayNow || !Advance()) Play(animation, mode); else queued.Enqueue(animation);
            return s;
        }
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) => PlayQueued(animation, queue, mode);
        public void Blend(string animation, float targetWeight = 1, float fadeLength = 0.3f) { }
        public void Stop() { playing = null; queued.Clear(); }
        public void Stop(string name) { if (playing == name) Stop(); }
        public void Rewind() { if (playing != null) started = Now; }
        public void Rewind(string name) { if (playing == name) started = Now; }
        public void Sample() { }
        internal float TimeOf(AnimationState s) => Advance() && playing == s.name ? (float)(Now - started) * s.speed : 0;
        internal void SetTime(AnimationState s, float t) { if (Advance() && playing == s.name) started = Now - t / Math.Max(1e-6, Math.Abs(s.speed)); }
        public IEnumerator GetEnumerator() { foreach (var n in m_Names.ToArray()) yield return State(n); }
        internal override void OnEngineEnable() { if (m_PlayAutomatically && m_Animation != null && !isPlaying) Play(); }
        internal override void OnEngineDisable() => Stop();
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        float[] data;
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples < 0) throw new ArgumentException("Invalid AudioClip parameters");
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency };
        }
        public float length => m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0;
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;
        public bool LoadAudioData() => true;
        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data == null) this.data = new float[m_Samples * m_Channels];
            Array.Copy(data, 0, this.data, offsetSamples * m_Channels, Math.Min(data.Length, this.data.Length - offsetSamples * m_Channels));
            return true;
        }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data == null) { Array.Clear(data, 0, data.Length); return true; }
            Array.Copy(this.data, offsetSamples * m_Channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * m_Channels));
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
        public static float volume { get; set; } = 1;
    }

    /// <summary>Plays in real (unscaled) time; AudioListener.pause holds the clock of sources that do not ignore it.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1, m_Pitch = 1, m_SpatialBlend;
        [SerializeField] bool m_Loop, m_Mute, m_PlayOnAwake = true, m_IgnoreListenerPause;
        [SerializeField] int m_Priority = 128;
        bool playing, paused;
        double elapsed, oneShotLeft, delay;
        static readonly HashSet<AudioSource> active = new HashSet<AudioSource>();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public bool ignoreListenerPause { get => m_IgnoreListenerPause; set => m_IgnoreListenerPause = value; }
        public bool ignoreListenerVolume { get; set; }
        public int priority { get => m_Priority; set => m_Priority = value; }
        public bool isPlaying => (playing && !paused) || oneShotLeft > 0;
        public float time { get => playing && m_Clip != null ? (float)(m_Loop && m_Clip.length > 0 ? elapsed % m_Clip.length : Math.Min(elapsed, m_Clip.length)) : 0; set => elapsed = Math.Max(0, value); }
        public int timeSamples { get => m_Clip != null ? (int)(time * m_Clip.frequency) : 0; set => time = m_Clip != null ? (float)value / m_Clip.frequency : 0; }

        bool CanPlay => !destroyed && enabled && go.activeInHierarchy && !go.isAsset;
        public void Play() { if (!CanPlay || m_Clip == null) return; playing = true; paused = false; elapsed = 0; delay = 0; active.Add(this); }
        public void Play(ulong delay) { Play(); this.delay = m_Clip != null ? (double)delay / m_Clip.frequency : 0; }
        public void PlayDelayed(float delay) { Play(); this.delay = Math.Max(0, delay); }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (!CanPlay || clip == null) return; oneShotLeft = Math.Max(oneShotLeft, clip.length); active.Add(this); }
        public void Stop() { playing = false; paused = false; elapsed = 0; oneShotLeft = 0; active.Remove(this); }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() => paused = false;
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1)
        {
            var g = new GameObject("One shot audio");
            g.transform.position = position;
            var s = g.AddComponent<AudioSource>();
            s.clip = clip; s.volume = volume; s.Play();
            Destroy(g, clip.length);
        }
        internal override void OnEngineEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        internal override void OnEngineDisable() => Stop();

        /// <summary>Advances every playing source by one frame of real time.</summary>
        internal static void Tick()
        {
            double dt = Time.unscaledDeltaTime;
            foreach (var s in new List<AudioSource>(active))
            {
                if (s.destroyed) { active.Remove(s); continue; }
                if (AudioListener.pause && !s.m_IgnoreListenerPause) continue;
                if (s.oneShotLeft > 0) s.oneShotLeft = Math.Max(0, s.oneShotLeft - dt);
                if (s.playing && !s.paused)
                {
                    if (s.delay > 0) s.delay -= dt;
                    else
                    {
                        s.elapsed += dt * Math.Abs(s.m_Pitch);
                        if (!s.m_Loop && (s.m_Clip == null || s.elapsed >= s.m_Clip.length)) { s.playing = false; s.elapsed = 0; }
                    }
                }
                if (!s.playing && s.oneShotLeft <= 0) active.Remove(s);
            }
        }
        internal static void ResetAll() => active.Clear();
    }
}
