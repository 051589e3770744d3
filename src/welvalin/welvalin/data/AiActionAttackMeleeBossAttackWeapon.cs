/*
 * Runs a boss ranged attack with weapon 0: the boss turns to the target and fires a configured
 * number of shots, then posts a change to "LogicAfterShootGun". Each Execute tick, Attack turns
 * the boss, and when no shot is in progress and CheckAttack allows it, DoAttack counts a shot and
 * plays the shoot animation. After 0.3 s, AttackAfterAnimation fires; 0.2 s later, CheckEndAttack
 * plays the end animation. EndAttack then either clears ActionInProgress for the next shot or
 * resets the counter and requests the state change. ActionInProgress keeps one shot cycle running
 * at a time, and timerAttackId lets OnExitState cancel the pending step.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionAttackMeleeBossAttackWeapon: AiBaseAction
    {
        /// <summary>
        /// Parsed as an integer from TotalAttacksGun and compared against currentAttack in
        /// EndAttack.
        /// </summary>
        private readonly float totalAttacks;
        private AnimationsParseJsonData animationShoot;
        private AnimationsParseJsonData animationEndShoot;
        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;
        private uint timerAttackId;
        private float rotateSpeed;
        /// <summary>
        /// Shots fired so far; it survives exits and is reset to 0 only when it reaches
        /// totalAttacks.
        /// </summary>
        private int currentAttack;
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();
        private CharacterAnimationsMeleeBoss animationsBoss;
        public AiActionAttackMeleeBossAttackWeapon()
        {
        }

        public AiActionAttackMeleeBossAttackWeapon(List<string> parameters)
            : base(parameters)
        {
            // Parsed with the current culture, with no culture argument.
            totalAttacks = int.Parse(this.parameters["TotalAttacksGun"].ToString());
        }

        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            Attack();
        }

        /// <summary>
        /// Looks up components once, computes rotateSpeed once, stops movement, shows the end-shoot
        /// pose and selects weapon 0.
        /// </summary>
        public override void OnEnterState()
        {
            base.OnEnterState();
            this.ActionInProgress = false;
            if (movementBase == null)
            {
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsMeleeBoss)
                    {
                        animationsBoss = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsMeleeBoss;
                        animationShoot = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot1);
                        animationEndShoot = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationEndShoot);
                    }
                }
            }

            if (rotateSpeed <= 0)
            {
                rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                rotateSpeed += 5;
            }

            movementBase.IStop();
            animationsBoss.PlayAnimation(false, animationEndShoot);
            combatComponent.ChangeToWeapon(0);
        }

        /// <summary>
        /// Cancels the pending shot step and resets the animator; currentAttack is kept.
        /// </summary>
        public override void OnExitState()
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            timerAttackId = 0;
            animationsBoss.PlayAnimationWeapon(animationEndShoot);
            animationsBoss.StopAllAnimationsParameters();
            combatComponent.DoStopAttack();
            animationsBoss.AnimIsBlocking = false;
            animationsBoss.StopAnimations();
            animationsBoss.ResetAllAnimationParameters();
            base.OnExitState();
        }

        public override void OnDestroy()
        {

            movementBase = null;
            combatComponent = null;
            animationShoot = null;
            animationsBoss = null;

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Turns only while the target is outside the ±0.1 local-x dead zone; for example, x = 0.05
        /// sets rotation value 0 and skips turning.
        /// </summary>
        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            Vector3 distanceBetweenTarget = aiState.EntityBehaviour.GetTarget.position;
            Vector3 targetPosRelativeNpc = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(distanceBetweenTarget);

            if (targetPosRelativeNpc.x > 0.1f)
            {
                animationsBoss.SetRotationValue(1);
                movementBase.RotateToDirectionFromPosition(distanceBetweenTarget, rotateSpeed);
            }
            else if (targetPosRelativeNpc.x < -0.1f)
            {
                animationsBoss.SetRotationValue(-1);
                movementBase.RotateToDirectionFromPosition(distanceBetweenTarget, rotateSpeed);
            }
            else
            {
                animationsBoss.SetRotationValue(0);
            }

            if (ActionInProgress)
            {
                return;
            }

            // A new shot cycle starts only when no cycle is in progress and the combat component
            // allows an attack with the current weapon.
            if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId))
            {
                 DoAttack();

            }
        }

        /// <summary>
        /// The count is incremented before firing, so EndAttack sees the shot that is finishing.
        /// </summary>
        private void DoAttack()
        {
            currentAttack++;
            ActionInProgress = true;
            AnimationShoot(true);

            timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.3f, this,(cacheAction) => 
            {
                    (cacheAction.Context as AiActionAttackMeleeBossAttackWeapon).AttackAfterAnimation();
                });
        }

        /// <summary>
        /// Fires at the target 0.3 s after the shoot animation started; if the entity is dead, the
        /// chain stops here and ActionInProgress stays set.
        /// </summary>
        private void AttackAfterAnimation()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            combatComponent.DoAttackWithTarget( aiState.EntityBehaviour.GetTarget);
            AnimationShoot(false);
            timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.2f, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackMeleeBossAttackWeapon).CheckEndAttack();
            });
        }

        private void CheckEndAttack()
        {
            animationsBoss.PlayAnimation( false,animationEndShoot);
            EndAttack();
        }

        private void EndAttack()
        {
            // Greater-or-equal: with TotalAttacksGun = 3 the state changes after the
            // third shot.
            if (currentAttack >= totalAttacks)
            {
                // The counter is cleared before the state change is posted, so a later entry
                // starts again from zero.
                currentAttack = 0;
                msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterShootGun");
                EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
                return;
            }
           
            // Clearing the gate lets the next Attack tick start another shot once CheckAttack
            // allows it.
            this.ActionInProgress = false;
        }

        /// <summary>
        /// Plays the shoot animation on the weapon layer when true and the end animation when
        /// false.
        /// </summary>
        private void AnimationShoot(bool isactive)
        {
            if (isactive)
            {
                animationsBoss.PlayAnimationWeapon(animationShoot);
                return;
            }
            animationsBoss.PlayAnimationWeapon(animationEndShoot);
        }
    }
}
