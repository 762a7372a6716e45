// Stand-in for the Unity engine: audio sources that play blank clips for the clips' length.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop, playOnAwake = true;
        [NonSerialized] float startedAt = -1;
        /// <summary>Stand-in record of the clips played with PlayOneShot, oldest first.</summary>
        [NonSerialized] public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying => startedAt >= 0 && clip != null && isActiveAndEnabled && (loop || Time.unscaledTime - startedAt < clip.length);
        public void Play() { if (clip != null) startedAt = Time.unscaledTime; }
        public void Stop() => startedAt = -1;
        public void PlayOneShot(AudioClip oneShot) => oneShots.Add(oneShot);

        internal override void OnEngineEnable() { if (playOnAwake) Play(); }
        internal override void OnEngineDisable() => Stop();
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// Has no members here, unlike Unity's AudioMixer, which offers SetFloat, GetFloat and
    /// FindMatchingGroups.
    /// </summary>
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}
