// Stand-in for Unity's AudioSource and AudioClip: playback state kept, nothing is heard; a clip ends after its length.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip()
        {
        }

        private int samples { get; set; }
        private int channels { get; set; }
        private int frequency { get; set; }
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // stream is ignored and no sample data is kept; Unity allocates the samples.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }

        /// <summary>
        /// Always true, since there is no data to unload.
        /// </summary>
        public bool UnloadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        private float sourceVolume = 1f;
        private bool playing;
        private float position;
        private float lastClock;

        [field: SerializeField] public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }

        public float volume
        {
            get { return sourceVolume; }
            set { sourceVolume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Playback only moves on when a member calls this, timed on unscaled time; Unity plays on
        /// its own.
        /// </summary>
        private void Advance()
        {
            float now = Time.unscaledTime;
            if (playing && clip != null)
            {
                position += Math.Max(0f, now - lastClock) * Math.Abs(pitch);
                if (position >= clip.length)
                {
                    if (loop && clip.length > 0f)
                        position %= clip.length;
                    else
                    {
                        playing = false;
                        position = 0f;
                    }
                }
            }
            lastClock = now;
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return playing;
            }
        }

        public void Play()
        {
            Advance();
            if (clip == null)
                return;
            playing = true;
            position = 0f;
            Advance();
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        public void Pause()
        {
            Advance();
            playing = false;
        }

        public void UnPause()
        {
            Advance();
            playing = clip != null;
        }
    }
}
