/*
 * Silent impact effect. When a particle system is assigned, it positions and plays it and
 * schedules OnFinishedEffect after the particle duration. Without one the call does nothing and
 * IsAlive stays unchanged.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class BulletHitEffectEmpty : BulletHitEffect
    {
        uint _timerId;

        public override void OnDestroy()
        {
            base.OnDestroy();

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(_timerId);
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
                
                // Keeps the id so OnDestroy can cancel this pending callback.
                _timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(particleHit.main.duration,
                    this,
                    cacheAction => { (cacheAction.Context as BulletHitEffectEmpty).OnFinishedEffect(); });
            }
        }
    }
}
