// Stand-in for Unity's audio: clips with a length, sources that are "playing" for the clip's length (no sound is made), the listener.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        [NonSerialized] bool playing;
        [NonSerialized] double endTime;
        [NonSerialized] double oneShotEnd;

        public bool isPlaying
        {
            get
            {
                double now = Time.unscaledTimeAsDouble;
                return isActiveAndEnabled && ((playing && (loop || now < endTime)) || now < oneShotEnd);
            }
        }

        public void Play()
        {
            // A missing clip or inactive source is skipped silently; Unity warns when a disabled
            // source is played.
            if (clip != null && isActiveAndEnabled)
            {
                playing = true;
                endTime = Time.unscaledTimeAsDouble + clip.length;
            }
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && isActiveAndEnabled)
            {
                oneShotEnd = Math.Max(oneShotEnd, Time.unscaledTimeAsDouble + clip.length);
            }
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = 0;
        }

        void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void OnDisable() { Stop(); }
    }
}
