/*
 * Impact effect for hits on characters. It places and orients the particle system at the hit
 * point, plays it with a hit sound, and starts a timer for the particle duration. The timer's
 * callback returns the instance to the pool through OnFinishedEffect.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class BulletHitEffectCharacters : BulletHitEffect
    {
        [SerializeField] private AudioFile soundHit;

        private uint timerId;

        public override void Init()
        {
            EG_Singleton<EG_Core>.GetInstance().SetId(soundHit);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Cancels the pending timer so its callback never runs on a destroyed object; the null
            // check covers teardown when the core is already gone.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }
        }

        public override void PlayHitEffect(Vector3 newPosition, Vector3 normals)
        {
            tr.position = newPosition;
            // Turns local up onto the surface normal so the particles leave along it.
            tr.rotation = Quaternion.FromToRotation(Vector3.up, normals);

            IsAlive = true;
            particleHit.Play(true);
            
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(particleHit.main.duration,
                this,
                cacheAction => { (cacheAction.Context as BulletHitEffectCharacters).OnFinishedEffect(); });

            EG_Singleton<EG_Core>.GetInstance().PlaySound(soundHit, soundHit.GetVolume());
        }
    }
}
