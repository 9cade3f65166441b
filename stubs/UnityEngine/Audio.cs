// Stand-in for Unity audio (AudioClip, AudioSource, AudioListener, AudioMixer): keeps values and plays nothing; isPlaying lasts the clip's length in game time.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 0.5f;
        public int samples { get { return (int)(length * frequency); } }
        public int channels { get { return 2; } }
        public int frequency { get { return 44100; } }
        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startAt;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        [SerializeField] bool m_Loop;     // serialized, so that a prefab's payload can give it
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float time { get { return playing ? Mathf.Max(0f, Time.time - startAt) : 0f; } set { startAt = Time.time - value; } }

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (loop) return true;
                float len = clip != null ? clip.length : 0f;
                return Time.time < startAt + len;
            }
        }

        public void Play() { PlayDelayed(0f); }
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
        public void PlayDelayed(float delay) { playing = true; paused = false; startAt = Time.time + delay; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { paused = true; }
        public void UnPause() { paused = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    // Exposed parameters keep their values; groups are made by name when first asked for.
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { value = values.TryGetValue(name, out var v) ? v : 0f; return true; }
        public bool ClearFloat(string name) { return values.Remove(name); }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var key = subPath ?? "Master";
            var last = key.Substring(key.LastIndexOf('/') + 1);
            if (!groups.TryGetValue(key, out var g)) groups[key] = g = new AudioMixerGroup { name = last, audioMixer = this };
            return new[] { g };
        }
    }
}
