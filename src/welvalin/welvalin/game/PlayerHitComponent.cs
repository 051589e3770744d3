using System.Collections.Generic;
using welvalin.welvalin.data;
using ValriRix;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Component that receives the different types of hit messages to setup the healthbar and initialize the visual Hit FX.
    /// derives from BaseHitComponent class but it handles the player hit image setup version instead of the normal healthbar
    /// </summary>
    [System.Serializable]
    public class PlayerHitComponent : BaseHitComponent
    {
        /// <summary>
        /// The first InteractionComponent in the entity's list. RefreshData needs it, so it must be
        /// present.
        /// </summary>
        InteractionComponent interactionComponent;

        EG_MessageCameraShakeForcedEffect messageCameraShakeForcedEffect = new EG_MessageCameraShakeForcedEffect();

        EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

        #region CloneAndReset
        public PlayerHitComponent()
        { }

        public PlayerHitComponent(PlayerHitComponent data)
            : base(data)
        {
            // Copies the base FX message reference and the effect ids, so the clone posts the same
            // FX.
            messageHitFX = data.messageHitFX;
            effectTypeId = data.effectTypeId;
            effectGroupTypeId = data.effectGroupTypeId;
        }

        public override BaseHitComponent Clone()    

        {
            return new PlayerHitComponent(this);
        }

        /// <summary>
        /// to be used from this point to get the interaction component
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="data"></param>
        /// <param name="components"></param>
        /// <param name="args"></param>
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            // The base init runs first so the base fields are ready before this component adds its
            // own setup.
            base.InitComponent(transform, data, components, args);

            //put the id into the event message
            messageAchievementUnlocked.SetData(0, Constants.NakedStrings.DieFromBarrelAchievement,
                Constants.NakedStrings.None, false);

            for (int i = 0; i < components.Count; i++)
            {
                
                if (components[i] is InteractionComponent)
                {
                    interactionComponent = (components[i] as InteractionComponent);
                    // Stops at the first match, so any later InteractionComponents are ignored.
                    return;
                }
            }
        }

        public override void IReset()
        {
            base.IReset();
            HitValue = -1;
        }

        public override void IDestroy()
        {
            // After this, posting the achievement or shake message would throw. The base is
            // destroyed last.
            messageAchievementUnlocked = null;
            messageCameraShakeForcedEffect = null;

            interactionComponent = null;

            base.IDestroy();
        }

        #endregion

        /// <summary>
        /// Refresh the health bar logic. LIMITATION !: it only works with BaseHitsComponent as it sets -1 damage and refreshes it
        /// </summary>
        /// <param name="hitdamage"></param>
        /// <param name="positionHit"></param>
        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNametype)
        {
            // While the interaction is busy the hit is ignored completely. HitValue stays at -1,
            // and OnHitReceived treats that as no hit.
            if (interactionComponent.IIsBusy())
                return;

            base.RefreshData(hitdamage, positionHit, normalHit, bulletNametype);

            HitValue = hitdamage;

            SetHitEffect(bulletNametype);
        }

        /// <summary>
        /// the handler of a hit message receiver
        /// It decreases health by calling Refresh Data (depends on call HitValue either to substract health)
        /// as a logic condition it first checks if the received message has available sender and receiver ids
        /// so it can respond to an entity that it is not the sender and only to the receiver character, 
        /// secondly it checks if is not an entity damaging his same group character and lastly it validates
        /// if the message sent gxp data\
        /// </summary>
        /// <param name="message"></param>
        protected override void OnHitReceived(EG_MessageHitCharacters message)
        {
            // Drops hits sent by this entity itself.
            if (entityId == message.SenderId)
                return;

            if (entityId != message.ReceiverId)
                return;

            // Same-group hits are ignored unless the group is MixedPlEne.
            if (message.Group != GameEnums.GroupTypes.MixedPlEne && entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            // A player at zero health takes no further hits.
            if (healthComponent.GetHealth <= 0)
            {
                return;
            }


            // Reset just before RefreshData, so -1 afterwards can only mean RefreshData skipped
            // the hit.
            HitValue = -1;

            //Refresh the data with the passed values in the message
            RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);

            // The hit was skipped, so it has no damage, healthbar update, shake or push.
            if (HitValue == -1)
            {
                return;
            }

            #region VALRIRIX
            //force to play with no HP
            if (JSManager.Instance.eltadexMode)
                HitValue = 0;
            #endregion

            //substract the healthBar value with the HitValue defined in the RefreshData method
            healthComponent.SetData(HitValue);

            // Passing false to SetHealthValue selects the player's hit-image display, not the
            // normal healthbar.
            ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);

            // The killer is only recorded on the killing blow here. The other hit components
            // record it on every hit.
            if (healthComponent.GetHealth <= 0)
            {
                entityController.SetKillerId(message.SenderId);
                entityController.SetDead();

                //unlock the achievement for getting killed by a barrel
                if(message.BulletNameType == GameEnums.BulletNameType.BarrelExplosion)
                    EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);

                // A killing blow skips the camera shake and the push.
                return;
            }
            // Forces above 3 give a stronger shake, the hit animation and a push. Weaker hits only
            // give a light shake.
            if (message.ImpactForce > 3)
            {
                movementBaseComponent.IStop();
                movementBaseComponent.IStart();
                //give different cam shakes for bullets and explosives

                messageCameraShakeForcedEffect.SetData(0.1f, 0.12f, 0.9f, 0);

                // Camera shake messages go out on channel 186.
                EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffect, messageCameraShakeForcedEffect);

                animationsBase.PlayAnimation(animationHit);
                //hit back upon hit
                Vector3 dir = entityController.IGetCenterTransformPosition - message.PositionHit;

                //do not apply force to high values
                if (Mathf.Abs(dir.x * message.ImpactForce) > 50f || Mathf.Abs(dir.z * message.ImpactForce) > 50f)
                {
                    // Pushes where either horizontal part would go past 50 are skipped, not
                    // clamped. The shake and animation have already run.
                    return;
                }

                movementBaseComponent.GetRigidbody.AddForce(new Vector3(dir.x * message.ImpactForce, 0, dir.z * message.ImpactForce), ForceMode.Impulse);
            }
            else
            {
                messageCameraShakeForcedEffect.SetData(0.08f, 0.06f, 0.9f, 0);

                EG_MessagesController<EG_MessageCameraShakeForcedEffect>.Post((int)GameEnums.MessageTypes.CameraShakeEffect, messageCameraShakeForcedEffect);
            }
        }



        /// <summary>
        /// receives a hit message with one modifier data
        /// <remarks>it allows for one modifier type hit and multiple per player or
        /// enemy job, if the case is thrown the code CheckForDuplicateModifier isn't working properly
        /// it's just an exception in the HitModifierComponent, not in the others </remarks>
        /// <param name="message"></param>
        protected override void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {
            if (entityId == message.SenderId)
                return;

            if (entityId != message.ReceiverId)
                return;

            // Same-group modifiers are always skipped. There is no MixedPlEne exception on this
            // path.
            if (entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            // A living player takes the modifier. A dead one is only given the killer and marked
            // dead.
            if (healthComponent.GetHealth > 0)
            {
                Modifier modifier = null;

                //if the entity has a modifier of the same id being used by now, dont use the pertaining modifier effect
                if (entityController.GetData.GetAttributesController.CheckForDuplicateModifier(message.Modifier.Id))
                {
                    BaseModifierEffect modifierEffect = null;

                    //create a new instance of the modifier in order to execute multiple type modifier, overwriteing original
                    if (!message.Modifier.ShouldOverwrite)
                    {
                        // Makes a fresh effect instance, found by type name, so it does not share
                        // state with the active one.
                        modifierEffect = Helpers.CreateInstance<BaseModifierEffect>("welvalin.welvalin.data.", message.Modifier.GetModifierEffect.Name);
                        modifierEffect.Init(entityController);
                        modifierEffect.SetParameters(message.Modifier.GetData.Value, message.SenderId, message.LayerMaskValue, message.Radius);

                        modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, modifierEffect);
                    }
                    else
                    {
                        // An overwriting modifier carries no effect of its own. It replaces the
                        // active one with the same id.
                        modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite);
                    }

                    entityController.GetData.GetAttributesController.AddModifier(modifier, message.Modifier.ShouldOverwrite);

                    //if the modifier should overwrite don't activate 
                    //after calling AddModifier bc it will be activated at call
                    //and if it shouldn't overwrite activate it with the below method
                    if (!message.Modifier.ShouldOverwrite)
                    {
                        entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
                        // The overwrite path falls through, and AddModifier activates it.
                        return;
                    }
                }
                //if the modifier effect is not in use
                else
                {
                    // First use of this id: the template effect is cloned so the message's own
                    // instance stays unchanged.
                    BaseModifierEffect modifierEffect = message.Modifier.GetModifierEffect.Clone();

                    modifierEffect.Init(entityController);
                    modifierEffect.SetParameters(message.Modifier.GetData.Value, message.SenderId, message.LayerMaskValue, message.Radius);

                    modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, modifierEffect);

                    entityController.GetData.GetAttributesController.AddModifier(modifier, message.Modifier.ShouldOverwrite);
                    entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
                }
            }
            else
            {
                // This only runs when health is already zero or below when the modifier arrives.
                entityController.SetKillerId(message.SenderId);
                entityController.SetDead();
            }
        }

        void ShowHealthBar(int health, int initialHealth, int hitvalue)
        {
            // Passing false to SetHealthValue selects the player's hit-image display.
            entityController.GetCharacterVisuals.SetHealthValue(health, initialHealth, false);
            entityController.GetCharacterVisuals.SetHit(hitvalue);
            entityController.GetCharacterVisuals.ShowHudViewUI();
        }
    }
}
