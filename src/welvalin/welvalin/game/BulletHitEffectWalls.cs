/*
 * Wall impact effect. A particle system, if assigned, is placed on the hit with its up axis along
 * the normal and returned to the pool after its duration. The wall sound plays on every call, even
 * without particles.
 */
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class BulletHitEffectWalls : BulletHitEffect
    {
        [SerializeField] private AudioFile soundHitWalls;

        uint _timerId;

        public override void OnDestroy()
        {
            base.OnDestroy();

            // Stops the stored timer so a destroyed instance never receives OnFinishedEffect;
            // skipped when the core no longer exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(_timerId);
            }
        }

        public override void Init()
        {
            EG_Singleton<EG_Core>.GetInstance().SetId(soundHitWalls);
        }

        public override void PlayHitEffect(Vector3 newPosition, Vector3 normals)
        {
            if (particleHit != null)
            {
                IsAlive = true;
                tr.position = newPosition;
                tr.rotation = Quaternion.FromToRotation(Vector3.up, normals);

                particleHit.Play(true);

                // Overwrites the stored id, so only the latest timer can be cancelled from
                // OnDestroy.
                _timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(particleHit.main.duration,
                    this,
                    cacheAction => { (cacheAction.Context as BulletHitEffectWalls).OnFinishedEffect(); });
            }

            EG_Singleton<EG_Core>.GetInstance().PlaySound(soundHitWalls, soundHitWalls.GetVolume());
        }
    }
}
