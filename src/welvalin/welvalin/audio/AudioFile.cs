/*
 * Serializable description of one audio clip with its volume, pitch and loop settings, plus a
 * runtime AudioSource and a numeric id. ConfigAudioFile stores the settings and, when a source is
 * given, copies them onto it. The playback methods forward to that source and do nothing while it
 * is null.
 */
using System;
using UnityEngine;

namespace welvalin.welvalin.audio
{
    [Serializable]
    public class AudioFile
    {
        #region FIELDS - SERIALIZED
        [SerializeField] private AudioClip clip;
        [SerializeField] private float volume = 1f;
        [SerializeField] private float pitch = 1f;
        [SerializeField] private bool loop;
        #endregion

        #region FIELDS
        /// <summary>
        /// Not serialized, so a deserialized instance has no source until one is assigned, and
        /// IsValid reports false until then.
        /// </summary>
        [NonSerialized] public AudioSource source;
        /// <summary>
        /// Not serialized either, so it is 0 until a constructor or SetId sets it.
        /// </summary>
        private uint id;
        #endregion

        #region CONSTRUCTORS
        public AudioFile()
        {
        }

        /// <summary>
        /// Only the clip is taken from the source; volume, pitch and loop keep their defaults of 1,
        /// 1 and false and are not written to it.
        /// </summary>
        public AudioFile(AudioSource source)
        {
            this.source = source;
            if (source != null)
            {
                clip = source.clip;
            }
        }

        /// <summary>
        /// The chained constructor runs first, so source and clip are set before the id.
        /// </summary>
        public AudioFile(AudioSource source, uint id) : this(source)
        {
            this.id = id;
        }

        public AudioFile(AudioSource source, AudioClip clip, float volume, float pitch, bool loop, uint id)
        {
            ConfigAudioFile(source, clip, volume, pitch, loop, id);
        }
        #endregion

        #region PROPERTIES
        public string Name
        {
            // An entry without a clip has an empty name, which the sounds pool uses to skip it.
            get { return clip != null ? clip.name : string.Empty; }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Keeps the current id while replacing every other setting.
        /// </summary>
        public void ConfigAudioFile(AudioSource source, AudioClip clip, float volume, float pitch, bool loop)
        {
            ConfigAudioFile(source, clip, volume, pitch, loop, id);
        }

        public void ConfigAudioFile(AudioSource source, AudioClip clip, float volume, float pitch, bool loop, uint id)
        {
            this.source = source;
            this.clip = clip;
            this.volume = volume;
            this.pitch = pitch;
            this.loop = loop;
            this.id = id;

            if (source != null)
            {
                source.clip = clip;
                source.volume = volume;
                source.pitch = pitch;
                source.loop = loop;
            }
        }

        public uint GetId()
        {
            return id;
        }

        public void SetId(uint newId)
        {
            id = newId;
        }

        public AudioClip GetClip()
        {
            return clip;
        }

        public float GetVolume()
        {
            // This is the stored setting; the source's live volume is not read back.
            return volume;
        }

        public float GetDuration()
        {
            // AudioClip.length is in seconds and does not account for pitch.
            return clip != null ? clip.length : 0f;
        }

        public bool IsValid()
        {
            return source != null;
        }

        public bool IsPlaying()
        {
            return source != null && source.isPlaying;
        }

        public void Play()
        {
            if (source != null)
            {
                source.Play();
            }
        }

        public void Stop()
        {
            if (source != null)
            {
                source.Stop();
            }
        }

        public void Pause()
        {
            if (source != null)
            {
                source.Pause();
            }
        }

        public void Resume()
        {
            if (source != null)
            {
                source.UnPause();
            }
        }
        #endregion
    }
}
