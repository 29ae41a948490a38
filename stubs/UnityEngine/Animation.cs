// Stand-in for the Unity engine's animation, sound and particle components (UnityEngine.Animation,
// AnimationState, AnimationClip, Animator, AnimationCurve, Keyframe, AudioSource, AudioClip,
// ParticleSystem): nothing is shown or heard; they keep their state, and a play lasts its clip's
// length so code that waits on it goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    /// <summary>Keys joined by cubic Hermite segments using their tangents; clamped outside.</summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly List<Keyframe> _keys = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { foreach (Keyframe k in keys) AddKey(k); }

        public Keyframe[] keys { get { return _keys.ToArray(); } set { _keys.Clear(); foreach (Keyframe k in value) AddKey(k); } }
        public int length { get { return _keys.Count; } }
        public Keyframe this[int i] { get { return _keys[i]; } }

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < _keys.Count && _keys[i].time < key.time) i++;
            if (i < _keys.Count && _keys[i].time == key.time) return -1;
            _keys.Insert(i, key);
            return i;
        }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public float Evaluate(float t)
        {
            if (_keys.Count == 0) return 0f;
            if (t <= _keys[0].time) return _keys[0].value;
            Keyframe last = _keys[_keys.Count - 1];
            if (t >= last.time) return last.value;
            int i = 1;
            while (_keys[i].time < t) i++;
            Keyframe a = _keys[i - 1], b = _keys[i];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }

        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float k = (v1 - v0) / (t1 - t0);
            return new AnimationCurve(new Keyframe(t0, v0, 0f, k), new Keyframe(t1, v1, k, 0f));
        }

        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1)
        {
            return new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        }
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 30f;
        public WrapMode wrapMode;
    }

    /// <summary>One clip's playback state inside an Animation.</summary>
    public class AnimationState
    {
        internal Animation Owner;
        public AnimationClip clip;
        public string name;
        public bool enabled;
        public float time;
        public float speed = 1f;
        public float weight = 1f;
        public int layer;
        public WrapMode wrapMode;
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
    }

    /// <summary>Plays named clips; a clip plays for its length (Loop clips until stopped).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        [SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        internal override bool HasEngineTick { get { return true; } }

        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            AnimationState s;
            if (name == null) return null;
            if (!_states.TryGetValue(name, out s))
            {
                AnimationClip c = _clips.Find(x => x != null && x.name == name);
                if (c == null && clip != null && clip.name == name) c = clip;
                if (c == null) return null;
                s = new AnimationState { Owner = this, clip = c, name = name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
                _states[name] = s;
            }
            return s;
        }

        public void AddClip(AnimationClip c, string newName)
        {
            if (c == null) return;
            AnimationClip copy = (AnimationClip)c.CloneAsset();
            copy.name = newName;
            _clips.RemoveAll(x => x != null && x.name == newName);
            _clips.Add(copy);
            _states.Remove(newName);
        }

        public void RemoveClip(string name) { _clips.RemoveAll(x => x != null && x.name == name); _states.Remove(name); }
        public AnimationClip GetClip(string name) { AnimationState s = State(name); return s == null ? null : s.clip; }
        public int GetClipCount() { return _clips.Count; }

        public bool isPlaying { get { foreach (AnimationState s in _states.Values) if (s.enabled) return true; return false; } }
        public bool IsPlaying(string name) { AnimationState s; return _states.TryGetValue(name, out s) && s.enabled; }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

        public bool Play(string name, PlayMode mode)
        {
            AnimationState s = State(name);
            if (s == null) return false;
            foreach (AnimationState o in _states.Values) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
            s.enabled = true;
            s.time = 0f;
            return true;
        }

        public void CrossFade(string name) { Play(name); }
        public void CrossFade(string name, float fadeLength) { Play(name); }
        public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }
        public AnimationState PlayQueued(string name) { if (!isPlaying) Play(name); return State(name); }
        public void Stop() { foreach (AnimationState s in _states.Values) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = State(name); if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Sample() { }

        public IEnumerator GetEnumerator()
        {
            foreach (AnimationClip c in _clips) if (c != null) State(c.name);
            return new List<AnimationState>(_states.Values).GetEnumerator();
        }

        internal override void EngineTick()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            foreach (AnimationState s in _states.Values)
            {
                if (!s.enabled) continue;
                s.time += Time.deltaTime * s.speed;
                if (s.time >= s.length && s.wrapMode != WrapMode.Loop && s.wrapMode != WrapMode.PingPong && s.wrapMode != WrapMode.ClampForever)
                {
                    s.enabled = false;
                    s.time = s.length;
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public float length;
        internal int nameHash;
        public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
    }

    /// <summary>Keeps parameters and the state last asked to play (lasting StateLength seconds).</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        int _state;
        float _stateStart;
        public float speed = 1f;
        /// <summary>How long a played state lasts (there are no clips to measure).</summary>
        public float StateLength = 1f;

        public static int StringToHash(string name) { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; }

        public void SetFloat(string n, float v) { _floats[StringToHash(n)] = v; }
        public float GetFloat(string n) { float v; return _floats.TryGetValue(StringToHash(n), out v) ? v : 0f; }
        public void SetInteger(string n, int v) { _floats[StringToHash(n)] = v; }
        public int GetInteger(string n) { return (int)GetFloat(n); }
        public void SetBool(string n, bool v) { _bools[StringToHash(n)] = v; }
        public bool GetBool(string n) { bool v; return _bools.TryGetValue(StringToHash(n), out v) && v; }
        public void SetTrigger(string n) { _bools[StringToHash(n)] = true; }
        public void ResetTrigger(string n) { _bools[StringToHash(n)] = false; }
        public void Play(string state) { Play(state, -1, 0f); }
        public void Play(string state, int layer, float normalizedTime) { _state = StringToHash(state); _stateStart = Time.time - normalizedTime * StateLength; }
        public void CrossFade(string state, float duration) { Play(state); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            float t = StateLength > 0f ? (Time.time - _stateStart) * speed / StateLength : 1f;
            return new AnimatorStateInfo { nameHash = _state, length = StateLength, normalizedTime = t };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; }
        public int frequency { get; internal set; }
    }

    /// <summary>Plays nothing; isPlaying holds for the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        float _started = -1f;

        public bool isPlaying { get { return _started >= 0f && (loop || clip == null || Time.time - _started < clip.length); } }
        public float time { get { return isPlaying ? Time.time - _started : 0f; } set { if (isPlaying) _started = Time.time - value; } }
        public void Play() { _started = Time.time; }
        public void Stop() { _started = -1f; }
        public void Pause() { _started = -1f; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }

    /// <summary>Shows nothing; keeps play state and time (a non-looping system stops after its duration).</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float playbackSpeed = 1f;
        public bool enableEmission = true;
        public float startDelay;
        float _time;
        bool _playing, _started;

        internal override bool HasEngineTick { get { return true; } }

        public float time { get { return _time; } set { _time = value; } }
        public bool isPlaying { get { return _playing || (playOnAwake && !_started); } }
        public bool isStopped { get { return !isPlaying; } }
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { _started = _playing = true; if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { _started = true; _playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false); }
        public void Pause() { _started = true; _playing = false; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { _time += t; }
        public bool IsAlive() { return isPlaying; }
        public bool IsAlive(bool withChildren) { return isPlaying; }

        IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }

        internal override void EngineTick()
        {
            if (!gameObject.activeInHierarchy) return;
            if (!_started && playOnAwake) _started = _playing = true;
            if (!_playing) return;
            _time += Time.deltaTime * playbackSpeed;
            if (!loop && _time >= duration + startDelay) _playing = false;
        }
    }
}
