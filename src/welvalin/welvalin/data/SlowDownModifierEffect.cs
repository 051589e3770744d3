/*
 * Marks an entity as slowed. Each Execute asks the entity to recompute its modifiers, and the
 * first call also starts a slow-down FX under a fresh handler id. StopExecution posts the stop
 * message for that id and has the entity recompute its modifiers again. No speed value is held
 * here.
 */
using System;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;
    [Serializable]
    public class SlowDownModifierEffect : BaseModifierEffect
    {        
        private bool wasUsed = false;        
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();

        public SlowDownModifierEffect() : base() {            
        }

        public SlowDownModifierEffect(SlowDownModifierEffect newData) : base(newData)
        {
            messageStopFX = newData.messageStopFX;
            wasUsed = newData.wasUsed;
        }

        public override BaseModifierEffect Clone()
        {
            return new SlowDownModifierEffect(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            messageStopFX = null;
        }

        public override void Reset()
        {
            wasUsed = false;
        }

        public override void Execute()
        {
            if(entityController == null)
            {
                return;
            }


            // Runs on every Execute, before the wasUsed check, so modifiers are refreshed even
            // when the FX is already running.
            entityController.UpdateModifiers();

            if (wasUsed)
            {
                return;
            }
            wasUsed = true;

            //bind it
            handlerId = IdGenerator.GetNewId();

            //play fx
            messageHitFX.SetData((int)GameEnums.MessageTypes.SlowDownFX, entityController.IGetCenterTransformPosition, entityController.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.SlowDownFX, messageHitFX);
        }

        public override void StopExecution()
        {
            wasUsed = false;

            if (messageStopFX != null)
            {
               
                messageStopFX.SetData((int)GameEnums.MessageTypes.SlowDownFX, handlerId);
                EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            }
            // Cleared after the stop message, so a repeated stop targets -1 instead of the same
            // FX.
            handlerId = -1;

            // The entity is checked only after the FX stop, so the FX still ends when no entity is
            // attached.
            if (entityController == null)
            {
                return;
            }

            //unbind
            entityController.UpdateModifiers();
        }

        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }


    }
}
