/*
 * Runs a boss secondary attack: on entry, it starts a build-up charge effect and stops movement.
 * It then turns toward the target, and once CheckSecondaryAttack(0) allows it, it plays the
 * secondary-shoot animation and fires the secondary attack after that animation's offset. The
 * action ends when a SecondaryShootDone message for this entity arrives: that handler stops the
 * effect and posts a change to "LogicAfterSecondaryAttack". canAttack allows one attack per entry,
 * and handlerId ties the effect started on entry to the StopFx posts.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionAttackMeleeBossSecondary : AiBaseAction
    {
        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;
        private uint timerAttackId;
        private AnimationsParseJsonData animationShoot;
        private float rotateSpeed;
        /// <summary>
        /// A new id is drawn on each entry, so StopFx targets only the charge effect started by
        /// that entry.
        /// </summary>
        private int handlerId;
        private CharacterAnimationsMeleeBoss animationsMeleeBoss;
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageFX messageHitFX = new EG_MessageFX();
        /// <summary>
        /// Set true on entry and false once the attack starts, so Attack fires at most once per
        /// entry.
        /// </summary>
        private bool canAttack = true;
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState(); 
        public AiActionAttackMeleeBossSecondary()
        {
        }

        public AiActionAttackMeleeBossSecondary(List<string> parameters)
            : base(parameters)
        {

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
        /// The done-message observer is added on each entry and removed in OnExitState, so it
        /// listens only while the state is active.
        /// </summary>
        public override void OnEnterState()
        {
            base.OnEnterState();
            canAttack = true;
            EG_MessagesController<EG_MessageShootSecondaryDone>.AddObserver((int)GameEnums.MessageTypes.SecondaryShootDone, OnAttackEnded);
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
                        animationsMeleeBoss = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsMeleeBoss;
                        animationShoot = animationsMeleeBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationSecondaryShoot);
                    }
                }
            }

            if (rotateSpeed <= 0)
            {
                rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                rotateSpeed += 5;
            }

            movementBase.IStop();
 
            handlerId = IdGenerator.GetNewId();
            // Requests a BuildUpCharge effect at the entity's centre, attached to its transform
            // and tagged with handlerId.
            messageHitFX.SetData((int)GameEnums.MessageTypes.BuildUpCharge, aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition, aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.Fx, messageHitFX);
        }

        /// <summary>
        /// Stops listening, cancels the pending fire step, and stops the charge effect with the
        /// same handlerId.
        /// </summary>
        public override void OnExitState()
        {
            EG_MessagesController<EG_MessageShootSecondaryDone>.RemoveObserver((int)GameEnums.MessageTypes.SecondaryShootDone, OnAttackEnded);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            timerAttackId = 0;
            combatComponent.DoStopAttack();
            animationsMeleeBoss.AnimIsBlocking = false;
            animationsMeleeBoss.ResetAllAnimationParameters();
            messageStopFX.SetData((int)GameEnums.MessageTypes.BuildUpCharge, handlerId);
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            base.OnExitState();
        }

        /// <summary>
        /// Removes the observer again, which covers destruction while the state is still active.
        /// </summary>
        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageShootSecondaryDone>.RemoveObserver((int)GameEnums.MessageTypes.SecondaryShootDone, OnAttackEnded);
            if (animationsMeleeBoss != null)
            {
                animationsMeleeBoss.ResetAllAnimationParameters();
            }
            animationsMeleeBoss = null;
            movementBase = null;
            animationShoot = null;
            combatComponent = null;

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Turns only outside the ±0.11 local-x dead zone, then starts the single attack when it is
        /// allowed.
        /// </summary>
        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }


            Vector3 distanceBetweenTarget = aiState.EntityBehaviour.GetTarget.position;
            Vector3 targetPosRelativeNpc = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(distanceBetweenTarget);

            if (targetPosRelativeNpc.x > 0.11f)
            {
                animationsMeleeBoss.SetRotationValue(1);
                movementBase.RotateToDirectionFromPosition( distanceBetweenTarget, rotateSpeed);
            }
            else if (targetPosRelativeNpc.x < -0.11f)
            {
                animationsMeleeBoss.SetRotationValue(-1);
                movementBase.RotateToDirectionFromPosition( distanceBetweenTarget, rotateSpeed);
            }
            else
            {
                animationsMeleeBoss.SetRotationValue(0);
            }

            // canAttack keeps this from retriggering while the animation and timer run.
            if ( combatComponent.CheckSecondaryAttack(0)&&canAttack)
            {
                canAttack = false;
                animationsMeleeBoss.AnimIsBlocking = true;
                animationsMeleeBoss.PlayAnimation(animationShoot);

                // The fire step waits for the animation's OffsetAnimation so the shot lines up
                // with the animation.
                timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, (cacheAction) =>
                {
                    (cacheAction.Context as AiActionAttackMeleeBossSecondary).AttackDelayed();
                });
            }
        }

        /// <summary>
        /// Performs the secondary attack from the entity's transform toward the target; the state
        /// stays until the done message arrives.
        /// </summary>
        private void AttackDelayed()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform,aiState.EntityBehaviour.GetTarget);
        }

        /// <summary>
        /// Ignores done messages from other entities; for this entity, it unblocks the animator,
        /// stops the charge effect and requests the next AI state.
        /// </summary>
        private void OnAttackEnded(EG_MessageShootSecondaryDone message)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.EntityId)
            {
                return;
            }
            animationsMeleeBoss.AnimIsBlocking = false;
            animationsMeleeBoss.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
            animationsMeleeBoss.ResetAllAnimationParameters();
            // canAttack stays false so Attack cannot fire again before the state change takes
            // effect.
            canAttack = false;
            messageStopFX.SetData((int)GameEnums.MessageTypes.BuildUpCharge, handlerId);
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterSecondaryAttack");
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);

        }
    }
}
