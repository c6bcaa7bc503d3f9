// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): AudioClip, AudioSource, AudioRolloffMode, AudioMixer. They keep their state; nothing is heard; AudioSource.Played records the clips started.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear }

    /// <summary>A blank clip: every clip lasts <see cref="DefaultLength"/> seconds.</summary>
    public sealed class AudioClip : Object
    {
        public const float DefaultLength = 2f;
        AudioClip() { }
        public float length => DefaultLength;
    }

    /// <summary>Keeps clip, volume, pitch, loop and the 3D settings. A playing source advances its time each frame
    /// (by the frame's unscaled time × pitch) and a non-looping one stops when its clip's length has passed.</summary>
    public sealed class AudioSource : Behaviour
    {
        float oneShotLeft;   // seconds of PlayOneShot sound still "playing"

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public AudioRolloffMode rolloffMode { get; set; } = AudioRolloffMode.Logarithmic;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        bool playing;
        public bool isPlaying => playing || oneShotLeft > 0f;

        /// <summary>What played: every clip started by Play or PlayOneShot since the engine was last cleared.</summary>
        public static readonly List<AudioClip> Played = new List<AudioClip>();

        public void Play()
        {
            if (playing) time = 0f;
            playing = clip != null;
            if (playing) Played.Add(clip);
        }

        public void Stop()
        {
            playing = false;
            oneShotLeft = 0f;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) Played.Add(clip);
            if (clip != null) oneShotLeft = System.Math.Max(oneShotLeft, clip.length / System.Math.Max(System.Math.Abs(pitch), 0.01f));
        }

        internal override void OnEngineFrame()
        {
            float dt = Time.unscaledDeltaTime; // audio ignores timeScale, as in Unity
            if (oneShotLeft > 0f) oneShotLeft = System.Math.Max(0f, oneShotLeft - dt);
            if (!playing || clip == null) return;
            time += dt * System.Math.Abs(pitch);
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else { playing = false; time = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Keeps the exposed float parameters by name.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
