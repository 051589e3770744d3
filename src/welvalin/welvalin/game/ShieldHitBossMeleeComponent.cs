/*
 * Makes a boss absorb hits with a shield before its health, and runs the stun, recovery and
 * weak-point steps that follow. Hits pass from OnHitReceived through RefreshData to SetDamage,
 * which drains shieldValue. When it reaches zero the boss is paused, and timers chain
 * LowerTheShield, a stun modifier and OnEffectModifierFinished, which refills the shield and
 * unpauses the boss. While the shield is down, HitValue carries damage to the last counted
 * HealthComponent; when that weak point empties, RemovePartDestroyed runs a phase modifier whose
 * end posts a part-destroyed message. The shared flags shieldIsDown, effectInProgress and
 * partIsDestroyed decide which branch each hit takes.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class ShieldHitBossMeleeComponent : BaseHitComponent
    {
        /// <summary>
        /// Current shield points that hits drain first; -1 only until InitComponent sets it.
        /// </summary>
        private int shieldValue = -1;
        /// <summary>
        /// Current shield cap. ReduceShieldModifier shrinks it below shieldOriginalValue and the
        /// restore paths set it back; the UI bar shows shieldValue against it.
        /// </summary>
        private int shieldTmpValue;
        /// <summary>
        /// Full shield, computed once in InitComponent as the attribute value plus the level bonus,
        /// and used to refill the shield on reset and after each stun.
        /// </summary>
        private int shieldOriginalValue;
        /// <summary>
        /// How far the cap sits below shieldOriginalValue, as recorded by ReduceShieldModifier; -1
        /// means nothing is recorded.
        /// </summary>
        private int shieldReducedValue = -1;
        /// <summary>
        /// Damage of the latest hit after grenade halving, read by SetDamage.
        /// </summary>
        private int totalDamageReceived;
        /// <summary>
        /// Callback handed to the stun or phase effect for when it ends; setting it to null
        /// detaches it.
        /// </summary>
        private System.Action onFinished;
        private int hitDamage;
        /// <summary>
        /// Reused for every shield break, and reset and re-initialised each time.
        /// </summary>
        private StunModifierEffect stunEffect = new StunModifierEffect();
        private BossInPhaseModifierEffect bossInPhaseModifierEffect = new BossInPhaseModifierEffect();
        private GameEnums.BulletNameType bulletNameType = GameEnums.BulletNameType.Max;
        /// <summary>
        /// True from LowerTheShield until a restore; while it is true, hits go to health instead of
        /// the shield.
        /// </summary>
        private bool shieldIsDown;
        /// <summary>
        /// True from the moment the shield breaks until stun recovery, and during a destroyed-part
        /// phase; while it is true, hits do not drain the shield.
        /// </summary>
        private bool effectInProgress;
        /// <summary>
        /// Id given to the latest FX message, -1 once the effect has ended.
        /// </summary>
        private int handlerEffectId;
        private EG_MessageFX messageFX = new EG_MessageFX();
        /// <summary>
        /// Duration used for both the stun and the phase modifiers, read from the stun attribute.
        /// </summary>
        private int timeStunned;
        private Modifier modifierStun;
        private Modifier modifierBossInPhase;
        /// <summary>
        /// Id of the 0.4 s lower-shield timer or the 0.1 s re-enable timer, whichever started last,
        /// so IReset and IDestroy can stop it.
        /// </summary>
        private uint timerId;
        /// <summary>
        /// Id of the 0.3 s delay timer started by OnEffectModifierFinished.
        /// </summary>
        private uint timerEndModifierId;
        private EG_MessagePartBossDestroyed messagePartBossDestroyed = new EG_MessagePartBossDestroyed();
        /// <summary>
        /// Number of weak-point HealthComponents still standing; index totalHealthWeakPoints - 1 is
        /// the one hits currently damage.
        /// </summary>
        private int totalHealthWeakPoints;
        private List<HealthComponent> healthComponents = new List<HealthComponent>();
        /// <summary>
        /// Modifier id read from the immunity attribute; incoming modifiers with this id are
        /// ignored.
        /// </summary>
        private int inmuneId;
        /// <summary>
        /// True while a weak point's destruction is being handled; it stops hits from reaching
        /// health.
        /// </summary>
        private bool partIsDestroyed;
        /// <summary>
        /// Count of weak points destroyed so far, also passed as the id of the next part to remove.
        /// </summary>
        private int partNumberDestroyed;
        private EG_MessageUpdateBossHealthUI messageUpdateBossHealthUi = new EG_MessageUpdateBossHealthUI();
        private EG_MessageUpdateBossShieldUI messageUpdateBossShieldUi = new EG_MessageUpdateBossShieldUI();
        private bool calledDead;

        //	----------------------
        //	CONSTRUCTORS
        //	----------------------

        public ShieldHitBossMeleeComponent()
        {
        }

        /// <summary>
        /// Copies another component's state for Clone. The weak-point list is rebuilt as a new List
        /// holding the same HealthComponent references, so adding or removing entries on the copy
        /// leaves the source list unchanged.
        /// </summary>
        public ShieldHitBossMeleeComponent(ShieldHitBossMeleeComponent data) : base(data)
        {
            shieldValue = data.shieldValue;
            shieldTmpValue = data.shieldTmpValue;
            shieldOriginalValue = data.shieldOriginalValue;
            shieldReducedValue = data.shieldReducedValue;

            stunEffect = data.stunEffect;
            bossInPhaseModifierEffect = data.bossInPhaseModifierEffect;
            onFinished = data.onFinished;
            bulletNameType = data.bulletNameType;
            hitDamage = data.hitDamage;
            shieldIsDown = data.shieldIsDown;
            effectInProgress = data.effectInProgress;
            messageFX = data.messageFX;
            messagePartBossDestroyed = data.messagePartBossDestroyed;

            handlerEffectId = data.handlerEffectId;
            timeStunned = data.timeStunned;
            modifierStun = data.modifierStun;
            modifierBossInPhase = data.modifierBossInPhase;
            timerId = data.timerId;
            totalHealthWeakPoints = data.totalHealthWeakPoints;
            inmuneId = data.inmuneId;
            partIsDestroyed = data.partIsDestroyed;
            partNumberDestroyed = data.partNumberDestroyed;
            calledDead = data.calledDead;

            healthComponents = new List<HealthComponent>(data.healthComponents);
            messageUpdateBossHealthUi = data.messageUpdateBossHealthUi;
        }

        //	----------------------
        //	INHERITANCE Base
        //	----------------------

        public override BaseHitComponent Clone()
        {
            return new ShieldHitBossMeleeComponent(this);
        }

        //	----------------------
        //	INHERITANCE IEntityComponent
        //	----------------------

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components);

            BaseAttribute attribute = data.GetAttributesController.GetAttribute(GameEnums.AttributeType.ShieldAttr);

            // The current attribute value is the base, and the level bonus from GetModifiedShield,
            // computed on the attribute's Value, is added on top.
            shieldValue = (int)data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.ShieldAttr);

            int modifiedArmor = GetModifiedShield(entityController.GetLevel, (int)attribute.Value, attribute);

            shieldValue += modifiedArmor;

            // Cap and full value both start equal to the initial shield, so no reduction is
            // recorded.
            shieldOriginalValue = shieldValue;
            shieldTmpValue = shieldOriginalValue;
            shieldReducedValue = -1;

            timerId = 0;
            onFinished = OnEffectModifierFinished;

            timeStunned = (int)entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.StunAttr);
            inmuneId = (int)entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.InmuneAttr);
            // Both modifiers are built once here and re-initialised with their same Id each time
            // they are applied, in LowerTheShield and RemovePartDestroyed. Both last timeStunned
            // and target the stun attribute.
            modifierStun = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), entityController.GetData.GetUniqueId, timeStunned, GameEnums.AttributeFormulas.Addition, 0f, GameEnums.AttributeType.StunAttr, true, stunEffect);
            modifierBossInPhase = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), entityController.GetData.GetUniqueId, timeStunned, GameEnums.AttributeFormulas.Addition, 0f, GameEnums.AttributeType.StunAttr, true, bossInPhaseModifierEffect);

            // Every HealthComponent among the sibling components becomes a weak point, in list
            // order. With three found, hits damage index 2, then index 1, and once the count is
            // down to one, healthComponent is hit instead.
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is HealthComponent)
                {
                    healthComponents.Add(components[i] as HealthComponent);
                    totalHealthWeakPoints++;
                }
            }

            partIsDestroyed = false;
            partNumberDestroyed = 0;

            // The component is left stopped after setup.
            IStop();
        }

        /// <summary>
        /// Returns the shield, the flags and the weak points to their starting state so the boss
        /// can be reused.
        /// </summary>
        public override void IReset()
        {
            base.IReset();

            shieldIsDown = false;
            effectInProgress = false;
            totalDamageReceived = 0;
            // -1 marks that no damage reaches health.
            HitValue = -1;

            hitDamage = 0;

            stunEffect.Reset();
            bossInPhaseModifierEffect.Reset();

            shieldValue = shieldOriginalValue;
            shieldTmpValue = shieldOriginalValue;
            shieldReducedValue = -1;

            partIsDestroyed = false;
            partNumberDestroyed = 0;
            calledDead = false;

            entityController.GetCharacterVisuals.IOnReset();

            // Timers are stopped and their ids cleared only when the core singleton still exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerEndModifierId);
                timerId = 0;
                timerEndModifierId = 0;
            }

            // The weak-point count is rebuilt from the list gathered in InitComponent, and each
            // weak point is reset as well.
            totalHealthWeakPoints = 0;
            for (int i = 0; i < healthComponents.Count; i++)
            {
                healthComponents[i].IReset();
                totalHealthWeakPoints++;
            }
        }

        /// <summary>
        /// Tears down both effects and detaches the finish callback, so a late effect end has
        /// nothing to call. It also stops the two tracked timers before the base cleanup.
        /// </summary>
        public override void IDestroy()
        {
            if (stunEffect != null)
            {
                stunEffect.Destroy();
            }

            if (bossInPhaseModifierEffect != null)
            {
                bossInPhaseModifierEffect.Destroy();
            }

            onFinished = null;

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerEndModifierId);
                timerId = 0;
                timerEndModifierId = 0;
            }

            base.IDestroy();
        }

        //	----------------------
        //	METHODS
        //	----------------------

        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            // Ignored while the component cannot execute; HitValue then stays -1, so OnHitReceived
            // applies no damage.
            if (!canExecuteComponent)
                return;

            base.RefreshData(hitdamage, positionHit, normalHit, bulletNameType);

            // Grenade hits count half and are truncated: 75 becomes (int)37.5 = 37.
            hitDamage = (bulletNameType == GameEnums.BulletNameType.GrenadeAmmo) ? (int)(hitdamage * 0.5f) : hitdamage;
            this.bulletNameType = bulletNameType;
            // Overwritten on each hit rather than summed; SetDamage reads it.
            totalDamageReceived = hitDamage;

            SetDamage(bulletNameType);
        }

        /// <summary>
        /// Shrinks the shield cap by value percent of the current cap, ignoring the sign of value.
        /// With cap 100 and value 20, the cap becomes 80 and shieldReducedValue 20. A second call
        /// makes the cap 64 and records 36, because the record is always measured from
        /// shieldOriginalValue. Nothing happens when the boss is dead or the shield is already
        /// down.
        /// </summary>
        public void ReduceShieldModifier(float value)
        {
            if (entityController.IGetIsDead)
                return;
            
            if (shieldIsDown)
                return;
            
            float percentageReduced = 1f - Mathf.Abs(value) / 100;
            int previousTmpValue = shieldTmpValue;
            shieldTmpValue = (int)(shieldTmpValue * percentageReduced);
            shieldReducedValue = shieldOriginalValue - shieldTmpValue;

            // Current shield is clamped down to the new cap. If it is already below the cap, the
            // amount this reduction took from the cap is subtracted instead, unless that would
            // empty it.
            if (shieldValue > shieldTmpValue)
            {
                // With the cap going from 100 to 80, a shield of 90 is clamped to 80.
                shieldValue = shieldTmpValue;
            }
            else if (shieldValue > previousTmpValue - shieldTmpValue)
            {
                // A shield of 50 loses the 20 and becomes 30; a shield of 15 is not above 20 and
                // stays 15.
                shieldValue -= previousTmpValue - shieldTmpValue;
            }

            ShowShieldBar(shieldValue, shieldTmpValue);
        }
        
        /// <summary>
        /// Undoes ReduceShieldModifier: the cap returns to full and the recorded shortfall is added
        /// back, so with shieldReducedValue 20 a shield of 30 rises to 50. If the shield is down or
        /// an effect is running, the record is simply dropped, because those paths refill the
        /// shield to full themselves.
        /// </summary>
        public void RestoreShieldAfterModifier()
        {
            if (entityController.IGetIsDead)
                return;
            
            if (shieldIsDown || effectInProgress)
            {
                shieldReducedValue = -1;
                return;
            }
            
            shieldTmpValue = shieldOriginalValue;
            // This adds back the amount recorded by ReduceShieldModifier, if any was recorded.
            if (shieldReducedValue != -1)
                shieldValue += shieldReducedValue;

            HitValue = -1;
            shieldIsDown = false;
            handlerEffectId = -1;
            effectInProgress = false;

            ShowShieldBar(shieldValue, shieldTmpValue);
            entityController.GetCharacterVisuals.GetShieldVisuals.ShowShield();

            // Clearing the record keeps a second call from adding the same amount again.
            shieldReducedValue = -1;
        }

        //	PRIVATE METHODS

        private void SetDamage(GameEnums.BulletNameType bulletNameType)
        {
            // The shield takes damage only while it has points and no stun or phase effect is
            // running. The hit that breaks it carries no excess to health, because HitValue stays
            // -1.
            if (shieldValue > 0 && !effectInProgress)
            {
                // The absolute value is used, so negative damage still drains the shield.
                shieldValue -= Mathf.Abs(totalDamageReceived);
                HitValue = -1;

                if (shieldValue <= 0)
                {
                    // If the boss has already died, this returns before the hit effect is shown.
                    if (entityController.IGetIsDead)
                        return;
                    
                    shieldValue = 0;
                    // effectInProgress now blocks further shield damage while shieldIsDown is
                    // still false, so hits in the next 0.4 s reach neither the shield nor health.
                    effectInProgress = true;

                    ShowShieldBar(shieldValue, shieldTmpValue);

                    // Freezes the boss while the stun starts: visual modifiers stop, it is paused,
                    // its attack is cancelled and animation parameters are cleared.
                    entityController.GetData.GetAttributesController.StopVisualModifiers();
                    entityController.SetIsPaused(true);
                    entityController.CancelAttack();
                    animationsBase.StopAllAnimationsParameters();

                    // The stun effect is reset and bound to this entity; its finish callback is
                    // attached later, in LowerTheShield.
                    stunEffect.Reset();
                    stunEffect.Init(entityController);

                    // After 0.4 s LowerTheShield applies the stun. The component is passed as the
                    // timer context, so the lambda captures nothing.
                    timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(.4f, this,
                        cacheAction => ((ShieldHitBossMeleeComponent)cacheAction.Context).LowerTheShield());

                    // A fresh handler id tags this stun FX message.
                    handlerEffectId = IdGenerator.GetNewId();
                    messageFX.SetData((int)GameEnums.MessageTypes.StunFXHit, entityController.IGetTransform.position,
                        entityController.IGetTransform, handlerEffectId);
                    EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.StunFXHit, messageFX);

                    //hide shields
                    entityController.GetCharacterVisuals.GetShieldVisuals.HideAllShield();
                }
                else //shield still has value
                {
                    ShowShieldBar(shieldValue, shieldTmpValue);
                }
            }
            else if (shieldIsDown && !partIsDestroyed)//shield is already down, apply damage to health
            {
                //apply normal damage
                HitValue = totalDamageReceived;
            }

            // The hit effect is shown for every hit that gets this far, whether it struck the
            // shield, health or neither.
            SetHitEffect(bulletNameType);
        }

        /// <summary>
        /// Runs 0.4 s after the shield breaks. It marks the shield down so later hits reach health,
        /// pauses the boss again and attaches OnEffectModifierFinished to the stun effect. The same
        /// modifierStun object is re-initialised with its own Id and applied for timeStunned.
        /// </summary>
        private void LowerTheShield()
        {
            entityController.GetData.GetAttributesController.StopVisualModifiers();

            shieldIsDown = true;

            entityController.SetIsPaused(true);
            entityController.CancelAttack();

            onFinished = OnEffectModifierFinished;

            stunEffect.SetParameters(onFinished);

            modifierStun.Init(modifierStun.Id, entityController.GetData.GetUniqueId,
                timeStunned, 0, GameEnums.AttributeFormulas.Addition,
                GameEnums.AttributeType.StunAttr, true, stunEffect);

            entityController.GetData.GetAttributesController.AddModifier(modifierStun);
            entityController.GetData.GetAttributesController.ExecuteModifier(modifierStun);
        }

        /// <summary>
        /// Called when the stun ends, and also directly from OnHitReceived, OnHitWithModifier and
        /// RemovePartDestroyed. If health is gone, it detaches the callback, hides the shield and
        /// only schedules the unpause; otherwise recovery waits 0.3 s more.
        /// </summary>
        private void OnEffectModifierFinished()
        {
            if (healthComponent.GetHealth <= 0)
            {
                onFinished = null;
                entityController.GetCharacterVisuals.HideShield();
                OnNullEffectFinished();

                return;
            }

            //Doing this to give some time so the player doesn't stop shooting before the boss recives the damage
            timerEndModifierId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(.3f, this,
                cacheAction => ((ShieldHitBossMeleeComponent) cacheAction.Context).OnEffectModifierFinishedDelayed());
        }

        /// <summary>
        /// Health is checked again because hits can still land during the 0.3 s wait. If the boss
        /// is alive, the shield is refilled to full with no reduction kept, and the state flags are
        /// cleared.
        /// </summary>
        private void OnEffectModifierFinishedDelayed()
        {
            if (healthComponent.GetHealth <= 0)
            {
                onFinished = null;
                entityController.GetCharacterVisuals.HideShield();
                OnNullEffectFinished();

                return;
            }

            shieldTmpValue = shieldOriginalValue;
            shieldValue = shieldOriginalValue;

            HitValue = -1;
            handlerEffectId = -1;
            shieldIsDown = false;
            effectInProgress = false;
            shieldReducedValue = -1;

            if (!partIsDestroyed)
            {
                //more than one health component not destroyed yet, show the last one destroyed (progressively all health components get hidden)
                entityController.GetCharacterVisuals.GetShieldVisuals.ShowShield();

                ShowShieldBar(shieldValue, shieldTmpValue);

                
                // With more than one weak point left, the bar shows the current weak point,
                // otherwise healthComponent; HitValue is -1 here.
                if (totalHealthWeakPoints > 1)
                {
                    ShowHealthBar(healthComponents[totalHealthWeakPoints - 1].GetHealth,
                        healthComponents[totalHealthWeakPoints - 1].GetInitialHealth, HitValue);
                }
                else
                {
                    ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
                }

                // Detaching the callback keeps a later end of the stun effect from running this
                // recovery again.
                onFinished = null;

                stunEffect.SetParameters(onFinished);

                // The boss is unpaused after another 0.1 s.
                OnNullEffectFinished();
            }
            else
            {
                // During a part destruction the boss is not unpaused here.
                onFinished = null;

                stunEffect.SetParameters(onFinished);
            }
        }

        /// <summary>
        /// Schedules ReenableEntity 0.1 s later and stores its id in timerId, replacing any earlier
        /// id there, so reset or destroy can cancel it.
        /// </summary>
        private void OnNullEffectFinished()
        {
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(.1f, this,
                cacheAction => ((ShieldHitBossMeleeComponent) cacheAction.Context).ReenableEntity());
        }

        private void ReenableEntity()
        {
            entityController.SetIsPaused(false);
        }

        /// <summary>
        /// Starts the phase that follows a destroyed weak point; id is the part's index among
        /// destroyed parts. partIsDestroyed is set first, so hits stop reaching health and a
        /// pending stun recovery ends without unpausing the boss.
        /// </summary>
        private void RemovePartDestroyed(int id)
        {
            partIsDestroyed = true;

            shieldValue = 0;
            ShowShieldBar(shieldValue, shieldTmpValue);

            entityController.GetData.GetAttributesController.StopVisualModifiers();

            entityController.SetIsPaused(true);
            entityController.CancelAttack();

            // The component is stopped as well; OnRestoreAfterDestroyedPart starts it again.
            IStop();

            // Detaching the stun callback keeps the stun modifier's own end from running recovery
            // again.
            onFinished = null;
            stunEffect.SetParameters(onFinished);

            // A stun that is still running is wound up once here instead.
            if (effectInProgress)
            {
                OnEffectModifierFinished();
            }

            // From here on, shield damage is blocked for the whole phase.
            effectInProgress = true;

            stunEffect.Reset();
            bossInPhaseModifierEffect.Reset();
            bossInPhaseModifierEffect.Init(entityController);

            // When the phase modifier ends, OnDestroyedPartFinished runs.
            onFinished = OnDestroyedPartFinished;

            bossInPhaseModifierEffect.SetParameters(onFinished);

            modifierBossInPhase.Init(modifierBossInPhase.Id, entityController.GetData.GetUniqueId,
                timeStunned, 0, GameEnums.AttributeFormulas.Addition,
                GameEnums.AttributeType.StunAttr, true, bossInPhaseModifierEffect);

            entityController.GetData.GetAttributesController.AddModifier(modifierBossInPhase);
            entityController.GetData.GetAttributesController.ExecuteModifier(modifierBossInPhase);

            //hide shields
            entityController.GetCharacterVisuals.GetShieldVisuals.HideAllShield();
            // The visual part matching id is destroyed, and the FX below is placed at that part's
            // pivot.
            entityController.GetCharacterVisuals.GetShieldVisuals.DestroyPart(id);


            handlerEffectId = IdGenerator.GetNewId();
            Transform partDestroyedTransform =
                entityController.GetCharacterVisuals.GetShieldVisuals.GetPivotPartDestroyed(id);
            messageFX.SetData((int)GameEnums.MessageTypes.DestroyedPartFX,
                partDestroyedTransform.position, partDestroyedTransform,
                handlerEffectId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.DestroyedPartFX, messageFX);
        }

        /// <summary>
        /// Runs when the phase modifier ends: refills the shield and updates both bars.
        /// </summary>
        private void OnDestroyedPartFinished()
        {
            shieldTmpValue = shieldOriginalValue;
            shieldValue = shieldOriginalValue;

            HitValue = -1;
            handlerEffectId = -1;

            ShowShieldBar(shieldValue, shieldTmpValue);
            entityController.GetCharacterVisuals.GetShieldVisuals.ShowShield();

            if (totalHealthWeakPoints > 1)
            {
                ShowHealthBar(healthComponents[totalHealthWeakPoints - 1].GetHealth,
                    healthComponents[totalHealthWeakPoints - 1].GetInitialHealth, HitValue);
            }
            else
            {
                ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
            }

            shieldIsDown = false;
            effectInProgress = false;
            shieldReducedValue = -1;

            // These override the clears just above, so hits touch neither the shield nor health
            // until OnRestoreAfterDestroyedPart clears them.
            partIsDestroyed = true;
            effectInProgress = true;

            onFinished = null;
            bossInPhaseModifierEffect.SetParameters(onFinished);

            // The part-destroyed message goes out 0.5 s later. This timer's id is not kept, so the
            // StopTimerWithID calls in IReset and IDestroy do not cover it.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(.5f, this,
                cacheAction => ((ShieldHitBossMeleeComponent)cacheAction.Context).SendPartDestroyed());
        }

        /// <summary>
        /// Carries partNumberDestroyed, which OnHitReceived has already incremented: for the first
        /// broken part RemovePartDestroyed got 0, and this message carries 1. The entity id fills
        /// both id slots.
        /// </summary>
        private void SendPartDestroyed()
        {
            messagePartBossDestroyed.SetData(entityController.IGetId,
                partNumberDestroyed, entityController.IGetId);
            EG_MessagesController<EG_MessagePartBossDestroyed>.Post(
                (int)GameEnums.MessageTypes.PartBossDestroyed, messagePartBossDestroyed);

        }

        /// <summary>
        /// Ends the locked state left by OnDestroyedPartFinished and starts the component again.
        /// </summary>
        public void OnRestoreAfterDestroyedPart()
        {
            partIsDestroyed = false;
            effectInProgress = false;
            shieldIsDown = false;

            IStart();
        }

        //MESSAGES
        protected override void OnHitReceived(EG_MessageHitCharacters message)
        {
            //if this is the entityController that send us the message, we dont want to execute the code, we must ignore it
            if (entityId == message.SenderId)
                return;

            // if this entityController is not the one selected to execute the code, we ignore the message, we just say
            // that we received it
            if (entityId != message.ReceiverId)
                return;

            // Hits from the same group are ignored unless the message group is MixedPlEne, which
            // skips this check.
            if (message.Group != GameEnums.GroupTypes.MixedPlEne)
                if (entityController.GetData.GetGroupType == message.Group)
                    return;

            // If health is already gone, the stun chain is wound up and the component stops.
            if (healthComponent.GetHealth <= 0)
            {
                OnEffectModifierFinished();
                IStop();
                return;
            }

            // Set to -1 before RefreshData so that -1 afterwards means the hit did not reach
            // health: the shield absorbed it, it fell in the stun window or part phase, or
            // execution was disabled.
            HitValue = -1;
            RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);

            if (HitValue == -1)
                return;

            // Weak points take damage first, from the last counted one down; the killer id is
            // recorded only when healthComponent itself is hit.
            if (totalHealthWeakPoints > 1)
            {
                healthComponents[totalHealthWeakPoints - 1].SetData(HitValue);
                ShowHealthBar(healthComponents[totalHealthWeakPoints - 1].GetHealth,
                    healthComponents[totalHealthWeakPoints - 1].GetInitialHealth, HitValue);

                if (healthComponents[totalHealthWeakPoints - 1].GetHealth <= 0)
                {
                    // The count drops first so the next hit targets the previous weak point. The
                    // index passed is the number of parts destroyed before this one, so the first
                    // destroyed part is 0.
                    totalHealthWeakPoints--;
                    RemovePartDestroyed(partNumberDestroyed);
                    partNumberDestroyed++;
                }
            }
            else
            {
                entityController.SetKillerId(message.SenderId);
                healthComponent.SetData(HitValue);
                ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
            }
        }

        protected override void OnHitWithModifier(EG_MessageHitModifierCharacters message)
        {
            //if this is the entityController that send us the message, we dont want to execute the code, we must ignore it
            if (entityId == message.SenderId)
                return;

            // if this entityController is not the one selected to execute the code, we ignore the message, we just say
            // that we received it
            if (entityId != message.ReceiverId)
                return;

            //if the entityController is from the same kind we ignore
            if (entityController.GetData.GetGroupType == message.Group)
                return;

            //If it has inmunity against this type of attack, we skip
            if (message.Modifier.Id == 2
                || message.Modifier.Id == inmuneId)
                return;

            // The killer id is recorded before the death check.
            entityController.SetKillerId(message.SenderId);

            if (entityController.IGetIsDead)
            {
                OnEffectModifierFinished();
                IStop();
                return;
            }

            // An Id already on the boss is treated differently. Without ShouldOverwrite, a fresh
            // effect is built and the modifier is added and executed; with ShouldOverwrite, the
            // modifier is added without an effect.
            Modifier modifier = null;
            ///check is there is a modifier with the same id
            if (entityController.GetData.GetAttributesController.CheckForDuplicateModifier(message.Modifier.Id))
            {
                BaseModifierEffect modifierEffect = null;

                if (!message.Modifier.ShouldOverwrite)
                {
                    // The effect is created from the incoming effect's Name under the given
                    // namespace prefix instead of being cloned.
                    modifierEffect = Helpers.CreateInstance<BaseModifierEffect>(
                        "welvalin.welvalin.data.", message.Modifier.GetModifierEffect.Name);

                    modifierEffect.Init(entityController);
                    modifierEffect.SetParameters(message.Modifier.GetData.Value, message.SenderId,
                        message.LayerMaskValue, message.Radius);

                    modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id,
                        entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive,
                        message.Modifier.GetData.Formula, message.Modifier.GetData.Value,
                        message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, modifierEffect);
                }
                else
                {
                    modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id,
                        entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive,
                        message.Modifier.GetData.Formula, message.Modifier.GetData.Value,
                        message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite);
                }
                
                //Doesn't matter if overwrite is true or false
                entityController.GetData.GetAttributesController.AddModifier(modifier,
                    message.Modifier.ShouldOverwrite);
                
                //Only if it was false we need to execute it again
                if (!message.Modifier.ShouldOverwrite)
                {
                    entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
                }
            }
            else
            {
                // For a new Id, the message's effect is cloned and the clone is bound to this
                // boss.
                var modifierEffect = message.Modifier.GetModifierEffect.Clone();
                modifierEffect.Init(entityController);
                modifierEffect.SetParameters(message.Modifier.GetData.Value, message.SenderId,
                    message.LayerMaskValue, message.Radius);

                modifier = AttributesAndModifiersController.CreateModifier(message.Modifier.Id,
                    entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive,
                    message.Modifier.GetData.Formula, message.Modifier.GetData.Value,
                    message.Modifier.GetData.AttrType, message.Modifier.ShouldOverwrite, modifierEffect);

                entityController.GetData.GetAttributesController.AddModifier(modifier,
                    message.Modifier.ShouldOverwrite);
                
                entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
            }
        }

        /// <summary>
        /// Posts the shield UI update for this boss with the current value and the cap; the one
        /// message object is reused for every post.
        /// </summary>
        private void ShowShieldBar(int value, int initialValue)
        {
            messageUpdateBossShieldUi.SetData(entityController.IGetId, value, initialValue);
            EG_MessagesController<EG_MessageUpdateBossShieldUI>.Post(
                (int)GameEnums.MessageTypes.UpdateBossShieldUI, messageUpdateBossShieldUi);
        }

        /// <summary>
        /// Sends hitValue to the visuals (-1 on the restore paths), then posts the health UI update
        /// with current and initial health.
        /// </summary>
        private void ShowHealthBar(int health, int initialHealth, int hitValue)
        {
            entityController.GetCharacterVisuals.SetHit(hitValue);

            messageUpdateBossHealthUi.SetData(entityController.IGetId, health, initialHealth);
            EG_MessagesController<EG_MessageUpdateBossHealthUI>.Post(
                (int)GameEnums.MessageTypes.UpdateBossHealthUI, messageUpdateBossHealthUi);
        }

        /// <summary>
        /// Computes the level bonus: the level is capped at 5, and the first update level's
        /// IncreaseStep is taken as a percent per level. With step 10, level 3 and a base of 200:
        /// 10 * 3 / 100 = 0.3, so the bonus is (int)(200 * 0.3) = 60; level 0 gives no bonus.
        /// </summary>
        private int GetModifiedShield(int levelNum, int initialValue, BaseAttribute attribute)
        {
            if (levelNum == 1)
                levelNum = 1;

            if (levelNum > 5)
                levelNum = 5;

            int modifiedDamage = initialValue;
            float percentageMultiplier = attribute.UpdateLevels[0].IncreaseStep * levelNum / 100f;
            return (int) (modifiedDamage * percentageMultiplier);
        }
    }
}
