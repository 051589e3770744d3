/*
 * Runs a final boss's dash-push attack as an AI state action. On entry it caches the camera,
 * components and shoot animation, works out a rotation speed, switches to weapon 1 and subscribes
 * to animation-end events. Execute turns the boss toward its target and, once per entry, schedules
 * DoAttack after 0.35 s, which locks the push direction and plays the shoot animation. When that
 * animation ends, a chain of timers held in timerId runs the dash, stops it and, after a timeout,
 * posts the prepared state change. A destroyed-part stun message breaks that chain and restores
 * normal speed.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	public class AiActionAttackFinalBossAttackPush : AiBaseAction
	{
        private MovementRigidbodyBossComponent movementBase;
        private CombatComponent combatComponent;

        private CharacterAnimationsFinalBoss characterAnimations;

        private EG_MessageSetBoostMovement messageSetBoostMovement = new EG_MessageSetBoostMovement();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

        /// <summary>
        /// One slot serves the chain's timers (delay, dash, timeout). Each stage overwrites it, so
        /// stopping it cancels whichever stage is pending.
        /// </summary>
        private uint timerId;
        private AnimationsParseJsonData animationShoot;
        /// <summary>
        /// The horizontal dash direction, fixed in DoAttack and given to movement on each Execute
        /// while the push runs.
        /// </summary>
        private Vector3 pushDirectionMove = Vector3.zero;

        private float rotateSpeed;
        /// <summary>
        /// True only between AttackAfterAnimation and FinishAttack or a stun; while it is set,
        /// Execute drives the dash instead of turning.
        /// </summary>
        private bool attackPushGoing;

        private readonly float attackDuration;
        private readonly float dashForce;
        private readonly float delayToAttack;
        private readonly float timeOutAfterAttack;
        private readonly float timeToWait;

        /// <summary>
        /// Set when the attack starts or a stun lands and cleared only in OnExitState. It stops
        /// turning in Attack and tells OnExitState to undo the dash speed and trails.
        /// </summary>
        private bool isBusy;

        private Camera gameCamera;

        public AiActionAttackFinalBossAttackPush()
        {

        }
        public AiActionAttackFinalBossAttackPush(List<string> parameters) : base(parameters)
        {
            // Observers are added here and removed only in OnDestroy, so messages arrive even
            // while this state is inactive; both handlers check CanExecute first.
            EG_MessagesController<EG_MessagePartBossDestroyedStunned>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, OnPartBossDestroyedReceivedStunned);
            EG_MessagesController<EG_MessagePartBossRestored>.AddObserver((int)GameEnums.MessageTypes.PartBossRestored, OnPartBossRestored);

            // Each value is parsed with the invariant culture; non-numeric text makes float.Parse
            // throw, so the constructor fails.
            attackDuration = float.Parse(this.parameters[Constants.ParametersToParse.AttackDuration].ToString(), CultureInfo.InvariantCulture);
            dashForce = float.Parse(this.parameters[Constants.ParametersToParse.DashForce].ToString(), CultureInfo.InvariantCulture);
            delayToAttack = float.Parse(this.parameters[Constants.ParametersToParse.DelayToAttack].ToString(), CultureInfo.InvariantCulture);
            timeOutAfterAttack = float.Parse(this.parameters[Constants.ParametersToParse.TimeoutAfterAttack].ToString(), CultureInfo.InvariantCulture);
            timeToWait = float.Parse(this.parameters[Constants.ParametersToParse.TimeToWait].ToString(), CultureInfo.InvariantCulture);
        }
        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            Attack();
        }
        public override void OnEnterState()
        {
            base.OnEnterState();
            // ActionInProgress is cleared only here, so each state entry schedules DoAttack once.
            ActionInProgress = false;
            if(movementBase == null)
            {
                // The camera comes from the current GameplayScene's controller when the scene is
                // one, and otherwise from any GameplayController found in the scene; it is then
                // given to every trail.
                if(gameCamera == null)
                {
                    GameplayController gameController = null;
                    if ((EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene) is GameplayScene)
                    {
                        gameController = (EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene).GameplayController;
                    }
                    else
                    {
                        gameController = GameObject.FindObjectOfType<GameplayController>();
                    }
                    gameCamera = gameController.GetActiveCamera;
                }


                // Components are scanned only while movementBase is unset, and the shoot animation
                // is resolved in the same pass from the final-boss animator.
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if(aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementRigidbodyBossComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementRigidbodyBossComponent;
                    } 
                    if(aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }
                    if(aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsFinalBoss)
                    {
                        characterAnimations = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsFinalBoss;
                        animationShoot = characterAnimations.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot2);
                    }
                }
            }

            // Computed once; for example, a RotationAttr of 3 gives 8. It is computed again only
            // while the stored value is 0 or less.
            if(rotateSpeed <= 0f)
            {
                rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                rotateSpeed += 5f;
            }

            // Trails start each entry hidden and empty, and render with the gameplay camera.
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].SetCamera(gameCamera);
            }
            movementBase.IStop();
            // Paired with the removal in OnExitState, so OnAnimationEnded is only heard while the
            // state is active.
            characterAnimations.onAnimationEnded += OnAnimationEnded;
            attackPushGoing = false;
            // The state-change message is filled now and posted later, unchanged, by
            // EndAttackDelayed.
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, Constants.AiStates.LogicAfterChargePushAttack);
            // Switches the combat component to weapon index 1 for the push.
            combatComponent.ChangeToWeapon(1);
        }
        public override void OnExitState()
        {
            // isBusy is set only by DoAttack or a stun, so only then are movement, the speed boost
            // and the trails put back.
            if (isBusy)
            {
                movementBase.IStop();
                messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1f);
                EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
                {
                    aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                    aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
                }
            }
            isBusy = false;
            characterAnimations.AnimIsBlocking = false;
            // Cancels the pending chain stage held in timerId.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            characterAnimations.onAnimationEnded -= OnAnimationEnded;
            characterAnimations.StopAllAnimationsParameters();
            combatComponent.DoStopAttack();
            attackPushGoing = false;

            characterAnimations.AnimIsBlocking = false;
            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            characterAnimations.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);

            base.OnExitState();
        }
        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessagePartBossDestroyedStunned>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, OnPartBossDestroyedReceivedStunned);
            EG_MessagesController<EG_MessagePartBossRestored>.RemoveObserver((int)GameEnums.MessageTypes.PartBossRestored, OnPartBossRestored);
            // characterAnimations is null if the state was never entered, so the unsubscribe is
            // guarded.
            if (characterAnimations != null)
            {
                characterAnimations.onAnimationEnded -= OnAnimationEnded;
            }
            movementBase = null;
            combatComponent = null;
            animationShoot = null;
            characterAnimations = null;
            messageSetBoostMovement = null;

            // The timer is stopped only if the core singleton still exists during teardown.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }
            timerId = 0;
            base.OnDestroy();
        }

        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            // During the dash, each call applies the direction again and attacks toward the
            // target; turning is skipped.
            if (attackPushGoing)
            {
                movementBase.SetData(pushDirectionMove);
                combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
                return;
            }

            // Turning waits while an animation blocks or the attack is under way. The sideways
            // local x picks the turn value: for example, x = 0.3 gives 1, x = -0.2 gives -1, and
            // |x| ≤ 0.15 gives 0.
            if (!characterAnimations.AnimIsBlocking && !isBusy)
            {
                Vector3 targetPosition = aiState.EntityBehaviour.GetTarget.position;
                movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, targetPosition, rotateSpeed);
                Vector3 localTargetPosition = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(targetPosition);
                if (localTargetPosition.x > 0.15f)
                {
                    characterAnimations.SetRotationValue(1);
                }
                else if (localTargetPosition.x < -0.15f)
                {
                    characterAnimations.SetRotationValue(-1);
                }
                else
                {
                    characterAnimations.SetRotationValue(0);
                }
            }

            // Later calls return here, so the 0.35 s delay below is scheduled once per entry.
            if (ActionInProgress)
            {
                return;
            }
            ActionInProgress = true;
            // This timer's id is not kept; DoAttack checks CanExecute, so a call that arrives
            // after the state is left does nothing.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.35f, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackFinalBossAttackPush).DoAttack();
            });
        }
        private void DoAttack()
        {
            if (!CanExecute) { return; }
            // From here isBusy stops Attack from turning the boss for the rest of this entry.
            isBusy = true;
            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.AnimIsBlocking = true;
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, true);
            // The direction is locked now and flattened after normalizing: an offset of (0, 3, 4)
            // becomes (0, 0.6, 0.8) and then (0, 0, 0.8).
            pushDirectionMove = (aiState.EntityBehaviour.GetTarget.position - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
            pushDirectionMove.y = 0;
            // The dash speed boost is posted before the shoot animation. It goes back to 1 in
            // FinishAttack, on a stun, or on exit while busy.
            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, dashForce);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = true;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }
            // The end of this animation, reported through onAnimationEnded, starts the timer
            // chain.
            characterAnimations.PlayAnimation(animationShoot);
        }
        private void OnAnimationEnded(int hash)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            // Other animations ending are ignored, and only the shoot animation's hash goes on.
            if (animationShoot.Hash != hash) { return; }
            // First chain stage: wait delayToAttack seconds before dashing.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToAttack, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackFinalBossAttackPush).AttackAfterAnimation();
            });
        }
        private void AttackAfterAnimation()
        {
            // From here Execute applies pushDirectionMove on every call until FinishAttack clears
            // the flag.
            attackPushGoing = true;
            movementBase.IStart();
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundSecondaryAction();
            // The dash lasts attackDuration seconds. With a 1 s animation, delayToAttack 0.5 and
            // attackDuration 2, it runs from about 1.85 s to 3.85 s after the first Execute.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(attackDuration, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackFinalBossAttackPush).FinishAttack();
            });
        }
        private void FinishAttack()
        {
            // Skipped once the action can no longer execute; otherwise it stops the dash, fires
            // the EndShoot2 trigger and restores normal speed and hidden trails.
            if (!CanExecute) { return; }
            movementBase.IStop();
            attackPushGoing = false;
            characterAnimations.AnimIsBlocking = false;

            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.SetTrigger(Constants.NakedStrings.AnimationEndShoot2);
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1f);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }

            // Last stage: the state-change request goes out after timeOutAfterAttack. isBusy stays
            // set, so the boss does not turn in the meantime.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeOutAfterAttack, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackFinalBossAttackPush).EndAttackDelayed();
            });
        }
        
        private void EndAttackDelayed()
        {
            if (!CanExecute) { return; }
            // Posts the LogicAfterChargePushAttack request that was prepared in OnEnterState.
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
        }
        
        private void OnPartBossDestroyedReceivedStunned(EG_MessagePartBossDestroyedStunned message)
        {
            // Acts only while this action can execute, only for this entity and only when the stun
            // message is active.
            if (!CanExecute) { return; }
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) { return; }
            if (!message.IsActive) { return; }

            // Stopping timerId cancels the chain's pending stage, so no later stage follows from
            // that timer.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            // isBusy keeps Attack from turning the stunned boss and makes OnExitState restore
            // speed and trails.
            isBusy = true;
            movementBase.IStop();
            attackPushGoing = false;
            characterAnimations.AnimIsBlocking = false;
            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            characterAnimations.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);

            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1f);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }
        }
        /// <summary>
        /// characterAnimations is null before the first entry, hence the extra check; the restore
        /// clears the no-movement flag and any pending EndShoot2 trigger.
        /// </summary>
        private void OnPartBossRestored(EG_MessagePartBossRestored messsage)
        {
            if (!CanExecute || characterAnimations == null || aiState.EntityBehaviour.GetEntity.IGetId != messsage.TargetId) { return; }
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            characterAnimations.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);
        }
    }
}
