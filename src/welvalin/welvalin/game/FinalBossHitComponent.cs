/*
 * Hit handling for a boss that has several HealthComponents. The extra ones act as weak points
 * that absorb damage from the end of the list backwards. Only when one is left does damage reach
 * the first HealthComponent, which the base keeps as the boss's health. Breaking a weak point
 * pauses the entity, stops listening for hits, runs a boss-in-phase modifier and posts
 * part-destroyed FX and messages, and when that modifier finishes the part count is posted after a
 * short timer. OnRestoreAfterDestroyedPart clears the broken-part flag and resubscribes. Health
 * goes to the boss UI by message, and onFinished, effectInProgress, partIsDestroyed and timerId
 * carry state between these steps.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class FinalBossHitComponent : BaseHitComponent
    {
        private CombatComponent combatComponent;
        /// <summary>
        /// Set when RemovePartDestroyed starts the in-phase modifier. While it is set, a further
        /// part break first runs OnEffectModifierFinished. Only IReset clears it.
        /// </summary>
        private bool effectInProgress = false;
        private StunModifierEffect stunEffect = new StunModifierEffect();
        private BossInPhaseModifierEffect bossInPhaseModifierEffect = new BossInPhaseModifierEffect();
        private EG_MessageFX messageFX = new EG_MessageFX();
        private EG_MessagePartBossDestroyed messagePartBossDestroyed = new EG_MessagePartBossDestroyed();
        private EG_MessageUpdateBossHealthUI messageUpdateBossHealthUi = new EG_MessageUpdateBossHealthUI();
        private EG_MessagePartBossDestroyedStunned messagePartDestroyedStunned = new EG_MessagePartBossDestroyedStunned();
        private EG_MessagePartBossRestored messagePartBossRestored = new EG_MessagePartBossRestored();
        /// <summary>
        /// A new id is drawn for each part-destroyed FX post, and it is set to -1 once an effect
        /// finishes.
        /// </summary>
        private int handlerEffectId;
        /// <summary>
        /// Duration of both modifiers, read from the StunAttr attribute at init and truncated to
        /// int.
        /// </summary>
        private int timeStunned;
        private Modifier modifierStun;
        private Modifier modifierBossInPhase;
        /// <summary>
        /// Id of the timer started in OnNullEffectFinished, stopped on reset and destroy; 0 when no
        /// timer is pending.
        /// </summary>
        private uint timerId;
        /// <summary>
        /// Every HealthComponent of the entity in list order. Index 0 is the same object the base
        /// keeps as healthComponent.
        /// </summary>
        private List<HealthComponent> healthComponents = new List<HealthComponent>();
        /// <summary>
        /// Count of health components still in play. Hits go to
        /// healthComponents[totalHealthWeakPoints - 1].
        /// </summary>
        private int totalHealthWeakPoints;
        private int inmuneId;
        private bool partIsDestroyed;
        /// <summary>
        /// Number of parts broken so far. The next broken part uses this value as its visual id.
        /// </summary>
        private int partNumberDestroyed;
        /// <summary>
        /// Holds the callback handed to an effect through SetParameters. The array gets the
        /// delegate value at call time, so reassigning this field later does not change what the
        /// effect already holds.
        /// </summary>
        private Action onFinished;


        public FinalBossHitComponent()
        {

        }

        /// <summary>
        /// Shares the effects, modifiers, message objects and callback with the source. Only the
        /// health component list is a new List, and it holds the same components.
        /// </summary>
        public FinalBossHitComponent(FinalBossHitComponent data) : base(data)
        {
            this.combatComponent = data.combatComponent;
            this.effectInProgress = data.effectInProgress;
            this.stunEffect = data.stunEffect;
            this.bossInPhaseModifierEffect = data.bossInPhaseModifierEffect;
            this.onFinished = data.onFinished;
            this.messageFX = data.messageFX;
            this.messageUpdateBossHealthUi = data.messageUpdateBossHealthUi;
            this.messagePartBossDestroyed = data.messagePartBossDestroyed;
            this.messagePartDestroyedStunned = data.messagePartDestroyedStunned;
            this.handlerEffectId = data.handlerEffectId;
            this.timeStunned = data.timeStunned;
            this.modifierStun = data.modifierStun;
            this.modifierBossInPhase = data.modifierBossInPhase;
            this.timerId = data.timerId;
            this.totalHealthWeakPoints = data.totalHealthWeakPoints;
            this.inmuneId = data.inmuneId;
            this.partIsDestroyed = data.partIsDestroyed;
            this.partNumberDestroyed = data.partNumberDestroyed;
            this.healthComponents = new List<HealthComponent>(data.healthComponents);
        }

        public override BaseHitComponent Clone()
        {
            return new FinalBossHitComponent(this);
        }

        /// <summary>
        /// Runs the base lookup, reads the stun duration and immune id from attributes, builds the
        /// two modifiers and gathers all health components. It ends with IStop, so no hits are
        /// handled before IStart.
        /// </summary>
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components, args);
            totalHealthWeakPoints = 0;
            timerId = 0;

            // Default callback; RemovePartDestroyed and the finish handlers replace it.
            onFinished = OnEffectModifierFinished;

            timeStunned = (int)entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.StunAttr);
            inmuneId = (int)entityController.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.InmuneAttr);
           
            // Both modifiers get a fresh id, the StunAttr type, the additive formula with value 0
            // and overwrite on; they differ only in the attached effect.
            modifierStun = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), entityController.GetData.GetUniqueId, timeStunned,
                    GameEnums.AttributeFormulas.Addition, 0, GameEnums.AttributeType.StunAttr, true, stunEffect);

            modifierBossInPhase = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), entityController.GetData.GetUniqueId, timeStunned,
                    GameEnums.AttributeFormulas.Addition, 0, GameEnums.AttributeType.StunAttr, true, bossInPhaseModifierEffect);

            for (int i = 0; i < components.Count; i++)
            {
                if(components[i] is CombatComponent)
                {
                    combatComponent = components[i] as CombatComponent;
                }

                // Example: three HealthComponents give totalHealthWeakPoints 3. Hits go first to
                // index 2, then to index 1, and once the count is 1 they go to healthComponent at
                // index 0.
                if(components[i] is HealthComponent)
                {
                    healthComponents.Add(components[i] as HealthComponent);
                    totalHealthWeakPoints++;
                }
            }

            partIsDestroyed = false;
            partNumberDestroyed = 0;

            IStop();
        }

        /// <summary>
        /// Besides clearing flags and effects, it stops the pending timer when the core singleton
        /// exists. It also resets every health component and recounts them, so all weak points are
        /// in play again.
        /// </summary>
        public override void IReset()
        {
            base.IReset();

            HitValue = -1;
            effectInProgress = false;
            stunEffect.Reset();
            bossInPhaseModifierEffect.Reset();
            partIsDestroyed = false;
            partNumberDestroyed = 0;
            entityController.GetCharacterVisuals.IOnReset();

            if(EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                timerId = 0;
            }

            totalHealthWeakPoints = 0;
            for (int i = 0; i < healthComponents.Count; i++)
            {
                healthComponents[i].IReset();
                totalHealthWeakPoints++;
            }
        }

        /// <summary>
        /// Destroys both effects and stops the timer before dropping references. base.IDestroy then
        /// unsubscribes from hits and the animation event.
        /// </summary>
        public override void IDestroy()
        {
            if(stunEffect != null)
            {
                 stunEffect.Destroy();
            }

            if(bossInPhaseModifierEffect != null)
            {
                bossInPhaseModifierEffect.Destroy();
            }

            onFinished = null;

            if(EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                timerId = 0;
            }
            
            healthComponents = null;
            combatComponent = null;
            messagePartDestroyedStunned = null;
            messagePartBossDestroyed = null;
            messageUpdateBossHealthUi = null;
            messagePartDestroyedStunned = null;
            messagePartBossRestored = null;

            base.IDestroy();
        }

        /// <summary>
        /// Grenade damage is halved and truncated, so 25 becomes 12; every other bullet type keeps
        /// its full damage. There is no canExecuteComponent check here, unlike
        /// ActivationHitComponent.
        /// </summary>
        public override void RefreshData(int hitdamage, Vector3 positionHit, Vector3 normalHit, GameEnums.BulletNameType bulletNameType)
        {
            base.RefreshData( hitdamage,  positionHit,  normalHit,  bulletNameType);
            HitValue = bulletNameType == GameEnums.BulletNameType.GrenadeAmmo ? (int)(hitdamage * 0.5f) : hitdamage;

            SetHitEffect(bulletNameType);
        }

        /// <summary>
        /// Uses the same sender, receiver and group filters as ActivationHitComponent. When boss
        /// health is already 0 or less, it runs the finish path and unsubscribes instead of
        /// applying damage.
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
                OnEffectModifierFinished();
                IStop();
                return;
            }

            RefreshData(message.Hitdamage, message.PositionHit, message.NormalHit, message.BulletNameType);

            // While more than one health component is in play, damage goes to the current weak
            // point and boss health is untouched. The sender is not recorded as killer at this
            // stage.
            if(totalHealthWeakPoints > 1)
            {
                healthComponents[totalHealthWeakPoints - 1].SetData(HitValue);
              
                ShowHealthBar(healthComponents[totalHealthWeakPoints - 1].GetHealth, healthComponents[totalHealthWeakPoints - 1].GetInitialHealth, HitValue);

                // A broken weak point leaves play, and its part is destroyed using the number of
                // parts broken before it. The count rises only after RemovePartDestroyed returns.
                if (healthComponents[totalHealthWeakPoints - 1].GetHealth <= 0)
                {
                    totalHealthWeakPoints--;
                    RemovePartDestroyed(partNumberDestroyed);
                    partNumberDestroyed++;
                }
            }
            else
            {
                // Last stage: damage reaches the boss's own health, and the sender becomes the
                // killer.
                entityController.SetKillerId(message.SenderId);
                healthComponent.SetData(HitValue);

                ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
            }

        }

        /// <summary>
        /// Same modifier handling as ActivationHitComponent. The difference is that a boss at 0 or
        /// less health runs the finish path and unsubscribes instead of calling SetDead.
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

            if(healthComponent.GetHealth <= 0)
            {
                OnEffectModifierFinished();
                IStop();
                return;
            }

            Modifier modifier = null;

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
                    modifier = AttributesAndModifiersController.CreateModifier( message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType,message.Modifier.ShouldOverwrite);
                }
                
                entityController.GetData.GetAttributesController.AddModifier(modifier,message.Modifier.ShouldOverwrite);
               
                if(!message.Modifier.ShouldOverwrite)
                {
                    entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
                }
            }
            else
            {
               BaseModifierEffect effect = message.Modifier.GetModifierEffect.Clone();
               effect.Init(entityController);
               effect.SetParameters(message.Modifier.GetData.Value,message.SenderId, message.LayerMaskValue, message.Radius);

                modifier = AttributesAndModifiersController.CreateModifier( message.Modifier.Id, entityController.GetData.GetUniqueId, message.Modifier.GetData.TimeActive, message.Modifier.GetData.Formula, message.Modifier.GetData.Value, message.Modifier.GetData.AttrType,message.Modifier.ShouldOverwrite,effect);
                entityController.GetData.GetAttributesController.AddModifier(modifier,message.Modifier.ShouldOverwrite);
                entityController.GetData.GetAttributesController.ExecuteModifier(modifier);
            }
        }

        /// <summary>
        /// Sets the hit amount on the visuals and posts boss health on the UpdateBossHealthUI
        /// channel, reusing one message object.
        /// </summary>
        private void ShowHealthBar(int health, int initialHealth, int hitvalue)
        {
            entityController.GetCharacterVisuals.SetHit(hitvalue);

            messageUpdateBossHealthUi.SetData(entityController.IGetId, health, initialHealth);

            EG_MessagesController<EG_MessageUpdateBossHealthUI>.Post((int)GameEnums.MessageTypes.UpdateBossHealthUI, messageUpdateBossHealthUi);
        }

        /// <summary>
        /// The order matters. First the entity is paused and unsubscribed from hits, and the stun
        /// callback is cleared. Any effect still in progress is finished before the in-phase
        /// modifier is set up with OnDestroyedPartFinished as its callback.
        /// </summary>
        private void RemovePartDestroyed(int id)
        {
            partIsDestroyed = true;
            
            entityController.GetData.GetAttributesController.StopVisualModifiers();
            entityController.SetIsPaused(true);
            entityController.CancelAttack();

            IStop();

            onFinished = null;
            stunEffect.SetParameters(new object[]{onFinished});

            // partIsDestroyed is already true, so this call only clears the stun callback. The
            // exception is boss health at 0 or less, where it posts restore and schedules
            // unpausing.
            if(effectInProgress)
            {
                OnEffectModifierFinished();
            }

            effectInProgress = true;
            stunEffect.Reset();
            bossInPhaseModifierEffect.Reset();
            bossInPhaseModifierEffect.Init(entityController);
            onFinished = OnDestroyedPartFinished;
            bossInPhaseModifierEffect.SetParameters(new object[]{onFinished});

            // The same modifier object is re-initialised on each part break, with modifierStun's
            // id, the StunAttr type and timeStunned as its duration.
            modifierBossInPhase.Init(modifierStun.Id, entityController.GetData.GetUniqueId, timeStunned, 0,
                    GameEnums.AttributeFormulas.Addition, GameEnums.AttributeType.StunAttr, true, bossInPhaseModifierEffect);

            entityController.GetData.GetAttributesController .AddModifier(modifierBossInPhase);
            entityController.GetData.GetAttributesController.ExecuteModifier(modifierBossInPhase);

            // Removes the part's visual, then posts the FX at its pivot transform with a new
            // handler id, followed by the stunned message for this entity.
            entityController.GetCharacterVisuals.GetShieldVisuals.DestroyPart(id);
            handlerEffectId = IdGenerator.GetNewId();
            Transform t = entityController.GetCharacterVisuals.GetShieldVisuals.GetPivotPartDestroyed(id);
        
        	messageFX.SetData((int)GameEnums.MessageTypes.DestroyedPartFX, t.position, t ,handlerEffectId);
			EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.DestroyedPartFX , messageFX);

            messagePartDestroyedStunned.SetData(entityController.IGetId, true, entityController.IGetId);
            EG_MessagesController<EG_MessagePartBossDestroyedStunned>.Post((int)GameEnums.MessageTypes.PartBossDestroyedStunned , messagePartDestroyedStunned);

        }

        /// <summary>
        /// Callback of the in-phase effect. It refreshes the boss UI with a hit of -1, for the
        /// current weak point or for main health when only one is left. It then clears the effect's
        /// callback and posts the part count after 0.5 seconds.
        /// </summary>
        private void OnDestroyedPartFinished()
        {
            HitValue = -1;
            handlerEffectId = -1;

            if(totalHealthWeakPoints > 1)
            {
                ShowHealthBar(healthComponents[totalHealthWeakPoints - 1].GetHealth, healthComponents[totalHealthWeakPoints - 1].GetInitialHealth, HitValue);
            }
            else
            {
                ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
            }

            partIsDestroyed = true;

            onFinished = null;
            bossInPhaseModifierEffect.SetParameters(new object[]{onFinished});

            // The lambda reaches the component through the timer's Context rather than through a
            // captured reference.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5f, this, (cacheAction) => 
            {
                (cacheAction.Context as FinalBossHitComponent).SendPartDestroyed();
            });
        }

        /// <summary>
        /// Sends partNumberDestroyed as it stands when the timer fires, by then already incremented
        /// for the broken part; after the first break it sends 1.
        /// </summary>
        private void SendPartDestroyed()
        {
            messagePartBossDestroyed.SetData(entityController.IGetId, partNumberDestroyed, entityController.IGetId);
            EG_MessagesController<EG_MessagePartBossDestroyed>.Post((int)GameEnums.MessageTypes.PartBossDestroyed , messagePartBossDestroyed);
        }

        /// <summary>
        /// Finish handler for stun effects and for boss death. At 0 or less boss health it skips
        /// the UI and goes straight to restore. Otherwise it clears HitValue, and only when no part
        /// is broken does it refresh the UI and post restore. With a broken part it just clears the
        /// stun callback and does not unpause.
        /// </summary>
        private void OnEffectModifierFinished()
        {
            if(healthComponent.GetHealth <= 0)
            {
                onFinished = null;
                OnNullEffectFinished();
                return;
            }

            HitValue = -1;
            handlerEffectId = -1;

            if(partIsDestroyed == false)
            {
                if(totalHealthWeakPoints > 1)
                {
                    ShowHealthBar(healthComponents[totalHealthWeakPoints - 1].GetHealth, healthComponents[totalHealthWeakPoints - 1].GetInitialHealth, HitValue);
                }
                else
                {
                    ShowHealthBar(healthComponent.GetHealth, healthComponent.GetInitialHealth, HitValue);
                }

                onFinished = null;
                stunEffect.SetParameters(new object[]{onFinished});
                OnNullEffectFinished();
            }
            else
            {
                onFinished = null;
                stunEffect.SetParameters(new object[]{onFinished});
            }

            
        }

        /// <summary>
        /// Posts the restored message, then unpauses after 0.1 seconds. The timer id is stored in
        /// timerId so IReset and IDestroy can stop it.
        /// </summary>
        private void OnNullEffectFinished()
        {
            messagePartBossRestored.SetData(entityController.IGetId, entityController.IGetId);
            EG_MessagesController<EG_MessagePartBossRestored>.Post((int)GameEnums.MessageTypes.PartBossRestored , messagePartBossRestored);

            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, this, (cacheAction) => 
            {
                (cacheAction.Context as FinalBossHitComponent).ReenableEntity();
            });
        }

        private void ReenableEntity()
        {
            entityController.SetIsPaused(false);
        }

        /// <summary>
        /// Clears the broken-part flag and resubscribes to the hit messages that
        /// RemovePartDestroyed dropped with IStop. It does not unpause the entity.
        /// </summary>
        public void OnRestoreAfterDestroyedPart()
        {
            partIsDestroyed = false;
            IStart();
        }
    }
}
