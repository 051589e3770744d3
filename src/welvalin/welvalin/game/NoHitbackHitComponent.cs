using welvalin.welvalin.data;
using ValriRix;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Animation for car hits
    /// </summary>
    [System.Serializable]
    public class NoHitbackHitComponent : BaseHitComponent
    {
        #region CloneAndReset
        /// <summary>
        /// Parameterless constructor for serialization and for building the component from data.
        /// </summary>
        public NoHitbackHitComponent()
        { }

        /// <summary>
        /// Copy constructor used by Clone. All state is copied by the base class.
        /// </summary>
        public NoHitbackHitComponent(NoHitbackHitComponent data)
            : base(data)
        { }

        public override BaseHitComponent Clone()
        {
            return new NoHitbackHitComponent(this);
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

            // Only the addressed receiver reacts.
            if (entityId != message.ReceiverId)
                return;

            // Same-group hits are ignored unless the group is MixedPlEne.
            if (message.Group != GameEnums.GroupTypes.MixedPlEne && entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }

            // An entity at zero health takes no further hits.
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
            //a big enough impact force to make a hitback animation and movement
            if (message.ImpactForce >= 10)
            {
                // The push direction points from the impact point toward the entity centre. It is
                // not normalised, so distance scales the push: for example, 2 units off with force
                // 20 gives 40.
                Vector3 dir = entityController.IGetCenterTransformPosition - message.PositionHit;
                //do not apply force to high values
                if (Mathf.Abs(dir.x * message.ImpactForce) > 50f || Mathf.Abs(dir.z * message.ImpactForce) > 50f)
                {
                    // Pushes where either horizontal part would go past 50 are skipped completely,
                    // not clamped.
                    return;
                }

                //play anim
                if (message.ImpactForce >= 15)
                    animationsBase.PlayAnimation(animationHit);

                //and move the player using the force of the hit (if enough)
                movementBaseComponent.IStop();
                // Movement is restarted before the impulse so the rigidbody reacts to the push.
                movementBaseComponent.IStart();

                // The y part is zero, so the push stays on the ground plane.
                movementBaseComponent.GetRigidbody.AddForce(new Vector3(dir.x * message.ImpactForce, 0, dir.z * message.ImpactForce), ForceMode.Impulse);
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
            // Drops modifier hits sent by this entity itself.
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
        #endregion

        /// <summary>
        /// Passing true to SetHealthValue selects the normal healthbar display.
        /// </summary>
        void ShowHealthBar(int health, int initialHealth, int hitvalue)
        {
            entityController.GetCharacterVisuals.SetHealthValue(health, initialHealth, true);
            entityController.GetCharacterVisuals.SetHit(hitvalue);
            entityController.GetCharacterVisuals.ShowHudViewUI();
        }

        /// <summary>
        /// Releases the animation block only when the hit animation ends, so other animations
        /// finishing do not clear it.
        /// </summary>
        protected override void OnAnimationHashEnded(int hash)
        {
            if (animationHit.Hash != hash)
            {
                return;
            }
            // This component never sets AnimIsBlocking to true itself.
            animationsBase.AnimIsBlocking = false;
        }
    }
}
