/*
 * Plays 2D sound effects from a growing pool of AudioSource components and music tracks that each
 * sit on their own persistent GameObject, and finds both by AudioFile id. InitController must run
 * first, because it creates the shared Sounds2D object that every pooled source is added to.
 * Sounds and music are kept in two separate lists. totalSounds caches the sound list's count and
 * is refreshed after every add or remove, because the sound loops use it as their bound. Fades
 * re-arm 0.01 s timers on the EG_Core singleton, and each fade kind keeps one timer id, target and
 * counter set in fields, so starting a fade of a kind cancels the one of that kind already
 * running.
 */
using System.Collections;
using System.Collections.Generic;
using welvalin.welvalin.core;
using UnityEngine;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

namespace welvalin.welvalin.audio {

	public class EG_AudioController : MonoBehaviour {
		/// <summary>
		/// Pooled sound effects: PlaySound reuses an entry whenever its source is idle, and only
		/// StopAndDestroySound and a destroying sound fade-out remove entries.
		/// </summary>
		private List<AudioFile> listAudioFiles = new List<AudioFile>();
		/// <summary>
		/// Loaded music tracks, one per LoadMusic call; a track stays here until
		/// StopAndDestroyMusic or a destroying fade-out removes it.
		/// </summary>
		private List<AudioFile> listMusicFiles = new List<AudioFile>();


		/// <summary>
		/// PlaySound, PlayMusic, StopSound, StopMusic, the single-item stop-and-destroy methods and
		/// the direct volume setters return early when the matching flag is false; pause, resume,
		/// the StopAll methods and starting a fade do not check it.
		/// </summary>
		public bool soundsActive, musicActive;

		/// <summary>
		/// Number of sources InitController creates up front; PlaySound adds more past this when
		/// all are busy, so it is a starting size rather than a cap.
		/// </summary>
		public int  maximumSoundsInPool = 6;



		/// <summary>
		/// Single object holding every pooled AudioSource component; it is kept across scene loads.
		/// </summary>
		private GameObject goHierarchySounds;


		/// <summary>
		/// Cached listAudioFiles.Count used as the loop bound by the sound methods; it must be
		/// reassigned after every add to or remove from the list.
		/// </summary>
		private int totalSounds;

