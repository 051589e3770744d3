/*
 * Like the plain particle effect, but each Show also activates the object and plays a sound. Hide
 * stops the particles, deactivates the object, stops the sound and cancels the timer.
 * DisableEffect only cancels the timer.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class ParticlesEffectWithSound : WeaponVisualEffect
    {
        [SerializeField] private ParticleSystem particles;
        [SerializeField] private AudioFile sound;

        private uint timerId;

        public override void Show()
        {
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }

            // The sound is registered through SetId before each play.
            EG_Singleton<EG_Core>.GetInstance().SetId(sound);
            EG_Singleton<EG_Core>.GetInstance().PlaySound(sound, sound.GetVolume());

            if (particles.isStopped)
            {
                particles.Play();
            }

            // The old timer is cancelled even when EffectDuration is zero, so an earlier timed
            // Hide cannot cut off an untimed show.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);

            if (EffectDuration > 0)
            {
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(
                    EffectDuration, this,
                    cacheAction => { (cacheAction.Context as ParticlesEffectWithSound).Hide(); });
            }
        }

        public override void Hide()
        {
            particles.Stop();
            gameObject.SetActive(false);
            EG_Singleton<EG_Core>.GetInstance().StopSound(sound);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        public override void EnableEffect()
        {
        }

        public override void DisableEffect()
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }
    }
}
