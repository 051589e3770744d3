/*
 * Applies a one-time shield reduction to an entity. On the first Execute it finds the entity's
 * ShieldHitComponent and caches it. It then lowers the shield by valueHit once and posts an acid
 * FX tagged with a fresh handler id. StopExecution posts a stop message for that same id and asks
 * the shield to restore itself. The wasUsed flag stops repeated Execute calls from reducing the
 * shield again until Reset or StopExecution clears it.
 */
using System;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    using util;
    [Serializable]
    public class AcidShieldModifierEffect : BaseModifierEffect
    {
        private ShieldHitComponent shield;
        private float valueHit;
        private bool wasUsed = false;       
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private Vector3 effectPosition = Vector3.zero;

        public AcidShieldModifierEffect() : base() {
        }

        /// <summary>
        /// The copy shares the cached shield component and the stop-message object with the source,
        /// so both instances post through the same message instance.
        /// </summary>
        public AcidShieldModifierEffect(AcidShieldModifierEffect newData) : base(newData)
        {
            this.valueHit = newData.valueHit;
            this.shield = newData.shield;
            this.messageStopFX = newData.messageStopFX;
            this.wasUsed = newData.wasUsed;
            this.effectPosition = newData.effectPosition;
        }

        public override BaseModifierEffect Clone()
        {
            return new AcidShieldModifierEffect(this);
        }

        public override void Destroy()
        {
            base.Destroy();
            shield = null;
            messageStopFX = null;
        }

        /// <summary>
        /// Only float arguments are read and a zero float is skipped; when several nonzero floats
        /// are passed the last one wins, e.g. (5f, 0f, 8f) leaves valueHit at 8.
        /// </summary>
        public override void SetParameters(params object[] args)
        {
            for (int x = 0; x < args.Length; x++)
            {
                if(args[x] is float)
                {
                    float val = (float)args[x];
                    if (val != 0)
                    {
                        valueHit = val;
                    }
                }
            }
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

            //check shield
            if (shield == null)
            {
                // The lookup runs only while shield is null, so after the first success the cached
                // component is reused without searching again.
                for (int x = 0; x < entityController.GetIComponents.Count; x++)
                {
                    ShieldHitComponent found;
                    if ((found = (entityController.GetIComponents[x] as ShieldHitComponent)) != null)
                    {
                        //found it
                        shield = found;
                        // Computed only when the shield is first found, 1.5 units above the
                        // entity's center, so later Execute calls reuse this point even if the
                        // entity has moved.
                        effectPosition = new UnityEngine.Vector3(entityController.IGetCenterTransformPosition.x, entityController.IGetCenterTransformPosition.y + 1.5f, entityController.IGetCenterTransformPosition.z);
                        break;
                    }
                }
            }

            // With no shield component there is nothing to reduce; since shield stays null, the
            // lookup is tried again on the next call.
            if (shield == null)
            {
                return;
            }

            if (wasUsed)
            {
                return;
            }

            wasUsed = true;
            shield.ReduceShieldModifier(valueHit);

            // This id pairs the FX started here with the stop message StopExecution posts.
            handlerId = IdGenerator.GetNewId();
            messageHitFX.SetData((int)GameEnums.MessageTypes.AcidFX, effectPosition, entityController.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.AcidFX, messageHitFX);
        }

        public override void StopExecution()
        {
            wasUsed = false;

            if (messageStopFX != null)
            {            
                messageStopFX.SetData((int)GameEnums.MessageTypes.AcidFX, handlerId);
                EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            }

            // Cleared only after the stop message is posted, so that message carries the id of the
            // FX that Execute started.
            handlerId = -1;

            if (shield != null)
            {
                shield.RestoreShieldAfterModifier();
            }
        }

        public override void StopExecutionwithDestroy()
        {
            onFinished = null;
            StopExecution();
        }
    }
}
