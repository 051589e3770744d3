/*
 * Handles plain damage and modifier hits for one entity. The base class's observers deliver every
 * hit message, and this class keeps only hits aimed at this entity from another group. Accepted
 * damage goes to the HealthComponent found by BaseHitComponent and shows on the entity's own HUD,
 * and the sender is recorded as killer. Modifier hits attach a modifier to the entity's attributes
 * controller and usually run it. HitValue of -1 means no damage was applied; it is set before each
 * hit and on reset.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.core;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class ActivationHitComponent : BaseHitComponent
    {
        public ActivationHitComponent()
        {

        }

        public ActivationHitComponent(ActivationHitComponent data) : base(data)
        {

        }

        /// <summary>
        /// Returns a new instance that shares every reference the base copy constructor copies,
        /// such as the health component, controller and FX message object.
        /// </summary>
        public override BaseHitComponent Clone()
        {
            return new ActivationHitComponent(this);
        }

        /// <summary>
        /// Runs the base lookup of sibling components, then IStop, so the component ignores hit
        /// messages until IStart subscribes it again.
        /// </summary>
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components);
            IStop();
          
        }

        /// <summary>
        /// Replaces the 0 set by the base reset with -1, the no-damage marker that OnHitReceived
        /// checks.
        /// </summary>
        public override void IReset()
        {
            base.IReset();
            HitValue = -1;
        }

        /// <summary>
        /// When canExecuteComponent is false nothing changes, so HitValue keeps the -1 that
        /// OnHitReceived set and the hit is dropped without FX.
        /// </summary>
        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            if (!canExecuteComponent)
            {
                return;
            }

            base.RefreshData( hitdamage,  positionHit,  normalHit,  bulletNameType);
            HitValue = hitdamage;

            // Posts the FX at the positionHit that the base call just stored, then SetHitEffect
            // puts the sentinel back.
            SetHitEffect(bulletNameType);
        }

        /// <summary>
        /// Drops the hit if this entity sent it, if it is aimed at another entity, if it comes from
        /// this entity's own group, or if health is already 0 or less. The MixedPlEne group passes
        /// the group check regardless of this entity's group.
        /// </summary>
        protected override void OnHitReceived(EG_MessageHitCharacters message)
        {
            if(entityId == message.SenderId)
            {
                return;
            }

            if(entityId != message.ReceiverId)
            {
                return;
            }

            if(message.Group != GameEnums.GroupTypes.MixedPlEne && entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            if(healthComponent.GetHealth <= 0)
            {
                return;
            }

            // Preset to -1 so the check below can tell whether RefreshData applied the damage.
            HitValue = -1;
            RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);
            
            if(HitValue == -1)
            {
                return;
            }

            // Hands HitValue to the health component; the HUD below reads health back afterwards,
            // so it shows the value after this hit.
            healthComponent.SetData(HitValue); 

            ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);

            // The killer is recorded only for hits that passed every filter and applied damage.
            entityController.SetKillerId(message.SenderId);
        }

        /// <summary>
        /// Unlike OnHitReceived, any sender from the same group is ignored with no MixedPlEne
        /// exception, and the killer id is set before the dead check.
        /// </summary>
        protected override void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {
            if(entityId == message.SenderId)
            {
                return;
            }

            if(entityId != message.ReceiverId)
            {
                return;
            }

            if(entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            entityController.SetKillerId(message.SenderId);

            // A dead entity gets SetDead instead of a new modifier.
            if(entityController.IGetIsDead)
            {
                entityController.SetDead();
                return;
            }

            Modifier modifier = null;

            // When a modifier with this id already exists and the message does not overwrite, a
            // fresh effect is built from the effect type's Name in the data namespace, set up for
            // this entity, and the new modifier is added and executed. With overwrite, a modifier
            // without an effect is added in overwrite mode and not executed.
            if(entityController.GetData.GetAttributesController.CheckForDuplicateModifier(message.Modifier.Id))
            {
                BaseModifierEffect effect = null;

                if(!message.Modifier.ShouldOverwrite)
                {
                    effect = Helpers.CreateInstance<BaseModifierEffect>("welvalin.welvalin.data.",message.Modifier.GetModifierEffect.Name);
                    effect.Init(entityController);
                    effect.SetParameters(message.Modifier.GetData.Value,message.SenderId,message.LayerMaskValue, message.Radius);

                    modifier = AttributesAndModifiersController.CreateModifier( message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType,message.Modifier.ShouldOverwrite,effect);
                }
                else
                {
                    modifier = AttributesAndModifiersController.CreateModifier( message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite);
                }
                
                   entityController.GetData.GetAttributesController.AddModifier(modifier,message.Modifier.ShouldOverwrite);
               
                if(!message.Modifier.ShouldOverwrite)
                {
                    entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
                }
            }
            else
            {
               // First modifier with this id: the effect comes from Clone of the message's effect
               // and is set up for this entity. The modifier is then added and executed right
               // away.
               BaseModifierEffect effect = message.Modifier.GetModifierEffect.Clone();
               effect.Init(entityController);
               effect.SetParameters(message.Modifier.GetData.Value,message.SenderId, message.LayerMaskValue, message.Radius);

               modifier = AttributesAndModifiersController.CreateModifier( message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, effect);
               entityController.GetData.GetAttributesController.AddModifier(modifier,message.Modifier.ShouldOverwrite);
               entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
            }
        }

        /// <summary>
        /// Updates the entity's own HUD with current and initial health and the hit amount, then
        /// makes it visible.
        /// </summary>
        private void ShowHealthBar(int health, int initialHealth, int hitvalue)
        {
            entityController.GetCharacterVisuals.SetHealthValue(health, initialHealth, true, null);
            entityController.GetCharacterVisuals.SetHit(hitvalue);
            entityController.GetCharacterVisuals.ShowHudViewUI();
        }

        /// <summary>
        /// Clears AnimIsBlocking only when the ending animation is the got-hit one looked up in the
        /// base InitComponent; any other animation end is ignored.
        /// </summary>
        protected override void OnAnimationHashEnded(int hash)
        {
            if (animationHit.Hash != hash)
            {
                return;
            }

            animationsBase.AnimIsBlocking = false;
        }
    }
}
