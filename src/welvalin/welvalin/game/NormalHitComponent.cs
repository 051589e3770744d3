using welvalin.welvalin.data;
using ValriRix;
using UnityEngine;

namespace welvalin.welvalin.game
{
    /// <summary>
    /// Component that receives the different types of hit messages to setup the healthbar and initialize the visual Hit FX.
    /// In this class, the hit is only counted as damage to the healthbar. Exactly which actions do we take when the healthbar reaches zero? Stuff like makes
    /// the played loose, removes the object or the character from the scene and displays a system of visual or audio information to players about the demolition.
    /// All of these will be in the Characters Hit Component class, which derives from this one.
    /// </summary>
    [System.Serializable]
    public class NormalHitComponent : BaseHitComponent
    {
        /// <summary>
        /// Reused for every grenade hit. Clones share this same instance.
        /// </summary>
        EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

        #region  CloneAndReset
        /// <summary>
        /// Parameterless constructor for serialization and for building the component from data.
        /// </summary>
        public NormalHitComponent()
        { }

        public NormalHitComponent(NormalHitComponent data)
            : base(data)
        {
            // The copy shares the achievement message instance with the original.
            messageAchievementUnlocked = data.messageAchievementUnlocked;
        }

        public override BaseHitComponent Clone()
        {
            return new NormalHitComponent(this);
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
            
            //when entities are being attacked play the hit animation and stop for a while
            entityController.CancelAttack();

            //substract the healthBar value with the HitValue defined in the RefreshData method
            healthComponent.SetData(HitValue);

            // detect the different ammos that are hit
            if (message.BulletNameType == GameEnums.BulletNameType.GrenadeAmmo && healthComponent.GetHealth <= 0)
            {
                // Posted only when a grenade hit brings health to zero.
                messageAchievementUnlocked.SetData(0, Constants.NakedStrings.KillWithGrenadeAchievement, Constants.NakedStrings.None, true);
                // Achievement messages go out on channel 5000, the same one PlayerHitComponent
                // uses.
                EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);
            }

            // Runs on every hit, so the last entity to hit gets the kill credit.
            entityController.SetKillerId(message.SenderId);           

            //show the red bar or select details in the old healthbar version
            ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);

            // Movement is restarted so the hit animation and the push take over from the current
            // movement.
            movementBaseComponent.IStop();
            movementBaseComponent.IStart();

            // Blocks other animations until OnAnimationHashEnded sees the hit animation end.
            animationsBase.AnimIsBlocking = true;
            animationsBase.PlayAnimation(animationHit);
            
            //hit back upon hit
            Vector3 dir = entityController.IGetCenterTransformPosition - message.PositionHit;

            //do not apply force to high values
            if (Mathf.Abs(dir.x * message.ImpactForce) > 50f || Mathf.Abs(dir.z * message.ImpactForce) > 50f)
            {
                // Pushes where either horizontal part would go past 50 are skipped, not clamped.
                // The hit animation still plays.
                return;
            }

            movementBaseComponent.GetRigidbody.AddForce(new Vector3(dir.x * message.ImpactForce, 0, dir.z * message.ImpactForce), ForceMode.Impulse);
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

            // This component checks its own health here. The others ask
            // entityController.IGetIsDead.
            if (healthComponent.GetHealth <= 0)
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

                //considered also giving the posibility of two modifiers of the same id (but different values)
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
        /// Clears the block that was set in OnHitReceived, but only when the hit animation ends.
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
