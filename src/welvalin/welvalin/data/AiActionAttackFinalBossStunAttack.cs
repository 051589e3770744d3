/*
 * Runs a boss stun attack as one AI state action. On entering the state, it caches the entity's
 * movement, combat, hit and animation components, halts them, and starts a timer of timeToShow
 * seconds that opens the attack gate. Each Execute turns the boss toward its target; once the gate
 * is open, it posts a charge effect and plays the secondary shoot animation with blocking on. A
 * ShieldAttackDone message then runs an overlap-sphere check that may stun the target, and a
 * follow-up timer requests the after-stun AI state. canAttack is the flag shared by the timer
 * callback, Execute and the message handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiActionAttackFinalBossStunAttack : AiBaseAction
    {
        #region Fields

        /// <summary>
        /// Seconds parsed in the constructor. It is the delay before the gate opens, and also the
        /// delay before the state change when the stun lands.
        /// </summary>
        private readonly float timeToShow;
        /// <summary>
        /// Radius of the overlap sphere in AttackAfterEffect that decides whether the target is
        /// close enough to be stunned.
        /// </summary>
        private readonly float radiusToCheck;
        /// <summary>
        /// Resolved by name from the parameter list and set on the raycast component before each
        /// sphere check.
        /// </summary>
        private readonly LayerMask targetLayerMask;

        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;
        private uint timerAttackId;
        private uint timerStartId;
        /// <summary>
        /// Gate read by Attack. OnEnterState clears it, RaiseShield sets it, and Attack clears it
        /// again when the shot starts, so each RaiseShield allows one shot.
        /// </summary>
        private bool canAttack = true;

        private AnimationsParseJsonData animationShoot;
        private float rotateSpeed;
        private FinalBossHitComponent hitBossComponent;
        private int handlerId;
        private CharacterAnimationsFinalBoss animationsBoss;
        /// <summary>
        /// Stun duration read from the boss's own StunAttr attribute and truncated by the cast, so
        /// 2.7 becomes 2.
        /// </summary>
        private int timeStunned;
        private EG_MessageFX messageHitFX = new EG_MessageFX();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

        /// <summary>
        /// Created once with the boss's id and re-initialized for the current target each time the
        /// stun lands, so the same instance is reused.
        /// </summary>
        private Modifier modifierStun;
        /// <summary>
        /// Reused across hits: Reset and Init run before each stun, and Destroy runs in OnDestroy.
        /// </summary>
        private StunModifierEffect stunEffect = new StunModifierEffect();

        #endregion

        #region Public Methods

        public AiActionAttackFinalBossStunAttack()
        {

        }

        /// <summary>
        /// Floats are parsed with the invariant culture, so "1.5" reads the same on every locale.
        /// The target layer name is turned into a mask through InspectorStorage.
        /// </summary>
        public AiActionAttackFinalBossStunAttack(List<string> parameters) : base(parameters)
        {
            this.timeToShow =
                float.Parse(this.parameters[Constants.ParametersToParse.TimeToShow].ToString(),
                    CultureInfo.InvariantCulture.NumberFormat);
            this.radiusToCheck =
                float.Parse(this.parameters[Constants.ParametersToParse.RadiusToCheck].ToString(),
                    CultureInfo.InvariantCulture.NumberFormat);
            string destTargetLayer = this.parameters[Constants.ParametersToParse.TargetLayer].ToString();
            this.targetLayerMask = InspectorStorage.Instance.GetLayer(destTargetLayer);
        }

        #region Action Callbacks

        public override void Execute()
        {
            if (this.aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            Attack();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // Until the start timer fires, Execute only rotates the boss toward the target.
            canAttack = false;

            // Subscribed on every entry and removed in both OnExitState and OnDestroy, so an
            // active state holds one subscription.
            EG_MessagesController<EG_MessageBossShieldAttackDone>.AddObserver((int) GameEnums.MessageTypes.ShieldAttackDone, OnAttackEnded);

            // A null movementBase marks that nothing is cached yet. This block, including creation
            // of the stun modifier, runs on the first entry and again after OnDestroy clears the
            // field.
            if (this.movementBase == null)
            {
                timeStunned = (int) aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.StunAttr);
                modifierStun = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), aiState.EntityBehaviour.GetEntity.GetData.GetUniqueId, timeStunned, GameEnums.AttributeFormulas.Addition, 0, GameEnums.AttributeType.StunAttr, true, null);

                // Scans every component on the entity; if two components match one type, the later
                // one is kept.
                for (int i = 0; i < this.aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        this.movementBase = 
                            this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }

                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        this.combatComponent =
                            this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }

                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is FinalBossHitComponent)
                    {
                        this.hitBossComponent =
                            this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as FinalBossHitComponent;
                    }


                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsFinalBoss)
                    {
                        this.animationsBoss =
                            this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsFinalBoss;

                        this.animationShoot =
                            this.animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationSecondaryShoot);
                    }
                }
            }

            // Computed once as RotationAttr plus 3, so an attribute of 5 gives 8. It is recomputed
            // only while the value is zero or less.
            if (this.rotateSpeed <= 0)
            {
                this.rotateSpeed = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                this.rotateSpeed += 3f;
            }

            // Halts the boss's other combat, hit and movement behaviour before the charge-up. All
            // three components must have been found above.
            this.combatComponent.DoStopAttack();
            this.hitBossComponent.IStop();
            this.movementBase.IStop();

            this.aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();

            // The callback reaches this action through cacheAction.Context and, after timeToShow
            // seconds, opens the attack gate.
            this.timerStartId = EG_Core.Instance.StartTimerId(timeToShow, this, cacheAction =>
            {
                AiActionAttackFinalBossStunAttack attackAction = cacheAction.Context as AiActionAttackFinalBossStunAttack;

                attackAction.RaiseShield();
            });
        }

        public override void OnExitState()
        {
            // Clears the animation parameters, unsubscribes and cancels both timers, so no pending
            // callback opens the gate or changes state after exit.
            this.animationsBoss.ResetAllAnimationParameters();
            EG_MessagesController<EG_MessageBossShieldAttackDone>.RemoveObserver((int) GameEnums.MessageTypes.ShieldAttackDone, OnAttackEnded);

            EG_Core.Instance.StopTimerWithID(timerAttackId);
            EG_Core.Instance.StopTimerWithID(timerStartId);
            this.combatComponent.DoStopAttack();
            this.animationsBoss.SetMovement(0f);
            this.animationsBoss.SetMovementMultiplier(0f);

            base.OnExitState();
        }

        public override void OnDestroy()
        {
            // Unlike OnExitState, teardown checks animationsBoss and EG_Core.Instance for null
            // before using them.
            EG_MessagesController<EG_MessageBossShieldAttackDone>.RemoveObserver((int) GameEnums.MessageTypes.ShieldAttackDone, OnAttackEnded);

            if (animationsBoss != null)
            {
                this.animationsBoss.ResetAllAnimationParameters();
            }

            stunEffect.Destroy();
            modifierStun = null;

            this.movementBase = null;
            this.animationShoot = null;
            this.hitBossComponent = null;

            if (EG_Core.Instance != null)
            {
                EG_Core.Instance.StopTimerWithID(timerAttackId);
                EG_Core.Instance.StopTimerWithID(timerStartId);
            }

            base.OnDestroy();
        }

        #endregion

        #endregion

        #region Private Methods

        private void RaiseShield()
        {
            this.canAttack = true;
        }

        private void Attack()
        {
            if (this.aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            Vector3 targetPosition = this.aiState.EntityBehaviour.GetTarget.position;
            // Rotation runs on every Execute, even while the gate is closed.
            movementBase.RotateToDirectionFromPosition(targetPosition, rotateSpeed);

            if (!canAttack)
            {
                return;
            }

            // handlerId tags the BuildUpCharge effect message posted next.
            handlerId = 99999999;
            messageHitFX.SetData((int) GameEnums.MessageTypes.BuildUpCharge,
                this.aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition,
                this.aiState.EntityBehaviour.GetEntity.IGetTransform,
                handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int) GameEnums.MessageTypes.BuildUpCharge, messageHitFX);
            canAttack = false;
            // Blocking stays on while the shot plays and is cleared when ShieldAttackDone arrives.
            animationsBoss.AnimIsBlocking = true;
            this.animationsBoss.PlayAnimation(animationShoot);
        }

        /// <summary>
        /// Handles every ShieldAttackDone message without checking its sender. If the stun lands,
        /// the state change waits timeToShow seconds (timeToShow 2 gives 2 s); on a miss it waits
        /// 0.1 s. Either way timerStartId is overwritten, so OnExitState cancels this newer timer.
        /// </summary>
        private void OnAttackEnded(EG_MessageBossShieldAttackDone message)
        {
            animationsBoss.AnimIsBlocking = false;

            //StartSecondTimer
            if (this.AttackAfterEffect())
            {
                this.timerStartId = EG_Core.Instance.StartTimerId(timeToShow, this, cacheAction =>
                {
                    AiActionAttackFinalBossStunAttack attackAction = cacheAction.Context as AiActionAttackFinalBossStunAttack;

                    attackAction.OnChangeStateAfterAttack();
                });
            }
            else
            {
                this.timerStartId = EG_Core.Instance.StartTimerId(0.1f, this, cacheAction =>
                {
                    AiActionAttackFinalBossStunAttack attackAction = cacheAction.Context as AiActionAttackFinalBossStunAttack;

                    attackAction.OnChangeStateAfterAttack();
                });
            }

            canAttack = false;
            animationsBoss.ResetAllAnimationParameters();
            // The hit component stopped on entry is restarted here.
            this.hitBossComponent.IStart();
        }

        /// <summary>
        /// Returns false when the boss is dead or the sphere of radiusToCheck on targetLayerMask
        /// finds nothing. Otherwise it readies the stun effect for the target, re-initializes the
        /// modifier with the target's id and timeStunned, then adds and executes it on the target's
        /// attributes before returning true.
        /// </summary>
        private bool AttackAfterEffect()
        {
            if (this.aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return false;
            }

            aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(targetLayerMask);
            if (!aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(radiusToCheck))
            {
                return false;
            }

            // The target's EntityController is fetched from the target transform.
            EntityController entityTarget =
                this.aiState.EntityBehaviour.GetTarget.GetComponent<EntityController>();

            this.stunEffect.Reset();
            this.stunEffect.Init(entityTarget);

            this.modifierStun.Init(modifierStun.Id, entityTarget.GetData.GetUniqueId,
                timeStunned, 0,
                GameEnums.AttributeFormulas.Addition,
                GameEnums.AttributeType.StunAttr, true, this.stunEffect);

            entityTarget.GetData.GetAttributesController.AddModifier(this.modifierStun, true);

            entityTarget.GetData.GetAttributesController.ExecuteModifier(this.modifierStun);

            return true;
        }

        /// <summary>
        /// Reuses one message object to ask for this entity's switch to LogicAfterStunAttack.
        /// </summary>
        private void OnChangeStateAfterAttack()
        {
            this.msgChangeState.SetData(this.aiState.EntityBehaviour.GetEntity.IGetId,
                Constants.AiStates.LogicAfterStunAttack);
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, this.msgChangeState);
        }

        #endregion
    }
}
