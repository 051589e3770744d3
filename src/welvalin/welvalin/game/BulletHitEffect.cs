/*
 * Base for pooled bullet-impact effects. Awake caches the transform that subclasses move in
 * PlayHitEffect, and OnFinishedEffect marks the instance free by clearing IsAlive and parking it
 * far outside the level.
 */
using UnityEngine;

namespace welvalin.welvalin.game
{
    public abstract class BulletHitEffect : MonoBehaviour
    {
        [SerializeField] protected ParticleSystem particleHit;

        protected Transform tr;
        /// <summary>
        /// True from a successful PlayHitEffect until OnFinishedEffect runs.
        /// </summary>
        public bool IsAlive { get; protected set; }


        public virtual void Awake()
        {
            tr = transform;
        }

        public virtual void OnDestroy()
        {
            particleHit = null;
        }

        public virtual void Init()
        {
        }

        public abstract void PlayHitEffect(Vector3 newPosition, Vector3 normals);

        public virtual void Finish()
        {
            OnFinishedEffect();
        }

        protected void OnFinishedEffect()
        {
            IsAlive = false;
            tr.position = new Vector3(-30000, -30000, -50000);
        }
    }
}
