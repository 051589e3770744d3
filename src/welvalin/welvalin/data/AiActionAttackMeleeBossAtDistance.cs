/*
 * Runs a melee boss's secondary attack at a distance as an AI state action. Entering the state
 * caches the movement, combat, animation and shield-hit components, halts combat and movement, and
 * posts a charge-up effect under a fresh handler id. Each Execute turns the boss toward the target
 * and sets a -1/0/1 facing value from the target's local x. When the combat component allows a
 * secondary attack and the gate is open, it plays the shoot animation and schedules the attack
 * after the animation's offset. When the animation ends, blocking is released and the end-shoot
 * flag is set. The SecondaryShootDone message for this entity stops the effect, restarts the
 * shield hit and requests the after-attack state.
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
    public class AiActionAttackMeleeBossAtDistance : AiBaseAction
    {
        #region Fields

        
        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;
        private uint timerAttackId;
        private uint timerStartId;
        /// <summary>
        /// Set on entry, then cleared when the shot starts and again when the attack is done, so
        /// each entry fires one shot.
        /// </summary>
        private bool canAttack = true;

        private AnimationsParseJsonData animationShoot;
        private float rotateSpeed;
        private ShieldHitBossMeleeComponent hitBossMeleeComponent;
        /// <summary>
        /// A fresh id is taken in each RaiseShield; OnAttackEnded stops the effect under the same
        /// id.
        /// </summary>
        private int handlerId;
        private CharacterAnimationsMeleeBoss animationsMeleeBoss;
        /// <summary>
        /// Parsed from the TimeToShow parameter with the invariant culture.
        /// </summary>
        private readonly float timeToStart;
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageFX messageHitFX = new EG_MessageFX();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

        #endregion

        #region Public Methods

        #region Constructor

        public AiActionAttackMeleeBossAtDistance()
        {
            
        }

        public AiActionAttackMeleeBossAtDistance(List<string> parameters) : base(parameters)
        {
            this.timeToStart =
                float.Parse(this.parameters[Constants.ParametersToParse.TimeToShow].ToString(),
                    CultureInfo.InvariantCulture.NumberFormat);
        }

        #endregion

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

            this.canAttack = true;

            // Added on each entry; OnExitState and OnDestroy remove it.
            EG_MessagesController<EG_MessageShootSecondaryDone>.AddObserver((int)GameEnums.MessageTypes.SecondaryShootDone, OnAttackEnded);

            // The component search runs once until OnDestroy clears movementBase. When one type
            // matches several components, the last match is kept.
            if (this.movementBase == null)
            {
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

                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsMeleeBoss)
                    {
                        this.animationsMeleeBoss =
                            this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsMeleeBoss;

                        // Unsubscribing a handler that is not attached does nothing, so this only
                        // removes a leftover subscription; Attack subscribes again when a shot
                        // begins.
                        this.animationsMeleeBoss.onAnimationEnded -= OnAnimationHashEnded;

                        this.animationShoot =
                            this.animationsMeleeBoss.GetAnimationByVariableName(Constants.NakedStrings
                                .AnimationSecondaryShoot);
                    }
                }
            }

            // A separate search that stops at the first ShieldHitBossMeleeComponent.
            if (this.hitBossMeleeComponent == null)
            {
                for (int i = 0; i < this.aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is ShieldHitBossMeleeComponent)
                    {
                        this.hitBossMeleeComponent =
                            this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as ShieldHitBossMeleeComponent;

                        break;
                    }
                }
            }

            // Computed once as RotationAttr plus 3; an attribute of 4 gives 7.
            if (this.rotateSpeed <= 0)
            {
                this.rotateSpeed = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                this.rotateSpeed += 3f;
            }

            // The end-shoot flag starts false for this entry and is set true by
            // OnAnimationHashEnded.
            this.animationsMeleeBoss.SetBool(Constants.NakedStrings.AnimationEndShoot, false);
            this.combatComponent.DoStopAttack();
            this.movementBase.IStop();

            this.aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();

            // The charge-up effect is posted right away on entry.
            RaiseShield();
        }

        public override void OnExitState()
        {
            // Resets the facing value, drops both subscriptions and cancels both timers, so no
            // delayed attack fires after exit.
            this.animationsMeleeBoss.SetRotationValue(0);
            this.animationsMeleeBoss.onAnimationEnded -= OnAnimationHashEnded;
            EG_MessagesController<EG_MessageShootSecondaryDone>.RemoveObserver((int)GameEnums.MessageTypes.SecondaryShootDone, OnAttackEnded);
            EG_Core.Instance.StopTimerWithID(timerAttackId);
            EG_Core.Instance.StopTimerWithID(timerStartId);
            this.combatComponent.DoStopAttack();
            this.animationsMeleeBoss.SetMovement(0f);
            this.animationsMeleeBoss.SetMovementMultiplier(0f);
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageShootSecondaryDone>.RemoveObserver((int)GameEnums.MessageTypes.SecondaryShootDone, OnAttackEnded);

            if (animationsMeleeBoss != null)
            {
                this.animationsMeleeBoss.onAnimationEnded -= OnAnimationHashEnded;

                // SetRotationValue runs only when an animator exists.
                if (animationsMeleeBoss.GetAnimator != null)
                {
                    animationsMeleeBoss.SetRotationValue(0);
                }
            }

            this.movementBase = null;
            this.animationShoot = null;
            this.hitBossMeleeComponent = null;
            this.combatComponent = null;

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
            // While the entity is paused, the hit component keeps running and no effect is posted;
            // nothing in this class calls RaiseShield again.
            if (this.aiState.EntityBehaviour.GetEntity.GetIsPaused)
            {
                return;

            }

            this.hitBossMeleeComponent.IStop();
            handlerId = IdGenerator.GetNewId();
            this.messageHitFX.SetData((int) GameEnums.MessageTypes.BuildUpCharge,
                this.aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition,
                this.aiState.EntityBehaviour.GetEntity.IGetTransform,
                handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BuildUpCharge, this.messageHitFX);
        }

        private void Attack()
        {
            if (this.aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            Vector3 targetPosition = this.aiState.EntityBehaviour.GetTarget.position;
            this.movementBase.RotateToDirectionFromPosition(targetPosition, this.rotateSpeed);

            //Flip sprite
            Vector3 localPositionTarget =
                this.aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(targetPosition);
            // The ±0.09 thresholds leave a dead zone. A local x of 0.5 gives 1, -0.2 gives -1, and
            // 0.05 gives 0.
            if (localPositionTarget.x > 0.09f)
            {
                this.animationsMeleeBoss.SetRotationValue(1);
            }
            else if (localPositionTarget.x < -0.09f)
            {
                this.animationsMeleeBoss.SetRotationValue(-1);
            }
            else
            {
                this.animationsMeleeBoss.SetRotationValue(0);
            }

            // CheckSecondaryAttack(0) is evaluated before the gate on every Execute, even after
            // the shot.
            if (this.combatComponent.CheckSecondaryAttack(0) && canAttack)
            {
                canAttack = false;
                this.animationsMeleeBoss.AnimIsBlocking = true;
                this.animationsMeleeBoss.PlayAnimation(this.animationShoot);

                // Subscribed once per shot; the handler removes itself when the shoot animation
                // ends.
                this.animationsMeleeBoss.onAnimationEnded += OnAnimationHashEnded;

                // The attack itself waits animationShoot.OffsetAnimation seconds; the timer id is
                // kept so OnExitState and OnDestroy can cancel it.
                this.timerAttackId = EG_Core.Instance.StartTimerId(this.animationShoot.OffsetAnimation, this, cacheAction =>
                        {
                            AiActionAttackMeleeBossAtDistance attackAction =
                                cacheAction.Context as AiActionAttackMeleeBossAtDistance;

                            attackAction.AttackDelayed();

                        });


                
            }
        }

        /// <summary>
        /// Skipped if the boss died during the delay; otherwise it fires the secondary attack from
        /// the boss toward the target.
        /// </summary>
        private void AttackDelayed()
        {
            if (this.aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            //Execute Attack
            combatComponent.DoAttackSecondary(this.aiState.EntityBehaviour.GetEntity.IGetTransform, this.aiState.EntityBehaviour.GetTarget);
        }

        /// <summary>
        /// Ignores the event when the action cannot execute, when the boss is dead, or when the
        /// hash belongs to a different animation.
        /// </summary>
        private void OnAnimationHashEnded(int hash)
        {
            if (!CanExecute)
            {
                return;
            }

            if (this.aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            if (this.animationShoot.Hash != hash)
            {
                return;
            }

            this.animationsMeleeBoss.AnimIsBlocking = false;
            this.animationsMeleeBoss.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
            this.animationsMeleeBoss.onAnimationEnded -= this.OnAnimationHashEnded;
        }

        /// <summary>
        /// The message is filtered by entity id, so a SecondaryShootDone from another entity is
        /// ignored.
        /// </summary>
        private void OnAttackEnded(EG_MessageShootSecondaryDone message)
        {
            if (this.aiState.EntityBehaviour.GetEntity.IGetId != message.EntityId)
            {
                return;
            }

            canAttack = false;

            // The stop message carries the BuildUpCharge type and the handlerId from RaiseShield,
            // and is posted on the StopFx channel.
            this.messageStopFX.SetData((int)GameEnums.MessageTypes.BuildUpCharge, handlerId);
            EG_MessagesController<EG_MessageStopFX>.Post((int) GameEnums.MessageTypes.StopFx, messageStopFX);
            
            this.hitBossMeleeComponent.IStart();

            // The reused message requests LogicAfterAttackAtDistance for this entity.
            this.msgChangeState.SetData(this.aiState.EntityBehaviour.GetEntity.IGetId,
                Constants.AiStates.LogicAfterAttackAtDistance);
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, this.msgChangeState);
        }

        #endregion
    }
}
