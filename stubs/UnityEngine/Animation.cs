// Stand-in for the Unity engine's animation, sound and particle components (UnityEngine.Animation,
// AnimationState, AnimationClip, AnimationCurve, Keyframe, AudioSource, AudioClip,
// ParticleSystem): nothing is shown or heard; they keep their state, and a play lasts its clip's
// length so code that waits on it goes on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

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

        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < _keys.Count && _keys[i].time < key.time) i++;
            if (i < _keys.Count && _keys[i].time == key.time) return -1;
            _keys.Insert(i, key);
            return i;
        }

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
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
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
        public int layer;
        public WrapMode wrapMode;
        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    /// <summary>Plays named clips; a clip plays for its length (Loop clips until stopped).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        [SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

        internal override bool HasEngineTick { get { return true; } }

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

        public AnimationClip GetClip(string name) { AnimationState s = State(name); return s == null ? null : s.clip; }

        public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }

        public bool Play(string name, PlayMode mode)
        {
            AnimationState s = State(name);
            if (s == null) return false;
            foreach (AnimationState o in _states.Values) if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) o.enabled = false;
            s.enabled = true;
            // Time always restarts at zero here, while Unity's Play leaves an already playing clip
            // where it is and only stops the others.
            s.time = 0f;
            return true;
        }

        /// <summary>
        /// No blending happens: the clip starts at once as with Play, where Unity fades it in over
        /// time and fades the others out.
        /// </summary>
        public void CrossFade(string name) { Play(name); }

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
                    // A finished Once or Clamp clip stays at its end time here, while Unity
                    // rewinds a Once clip to its start when it stops.
                    s.time = s.length;
                }
            }
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing; isPlaying holds for the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        float _started = -1f;

        public void Play() { _started = Time.time; }
        public void Stop() { _started = -1f; }
    }

    /// <summary>Shows nothing; keeps play state and time (a non-looping system stops after its duration).</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public bool playOnAwake = true;
        public float playbackSpeed = 1f;
        public float startDelay;
        float _time;
        bool _playing, _started;

        internal override bool HasEngineTick { get { return true; } }

        public float time { get { return _time; } set { _time = value; } }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { _started = true; _playing = false; if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false); }
        public void Clear() { Clear(true); }
        /// <summary>
        /// The body is empty because no particles are kept, so unlike Unity nothing is removed and
        /// the time and play state stay as they were.
        /// </summary>
        public void Clear(bool withChildren) { }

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