		/// <summary>
		/// Cancels all five fade timers while the core singleton still exists, so no pending fade
		/// callback runs against this destroyed controller, then stops and unloads the audio and
		/// drops the fade targets.
		/// </summary>
		void OnDestroy() {
			if(EG_Singleton<EG_Core>.GetInstance() != null) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicOutId);
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicInId);
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeSoundInId);
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeSoundOutId);
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicToVolumeId);
			}

			StopAllAudioAndDestroy();
			listAudioFiles.Clear();
			listMusicFiles.Clear();

            tmpMusicFadeIn = null;
            tmpMusicFadeOut = null;
            tmpSoundFadeIn = null;
            tmpSoundFadeOut = null;
		}

		/// <summary>
		/// Ids of the running fade timers; 0 means none, and the music stop-and-destroy methods
		/// test for that before cancelling one.
		/// </summary>
		private uint timerFadeMusicOutId, timerFadeMusicInId, timerFadeSoundInId, timerFadeSoundOutId, timerFadeMusicToVolumeId;
		/// <summary>
		/// Target of the current fade of each kind; the music stop-and-destroy methods compare it
		/// by reference with the track being removed.
		/// </summary>
		private AudioFile tmpMusicFadeIn, tmpMusicFadeOut, tmpSoundFadeIn, tmpSoundFadeOut;
		/// <summary>
		/// Per-fade progress: the counter accumulates Time.deltaTime (fade-ins count down from the
		/// duration instead), the step is 1/duration, and the iterator is the factor passed to
		/// Mathf.Lerp.
		/// </summary>
		private float iteratorFadeMusicToVolume, tmpCounterMusicToVolume;
		private float iteratorFadeMusicOut, tmpCounterTimeOut, stepIteratorMusicOut;
		private float iteratorFadeMusicIn, stepIteratorMusicIn, tmpCounterTimeIn;
		private float iteratorFadeSoundOut, tmpCounterTimeSoundOut, stepIteratorSoundOut;
		private float iteratorFadeSoundIn, tmpCounterSoundTimeIn, stepIteratorSoundIn;


		/// <summary>
		/// Must be called before any sound is played, since CreateNewAudioFile adds components to
		/// goHierarchySounds.
		/// </summary>
		public void InitController() {
			goHierarchySounds = new GameObject("Sounds2D");
			goHierarchySounds.transform.position = Vector3.zero;
			DontDestroyOnLoad(goHierarchySounds);

			for (int i = 0; i < maximumSoundsInPool; i++) {
				CreateNewAudioFile();
			}
		}

		/// <summary>
		/// Adds a new AudioSource to the shared object, appends it to the pool and refreshes
		/// totalSounds; this overload tags the entry with an id.
		/// </summary>
		private AudioFile CreateNewAudioFile(uint id) {
			AudioFile newAudio = new AudioFile(goHierarchySounds.AddComponent<AudioSource>(), id);

			listAudioFiles.Add(newAudio);
			totalSounds = listAudioFiles.Count;

			return newAudio;
		}

		/// <summary>
		/// Same as the id overload except that the AudioFile constructor sets the id;
		/// InitController uses it to pre-fill the pool.
		/// </summary>
		private AudioFile CreateNewAudioFile() {
			AudioFile newAudio =  new AudioFile(goHierarchySounds.AddComponent<AudioSource>());

			listAudioFiles.Add(newAudio);
			totalSounds = listAudioFiles.Count;

			return newAudio;
		}


		/// <summary>
		/// Grows the pool by one when PlaySound finds no idle source, configures the new entry with
		/// the clip's id and starts it at once.
		/// </summary>
		private void LoadSound(AudioFile clip, float volume, float pitch, bool repeat) {
			AudioFile sound = CreateNewAudioFile(clip.GetId());
			sound.ConfigAudioFile(sound.source, clip.GetClip(), volume, pitch, repeat);

			sound.Play();
		}

		public void LoadMusic(AudioFile clip, float volume, bool repeat) {
			LoadMusic(clip, volume, 1f, repeat);
		}

		/// <summary>
		/// Creates a dedicated GameObject named Music_ plus the clip name, keeps it across scene
		/// loads, and registers the track without playing it; PlayMusic or a fade-in starts it
		/// later. Loading the same id twice adds a second entry, and id lookups reach only the
		/// first.
		/// </summary>
		public void LoadMusic(AudioFile clip, float volume, float pitch, bool repeat) {
			GameObject go = new GameObject(string.Format("Music_{0}", clip.Name));
			go.transform.position = Vector3.zero;
			DontDestroyOnLoad(go);

			AudioFile music = new AudioFile(go.AddComponent(typeof(AudioSource)) as AudioSource,
												clip.GetClip(),
											   	volume,
			                                   	pitch,
											   	repeat,
			                                   	clip.GetId());

			listMusicFiles.Add(music);
		}


		/// <summary>
		/// Returns the volume of the first pooled sound whose id matches, or 0 when none does; the
		/// getters and checks below search the same way and return 0 or false when nothing matches.
		/// </summary>
		public float GetSoundVolume(AudioFile anAudio) {
			for (int i = 0; i < totalSounds; i++) {
				AudioFile newAudio = listAudioFiles[i];
				if (newAudio.GetId() == anAudio.GetId()) {
					return newAudio.GetVolume();
				}
			}

			return 0.0f;
		}

		public float GetMusicVolume(AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					return music.GetVolume();
				}
			}

			return 0.0f;
		}

		public float GetMusicLength(AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					return music.GetDuration();
				}
			}

			return 0.0f;
		}

		public float GetAudioLength(AudioFile anAudio) {
			for (int i = 0; i < totalSounds; i++) {
				AudioFile sound = listAudioFiles[i];
				if (sound.GetId() == anAudio.GetId()) {
					return sound.GetDuration();
				}
			}

			return 0.0f;
		}

		/// <summary>
		/// Returns the first playing track in load order, or null.
		/// </summary>
		public AudioFile GetMusicPlaying() {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.IsPlaying()) {
					return music;
				}
			}

			return null;
		}

		public bool CheckIsMusicPlaying(AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					return music.IsPlaying();
				}
			}

			return false;
		}

		public bool CheckIsSoundPlaying(AudioFile anAudio) {
			for (int i = 0; i < totalSounds; i++) {
				AudioFile newAudio = listAudioFiles[i];
				if (newAudio.GetId() == anAudio.GetId()) {
					return newAudio.IsPlaying();
				}
			}

			return false;
		}

		/// <summary>
		/// Checks only that an entry with this id is in the pool; the sound may be idle.
		/// </summary>
		public bool CheckSoundFileExists(AudioFile anAudio) {
			for (int i = 0; i < totalSounds; i++) {
				if (listAudioFiles[i].GetId() == anAudio.GetId()) {
					return true;
				}
			}

			return false;
		}

		public bool CheckMusicFileExists(AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				if (listMusicFiles[i].GetId() == anAudio.GetId()) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Plays the sound
		/// </summary>
		/// <param name="clip">sound to play</param>
		public void PlaySound(AudioFile clip) {
			PlaySound(clip, 1.0f, 1.0f, false);
		}

		/// <summary>
		/// Takes the first pooled source that is not playing, in list order, and reconfigures it
		/// with the clip and the clip's id, which replaces the idle entry's earlier id.
		/// </summary>
		public void PlaySound(AudioFile clip, float volume, float pitch, bool repeat = false) {
			if (soundsActive == false) {
				return;
			}

			bool soundPlayed = false;
			for (int i = 0; i < totalSounds; i++) {
				if (listAudioFiles[i].source.isPlaying == false) {
					listAudioFiles[i].ConfigAudioFile(listAudioFiles[i].source, clip.GetClip(), volume, pitch, repeat, clip.GetId());
					listAudioFiles[i].Play();
					soundPlayed = true;
					break;
				}
			}

			// Example: with 6 pooled sources all busy, the call reaches LoadSound and the pool
			// grows to 7.
			if (soundPlayed == false) {
				LoadSound(clip, volume, pitch, repeat);
			}
		}

		/// <summary>
		/// Starts the first loaded track whose id matches; nothing happens if that id was never
		/// loaded.
		/// </summary>
		public void PlayMusic(AudioFile anAudio) {
			if (musicActive == false) {
				return;
			}

			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					music.Play();
					break;
				}
			}
		}

		/// <summary>
		/// The volume is set before Play, so the track starts at aVolume.
		/// </summary>
		public void PlayMusic(AudioFile anAudio, float aVolume) {
			if (musicActive == false) {
				return;
			}

			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					music.source.volume = aVolume;
					music.Play();
					break;
				}
			}
		}

		public void PauseMusic(AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					music.Pause();
					break;
				}
			}
		}

		public void ResumeMusic(AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					music.Resume();
					return;
				}
			}
		}

		/// <summary>
		/// Stops the track but keeps it loaded, so PlayMusic can start it again.
		/// </summary>
		public void StopMusic(uint anAudioId) {
			if (musicActive == false) {
				return;
			}

			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudioId) {
					music.Stop();
					break;
				}
			}
		}

		/// <summary>
		/// Only a fade timer running on this track is cancelled, fade-out taking precedence; the
		/// index is removed after the loop so the list is not changed while it is walked.
		/// </summary>
		public void StopAndDestroyMusic(uint anAudioId) {
			if (musicActive == false) {
				return;
			}

			int removeId = -1;

			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];

				if (music != null && music.GetId() == anAudioId) {
					if (timerFadeMusicOutId != 0 && tmpMusicFadeOut == music) {
						EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicOutId);
						timerFadeMusicOutId = 0;
					}
					else if (timerFadeMusicInId != 0 && tmpMusicFadeIn == music) {
						EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicInId);
						timerFadeMusicInId = 0;
					}

					// Unloads the clip's sample data and queues the track's GameObject for
					// destruction. Unity destroys it at the end of the frame, so the source is
					// still reachable on the next line.
					music.Stop();
					music.GetClip()?.UnloadAudioData();
					Destroy(music.source.gameObject);
					music.source.clip = null;
					removeId = i;
					break;
				}
			}

			if(removeId != -1) {
				listMusicFiles.RemoveAt(removeId);
			}
		}

		/// <summary>
		/// Same teardown as StopAndDestroyMusic, but for a known instance and index. positionId
		/// must be that instance's current index in listMusicFiles, which is why the end of a
		/// fade-out looks it up again with IndexOf.
		/// </summary>
		private void StopAndDestroyMusicFromFade(AudioFile anAudio, int positionId) {
			if (musicActive == false) {
				return;
			}

			if (timerFadeMusicOutId != 0 && tmpMusicFadeOut == anAudio) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicOutId);
				timerFadeMusicOutId = 0;
			}
			else if (timerFadeMusicInId != 0 && tmpMusicFadeIn == anAudio) {
				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicInId);
				timerFadeMusicInId = 0;
			}

			anAudio.Stop();
			anAudio.GetClip()?.UnloadAudioData();
			Destroy(anAudio.source.gameObject);
			anAudio.source.clip = null;

			listMusicFiles.RemoveAt(positionId);
		}

		/// <summary>
		/// Stops every pooled sound with this id, not only the first; the entries stay in the pool
		/// for reuse.
		/// </summary>
		public void StopSound(int id) {
			if (soundsActive == false) {
				return;
			}

			for (int i = totalSounds - 1; i > -1; i--) {
				AudioFile sound = listAudioFiles[i];
				if (sound.GetId() == id) {
					sound.Stop();
				}
			}
		}

		public void StopSound(AudioFile anAudio) {
			if (soundsActive == false) {
				return;
			}

			for (int i = totalSounds - 1; i > -1; i--) {
				AudioFile sound = listAudioFiles[i];
				if (sound.GetId() == anAudio.GetId()) {
					sound.Stop();
				}
			}
		}

		/// <summary>
		/// Matches by Name among playing sounds only, so it stops every playing copy of that clip
		/// whatever id it was played with.
		/// </summary>
		public void StopSoundByName(AudioFile anAudio) {
			if (soundsActive == false) {
				return;
			}

			for (int i = totalSounds - 1; i > -1; i--) {
				AudioFile sound = listAudioFiles[i];
				if (sound.IsPlaying()) {
					if (sound.Name.Equals(anAudio.Name)) {
						sound.Stop();
					}
				}
			}
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries still to be visited; every valid
		/// entry with the id is stopped and dropped from the pool, so the pool shrinks.
		/// </summary>
		public void StopAndDestroySound(AudioFile anAudio) {
			if (soundsActive == false) {
				return;
			}

			for (int i = totalSounds - 1; i > -1; i--) {
				AudioFile sound = listAudioFiles[i];
				if (sound.IsValid() && sound.GetId() == anAudio.GetId()) {
					sound.Stop();
					listAudioFiles.RemoveAt(i);
					totalSounds = listAudioFiles.Count;
				}
			}
		}

		/// <summary>
		/// The sound is removed by reference, since sounds removed during the fade shift positionId.
		/// </summary>
		private void StopAndDestroySoundFromFade(AudioFile anAudio, int positionId) {
			if (soundsActive == false) {
				return;
			}

			anAudio.Stop();

			listAudioFiles.Remove(anAudio);
			totalSounds = listAudioFiles.Count;
		}

		/// <summary>
		/// Sounds are stopped and their clip data unloaded but they stay in the pool. Valid music
		/// tracks are torn down through StopAndDestroyMusic, walking backwards because each call
		/// removes one entry.
		/// </summary>
		public void StopAllAudioAndDestroy() {
			for (int i = totalSounds - 1; i > -1; i--) {
				AudioFile tmp = listAudioFiles[i];

				if (tmp.IsValid()) {
					tmp.Stop();
					tmp.GetClip()?.UnloadAudioData();
				}
			}

			for (int i = listMusicFiles.Count - 1; i > -1; i--) {
				AudioFile tmp = listMusicFiles[i];
				if (tmp.IsValid()) {
					StopAndDestroyMusic(tmp.GetId());
				}
			}
		}

		/// <summary>
		/// Stops everything without unloading or removing it, so tracks can be restarted with
		/// PlayMusic.
		/// </summary>
		public void StopAllAudio() {
			for (int i = 0; i < totalSounds; i++) {
				listAudioFiles[i].Stop();
			}

			for (int j = 0; j < listMusicFiles.Count; j++) {
				listMusicFiles[j].Stop();
			}
		}

		public void StopAllSound() {
			for (int i = 0; i < totalSounds; i++) {
				listAudioFiles[i].Stop();
			}
		}

		public void StopAllMusic() {
			for (int i = 0; i < listMusicFiles.Count; i++) {
				listMusicFiles[i].Stop();
			}
		}


		/// <summary>
		/// Passes the index of the first track with a matching id to FadeMusicToVolume; no fade
		/// starts if the id is not loaded.
		/// </summary>
		public void ChangeVolumeMusicWithFade(float _newSoundVolume, float delayTime, AudioFile anAudio) {
			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				AudioFile music = listMusicFiles[i];
				if (music.GetId() == anAudio.GetId()) {
					FadeMusicToVolume(i, _newSoundVolume, delayTime);
					break;
				}
			}
		}

		public void ChangeMusicVolume(AudioFile anAudio, float newVolume) {
			if (musicActive) {
				for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
					AudioFile music = listMusicFiles[i];
					if (music.GetId() == anAudio.GetId()) {
						music.source.volume = newVolume;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Applies the volume to every playing track, not just one.
		/// </summary>
		public void ChangeMusicVolumeToCurrentSelection(float newVolume) {
			if (musicActive) {
				for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
					AudioFile tmp = listMusicFiles[i];
					if (tmp.IsPlaying()) {
						tmp.source.volume = newVolume;
					}
				}
			}
		}

		public void ChangeSoundVolume(uint anAudioId, float newVolume) {
			if (soundsActive) {
				for (int i = 0; i < totalSounds; i++) {
					AudioFile newAudio = listAudioFiles[i];
					if (newAudio.GetId() == anAudioId) {
						newAudio.source.volume = newVolume;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns the match and its index. When nothing matches, musicId is -1 but the returned
		/// reference is the last entry checked (or null for an empty list), so callers test the
		/// index as well.
		/// </summary>
		private AudioFile GetMusic(uint referenceId, out int musicId) {
			AudioFile music = null;
			int pos = -1;

			for (int i = 0, total = listMusicFiles.Count; i < total; i++) {
				music = listMusicFiles[i];
				if (music.GetId() == referenceId) {
					pos = i;
					break;
				}
			}

			musicId = pos;
			return music;
		}

		/// <summary>
		/// Starts the track if it is idle, cancels any earlier fade-to-volume and resets its
		/// counters, then fades from the source's current volume.
		/// </summary>
		private void FadeMusicToVolume(int idAudio, float volume, float delayTime) {
			AudioFile audioTmp = listMusicFiles[idAudio];

			if (audioTmp != null) {
				if (audioTmp.IsPlaying() == false) {
					audioTmp.Play();
				}

				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicToVolumeId);
				timerFadeMusicToVolumeId = 0;
				tmpCounterMusicToVolume = 0.0f;
				iteratorFadeMusicToVolume = 0.0f;

				InternalFadeMusicToVolume(delayTime, audioTmp, audioTmp.source.volume, volume);
			}
		}

		/// <summary>
		/// Called again every 0.01 s by the core timer until the elapsed time reaches totalTime.
		/// The factor is the square of elapsed/total, so the curve is slow at first and ends at
		/// endVolume.
		/// </summary>
		private void InternalFadeMusicToVolume(float totalTime, AudioFile audioTmp, float startVolume, float endVolume) {
			// Example: with totalTime 1 s and 0.5 s elapsed, tmpIntensity is 0.5 and the factor is
			// 0.25, so a fade from 1 to 0 sits at 0.75. The last call can push the factor past 1,
			// and Mathf.Lerp clamps it.
			tmpCounterMusicToVolume = tmpCounterMusicToVolume + Time.deltaTime;
			float tmpIntensity = tmpCounterMusicToVolume/totalTime;
			iteratorFadeMusicToVolume = tmpIntensity*tmpIntensity;
			audioTmp.source.volume = Mathf.Lerp(startVolume, endVolume, iteratorFadeMusicToVolume);
			// Re-arms only while elapsed time is below totalTime; the call that reaches it sets
			// the volume and schedules nothing more.
			if (1.0f - tmpIntensity > 0) {

				// The callback reaches the controller through the timer's Context, and the
				// captured arguments keep the same start and end volumes on every tick.
				timerFadeMusicToVolumeId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, this, (cacheAction) => {
					(cacheAction.Context as EG_AudioController).InternalFadeMusicToVolume(
						totalTime, audioTmp, startVolume, endVolume);
				});
			}
		}


		/// <summary>
		/// Plays the track if it is idle and starts the CheckMusic watcher; the fade always rises
		/// from 0, whatever volume the source had.
		/// </summary>
		public void FadeInMusic(float timer, uint anAudioId, float _volume) {
			int pos = -1;
			AudioFile anAudio = GetMusic(anAudioId, out pos);

			if (anAudio != null && pos != -1) {
				if (anAudio.IsPlaying() == false) {
					anAudio.Play();

					StartCoroutine(CheckMusic(anAudio));
				}

				float endVolume = _volume;
				tmpMusicFadeIn = anAudio;
				// The fade-in counter counts down from the full duration toward 0.
				tmpCounterTimeIn = timer;
				iteratorFadeMusicIn = 0.0f;
				stepIteratorMusicIn = 1.0f / timer;

				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicInId);
				timerFadeMusicInId = 0;


				InternalFadeMusicInRecursive(timer, endVolume);
			}
		}

		/// <summary>
		/// Checks every half second while the track is playing; the first time it finds the track
		/// not playing, it starts it once more and stops checking.
		/// </summary>
		IEnumerator CheckMusic(AudioFile _tmpAudio) {
			yield return new WaitForSeconds(0.5f);

			if (_tmpAudio.IsPlaying() == false) {
				_tmpAudio.Play();
			}
			else {
				StartCoroutine(CheckMusic(_tmpAudio));
			}
		}

		/// <summary>
		/// An idle track is not faded: with destroySound it is torn down at once, otherwise the
		/// call does nothing. The fade runs from the volume argument, not the source's current
		/// volume, down to 0.
		/// </summary>
		public void FadeOutMusic(float timer, uint anAudioId, float volume, bool destroySound) {
			int pos = -1;
			AudioFile anAudio = GetMusic(anAudioId, out pos);

			if (anAudio != null && pos != -1) {
				if (anAudio.IsPlaying() == false) {
					if (destroySound) {
						StopAndDestroyMusicFromFade(anAudio, pos);
					}

					return;
				}

				float from = volume;
				float to = 0.0f;

				EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeMusicOutId);
				timerFadeMusicOutId = 0;

				tmpMusicFadeOut = anAudio;
				// Example: timer 2 s gives a step of 0.5 per second, so after 1 s of frames the
				// factor is 0.5 and a fade from 0.8 reaches 0.4.
				stepIteratorMusicOut = 1.0f / timer;
				tmpCounterTimeOut = 0.0f;
				iteratorFadeMusicOut = 0.0f;

				InternalFadeMusicOutRecursive(timer, pos, from, to, destroySound);
			}
		}

		private void InternalFadeMusicOutRecursive(float totalTime, int audioId, float startVolume, float endVolume,
		                                           bool destroySound) {
			// Accumulates frame time; the volume changes only while elapsed time is below
			// totalTime, after which the track is stopped or destroyed.
			tmpCounterTimeOut = tmpCounterTimeOut + Time.deltaTime;
			float tmpIntensity = tmpCounterTimeOut/totalTime;
			if (1.0f - tmpIntensity > 0) {
				iteratorFadeMusicOut += stepIteratorMusicOut * Time.deltaTime;
				tmpMusicFadeOut.source.volume = Mathf.Lerp(startVolume, endVolume, iteratorFadeMusicOut);

				timerFadeMusicOutId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, true, this, (cacheAction) => {
					(cacheAction.Context as EG_AudioController).InternalFadeMusicOutRecursive(
						totalTime, audioId, startVolume, endVolume, destroySound);
				});
			}
			else {
				timerFadeMusicOutId = 0;
				if (destroySound) {
					// The index is looked up again because other tracks may have been removed
					// since the fade started.
					StopAndDestroyMusicFromFade(tmpMusicFadeOut, listMusicFiles.IndexOf(tmpMusicFadeOut));
				}
				else {
					tmpMusicFadeOut.Stop();
				}
			}
		}

		private void InternalFadeMusicInRecursive(float totalTime, float endVolume) {
			tmpCounterTimeIn = tmpCounterTimeIn - Time.deltaTime;
			float tmpIntensity = tmpCounterTimeIn/totalTime;
			// tmpIntensity stays above 0 while time remains, so this holds until the countdown
			// reaches 0. With timer 2 s and endVolume 1, the volume is about 0.5 after 1 s of
			// frames.
			if (1.0f - tmpIntensity < 1.0f) {

				iteratorFadeMusicIn += stepIteratorMusicIn * Time.deltaTime;
				tmpMusicFadeIn.source.volume = Mathf.Lerp(0.0f, endVolume, iteratorFadeMusicIn);

				timerFadeMusicInId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, true, this, (cacheAction) =>
				{
					(cacheAction.Context as EG_AudioController).InternalFadeMusicInRecursive(
						totalTime, endVolume);
				});
			}
			else {
				timerFadeMusicInId = 0;
			}
		}


		/// <summary>
		/// Same search as GetMusic, over the pool; check the index, since the reference is the last
		/// entry checked when nothing matches.
		/// </summary>
		private AudioFile GetSound(uint referenceId, out int soundIdPosition) {
			AudioFile sound = null;
			int pos = -1;

			for (int i = 0; i < totalSounds; i++) {
				sound = listAudioFiles[i];
				if (sound.GetId() == referenceId) {
					pos = i;
					break;
				}
			}

			soundIdPosition = pos;
			return sound;
		}

		/// <summary>
		/// id is the pool index, not the sound id; the removal at the end of the fade does not use
		/// it.
		/// </summary>
		private void FadeOutSoundInternal(float timer, int id, AudioFile anAudio, float volume, bool destroySound) {
			// An idle sound is not faded; with destroySound it is dropped from the pool straight
			// away.
			if (anAudio.IsPlaying() == false) {
				if (destroySound) {
					StopAndDestroySoundFromFade(anAudio, id);
				}

				return;
			}

			float from = volume;
			float to = 0.0f;


			// Only one sound fade-out runs at a time: a new one cancels the old timer and switches
			// tmpSoundFadeOut to this sound.
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeSoundOutId);
			timerFadeSoundOutId = 0;
			tmpSoundFadeOut = anAudio;
			stepIteratorSoundOut = 1.0f / timer;
			tmpCounterTimeSoundOut = 0.0f;
			iteratorFadeSoundOut = 0.0f;

			InternalFadeSoundOutRecursive(timer, id, from, to, destroySound);
		}

		/// <summary>
		/// Starts the sound if it is idle and fades it from 0 up to volume over timer seconds,
		/// replacing any sound fade-in in progress.
		/// </summary>
		private void FadeInSoundInternal(float timer, AudioFile anAudio, float volume) {
			if (anAudio.IsPlaying() == false) {
				anAudio.Play();
			}

			float endVolume = volume;
			EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerFadeSoundInId);
			timerFadeSoundInId = 0;
			tmpSoundFadeIn = anAudio;
			stepIteratorSoundIn = 1.0f / timer;
			tmpCounterSoundTimeIn = timer;
			iteratorFadeSoundIn = 0.0f;


			InternalFadeSoundInRecursive(timer, endVolume);
		}

		private void InternalFadeSoundOutRecursive(float totalTime, int audioId, float startVolume, float endVolume,
		                                           bool destroySound) {
			// Same progression as the music fade-out, driven by the sound fields and the sound
			// timer id.
			tmpCounterTimeSoundOut = tmpCounterTimeSoundOut + Time.deltaTime;
			float tmpIntensity = tmpCounterTimeSoundOut/totalTime;
			if (1.0f - tmpIntensity > 0) {
				iteratorFadeSoundOut += stepIteratorSoundOut * Time.deltaTime;
				tmpSoundFadeOut.source.volume = Mathf.Lerp(startVolume, endVolume, iteratorFadeSoundOut);

				timerFadeSoundOutId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, this, (cacheAction) => {
					(cacheAction.Context as EG_AudioController).InternalFadeSoundOutRecursive(
						totalTime, audioId, startVolume, endVolume, destroySound);
				});
			}
			else {
				timerFadeSoundOutId = 0;
				if (destroySound) {
					StopAndDestroySoundFromFade(tmpSoundFadeOut, audioId);
				}
				else {
					tmpSoundFadeOut.Stop();
				}
			}
		}

		/// <summary>
		/// Mirrors the music fade-in, using the sound fields.
		/// </summary>
		private void InternalFadeSoundInRecursive(float totalTime, float endVolume) {
			tmpCounterSoundTimeIn = tmpCounterSoundTimeIn - Time.deltaTime;
			float tmpIntensity = tmpCounterSoundTimeIn/totalTime;
			if (1.0f - tmpIntensity < 1.0f) {

				iteratorFadeSoundIn += stepIteratorSoundIn * Time.deltaTime;
				tmpSoundFadeIn.source.volume = Mathf.Lerp(0.0f, endVolume, iteratorFadeSoundIn);

				timerFadeSoundInId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.01f, this, (cacheAction) =>
				{
					(cacheAction.Context as EG_AudioController).InternalFadeSoundInRecursive(
						totalTime, endVolume);
				});
			}
			else {
				timerFadeSoundInId = 0;
			}
		}

		/// <summary>
		/// Looks up the pooled entry by the given AudioFile's id and fades the first match; unknown
		/// ids do nothing.
		/// </summary>
		public void FadeOutSound(float timer, AudioFile anAudio, float _volume, bool destroySound) {
			int pos = -1;
			AudioFile tmpAudio = GetSound(anAudio.GetId(), out pos);

			if (tmpAudio != null && pos != -1) {
				FadeOutSoundInternal(timer, pos, tmpAudio, _volume, destroySound);
			}
		}

		/// <summary>
		/// Same as the AudioFile overload, with the id cast to uint before the lookup.
		/// </summary>
		public void FadeOutSound(float timer, int id, float volume, bool destroySound) {
			int pos = -1;
			AudioFile tmpAudio = GetSound((uint) id, out pos);

			if (tmpAudio != null && pos != -1) {
				FadeOutSoundInternal(timer, pos, tmpAudio, volume, destroySound);
			}
		}

		/// <summary>
		/// Fades in the first pooled entry with that id; unknown ids do nothing.
		/// </summary>
		public void FadeInSound(float timer, AudioFile anAudio, float volume) {
			int pos = -1;
			AudioFile tmpAudio = GetSound(anAudio.GetId(), out pos);

			if (tmpAudio != null && pos != -1) {
				FadeInSoundInternal(timer, tmpAudio, volume);
			}
		}

		public void FadeInSound(float timer, int id, float volume) {
			int pos = -1;
			AudioFile tmpAudio = GetSound((uint) id, out pos);

			if (tmpAudio != null && pos != -1) {
				FadeInSoundInternal(timer, tmpAudio, volume);
			}
		}
	}
}
