// Plain stand-in for Unity's audio (UnityEngine, UnityEngine.Audio): keeps state, plays nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Custom = 2 }
    public enum AudioSourceCurveType { CustomRolloff }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        AudioClip() { }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioSource : Behaviour
    {
        float _volume = 1f, _pitch = 1f, _spatialBlend;
        bool _playing;
        float _start, _oneShotEnd = float.NegativeInfinity;
        AnimationCurve[] _curves = new AnimationCurve[4];

        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public float pitch { get => _pitch; set => _pitch = Mathf.Clamp(value, -3f, 3f); }
        public float spatialBlend { get => _spatialBlend; set => _spatialBlend = Mathf.Clamp01(value); }
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                if (now < _oneShotEnd) return true;
                if (!_playing) return false;
                if (loop) return true;
                // Unity reports the source's real playback state, but this stub estimates it from
                // unscaled time and the clip's length, so pitch does not change how long a clip
                // counts as playing.
                return now < _start || now < _start + (clip != null ? clip.length : 0f);
            }
        }

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => _curves[(int)type] = curve;
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => _curves[(int)type];

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            if (clip == null) return;
            _playing = true;
            _start = Time.unscaledTime + Mathf.Max(0f, delay); // scheduled counts as playing, as in Unity
        }
        /// <summary>
        /// Unity scales the one-shot's volume by volumeScale, but this stub ignores volumeScale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null) _oneShotEnd = Mathf.Max(_oneShotEnd, Time.unscaledTime + clip.length);
        }
        public void Stop() { _playing = false; _oneShotEnd = float.NegativeInfinity; }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // stand-in: Unity makes a mixer only from an asset; here the start makes one.
        public AudioMixer() { }
        readonly Dictionary<string, float> _params = new Dictionary<string, float>();
        /// <summary>
        /// Unity sets and reads only exposed parameters and gives false for any other name, but
        /// this stub stores any name and always returns true.
        /// </summary>
        public bool SetFloat(string name, float value) { _params[name] = value; return true; }
        public bool GetFloat(string name, out float value) => _params.TryGetValue(name, out value);
    }
}
