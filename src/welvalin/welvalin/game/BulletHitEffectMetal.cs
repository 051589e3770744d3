/*
 * Metal impact effect with the same particle placement and timed return as the other hit effects.
 * The hit sound plays even when no particle system is assigned; in that case IsAlive is not set
 * and no timer starts.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class BulletHitEffectMetal : BulletHitEffect
    {
        [SerializeField] private AudioFile soundHit;

        private uint timerId;

        public override void Init()
        {
            // Registers the hit sound with the core through SetId, as the other sound-playing
            // effects do before playing.
            EG_Singleton<EG_Core>.GetInstance().SetId(soundHit);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }
        }

        public override void PlayHitEffect(Vector3 newPosition, Vector3 normals)
        {
            if (particleHit != null)
            {
                IsAlive = true;
                tr.position = newPosition;
                tr.rotation = Quaternion.FromToRotation(Vector3.up, normals);

                particleHit.Play(true);

                // The callback gets this instance back as Context, so the lambda captures nothing.
                // The return to the pool happens after particleHit.main.duration, for example 0.5
                // seconds.
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(particleHit.main.duration,
                    this,
                    cacheAction => { (cacheAction.Context as BulletHitEffectMetal).OnFinishedEffect(); });
            }

            EG_Singleton<EG_Core>.GetInstance().PlaySound(soundHit, soundHit.GetVolume());
        }
    }
}
