/*
 * Stuns an entity once. Execute pauses it, cancels its attack, stops its current animations and
 * plays the stun animation as blocking. It then posts a Stunned message with true and starts a
 * stun FX under a new handler id. StopExecution stops that FX and releases the animation. It then
 * either runs the onFinished callback or unpauses the entity, and posts Stunned with false.
 * wasUsed blocks repeat Execute calls until Reset or StopExecution clears it, and the callback
 * comes from SetParameters.
 */
using System;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class StunModifierEffect : BaseModifierEffect
    {
        private CharacterAnimationsBase characterAnimationsBase;
        private AnimationsParseJsonData animationStunData;
        private EG_MessageStunned messageStunned = new EG_MessageStunned();
        private bool wasUsed = false;
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();

        public StunModifierEffect() : base() {
        }

        /// <summary>
        /// characterAnimationsBase is not copied, so Execute looks it up again on the clone's
        /// entity.
        /// </summary>
        public StunModifierEffect(StunModifierEffect newData) : base(newData)
        {
            messageStopFX = newData.messageStopFX;
            wasUsed = newData.wasUsed;
            animationStunData = newData.animationStunData;
        }

        public override BaseModifierEffect Clone()
        {
            return new StunModifierEffect(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            this.onFinished = null;
            messageStopFX = null;
            wasUsed = false;
            handlerId = -1;
            characterAnimationsBase = null;
        }


        /// <summary>
        /// Only Action arguments are read, and the last one passed becomes the callback.
        /// </summary>
        public override void SetParameters(params object[] args)
        {
            for (int x = 0; x < args.Length; x++)
            {
                if(args[x] is Action)
                {
                    onFinished = (Action)args[x];                    
                }
            }
        }

        public override void Reset()
        {
            this.onFinished = null;
            wasUsed = false;
            handlerId = -1;
        }

        public override void Execute()
        {
            if (entityController == null)
            {
                return;
            }

            if (wasUsed)
            {
                return;
            }
            
            wasUsed = true;

            // No break: if several components are CharacterAnimationsBase the last one is kept,
            // while the stun animation comes from the first one found when none is cached.
            for (int x = 0; x < entityController.GetIComponents.Count; x++)
            {
                if (entityController.GetIComponents[x] is CharacterAnimationsBase)
                {
                    characterAnimationsBase = entityController.GetIComponents[x] as CharacterAnimationsBase;
                    if (animationStunData == null)
                    {
                        animationStunData = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationStun);
                    }
                }
            }
            entityController.SetIsPaused(true);
            entityController.CancelAttack();
            // Blocking is set and existing animation parameters and clips are stopped before the
            // stun clip plays, so the stun clip is what remains playing.
            characterAnimationsBase.AnimIsBlocking = true;
            characterAnimationsBase.StopAllAnimationsParameters();
            characterAnimationsBase.StopAnimations();
            characterAnimationsBase.PlayAnimation(true, animationStunData, null);

            //message 
            messageStunned.SetData(entityController.IGetId, entityController.IGetId, true);
            // Both id arguments are the entity's own id, and true marks the stun as started.
            EG_MessagesController<EG_MessageStunned>.Post((int)GameEnums.MessageTypes.Stunned, messageStunned);

            //bind it
            handlerId = IdGenerator.GetNewId();

            //play fx
            messageHitFX.SetData((int)GameEnums.MessageTypes.StunFX, entityController.IGetCenterTransformPosition, entityController.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.StunFX, messageHitFX);

        }

        public override void StopExecution()
        {
            // Posted before the entity check, so the FX stop goes out even without an entity.
            // After Destroy, messageStopFX is null and nothing is posted.
            if (messageStopFX != null)
            {
                
                messageStopFX.SetData((int)GameEnums.MessageTypes.StunFX, handlerId);
                EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            }

            if (entityController == null)
            {
                handlerId = -1;
                wasUsed = false;
                onFinished = null;
                return;
            }
            handlerId = -1;
            wasUsed = false;
            if (characterAnimationsBase != null
                && animationStunData != null)
            {
                characterAnimationsBase.AnimIsBlocking = false;
                characterAnimationsBase.PlayAnimation(false, animationStunData, null);
            }

            // With a callback present the entity is not unpaused here, so it stays paused unless
            // the callback resumes it.
            if (onFinished != null)
            {
                onFinished();
                onFinished = null;
            }
            else
            {
                entityController.SetIsPaused(false);
            }


            //message 
            messageStunned.SetData(entityController.IGetId, entityController.IGetId, false); ;
            // Stunned false is sent only when an entity is attached, because the early return
            // above skips it, and it goes out after the callback or unpause.
            EG_MessagesController<EG_MessageStunned>.Post((int)GameEnums.MessageTypes.Stunned, messageStunned);
        }

        /// <summary>
        /// Clearing the callback first makes StopExecution unpause the entity directly.
        /// </summary>
        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }
    }
}
