/*
 * Triggers an area blast around an entity. Execute collects colliders in a sphere at the entity's
 * position. It fills a reused AreaOfDamage payload with damage, radius, shooter id and the hits,
 * and posts it as an explosive-modifier message. Then it posts a hit FX at the entity's center.
 * Damage, radius, layer mask and shooter id come from SetParameters. The collider buffer, payload
 * and message objects are reused on every blast rather than allocated each time.
 */
using System;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;
    [Serializable]
    public class ExplosiveModifierEffect : BaseModifierEffect
    {
        private int valueHit;
        private LayerMask layerMaskValue;
        private float radius = 1.0f;
        private CallbacksAmmo.AreaOfDamage explosiveCallback = new CallbacksAmmo.AreaOfDamage();
        private EG_MessageExplosiveModifier messageExplosive = new EG_MessageExplosiveModifier();
        /// <summary>
        /// Fixed buffer for OverlapSphereNonAlloc, so at most 20 colliders are reported per blast;
        /// further overlaps are not returned by the query.
        /// </summary>
        private Collider[] tmpColliders = new Collider[20];
        private uint whoShootId = 0;

        public ExplosiveModifierEffect() : base() {
        }

        /// <summary>
        /// The clone shares the collider buffer, payload and message with the source, so both write
        /// into the same objects when they explode.
        /// </summary>
        public ExplosiveModifierEffect(ExplosiveModifierEffect newData) : base(newData)
        {
            this.valueHit = newData.valueHit;
            this.layerMaskValue = newData.layerMaskValue;
            this.radius = newData.radius;
            this.whoShootId = newData.whoShootId;
            this.explosiveCallback = newData.explosiveCallback;
            this.messageExplosive = newData.messageExplosive;
            this.tmpColliders = newData.tmpColliders;
        }

        public override BaseModifierEffect Clone()
        {
            return new ExplosiveModifierEffect(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            tmpColliders = null;
            explosiveCallback = null;
            messageExplosive = null;
            messageHitFX = null;
        }

        /// <summary>
        /// Floats are assigned by state: while valueHit is 0 a float becomes the damage, truncated
        /// to int; otherwise it becomes the radius. On a fresh instance, (25.7f, 3f) gives valueHit
        /// 25 and radius 3. A first float of 0.4f truncates to 0, so the next float still goes to
        /// damage.
        /// </summary>
        public override void SetParameters(params object[] args)
        {
            for (int x = 0; x < args.Length; x++)
            {
                if(args[x] is float)
                {
                    if (valueHit == 0)
                    {
                        valueHit = (int)((float)args[x]);                        
                    }
                    else
                    {
                        radius = ((float)args[x]);
                    }
                    
                }
                else if(args[x] is LayerMask)
                {
                    layerMaskValue = (LayerMask)args[x];
                }
                else if(args[x] is uint)
                {
                    whoShootId = (uint)args[x];
                }
            }
        }

        public override void Reset()
        {
            
        }

        public override void Execute()
        {
            if (entityController == null)
            {
                return;
            }

            //explosive    
            CheckExplosion();

            // The hit FX uses handler id 0, and StopExecution posts no stop message for it.
            if (messageHitFX != null)
            {
                //play fx
                messageHitFX.SetData((int)GameEnums.MessageTypes.ExplosiveHitFX, entityController.IGetCenterTransformPosition, entityController.IGetTransform, 0);
                EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.ExplosiveHitFX, messageHitFX);
            }
        }

        public override void StopExecution()
        {
            if (entityController == null)
            {
                return;
            }

            // Stopping only hides the HUD; the blast message has already been posted and is not
            // undone.
            entityController.GetCharacterVisuals.HideHudViewUI();
        }

        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }

        void CheckExplosion()
        {
            // Only colliders on layerMaskValue within radius are counted. The return value tells
            // how many leading entries of tmpColliders are valid, and later slots may still hold
            // results from an earlier blast.
            int colliders = Physics.OverlapSphereNonAlloc(entityController.IGetTransform.position, radius, tmpColliders, layerMaskValue);

            if (colliders <= 0)
            {
                return;
            }

            explosiveCallback.IdEntityWhoShoot = whoShootId;
            explosiveCallback.BulletId = 0;
            explosiveCallback.BulletTypeName = GameEnums.BulletNameType.Atlas;
            explosiveCallback.Damage = valueHit;
            explosiveCallback.Group = GameEnums.GroupTypes.MixedPlEne;
            explosiveCallback.Radius = radius;
            explosiveCallback.LayerMaskValue = layerMaskValue;
            // Receivers must read only the first TotalColliders entries, because the buffer is
            // shared and reused.
            explosiveCallback.Hits = tmpColliders;
            explosiveCallback.TotalColliders = colliders;
            explosiveCallback.Position = entityController.IGetTransform.position;
            messageExplosive.SetData(0, explosiveCallback);
            EG_MessagesController<EG_MessageExplosiveModifier>.Post((int)GameEnums.MessageTypes.ExplosiveModifier, messageExplosive);
        }
    }
}
