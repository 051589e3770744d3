using welvalin.welvalin.data;
using ValriRix;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Class used only to decrement health in a character but 
    /// with no damaga animation in order no break the movement
    /// or stop the character
    /// </summary>
    [System.Serializable]
    public class NoHitAnimationComponent : BaseHitComponent
    {
        #region CloneAndReset
        /// <summary>
        /// Parameterless constructor for serialization and for building the component from data.
        /// </summary>
        public NoHitAnimationComponent()
        { }

        /// <summary>
        /// Copy constructor used by Clone. All state is copied by the base class.
        /// </summary>
        public NoHitAnimationComponent(NoHitAnimationComponent data)
            : base(data)
        { }

        public override BaseHitComponent Clone()
        {
            return new NoHitAnimationComponent(this);
        }

        public override void IReset()
        {
            base.IReset();
            // -1 marks that no hit has been applied since the last reset.
            HitValue = -1;
        }

        #endregion

        #region BaseHitComponent
        /// <summary>
        /// Refresh the health bar logic. Here's also the methods that handles the different aspects of
        /// the modifiers if any has been hit at.
        /// </summary>
        /// <param name="hitdamage"></param>
        /// <param name="positionHit"></param>
        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            // The base call runs first, and HitValue is set after it. OnHitReceived then reads
            // HitValue to take the damage off health.
            base.RefreshData(hitdamage, positionHit, normalHit, bulletNameType);

            HitValue = hitdamage;

            SetHitEffect(bulletNameType);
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

            // Only the addressed receiver reacts, even though every listener gets the message.
            if (entityId != message.ReceiverId)
                return;

            // Same-group hits are ignored unless the group is MixedPlEne, which hits every group.
            if (message.Group != GameEnums.GroupTypes.MixedPlEne && entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            // An entity at zero health takes no further hits, so there are no repeat effects or
            // kill credits.
            if (healthComponent.GetHealth <= 0)
            {
                return;
            }

            //Refresh the data with the passed values in the message
            RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);

            //substract the healthBar value with the HitValue defined in the RefreshData method
            healthComponent.SetData(HitValue);

            // Runs on every hit, so the last entity to hit gets the kill credit.
            entityController.SetKillerId(message.SenderId);

            //show the red bar or select details in the old healthbar version
            ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
        }


        /// <summary>
        /// receives a hit message with one modifier data
        /// <remarks>it allows for one modifier type hit and multiple per player or
        /// enemy job, if the case is thrown the code CheckForDuplicateModifier isn't working properly
        /// it's just an exception in the HitModifierComponent, not in the others </remarks>
        /// <param name="message"></param>
        protected override void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {
            // The modifier path uses no MixedPlEne exception, so same-group modifiers are always
            // skipped.
            if (entityId == message.SenderId)
                return;

            if (entityId != message.ReceiverId)
                return;

            if (entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            // The killer is recorded before the death check, so a modifier hit on a dead entity
            // still names its sender.
            entityController.SetKillerId(message.SenderId);

            // A dead entity stops this component and is marked dead, and no modifier is applied.
            if (entityController.IGetIsDead)
            {
                IStop();
                entityController.SetDead();

                return;
            }

            Modifier modifier = null;

            //if the entity has a modifier of the same id being used by now, dont use the pertaining modifier effect
            if (entityController.GetData.GetAttributesController.CheckForDuplicateModifier(message.Modifier.Id))
            {
                // A modifier with this id is already active on the entity.
                BaseModifierEffect modifierEffect = null;

                //considered also giving the posibility of two modifiers of the same id (but different values)
                if (!message.Modifier.ShouldOverwrite)
                {
                    // Makes a fresh effect instance, found by type name in the data namespace, so
                    // it does not share state with the effect already running. The name must match
                    // a type there.
                    modifierEffect = Helpers.CreateInstance<BaseModifierEffect>("welvalin.welvalin.data.", message.Modifier.GetModifierEffect.Name);
                    modifierEffect.Init(entityController);
                    modifierEffect.SetParameters(message.Modifier.GetData.Value, message.SenderId, message.LayerMaskValue, message.Radius);

                    modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, modifierEffect);
                }
                else
                {
                    // An overwriting modifier carries no effect of its own. It replaces the active
                    // one with the same id.
                    modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite);
                }

                entityController.GetData.GetAttributesController.AddModifier(modifier, message.Modifier.ShouldOverwrite);

                //if the modifier should overwrite don't activate 
                //after calling AddModifier bc it will be activated at call
                //and if it shouldn't overwrite activate it with the below method
                if (!message.Modifier.ShouldOverwrite)
                {
                    entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
                    // The non-overwrite duplicate path ends here. The overwrite path falls through
                    // and relies on AddModifier to activate it.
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
        #endregion

        /// <summary>
        /// Passing true to SetHealthValue selects the normal healthbar display. The player's
        /// version passes false.
        /// </summary>
        void ShowHealthBar(int health, int initialHealth, int hitvalue)
        {
            entityController.GetCharacterVisuals.SetHealthValue(health, initialHealth, true);
            entityController.GetCharacterVisuals.SetHit(hitvalue);
            entityController.GetCharacterVisuals.ShowHudViewUI();
        }
    }
}
