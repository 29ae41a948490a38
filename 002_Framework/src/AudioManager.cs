/*
 * Plays looping background music and sound effects on AudioSource components that all sit on one
 * GameObject kept across scene loads. Each AudioGroup records its sources, so a mute or volume
 * change reaches every source already made, and each new source starts from the group's current
 * settings. The music uses one source made on first use. Each sound path gets its own source,
 * which later plays of that path reuse.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;

/// <summary>
/// Plays the background music and the sound effects, each kind in its own group with one mute
/// switch. Clips are loaded by path through ResourceManager.
/// </summary>
public static class AudioManager
{
    /// <summary>
    /// Sources that share a mute switch and a volume.
    /// </summary>
    public class AudioGroup
    {
        private readonly List<AudioSource> _sources = new List<AudioSource>();
        private bool _mute;
        private float _volume = 1f;

        public bool Mute
        {
            set
            {
                _mute = value;
                foreach (AudioSource source in _sources)
                {
                    source.mute = value;
                }
            }
        }

        public float Volume
        {
            set
            {
                _volume = value;
                foreach (AudioSource source in _sources)
                {
                    source.volume = value;
                }
            }
        }

        public AudioSource NewSource()
        {
            // Adds the component to the shared root, creating the root on first use; the new
            // source copies the group's mute and volume so it matches the sources already in the
            // group.
            AudioSource source = Root.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.mute = _mute;
            source.volume = _volume;
            _sources.Add(source);
            return source;
        }
    }

    public static readonly AudioGroup BGM_Group = new AudioGroup();
    public static readonly AudioGroup SFX_Group = new AudioGroup();

    private static GameObject _root;
    private static AudioSource _bgmSource;
    private static string _currentBGM = string.Empty;
    private static readonly Dictionary<string, AudioSource> _sounds = new Dictionary<string, AudioSource>();

    private static GameObject Root
    {
        get
        {
            if (_root == null)
            {
                _root = new GameObject("AudioManager");
                Object.DontDestroyOnLoad(_root);
            }
            return _root;
        }
    }

    /// <summary>
    /// Setting another path loops that music in place of the current one; an empty path stops it.
    /// </summary>
    public static string CurrentBGM
    {
        set
        {
            // Setting the same path again returns here, so the music that is playing does not
            // restart.
            if (value == _currentBGM)
            {
                return;
            }
            _currentBGM = value;

            if (_bgmSource == null)
            {
                _bgmSource = BGM_Group.NewSource();
                _bgmSource.loop = true;
            }
            _bgmSource.Stop();
            // A path that does not give an AudioClip leaves clip null and nothing plays.
            // _currentBGM still records that path, so setting the same path again does nothing.
            _bgmSource.clip = string.IsNullOrEmpty(value) ? null : ResourceManager.GetAsset(value, typeof(AudioClip)) as AudioClip;
            if (_bgmSource.clip != null)
            {
                _bgmSource.Play();
            }
        }
    }

    public static void SetBGMVolume(float volume)
    {
        BGM_Group.Volume = volume;
    }

    public static void PlaySound(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        AudioClip clip = ResourceManager.GetAsset(path, typeof(AudioClip)) as AudioClip;
        if (clip == null)
        {
            return;
        }

        AudioSource source;
        // The first play of a path makes its source, and later plays reuse it. A sound that is
        // still playing therefore restarts rather than overlapping.
        if (!_sounds.TryGetValue(path, out source))
        {
            source = SFX_Group.NewSource();
            _sounds.Add(path, source);
        }
        source.clip = clip;
        source.Play();
    }

    public static void StopSound(string path)
    {
        AudioSource source;
        if (_sounds.TryGetValue(path, out source))
        {
            source.Stop();
        }
    }
}
