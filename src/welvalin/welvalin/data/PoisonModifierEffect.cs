/*
 * Damages an entity over repeated Execute calls. Each call feeds valueHit into the cached
 * HealthComponent's SetData and refreshes the health bar and hit text while health is below its
 * initial value. When health reaches zero the entity is killed, with whoShootId credited as
 * killer. The first damaging call starts a poison FX under a fresh handler id, and later calls
 * skip it. StopExecution posts the matching stop message and hides the HUD. wasUsed records that
 * the FX is running and is cleared by Reset or StopExecution.
 */
using System;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;
    [Serializable]
    public class PoisonModifierEffect : BaseModifierEffect
    {
        private HealthComponent health;
        private int valueHit;
        private bool wasUsed = false;
        private uint whoShootId = 0;        
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();

        public PoisonModifierEffect() : base() {
        }

        public PoisonModifierEffect(PoisonModifierEffect newData) : base(newData)
        {
            health = newData.health;
            valueHit = newData.valueHit;
            messageHitFX = newData.messageHitFX;
            messageStopFX = newData.messageStopFX;
            handlerId = newData.handlerId;
            wasUsed = newData.wasUsed;
            whoShootId = newData.whoShootId;
        }

        public override BaseModifierEffect Clone()
        {
            return new PoisonModifierEffect(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            health = null;
            wasUsed = false;
            handlerId = 0;
            messageStopFX = null;
        }

        /// <summary>
        /// Only the first nonzero float becomes damage, truncated to int; later floats are ignored
        /// while valueHit is set. The last uint argument becomes the shooter id.
        /// </summary>
        public override void SetParameters(params object[] args)
        {
            for (int x = 0; x < args.Length; x++)
            {
                if (args[x] is float)
                {
                    if (valueHit == 0)
                    {
                        valueHit = ((int)(float)args[x]);
                    }
                }
                else if(args[x] is uint)
                {
                    whoShootId = (uint)args[x];
                }
            }
        }

        public override void Reset()
        {
            wasUsed = false;
        }

        public override void Execute()
        {
            if (entityController == null)
            {
                return;
            }

            if (health == null)
            {
                for (int x = 0; x < entityController.GetIComponents.Count; x++)
                {
                    HealthComponent found;
                    if ((found = (entityController.GetIComponents[x] as HealthComponent)) != null)
                    {
                        //found it
                        health = found;
                        break;
                    }
                }
            }

            health.SetData(valueHit);
            if (health.GetHealth != health.GetInitialHealth)
            {                
                entityController.GetCharacterVisuals.ShowHudViewUI();
                entityController.GetCharacterVisuals.SetHealthValue(health.GetHealth, health.GetInitialHealth, true, null);
                entityController.GetCharacterVisuals.SetHit(valueHit);
                // On later ticks the FX is already running, so only this death check runs before
                // returning, and the check below is skipped.
                if (wasUsed)
                {
                    if(health.GetHealth <= 0)
                    {
                        entityController.SetKillerId(whoShootId);
                        entityController.SetDead();
                        StopExecution();
                    }
                    return;
                }
                wasUsed = true;

                //bind it
                handlerId = IdGenerator.GetNewId();

                //play fx
                messageHitFX.SetData((int)GameEnums.MessageTypes.PoisonEffectFX, entityController.IGetCenterTransformPosition, entityController.IGetTransform, handlerId);
                EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.PoisonEffectFX, messageHitFX);
            }

            // Reached on the first damaging tick or while health is still full. A first tick that
            // drops health to 0 kills here after the FX has started, and StopExecution then stops
            // it.
            if (health.GetHealth <= 0)
            {
                entityController.SetKillerId(whoShootId);
                entityController.SetDead();
                StopExecution();
            }
        }

        public override void StopExecution()
        {
            wasUsed = false;

            if (messageStopFX != null)
            {
               
                messageStopFX.SetData((int)GameEnums.MessageTypes.PoisonEffectFX, handlerId);
                EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            }
            // Reset after posting, so a second StopExecution sends a stop for -1 rather than for
            // the earlier FX.
            handlerId = -1;

            if (entityController == null)
            {
                return;
            }            
            entityController.GetCharacterVisuals.HideHudViewUI();
        }

        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }
    }
}
