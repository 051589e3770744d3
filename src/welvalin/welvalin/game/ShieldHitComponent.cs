/*
 * Gives an entity a shield that soaks hits before health and stuns it when the shield breaks.
 * OnHitReceived filters hits and calls RefreshData, then SetDamage: while shieldValue is above
 * zero, damage only lowers it. At zero the entity pauses, and 0.4 seconds later LowerTheShield
 * marks the shield down, applies the stun modifier and checks for death every 0.06 seconds. Only
 * after that does SetDamage set HitValue, which OnHitReceived takes off health. When the stun
 * ends, a 0.3 second delay refills the shield and another 0.15 seconds unpauses the entity.
 * ReduceShieldModifier and RestoreShieldAfterModifier shrink and restore the cap.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class ShieldHitComponent : BaseHitComponent
    {
        private EG_MessageFX messageStunHitFX = new EG_MessageFX();
        /// <summary>
        /// Current cap of the shield: it starts at shieldOriginalValue and is lowered by
        /// ReduceShieldModifier; the bars show shieldValue against it.
        /// </summary>
        private int shieldTmpValue = 0;
        private int shieldOriginalValue;
        /// <summary>
        /// Shield points left; SetDamage subtracts hits from it and clamps it to 0 when the shield
        /// breaks.
        /// </summary>
        private int shieldValue = -1;
        /// <summary>
        /// How far the cap sits below shieldOriginalValue after ReduceShieldModifier, or -1 when no
        /// reduction is pending; RestoreShieldAfterModifier adds it back to the shield.
        /// </summary>
        private int shieldReducedValue = -1;
        private int totalDamageReceived;
        private StunModifierEffect stunEffect = new StunModifierEffect();
        private Action onFinished;
        private GameEnums.BulletNameType bulletNameType = GameEnums.BulletNameType.Max;
        private int hitDamage;
        /// <summary>
        /// True from LowerTheShield until the delayed refill; only in this state do hits reach
        /// health.
        /// </summary>
        private bool shieldIsDown;
        /// <summary>
        /// True from the moment the shield breaks until the delayed refill, and it blocks further
        /// shield damage. During the first 0.4 seconds shieldIsDown is still false, so hits in that
        /// window change neither shield nor health.
        /// </summary>
        private bool effectInProgress;
        private int handlerEffectId;
        private int timeStunned;
        /// <summary>
        /// Modifier id this entity ignores in OnHitWithModifier, read from its InmuneAttr
        /// attribute.
        /// </summary>
        private int inmuneId;
        private Modifier modifierStun;
        /// <summary>
        /// Timer ids are kept so IReset and IDestroy can stop pending callbacks; timerId serves
        /// both the break delay and the unpause delay.
        /// </summary>
        private uint timerId;
        private uint timerEndModifierId;
        private uint timerCheckDeadId;
        /// <summary>
        /// Makes the death sequence in the stun-finish callbacks run only once.
        /// </summary>
        private bool isDead = false;

        public ShieldHitComponent() : base() { }
        /// <summary>
        /// Field-by-field copy, used by Clone.
        /// </summary>
        public ShieldHitComponent(ShieldHitComponent data) : base(data)
        {
            this.shieldTmpValue = data.shieldTmpValue;
            this.shieldOriginalValue = data.shieldOriginalValue;
            this.shieldValue = data.shieldValue;
            this.shieldReducedValue = data.shieldReducedValue;
            this.totalDamageReceived = data.totalDamageReceived;
            this.stunEffect = data.stunEffect;
            this.onFinished = data.onFinished;
            this.bulletNameType = data.bulletNameType;
            this.hitDamage = data.hitDamage;
            this.shieldIsDown = data.shieldIsDown;
            this.effectInProgress = data.effectInProgress;
            this.messageStunHitFX = data.messageStunHitFX;
            this.handlerEffectId = data.handlerEffectId;
            this.timeStunned = data.timeStunned;
            this.inmuneId = data.inmuneId;
            this.modifierStun = data.modifierStun;
            this.timerId = data.timerId;
            this.timerEndModifierId = data.timerEndModifierId;

            this.timerCheckDeadId = data.timerCheckDeadId;
            this.isDead = data.isDead;
        }

        public override BaseHitComponent Clone()
        {
            return new ShieldHitComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components);
            // The ignored modifier id and, below, the stun duration both come from the entity's
            // own attributes.
            inmuneId = (int)this.entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.InmuneAttr);

            BaseAttribute attr = data.GetAttributesController.GetAttribute(GameEnums.AttributeType.ShieldAttr);
            shieldValue = (int)data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.ShieldAttr);
            // Level bonus example: with an attribute value of 100, a first IncreaseStep of 10 and
            // level 3, GetModifiedShield returns 100 × 30 / 100 = 30, so the shield starts 30
            // above the attribute value.
            int cacheShield = GetModifiedShield(this.entityController.GetLevel, (int)attr.Value, attr);
            shieldValue += cacheShield;
            // The original value, the cap and the current value start equal, and -1 marks that no
            // reduction is pending.
            shieldOriginalValue = shieldValue;
            shieldTmpValue = shieldOriginalValue;
            shieldReducedValue = -1;

            this.timerId = 0;
            onFinished = OnEffectModifierFinished;
            timeStunned = (int)this.entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.StunAttr);
            // The stun modifier is created once here; LowerTheShield re-inits and reapplies this
            // same instance, with the same id, on each break.
            modifierStun = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), this.entityController.GetData.GetUniqueId, timeStunned, GameEnums.AttributeFormulas.Addition, 0, GameEnums.AttributeType.StunAttr, true, stunEffect);
        }

        public override void IReset()
        {
            base.IReset();
            shieldIsDown = false;
            effectInProgress = false;
            totalDamageReceived = 0;
            // HitValue -1 means the current hit does no health damage.
            HitValue = -1;
            hitDamage = 0;
            isDead = false;

            stunEffect.Reset();
            shieldValue = shieldOriginalValue;
            shieldTmpValue = shieldOriginalValue;
            shieldReducedValue = -1;
            this.entityController.GetCharacterVisuals.IOnReset();
            // All three timers are stopped so that callbacks from an earlier break cannot pause,
            // refill or kill the reset entity; the ids are zeroed only when the core exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerCheckDeadId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerEndModifierId);
                this.timerId = 0;
                this.timerCheckDeadId = 0;
                this.timerEndModifierId = 0;
            }
        }

        public override void IDestroy()
        {
            if (this.stunEffect != null)
            {
                this.stunEffect.Destroy();
            }
            this.onFinished = null;
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerCheckDeadId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerEndModifierId);
                this.timerId = 0;
                this.timerCheckDeadId = 0;
                this.timerEndModifierId = 0;
            }
            base.IDestroy();
        }

        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            // When the component cannot execute, HitValue keeps the -1 that OnHitReceived set, so
            // the hit has no effect.
            if (!this.canExecuteComponent)
            {
                return;
            }
            base.RefreshData(hitdamage, positionHit, normalHit, bulletNameType);
            hitDamage = hitdamage;
            this.bulletNameType = bulletNameType;
            // Only this hit's damage is kept, and SetDamage uses its absolute value.
            totalDamageReceived = hitDamage;
            SetDamage(this.bulletNameType);
        }
        public void ReduceShieldModifier(float value)
        {
            if (this.entityController.IGetIsDead)
            {
                return;
            }
            if (shieldIsDown)
            {
                return;
            }
            // Example: a cap of 100 and a value of 20 give total 0.8 and a new cap of 80, so
            // shieldReducedValue is 100 - 80 = 20. A second 20 gives 64 and 36, because each step
            // scales the current cap while the amount is measured from the original.
            float total = 1 - Mathf.Abs(value) / 100;
            int previousTmpValue = this.shieldTmpValue;
            this.shieldTmpValue = (int)(this.shieldTmpValue * total);
            this.shieldReducedValue = this.shieldOriginalValue - this.shieldTmpValue;
            // Clamps the current shield to the new cap; if it is already below the cap, it is
            // lowered by the amount this reduction took from the cap instead, unless that would
            // empty it.
            if (this.shieldValue > this.shieldTmpValue)
            {
                // With the cap going from 100 to 80, a shield of 90 drops to 80, a shield of 50
                // loses 20 and becomes 30, and a shield of 15 is not above 20 and stays at 15.
                this.shieldValue = this.shieldTmpValue;
            }
            else if (this.shieldValue > previousTmpValue - this.shieldTmpValue)
            {
                this.shieldValue -= previousTmpValue - this.shieldTmpValue;
            }
            ShowShieldBar(this.shieldValue, this.shieldTmpValue);
        }
        public void RestoreShieldAfterModifier()
        {
            if (this.entityController.IGetIsDead)
            {
                return;
            }
            // While the shield is broken or stunned, the pending reduction is dropped;
            // OnEffectModifierFinishedDelayed sets the cap and the shield back to the original
            // value anyway.
            if (shieldIsDown || this.effectInProgress)
            {
                this.shieldReducedValue = -1;
                return;
            }
            this.shieldTmpValue = shieldOriginalValue;
            if (this.shieldReducedValue != -1)
            {
                // Continuing the 100 to 80 example, a shield of 30 gets its 20 back and returns to
                // 50, with the cap back at 100.
                this.shieldValue += this.shieldReducedValue;
            }
            HitValue = -1;
            shieldIsDown = false;
            this.handlerEffectId = -1;
            effectInProgress = false;
            ShowShieldBar(this.shieldValue, this.shieldTmpValue);
            this.entityController.GetCharacterVisuals.ShowShield();
            this.shieldReducedValue = -1;
        }

        private void SetDamage(GameEnums.BulletNameType bulletNameType)
        {            
            // HitValue stays -1 in every branch except the shield-down one, so an intact or
            // freshly broken shield never passes damage to health.
            HitValue = -1;            
            if (this.shieldValue > 0 && !effectInProgress)
            {
                // Example: a shield of 50 hit for 30 drops to 20 and only the bar updates. A
                // further 30 takes it to -10, which is clamped to 0 and starts the break; the
                // overflow of 10 is not passed to health.
                this.shieldValue -= Mathf.Abs(totalDamageReceived);
                HitValue = -1;
                if (this.shieldValue <= 0)
                {
                    // If the entity is already dead, the break is skipped and the method returns
                    // before clamping and before SetHitEffect.
                    if (this.entityController.IGetIsDead)
                    {
                        return;
                    }
                    this.shieldValue = 0;
                    effectInProgress = true;
                    ShowShieldBar(this.shieldValue, this.shieldTmpValue);
                    // Visual modifiers are stopped, the entity is paused and any attack is
                    // cancelled before the stun effect is reset and bound to this entity.
                    this.entityController.GetData.GetAttributesController.StopVisualModifiers();
                    this.entityController.SetIsPaused(true);
                    this.entityController.CancelAttack();
                    stunEffect.Reset();
                    stunEffect.Init(this.entityController);
                    // 0.4 seconds pass between the break and LowerTheShield; the callback reaches
                    // this instance through Context.
                    this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.4f, this, (cacheAction) =>
                    {
                        ((ShieldHitComponent)cacheAction.Context).LowerTheShield();

                    });

                    // A fresh id tags the stun FX, which is posted with the entity's position and
                    // transform.
                    handlerEffectId = IdGenerator.GetNewId();
                    this.messageStunHitFX.SetData((int)GameEnums.MessageTypes.StunFXHit, this.entityController.IGetTransform.position, this.entityController.IGetTransform, handlerEffectId);
                    EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.StunFXHit, this.messageStunHitFX);
                    entityController.GetCharacterVisuals.HideShield();
                }
                else
                {
                    ShowShieldBar(this.shieldValue, this.shieldTmpValue);
                }
            }
            else if (shieldIsDown)
            {
                // shieldIsDown is only set after effectInProgress, so the first branch is skipped
                // and the full hit becomes HitValue for health.
                HitValue = totalDamageReceived;
                ShowHitBar(totalDamageReceived);
            }
            SetHitEffect(bulletNameType);
        }

        private void LowerTheShield()
        {
            this.entityController.GetData.GetAttributesController.StopVisualModifiers();
            shieldIsDown = true;
            this.entityController.SetIsPaused(true);
            this.entityController.CancelAttack();
            onFinished = OnEffectModifierFinished;
            // Binding OnEffectModifierFinished before the modifier runs ties the end of the stun
            // to the restore path.
            stunEffect.SetParameters(onFinished);
            // Re-inits the modifier with its existing id and the StunAttr duration, then adds it
            // to the entity's attributes and runs it.
            modifierStun.Init(modifierStun.Id, entityController.GetData.GetUniqueId, timeStunned, 0, GameEnums.AttributeFormulas.Addition, GameEnums.AttributeType.StunAttr, true, stunEffect);
            entityController.GetData.GetAttributesController.AddModifier(modifierStun);
            entityController.GetData.GetAttributesController.ExecuteModifier(modifierStun);
            // Starts a self-repeating 0.06 second death check, which lasts until the entity dies
            // or the delayed refill stops it.
            timerCheckDeadId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.06f, this, (cacheAction) =>
            {
                ((ShieldHitComponent)cacheAction.Context).CheckForDeadWhileStunned();

            });
        }

        private void OnEffectModifierFinished()
        {
            // isDead makes the death sequence run only once across this method and the delayed
            // path.
            if ((entityController.IGetIsDead) && !isDead)
            {
                isDead = true;
                IStop();
                this.onFinished = null;
                stunEffect.SetParameters(onFinished);
                stunEffect.StopExecution();
                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }
            // Otherwise the refill waits 0.3 seconds.
            timerEndModifierId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.3f, this, (cacheAction) =>
            {
                ((ShieldHitComponent)cacheAction.Context).OnEffectModifierFinishedDelayed();

            });          
        }

        private void OnEffectModifierFinishedDelayed()
        {
            // Death is checked again because the entity can die during the 0.3 second wait.
            if ((entityController.IGetIsDead) && !isDead)
            {
                isDead = true;
                IStop();
                this.onFinished = null;
                stunEffect.SetParameters(onFinished);
                stunEffect.StopExecution();
                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }
            // Stops the repeating death check started in LowerTheShield.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerCheckDeadId);
            // The shield refills fully to shieldOriginalValue, which also undoes any cap reduction
            // made while stunned.
            shieldTmpValue = shieldOriginalValue;
            shieldValue = shieldOriginalValue;
            HitValue = -1;
            this.handlerEffectId = -1;
            ShowShieldBar(this.shieldValue, this.shieldTmpValue);
            this.entityController.GetCharacterVisuals.ShowShield();
            shieldIsDown = false;
            effectInProgress = false;
            shieldReducedValue = -1;
            // The finish callback is switched to OnNullEffectFinished before the effect is
            // stopped, so a finish reported from here on leads to the unpause delay and not back
            // into this restore path.
            onFinished = OnNullEffectFinished;
            stunEffect.SetParameters(onFinished);
            stunEffect.StopExecution();
        }

        private void OnNullEffectFinished()
        {
            // The entity stays paused for another 0.15 seconds; timerId is reused, so IReset and
            // IDestroy can still cancel this delay.
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.15f, this, (cacitemToPickup) =>
                 {
                     ((ShieldHitComponent)cacitemToPickup.Context).ReenableEntity();

                 });
        }

        private void ReenableEntity()
        {
            this.entityController.SetIsPaused(false);
        }

        private void ShowHitBar(int hitvalue)
        {
            this.entityController.GetCharacterVisuals.SetHit(hitvalue);
            this.entityController.GetCharacterVisuals.ShowHudViewUI();
        }

        private void ShowShieldBar(int value, int initialValue)
        {
            this.entityController.GetCharacterVisuals.SetShieldValue(value, initialValue);
            this.entityController.GetCharacterVisuals.ShowHudViewUI();
        }

        #region COLLISIONS
        protected override void OnHitReceived(EG_MessageHitCharacters message)
        {
            // Hits sent by this entity or addressed to another are ignored, and same-group hits
            // are ignored unless the message group is MixedPlEne.
            if (this.entityId == message.SenderId)
            {
                return;
            }
            if (this.entityId != message.ReceiverId)
            {
                return;
            }
            if (message.Group != GameEnums.GroupTypes.MixedPlEne)
            {
                if (this.entityController.GetData.GetGroupType == message.Group)
                {
                    return;
                }
            }
            // An entity already at zero health gets the full death sequence instead of further
            // damage.
            if (this.healthComponent.GetHealth <= 0)
            {
                this.onFinished = null;
                stunEffect.SetParameters(onFinished);
                stunEffect.StopExecution();
                IStop();
                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }
           
            // -1 is the no-damage marker, and only SetDamage's shield-down branch replaces it.
            HitValue = -1;
            RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);
            if (HitValue == -1)
            {
                return;
            }
            // Health is reduced and the killer id recorded only for hits that got past a downed
            // shield.
            this.healthComponent.SetData(HitValue);
            ShowHealthBar(this.healthComponent.GetHealth, this.healthComponent.GetInitialHealth, HitValue);
            this.entityController.SetKillerId(message.SenderId);

            // Knockback uses the vector from the hit point to the entity centre, scaled by
            // ImpactForce. With pointDir (1, 0, 1) and force 20 the impulse is (20, 0, 20); with
            // pointDir.x 3 and force 20 the x part is 60, which is over 50, so there is no push.
            // Forces under 10 never push.
            var pointDir = entityController.IGetCenterTransformPosition - message.PositionHit;
            if (Mathf.Abs(pointDir.x * message.ImpactForce) > 50 || Mathf.Abs(pointDir.z * message.ImpactForce) > 50)
            {
                return;
            }
            if (message.ImpactForce < 10)
            {
                return;
            }
            // Movement is stopped and restarted before the impulse is applied to its rigidbody.
            this.movementBaseComponent.IStop();
            this.movementBaseComponent.IStart();
            this.movementBaseComponent.GetRigidbody.AddForce(new Vector3(pointDir.x * message.ImpactForce, 0, pointDir.z * message.ImpactForce), ForceMode.Impulse);

        }

        protected override void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {

            if (this.entityId == message.SenderId)
            {
                return;
            }
            if (this.entityId != message.ReceiverId)
            {
                return;
            }
            // Unlike OnHitReceived, there is no MixedPlEne exception here.
            if (this.entityController.GetData.GetGroupType == message.Group)
            {
                return;
            }
            // A modifier whose id matches this entity's InmuneAttr value is ignored.
            if (message.Modifier.Id == inmuneId)
            {
                return;
            }
            // The killer id is recorded before the health check, so an entity that is already dead
            // still records this sender.
            this.entityController.SetKillerId(message.SenderId);
            if (this.healthComponent.GetHealth <= 0)
            {
                this.onFinished = null;
                stunEffect.SetParameters(onFinished);
                stunEffect.StopExecution();
                IStop();

                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }
            Modifier newModifier = null;
            // When a modifier with this id is already on the entity, a non-overwriting one gets a
            // fresh effect instance created from its type name in welvalin.welvalin.data and is
            // executed. An overwriting one is added with no effect and is not executed.
            if (this.entityController.GetData.GetAttributesController.CheckForDuplicateModifier(message.Modifier.Id))
            {
                BaseModifierEffect effect = null;
                if (!message.Modifier.ShouldOverwrite)
                {
                    effect = Helpers.CreateInstance<BaseModifierEffect>("welvalin.welvalin.data.", message.Modifier.GetModifierEffect.Name);
                    effect.Init(entityController);
                    effect.SetParameters(message.Modifier.GetData.Value, message.SenderId, message.LayerMaskValue, message.Radius);
                    newModifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, this.entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, effect);
                }
                else
                {
                    newModifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, this.entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite);
                }
                this.entityController.GetData.GetAttributesController.AddModifier(newModifier, message.Modifier.ShouldOverwrite);
                if (!message.Modifier.ShouldOverwrite)
                {
                    this.entityController.GetData.GetAttributesController.ExecuteModifier(newModifier);
                }

            }
            else
            {
                // A new modifier clones the message's effect and binds it to this entity with the
                // sender, layer mask and radius, then it is added and executed.
                BaseModifierEffect effect = message.Modifier.GetModifierEffect.Clone();
                effect.Init(entityController);
                effect.SetParameters(message.Modifier.GetData.Value, message.SenderId, message.LayerMaskValue, message.Radius);
                newModifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, this.entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, effect);
                this.entityController.GetData.GetAttributesController.AddModifier(newModifier, message.Modifier.ShouldOverwrite);
                this.entityController.GetData.GetAttributesController.ExecuteModifier(newModifier);

            }
        }

        private void ShowHealthBar(int health, int initialHealth, int hitvalue)
        {
            this.entityController.GetCharacterVisuals.SetHealthValue(health, initialHealth, true, null);
            this.entityController.GetCharacterVisuals.SetHit(hitvalue);
            this.entityController.GetCharacterVisuals.ShowHudViewUI();
        }
        #endregion

        private int GetModifiedShield(int levelNum, int initialValue, BaseAttribute attribute)
        {
            if (levelNum == 1)
            {
                levelNum = 1;
            }
            // Levels above 5 count as 6, so the bonus stops growing after six steps.
            if (levelNum > 5)
            {
                levelNum = 6;
            }
            var _levelNum = (float)levelNum;
            int value = initialValue;
            // total is the first update level's IncreaseStep times the level, taken as a
            // percentage of initialValue. The int cast drops the fraction, so 55 × 0.3 = 16.5
            // gives 16.
            float total = (attribute.UpdateLevels[0].IncreaseStep * _levelNum) / 100;
            return (int)(value * (total));
        }

        private void CheckForDeadWhileStunned()
        {
            // Runs every 0.06 seconds while stunned and reschedules itself until health reaches
            // zero.
            if (this.healthComponent.GetHealth <= 0)
            {
                this.onFinished = null;
                stunEffect.SetParameters(onFinished);
                stunEffect.StopExecution();
                IStop();
                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }
            this.timerCheckDeadId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.06f, this, (cacheAction) =>
             {
                 ((ShieldHitComponent)cacheAction.Context).CheckForDeadWhileStunned();

             });
        }
    }
}
