/*
 * Particle weapon effect. Show starts the system if it is stopped and, when EffectDuration is
 * positive, restarts a timer that calls Hide. With a duration of zero or less, it runs until Hide
 * or DisableEffect stops it.
 */
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class ParticlesEffect : WeaponVisualEffect
    {
        [SerializeField] private ParticleSystem particles;

        private uint timerId;

        public override void Show()
        {
            if (particles.isStopped)
            {
                particles.Play();
            }

            if (EffectDuration > 0)
            {
                // Stopping the old timer first means repeated calls to Show push the end time out
                // instead of stacking callbacks.
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                timerId = EG_Singleton<EG_Core>.GetInstance()
                    .StartTimerId(EffectDuration, this,
                        cacheAction => { (cacheAction.Context as ParticlesEffect).Hide(); });
            }
        }

        public override void Hide()
        {
            particles.Stop();

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }
        }

        public override void EnableEffect()
        {
        }

        public override void DisableEffect()
        {
            Hide();
        }
    }
}
