// Stand-in for Unity audio (AudioClip, AudioSource, AudioListener, AudioMixer): keeps values and plays nothing; isPlaying lasts the clip's length in game time.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; } = 0.5f;
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float startAt;

        public AudioClip clip { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public float volume { get; set; } = 1f;
        [SerializeField] bool m_Loop;     // serialized, so that a prefab's payload can give it
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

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
        public void PlayDelayed(float delay) { playing = true; paused = false; startAt = Time.time + delay; }
        public void Stop() { playing = false; paused = false; }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    // Exposed parameters keep their values; groups are made by name when first asked for.
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { value = values.TryGetValue(name, out var v) ? v : 0f; return true; }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var key = subPath ?? "Master";
            var last = key.Substring(key.LastIndexOf('/') + 1);
            if (!groups.TryGetValue(key, out var g)) groups[key] = g = new AudioMixerGroup { name = last };
            return new[] { g };
        }
    }
}
