/*
 * Runs a boss's shield-and-stun cycle. Hits first drain a shield. When it empties, the boss is
 * paused and a stun FX is posted, and 0.4 s later the shield drops and a stun modifier starts;
 * only during that stun do hits reach health. When the stun ends, the shield is refilled after 0.3
 * s while effectInProgress keeps hits from doing anything. After another 0.15 s a secondary-attack
 * request is posted, and the component restarts only when the matching done message arrives.
 * Stages are chained by timers held in timerId and timerEndModifierId and by the callback set on
 * stunEffect, so IReset and IDestroy stop those timers.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game {
    [Serializable]
    public class ShieldHitBoss2Component : BaseHitComponent {
        /// <summary>
        /// Current shield points. Hits subtract from it, and it is clamped to 0 when the shield
        /// breaks.
        /// </summary>
        private int shieldValue = -1;
        /// <summary>
        /// Current shield maximum. It starts at shieldOriginalValue, shrinks with each
        /// ReduceShieldModifier call, and is the value the shield bar is drawn against.
        /// </summary>
        private int shieldTmpValue;
        /// <summary>
        /// Full shield including the level bonus. It is set once in InitComponent and is the refill
        /// target on reset and after the stun.
        /// </summary>
        private int shieldOriginalValue;
        /// <summary>
        /// How far shieldTmpValue sits below shieldOriginalValue, or -1 when no reduction is
        /// waiting to be given back.
        /// </summary>
        private int shieldReducedValue = -1;
        /// <summary>
        /// Holds only the latest hit's damage, because RefreshData overwrites it on every hit.
        /// </summary>
        private int totalDamageReceived;
        private StunModifierEffect stunEffect = new StunModifierEffect();
        private Action onFinished;
        private GameEnums.BulletNameType bulletNameType = GameEnums.BulletNameType.Max;

        private int hitDamage;
        /// <summary>
        /// True from LowerTheShield until the stun cycle ends; only while it is set does SetDamage
        /// pass damage to health.
        /// </summary>
        private bool shieldIsDown;
        /// <summary>
        /// Set when the shield breaks and cleared only in OnSecondaryAttackEnded. While it is set,
        /// hits neither drain the shield nor reach health.
        /// </summary>
        private bool effectInProgress;

        private EG_MessageFX messageStunHitFX = new EG_MessageFX();

        /// <summary>
        /// Id sent with the stun FX message; it is set to -1 once the shield comes back.
        /// </summary>
        private int handlerEffectId;
        /// <summary>
        /// Stun duration, read from the StunAttr attribute.
        /// </summary>
        private int timeStunned;
        private Modifier modifierStun;
        private EG_MessageUpdateBossHealthUI messageUpdateBossHealthUi = new EG_MessageUpdateBossHealthUI();
        private EG_MessageUpdateBossShieldUI messageUpdateBossShieldUi = new EG_MessageUpdateBossShieldUI();
        /// <summary>
        /// Ids of the pending stage timers; IReset sets both to 0.
        /// </summary>
        private uint timerId;
        private EG_MessageBossDoSecondaryAttack messageBossDoSecondaryAttack = new EG_MessageBossDoSecondaryAttack();
        private uint timerEndModifierId;
        /// <summary>
        /// Guards the death branch of the stun callbacks so SetDead runs once.
        /// </summary>
        private bool isDead;
        /// <summary>
        /// Modifier id read from the InmuneAttr attribute; incoming modifiers with this id are
        /// ignored.
        /// </summary>
        private int inmuneId;

        public ShieldHitBoss2Component() {
        }

        /// <summary>
        /// Copies shield state and stun setup but gives the copy its own StunModifierEffect.
        /// totalDamageReceived, isDead, timerEndModifierId and the UI and attack message fields
        /// keep their initializer values.
        /// </summary>
        public ShieldHitBoss2Component(ShieldHitBoss2Component data) : base(data) {
            this.shieldValue = data.shieldValue;
            this.shieldTmpValue = data.shieldTmpValue;
            this.shieldOriginalValue = data.shieldOriginalValue;
            this.shieldReducedValue = data.shieldReducedValue;
            this.stunEffect = new StunModifierEffect();
            this.onFinished = data.onFinished;
            this.bulletNameType = data.bulletNameType;
            this.hitDamage = data.hitDamage;
            this.shieldIsDown = data.shieldIsDown;
            this.effectInProgress = data.effectInProgress;
            this.messageStunHitFX = data.messageStunHitFX;
            this.handlerEffectId = data.handlerEffectId;
            this.timeStunned = data.timeStunned;
            this.modifierStun = data.modifierStun;
            this.timerId = data.timerId;
            this.inmuneId = data.inmuneId;
        }

        public override BaseHitComponent Clone() {
            return new ShieldHitBoss2Component(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components,
            params object[] args) {
            base.InitComponent(transform, data, components);

            BaseAttribute attribute = data.GetAttributesController.GetAttribute(GameEnums.AttributeType.ShieldAttr);

            shieldValue = (int) data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.ShieldAttr);

            // The shield is the attribute's current value plus a bonus from its base Value. For
            // example, 200 with IncreaseStep 10 at level 3 gives 200 + 60 = 260.
            int modifiedShield = GetModifiedShield(this.entityController.GetLevel, (int) attribute.Value, attribute);

            shieldValue += modifiedShield;

            // This total is what IReset and the end of the stun refill to.
            shieldOriginalValue = shieldValue;

            shieldTmpValue = shieldOriginalValue;
            shieldReducedValue = -1;

            timerId = 0;

            this.onFinished = this.OnEffectModifierFinished;

            this.inmuneId = (int) this.entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.InmuneAttr);
            this.timeStunned = (int) this.entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.StunAttr);
            // The stun modifier is built once here and re-initialised in LowerTheShield each time
            // the shield breaks.
            this.modifierStun = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), 
                this.entityController.GetData.GetUniqueId, this.timeStunned,
                GameEnums.AttributeFormulas.Addition, 0, GameEnums.AttributeType.StunAttr, true, this.stunEffect);
        }

        public override void IReset() {
            base.IReset();

            // Returns to a full, raised shield with no stun in progress. A HitValue of -1 means no
            // health damage is pending.
            this.shieldIsDown = false;
            this.effectInProgress = false;
            this.totalDamageReceived = 0;

            this.HitValue = -1;
            this.hitDamage = 0;
            this.isDead = false;

            this.stunEffect.Reset();

            this.shieldValue = this.shieldOriginalValue;
            this.shieldTmpValue = this.shieldOriginalValue;
            this.shieldReducedValue = -1;

            this.entityController.GetCharacterVisuals.IOnReset();

            // When no core instance exists, the timer ids are left unchanged.
            if (EG_Core.GetInstance() != null) {
                EG_Core.GetInstance().StopTimerWithID(this.timerId);
                EG_Core.GetInstance().StopTimerWithID(this.timerEndModifierId);
                this.timerId = 0;
                this.timerEndModifierId = 0;
            }
        }

        /// <summary>
        /// Stops the stun effect and both stage timers and drops the callback and message
        /// references before the base teardown runs.
        /// </summary>
        public override void IDestroy() {
            if (this.stunEffect != null) {
                this.stunEffect.Destroy();
            }

            this.onFinished = null;

            if (EG_Core.GetInstance() != null) {
                EG_Core.GetInstance().StopTimerWithID(this.timerId);
                EG_Core.GetInstance().StopTimerWithID(this.timerEndModifierId);
                this.timerId = 0;
                this.timerEndModifierId = 0;
            }

            this.messageBossDoSecondaryAttack = null;
            this.messageStunHitFX = null;
            this.messageUpdateBossHealthUi = null;
            this.messageUpdateBossShieldUi = null;

            base.IDestroy();
        }

        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit,
            GameEnums.BulletNameType bulletNameType) {
            base.RefreshData(hitdamage, positionHit, normalHit, bulletNameType);

            // Grenades deal half damage, truncated; a 45-point grenade hit counts as 22.
            this.hitDamage = bulletNameType == GameEnums.BulletNameType.GrenadeAmmo ? (int) (hitdamage * 0.5f) : hitdamage;

            this.bulletNameType = bulletNameType;

            // This is a plain assignment, so SetDamage sees only the current hit.
            this.totalDamageReceived = this.hitDamage;

            this.SetDamage(bulletNameType);
        }

        /// <summary>
        /// Shrinks the shield maximum by value percent of its current maximum, so repeated calls
        /// compound; the sign of value is ignored. Nothing happens while the entity is dead or the
        /// shield is down.
        /// </summary>
        public void ReduceShieldModifier(float value) {
            if (this.entityController.IGetIsDead) {
                return;
            }

            if (this.shieldIsDown) {
                return;
            }

            // Example: value -20 gives a factor of 0.8, so a maximum of 260 becomes 208 and
            // shieldReducedValue becomes 52.
            float damagePercentageReceived = 1 - Mathf.Abs(value) / 100;

            int previousTmpValue = this.shieldTmpValue;
            this.shieldTmpValue = (int) (this.shieldTmpValue * damagePercentageReceived);
            // This is measured from the original maximum, so it stays cumulative. A second 20%
            // call (208 to 166) makes it 94, the total to give back.
            this.shieldReducedValue = this.shieldOriginalValue - this.shieldTmpValue;

            // A full shield is capped to the new maximum. Otherwise the amount this reduction took
            // from the maximum is subtracted, unless that would empty it.
            if (this.shieldValue > this.shieldTmpValue) {
                this.shieldValue = this.shieldTmpValue;
            }
            else if (this.shieldValue > previousTmpValue - this.shieldTmpValue) {
                // Example with a drop of 52: a shield of 150 becomes 98. A shield of 40, which is
                // not above 52, stays 40.
                this.shieldValue -= previousTmpValue - this.shieldTmpValue;
            }

            this.ShowShieldBar(this.shieldValue, this.shieldTmpValue);
        }

        /// <summary>
        /// Undoes ReduceShieldModifier by setting the maximum back to original and raising the
        /// current shield by the recorded reduction, e.g. 208 + 52 = 260. While the shield is down
        /// or an effect is running, the record is simply discarded, because the stun cycle refills
        /// the shield itself.
        /// </summary>
        public void RestoreShieldAfterModifier() {
            if (this.entityController.IGetIsDead) {
                return;
            }

            if (this.shieldIsDown || this.effectInProgress) {
                this.shieldReducedValue = -1;
                return;
            }

            this.shieldTmpValue = this.shieldOriginalValue;

            // Gives back the cumulative reduction recorded by ReduceShieldModifier, if any.
            // shieldReducedValue is cleared at the end so a second call adds nothing.
            if (this.shieldReducedValue != -1) {
                this.shieldValue += this.shieldReducedValue;
            }

            this.HitValue = -1;
            this.shieldIsDown = false;

            this.handlerEffectId = -1;
            this.effectInProgress = false;

            this.ShowShieldBar(this.shieldValue, this.shieldTmpValue);

            this.entityController.GetCharacterVisuals.ShowShield();

            this.shieldReducedValue = -1;
        }

        /// <summary>
        /// Decides where a hit goes. While the shield has points and no effect runs, the hit drains
        /// the shield and HitValue stays -1, so overflow never reaches health: shield 30 and hit 50
        /// leave shield 0 and health untouched. Once the shield is down, HitValue carries the
        /// damage to health. In any other state the hit changes nothing but still plays its hit
        /// effect.
        /// </summary>
        private void SetDamage(GameEnums.BulletNameType bulletNameType) {
            this.HitValue = -1;

            if (shieldValue > 0 && !this.effectInProgress) {
                this.shieldValue -= Mathf.Abs(totalDamageReceived);

                this.HitValue = -1;

                if (this.shieldValue <= 0) {
                    // If the entity is already dead, the break sequence and the hit effect are
                    // both skipped.
                    if (this.entityController.IGetIsDead) {
                        return;
                    }
                    
                    this.shieldValue = 0;

                    // Set before anything else, so hits arriving in the 0.4 s before
                    // LowerTheShield fall through without effect.
                    this.effectInProgress = true;
                    this.ShowShieldBar(this.shieldValue, this.shieldTmpValue);

                    this.entityController.GetData.GetAttributesController.StopVisualModifiers();

                    // The boss is paused and its attack and animations are cancelled for the whole
                    // break-to-stun sequence.
                    this.entityController.SetIsPaused(true);

                    this.entityController.CancelAttack();
                    animationsBase.StopAllAnimationsParameters();

                    // The id is stored so IReset and IDestroy can stop it. The callback reaches the
                    // component through the cache context rather than a captured this.
                    this.timerId = EG_Core.GetInstance().StartTimerId(0.4f, this, (cacheAction) => {
                        (cacheAction.Context as ShieldHitBoss2Component).LowerTheShield();
                    });

                    // The stun effect is reset and bound to the entity here; its finish callback
                    // is attached later in LowerTheShield.
                    this.stunEffect.Reset();
                    this.stunEffect.Init(entityController);

                    // Each break gets a new id, which travels with the stun FX message.
                    this.handlerEffectId = IdGenerator.GetNewId();
                    this.messageStunHitFX.SetData((int)GameEnums.MessageTypes.StunFXHit, this.entityController.IGetTransform.position,
                        this.entityController.IGetTransform, this.handlerEffectId);
                    EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.StunFXHit, this.messageStunHitFX);

                    this.entityController.GetCharacterVisuals.HideShield();
                }
                else {
                    this.ShowShieldBar(this.shieldValue, this.shieldTmpValue);
                }
            }
            else if (this.shieldIsDown) {
                this.HitValue = totalDamageReceived;
                this.ShowHitBar(totalDamageReceived);
            }

            this.SetHitEffect(bulletNameType);
        }

        /// <summary>
        /// Runs 0.4 s after the break. It marks the shield as down so hits now reach health, then
        /// starts the stun modifier for timeStunned. The finish callback, OnEffectModifierFinished,
        /// is set before the modifier is added and executed.
        /// </summary>
        private void LowerTheShield() {
            this.entityController.GetData.GetAttributesController.StopVisualModifiers();

            this.shieldIsDown = true;
            this.entityController.SetIsPaused(true);

            this.entityController.CancelAttack();

            this.onFinished = this.OnEffectModifierFinished;
            this.stunEffect.SetParameters(this.onFinished);

            this.modifierStun.Init(this.modifierStun.Id, this.entityController.IGetId, this.timeStunned, 0,
                GameEnums.AttributeFormulas.Addition, GameEnums.AttributeType.StunAttr, true, this.stunEffect);

            this.entityController.GetData.GetAttributesController.AddModifier(this.modifierStun);
            this.entityController.GetData.GetAttributesController.ExecuteModifier(this.modifierStun);
        }

        /// <summary>
        /// Serves as the stun's finish callback and is also called by both hit handlers when health
        /// is 0. If the entity is dead, it finalises death once, guarded by isDead, clearing the
        /// callback first; otherwise it waits 0.3 s before refilling the shield.
        /// </summary>
        private void OnEffectModifierFinished() {
            if (this.entityController.IGetIsDead) {
                if (this.isDead) {
                    return;
                }

                this.isDead = true;
                this.IStop();
                this.onFinished = null;
                this.stunEffect.SetParameters(this.onFinished);
                    
                this.stunEffect.StopExecution();
                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }

            // The id goes to timerEndModifierId so IReset and IDestroy can cancel this delay.
            this.timerEndModifierId = EG_Core.GetInstance().StartTimerId(0.3f, this, (cacheAction) => {
                (cacheAction.Context as ShieldHitBoss2Component).OnEffectModifierFinishedDelayed();
            });
        }

        /// <summary>
        /// Checks for death again, since the entity can die during the 0.3 s wait. Otherwise it
        /// refills and raises the shield but leaves effectInProgress set, so hits are absorbed
        /// without effect until the secondary attack ends.
        /// </summary>
        private void OnEffectModifierFinishedDelayed() {
            if (this.entityController.IGetIsDead) {
                if (this.isDead) {
                    return;
                }

                this.isDead = true;
                this.IStop();
                this.onFinished = null;
                this.stunEffect.SetParameters(this.onFinished);
                    
                this.stunEffect.StopExecution();
                this.entityController.GetCharacterVisuals.HideShield();
                this.entityController.SetDead();
                return;
            }
            
            this.shieldTmpValue = this.shieldOriginalValue;
            this.shieldValue = this.shieldOriginalValue;
            this.HitValue = -1;
            this.handlerEffectId = -1;

            this.ShowShieldBar(this.shieldValue, this.shieldTmpValue);

            this.entityController.GetCharacterVisuals.ShowShield();

            this.shieldIsDown = false;

            this.effectInProgress = true;
            this.shieldReducedValue = -1;

            // The callback is swapped before StopExecution, so a finish reported by the stun
            // effect from here on leads to OnNullEffectFinished rather than back into this method.
            this.onFinished = this.OnNullEffectFinished;
            this.stunEffect.SetParameters(this.onFinished);
            this.stunEffect.StopExecution();
        }

        /// <summary>
        /// The id is stored in timerId, the same slot as the break timer, so IReset and IDestroy
        /// can cancel it.
        /// </summary>
        private void OnNullEffectFinished() {
            this.timerId = EG_Core.GetInstance().StartTimerId(0.15f, this, (cacheAction) => {
                (cacheAction.Context as ShieldHitBoss2Component).ReenableEntityForNextAction();
            });
        }

        /// <summary>
        /// The observer is added before posting, so a completion message sent during Post is not
        /// missed. The request carries this entity's id.
        /// </summary>
        private void ReenableEntityForNextAction() {
            EG_MessagesController<EG_MessageBossSecondaryAttackFinished>.AddObserver(
                (int)GameEnums.MessageTypes.BossSecondaryAttackDone, this.OnSecondaryAttackEnded);
            this.messageBossDoSecondaryAttack.SetData(this.entityController.IGetId, true);
            EG_MessagesController<EG_MessageBossDoSecondaryAttack>.Post((int)GameEnums.MessageTypes.BossSecondaryAttack,
                this.messageBossDoSecondaryAttack);
        }

        /// <summary>
        /// A one-shot handler: it removes itself, then clears the effect state and restarts the
        /// component, which ends the cycle.
        /// </summary>
        private void OnSecondaryAttackEnded(EG_MessageBossSecondaryAttackFinished message) {
            EG_MessagesController<EG_MessageBossSecondaryAttackFinished>.RemoveObserver(
                (int)GameEnums.MessageTypes.BossSecondaryAttackDone, this.OnSecondaryAttackEnded);


            this.effectInProgress = false;

            this.shieldIsDown = false;
            this.IStart();
        }

        /// <summary>
        /// Ignores hits the entity sent itself, hits meant for other entities, and hits from its
        /// own group unless the group is MixedPlEne.
        /// </summary>
        protected override void OnHitReceived(EG_MessageHitCharacters message) {
            if (this.entityId == message.SenderId) {
                return;
            }

            if (this.entityId != message.ReceiverId) {
                return;
            }

            if (message.Group != GameEnums.GroupTypes.MixedPlEne &&
                this.entityController.GetData.GetGroupType == message.Group) {
                return;
            }

            // With no health left, no damage is applied. OnEffectModifierFinished takes the death
            // path if the entity is flagged dead, otherwise it starts the 0.3 s refill timer, and
            // then the component is stopped.
            if (this.healthComponent.GetHealth <= 0F) {
                this.OnEffectModifierFinished();
                 this.IStop();
                return;
            }

            this.HitValue = -1;

            this.RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);

            // A value of -1 means SetDamage kept this hit off health, either because the shield
            // absorbed it or because an effect is running.
            if (this.HitValue == -1) {
                return;
            }

            // The killer is recorded only for hits that reach health.
            this.entityController.SetKillerId(message.SenderId);
            this.healthComponent.SetData(this.HitValue);
            this.ShowHealthBar(this.healthComponent.GetHealth, this.healthComponent.GetInitialHealth,
                this.HitValue);
        }

        /// <summary>
        /// Unlike OnHitReceived, a sender from the same group is ignored even when that group is
        /// MixedPlEne.
        /// </summary>
        protected override void OnHitWithModifier(EG_MessageHitModifierCharacters message) {
            if (this.entityId == message.SenderId) {
                return;
            }

            if (this.entityId != message.ReceiverId) {
                return;
            }

            if (this.entityController.GetData.GetGroupType == message.Group) {
                return;
            }

            // Modifiers with id 2 or with the id from InmuneAttr have no effect on this boss.
            if (message.Modifier.Id == 2 || message.Modifier.Id == this.inmuneId) {
                return;
            }

            // Here the killer is recorded for every accepted modifier, before the health check.
            this.entityController.SetKillerId(message.SenderId);

            if (this.healthComponent.GetHealth <= 0F) {
                this.OnEffectModifierFinished();
                 this.IStop();     
                return;
            }

            Modifier modifierToActive = null;

            // Handles a modifier whose id is already present on the entity.
            if (this.entityController.GetData.GetAttributesController.CheckForDuplicateModifier(message.Modifier.Id)) {
                BaseModifierEffect createdModifier = null;

                // A repeat that does not overwrite gets its own effect instance, created by name
                // from the welvalin.welvalin.data namespace. It takes value, sender, layer mask
                // and radius as parameters, in that order, and is then executed.
                if (!message.Modifier.ShouldOverwrite) {
                    createdModifier = Helpers.CreateInstance<BaseModifierEffect>("welvalin.welvalin.data.",
                        message.Modifier.GetModifierEffect.Name);
                    createdModifier.Init(this.entityController);
                    object[] parameters = new object[4];
                    parameters[0] = message.Modifier.GetData.Value;
                    parameters[1] = message.SenderId;
                    parameters[2] = message.LayerMaskValue;
                    parameters[3] = message.Radius;
                    createdModifier.SetParameters(parameters);

                    modifierToActive = AttributesAndModifiersController.CreateModifier(message.Modifier.Id,
                        this.entityController.GetData.GetUniqueId,
                        message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula,
                        message.Modifier.GetData.Value,
                        message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, createdModifier);    
                }
                else {
                    // A repeat that overwrites is created without an effect and only added with
                    // the overwrite flag; it is not executed.
                    modifierToActive = AttributesAndModifiersController.CreateModifier(message.Modifier.Id,
                        this.entityController.GetData.GetUniqueId,
                        message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula,
                        message.Modifier.GetData.Value,
                        message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite);    
                }

                this.entityController.GetData.GetAttributesController.AddModifier(modifierToActive,
                    message.Modifier.ShouldOverwrite);

                if (!message.Modifier.ShouldOverwrite) {
                    this.entityController.GetData.GetAttributesController.ExecuteModifier(modifierToActive);
                }
            }
            else {
                // On first application the message's effect is cloned rather than shared, given
                // the same four parameters, then added and executed.
                BaseModifierEffect modifierEffect = message.Modifier.GetModifierEffect.Clone();
                modifierEffect.Init(this.entityController);

                object[] parameters = new object[4];
                parameters[0] = message.Modifier.GetData.Value;
                parameters[1] = message.SenderId;
                parameters[2] = message.LayerMaskValue;
                parameters[3] = message.Radius;
                modifierEffect.SetParameters(parameters);

                modifierToActive = AttributesAndModifiersController.CreateModifier(message.Modifier.Id, this.entityController.GetData.GetUniqueId,
                    message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value,
                    message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, modifierEffect);

                this.entityController.GetData.GetAttributesController.AddModifier(modifierToActive, message.Modifier.ShouldOverwrite);
                this.entityController.GetData.GetAttributesController.ExecuteModifier(modifierToActive);
            }
        }

        /// <summary>
        /// Shows the damage number, the HUD and the hit sound for hits that reach health.
        /// </summary>
        private void ShowHitBar(int hitvalue) {
            this.entityController.GetCharacterVisuals.SetHit(hitvalue);
            this.entityController.GetCharacterVisuals.ShowHudViewUI();
            this.entityController.GetCharacterVisuals.PlayGetHitSound();
        }

        /// <summary>
        /// Reuses a single message object for every post; value is drawn against initialValue, the
        /// current maximum.
        /// </summary>
        private void ShowShieldBar(int value, int initialValue) {
            this.messageUpdateBossShieldUi.SetData(this.entityController.IGetId, value, initialValue);

            EG_MessagesController<EG_MessageUpdateBossShieldUI>.Post((int)GameEnums.MessageTypes.UpdateBossShieldUI,
                this.messageUpdateBossShieldUi);
        }

        /// <summary>
        /// Posts current and starting health with this entity's id, reusing a single message
        /// object.
        /// </summary>
        private void ShowHealthBar(int health, int initialHealth, int hitvalue) {
            this.messageUpdateBossHealthUi.SetData(this.entityController.IGetId, health, initialHealth);

            EG_MessagesController<EG_MessageUpdateBossHealthUI>.Post((int)GameEnums.MessageTypes.UpdateBossHealthUI,
                this.messageUpdateBossHealthUi);
        }

        /// <summary>
        /// Returns only the level bonus, not the total: initialValue × the first level entry's
        /// IncreaseStep × level / 100, with level capped at 5 and the fraction dropped. Level 8
        /// with step 10 and 200 gives 200 × 0.5 = 100; level 0 gives 0.
        /// </summary>
        private int GetModifiedShield(int levelNum, int initialValue, BaseAttribute attribute) {
            if (levelNum == 1) {
                levelNum = 1;
            }

            if (levelNum > 5) {
                levelNum = 5;
            }

            int returnValue = initialValue;

            float percent = attribute.UpdateLevels[0].IncreaseStep * levelNum / 100f;

            returnValue = (int) (returnValue * percent);

            return returnValue;
        }
    }
}
