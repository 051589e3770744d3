/*
 * Freezes a boss during a protected phase. Execute pauses the entity, cancels its attack and, if
 * possible, plays the stun animation as blocking. It then posts a boss-invulnerable FX tagged with
 * a new handler id. StopExecution posts the matching stop message and releases the animation. It
 * then either calls the onFinished callback given through SetParameters or unpauses the entity
 * itself. wasUsed lets Execute run once until Reset or StopExecution clears it.
 */
using System;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;

    [Serializable]
    public class BossInPhaseModifierEffect : BaseModifierEffect
    {
        private CharacterAnimationsBase characterAnimationsBase;
        private AnimationsParseJsonData animationStunData;
        private bool wasUsed = false;
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();

        public BossInPhaseModifierEffect() : base() {           
        }

        /// <summary>
        /// characterAnimationsBase is not copied, so Execute finds it again on the clone's entity;
        /// the cached stun animation data does carry over.
        /// </summary>
        public BossInPhaseModifierEffect(BossInPhaseModifierEffect newData) : base(newData)
        {
            messageStopFX = newData.messageStopFX;
            wasUsed = newData.wasUsed;
            animationStunData = newData.animationStunData;
        }

        public override BaseModifierEffect Clone()
        {
            return new BossInPhaseModifierEffect(this);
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
                if (args[x] is Action)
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

            // Every component is checked with no break. If several are CharacterAnimationsBase the
            // last one is kept, while the stun animation is looked up on the first one found when
            // none is cached yet.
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
            // Without an animation component or stun animation, the entity is still paused, its
            // attack cancelled and the FX posted.
            if (characterAnimationsBase != null
                && animationStunData != null)
            {
                characterAnimationsBase.AnimIsBlocking = true;
                characterAnimationsBase.StopAllAnimationsParameters();
                characterAnimationsBase.PlayAnimation(true, animationStunData, null);
            }
            wasUsed = true;
            handlerId = IdGenerator.GetNewId();
            messageHitFX.SetData((int)GameEnums.MessageTypes.BossInvulnerableFX, entityController.IGetCenterTransformPosition, entityController.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BossInvulnerableFX, messageHitFX);

        }

        public override void StopExecution()
        {
            // Posted before the entity check, so the FX stop goes out even with no entity
            // attached. The id sent is whatever Execute last set, or -1 after Reset.
            if (messageStopFX != null)
            {
                
                messageStopFX.SetData((int)GameEnums.MessageTypes.BossInvulnerableFX, handlerId);
                EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            }

            if (entityController == null)
            {
                handlerId = -1;
                wasUsed = false;
                onFinished = null;
                return;
            }

            if(characterAnimationsBase != null 
                && animationStunData != null)
            {
                characterAnimationsBase.AnimIsBlocking = false;
                characterAnimationsBase.PlayAnimation(false, animationStunData, null);
            }

            // With a callback present, SetIsPaused(false) is not called here, so the entity stays
            // paused unless the callback resumes it.
            if (onFinished != null)
            {
                onFinished();
                onFinished = null;
            }
            else
            {
                entityController.SetIsPaused(false);
            }

            handlerId = -1;
            wasUsed = false;
        }

        /// <summary>
        /// Dropping the callback first makes StopExecution take the branch that unpauses the entity
        /// directly.
        /// </summary>
        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }
    }
}
