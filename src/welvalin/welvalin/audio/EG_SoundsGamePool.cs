/*
 * Holds the game's music and sound entries indexed by clip name and forwards play, stop, fade and
 * volume requests to an EG_AudioController. InitLoadAllSounds must run first: it creates the
 * controller if none is assigned, hands it the enabled flags, and registers every entry with an id
 * fixed per clip name. Until then GetIsReady is false and most requests do nothing. Master music
 * and sound volumes are kept here and multiplied into the volumes passed on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.audio
{
    public class EG_SoundsGamePool : MonoBehaviour
    {
        #region FIELDS - SERIALIZED
        [SerializeField] private EG_AudioController audioController;
        [SerializeField] private AudioFile[] musicFiles = new AudioFile[0];
        [SerializeField] private AudioFile[] soundFiles = new AudioFile[0];
        [SerializeField] private AudioFile genericSoundError;
        [SerializeField] private AudioFile spawnEnemiesSound;
        #endregion

        #region FIELDS
        /// <summary>
        /// Music, sounds and the two special entries share one name table, registered in that
        /// order, so a later entry with the same clip name replaces an earlier one.
        /// </summary>
        private readonly Dictionary<string, AudioFile> audioByName = new Dictionary<string, AudioFile>();
        /// <summary>
        /// The id for a name is created once, so separate AudioFile objects with the same clip name
        /// receive the same id.
        /// </summary>
        private readonly Dictionary<string, uint> idsByName = new Dictionary<string, uint>();
        private float masterMusicVolume = 1f;
        private float masterSoundVolume = 1f;
        /// <summary>
        /// These flags hold settings made before initialisation and are handed to the controller
        /// when it is set up.
        /// </summary>
        private bool soundsEnabled = true;
        private bool musicEnabled = true;
        private bool initialized;
        #endregion

        #region PROPERTIES
        private bool GetIsReady
        {
            get { return initialized && audioController != null; }
        }
        #endregion

        #region INIT
        public void InitLoadAllSounds()
        {
            if (initialized)
            {
                return;
            }
            initialized = true;

            // DontDestroyOnLoad applies to root objects, so it is called only when this object has
            // no parent.
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }

            if (audioController == null)
            {
                audioController = gameObject.AddComponent<EG_AudioController>();
            }
            // The flags are set before InitController runs so it starts in the requested state.
            audioController.soundsActive = soundsEnabled;
            audioController.musicActive = musicEnabled;
            audioController.InitController();

            AddToLibrary(musicFiles);
            AddToLibrary(soundFiles);
            // AddToLibrary skips null entries, so an unassigned special entry is left out.
            AddToLibrary(new AudioFile[] { genericSoundError, spawnEnemiesSound });
        }

        private void AddToLibrary(AudioFile[] files)
        {
            if (files == null)
            {
                return;
            }
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i] != null && files[i].Name.Length > 0)
                {
                    SetId(files[i]);
                    audioByName[files[i].Name] = files[i];
                }
            }
        }

        private AudioFile FindAudio(string name)
        {
            AudioFile audio;
            if (name != null && audioByName.TryGetValue(name, out audio))
            {
                return audio;
            }
            // A null or unknown name logs a warning and returns null; callers stop at that point.
            Debug.LogWarning("Audio not found in the sounds pool: " + name);
            return null;
        }

        public void SetId(AudioFile audio)
        {
            if (audio == null || audio.Name.Length == 0)
            {
                return;
            }
            uint id;
            if (!idsByName.TryGetValue(audio.Name, out id))
            {
                // Ids come from the shared program-wide counter, so they differ from every other
                // GetNewUId result but are not necessarily consecutive.
                id = IdGenerator.GetNewUId();
                idsByName.Add(audio.Name, id);
            }
            audio.SetId(id);
        }
        #endregion

        #region VOLUME
        public void ChangeMasterMusicVolume(float value)
        {
            masterMusicVolume = value;
            if (GetIsReady)
            {
                // The new music level is sent to the controller at once.
                audioController.ChangeMusicVolumeToCurrentSelection(value);
            }
        }

        public void ChangeMasterSoundVolume(float value)
        {
            // Only stored; it takes effect when a sound next starts or through
            // ChangeSoundVolumeToMaster.
            masterSoundVolume = value;
        }

        public void ChangeSoundVolume(AudioFile audio, float value)
        {
            if (GetIsReady && audio != null)
            {
                audioController.ChangeSoundVolume(audio.GetId(), value);
            }
        }

        public void ChangeSoundVolumeToMaster(AudioFile audio, float value)
        {
            // A value of 0.8 with a master of 0.5 sends 0.4.
            ChangeSoundVolume(audio, value * masterSoundVolume);
        }
        #endregion

        #region SOUNDS
        public void PlaySound(AudioFile sound, float volume, bool repeat)
        {
            PlaySound(sound, volume, 1f, repeat);
        }

        public void PlaySound(string name, float volume)
        {
            AudioFile sound = FindAudio(name);
            if (sound != null)
            {
                PlaySound(sound, volume, 1f, false);
            }
        }

        public void PlaySound(AudioFile sound, float volume, float pitch, bool repeat)
        {
            if (!GetIsReady || sound == null)
            {
                return;
            }
            // A volume of zero or less selects the entry's own volume: PlayGenericSoundError
            // passes 0, so an entry at 0.6 with a master of 0.5 plays at 0.3.
            float baseVolume = volume > 0f ? volume : sound.GetVolume();
            audioController.PlaySound(sound, baseVolume * masterSoundVolume, pitch, repeat);
        }

        public void PlaySoundNoVolume(AudioFile sound, bool repeat)
        {
            if (GetIsReady && sound != null)
            {
                // Passes 0 unchanged, with neither the entry-volume fallback nor master scaling.
                audioController.PlaySound(sound, 0f, 1f, repeat);
            }
        }

        public void StopSound(AudioFile sound)
        {
            if (GetIsReady && sound != null)
            {
                audioController.StopSound(sound);
            }
        }

        public void StopSoundByName(AudioFile sound)
        {
            if (GetIsReady && sound != null)
            {
                audioController.StopSoundByName(sound);
            }
        }

        public void StopAllSound()
        {
            if (GetIsReady)
            {
                audioController.StopAllSound();
            }
        }

        public void StopAllAudio()
        {
            if (GetIsReady)
            {
                audioController.StopAllAudio();
            }
        }

        public void PlayGenericSoundError()
        {
            PlaySound(genericSoundError, 0f, false);
        }

        public void PlaySpawnEnemiesSound()
        {
            PlaySound(spawnEnemiesSound, 0f, false);
        }

        /// <summary>
        /// Only reopens sound playback; nothing stopped earlier restarts.
        /// </summary>
        public void EnableSounds()
        {
            soundsEnabled = true;
            if (GetIsReady)
            {
                audioController.soundsActive = true;
            }
        }

        public void DisableSounds()
        {
            soundsEnabled = false;
            if (GetIsReady)
            {
                // Playing sounds are stopped before the controller's flag is cleared.
                audioController.StopAllSound();
                audioController.soundsActive = false;
            }
        }
        #endregion

        #region MUSIC
        public void LoadMusic(string name, bool repeat)
        {
            if (GetIsReady)
            {
                GetLoadedMusic(name, repeat);
            }
        }

        private AudioFile GetLoadedMusic(string name, bool repeat)
        {
            AudioFile music = FindAudio(name);
            // A track is loaded into the controller only once; its load volume is the entry volume
            // times the master, e.g. 0.8 × 0.5 = 0.4.
            if (music != null && !audioController.CheckMusicFileExists(music))
            {
                audioController.LoadMusic(music, music.GetVolume() * masterMusicVolume, repeat);
            }
            return music;
        }

        public void PlayMusic(AudioFile music)
        {
            if (music != null)
            {
                // Plays at full volume without a fade.
                PlayMusic(music.Name, 1f, 0f);
            }
        }

        public void PlayMusic(string name)
        {
            PlayMusic(name, 1f, 0f);
        }

        public void PlayMusic(string name, float fadeinTime)
        {
            PlayMusic(name, 1f, fadeinTime);
        }

        public void PlayMusic(AudioFile music, float volume, float fadetime)
        {
            if (music != null)
            {
                PlayMusic(music.Name, volume, fadetime);
            }
        }

        public void PlayMusic(string name, float volume, float fadetime)
        {
            // Checks the controller's flag, so after DisableMusic, play requests return silently.
            if (!GetIsReady || !audioController.musicActive)
            {
                return;
            }
            // Loads with looping on, but only if the track is not already loaded; an already
            // loaded track keeps the repeat setting it was loaded with.
            AudioFile music = GetLoadedMusic(name, true);
            if (music == null)
            {
                return;
            }
            // The requested volume, not the entry's own, is scaled by the master: 1 × 0.7 gives
            // 0.7.
            float finalVolume = volume * masterMusicVolume;
            if (fadetime > 0f)
            {
                audioController.FadeInMusic(fadetime, music.GetId(), finalVolume);
            }
            else
            {
                audioController.PlayMusic(music, finalVolume);
            }
        }

        public void PauseMusic(AudioFile music)
        {
            // The registered entry with the same name is passed on, so its id is used even if a
            // different AudioFile object was given.
            AudioFile loaded = GetIsReady && music != null ? FindAudio(music.Name) : null;
            if (loaded != null)
            {
                audioController.PauseMusic(loaded);
            }
        }

        public void ResumeMusic(AudioFile music)
        {
            AudioFile loaded = GetIsReady && music != null ? FindAudio(music.Name) : null;
            if (loaded != null)
            {
                audioController.ResumeMusic(loaded);
            }
        }

        public void StopMusic(float fadeTime)
        {
            if (!GetIsReady)
            {
                return;
            }
            bool faded = false;
            // Only the first playing track gets the fade time; the rest get 0 and so are stopped
            // and destroyed at once.
            foreach (AudioFile music in audioByName.Values)
            {
                if (audioController.CheckIsMusicPlaying(music))
                {
                    StopMusic(music.Name, faded ? 0f : fadeTime);
                    faded = true;
                }
            }
        }

        public void StopMusic(AudioFile music, float fadeTime)
        {
            if (music != null)
            {
                StopMusic(music.Name, fadeTime);
            }
        }

        public void StopMusic(string name, float fadeTime)
        {
            if (!GetIsReady)
            {
                return;
            }
            AudioFile music = FindAudio(name);
            if (music == null || !audioController.CheckMusicFileExists(music))
            {
                return;
            }
            // Only a playing track is faded; a loaded but silent one is stopped and destroyed
            // directly. The controller's current volume for this track is passed to the fade.
            if (fadeTime > 0f && audioController.CheckIsMusicPlaying(music))
            {
                audioController.FadeOutMusic(fadeTime, music.GetId(), audioController.GetMusicVolume(music), true);
            }
            else
            {
                audioController.StopAndDestroyMusic(music.GetId());
            }
        }

        public void DestroyMusic()
        {
            if (!GetIsReady)
            {
                return;
            }
            foreach (AudioFile music in audioByName.Values)
            {
                if (audioController.CheckMusicFileExists(music))
                {
                    audioController.StopAndDestroyMusic(music.GetId());
                }
            }
        }

        public void DestroyMusic(AudioFile music)
        {
            if (music != null)
            {
                DestroyMusic(music.Name);
            }
        }

        public void DestroyMusic(uint musicId)
        {
            // Goes straight to the controller by id, with no name lookup.
            if (GetIsReady)
            {
                audioController.StopAndDestroyMusic(musicId);
            }
        }

        public void DestroyMusic(string name)
        {
            if (!GetIsReady)
            {
                return;
            }
            AudioFile music = FindAudio(name);
            if (music != null)
            {
                // Sent whether or not the controller has this track loaded, with no existence
                // check.
                audioController.StopAndDestroyMusic(music.GetId());
            }
        }

        public void EnableMusic()
        {
            musicEnabled = true;
            if (GetIsReady)
            {
                // Only reopens music playback; no track starts again by itself.
                audioController.musicActive = true;
            }
        }

        public void DisableMusic()
        {
            musicEnabled = false;
            if (GetIsReady)
            {
                // All music is stopped before the flag is cleared, and later PlayMusic calls
                // return early.
                audioController.StopAllMusic();
                audioController.musicActive = false;
            }
        }
        #endregion
    }
}
