/*
 * Runs a boss charge-and-push attack: the boss turns toward the target, winds up an animation,
 * dashes along a fixed horizontal direction for a set time, then asks for a switch to another AI
 * state. Execute calls Attack each tick, and the first Attack after entering the state starts a
 * 0.35 s timer to DoAttack. DoAttack locks the animation, fixes the push direction, posts a boost
 * of dashForce and plays the shoot animation. When that animation ends, OnAnimationEnded waits
 * delayToAttack and then starts the push. After attackDuration, FinishAttack stops and restores
 * the boost to 1, and after timeOutAfterAttack, EndAttackDelayed posts the state change prepared
 * in OnEnterState.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionAttackMeleeBossAttackPush : AiBaseAction
    {
        /// <summary>
        /// Found by scanning the entity's components in OnEnterState; while it is null, the lookup
        /// has not run yet and will run on the next entry.
        /// </summary>
        private MovementRigidbodyBossComponent movementBase;
        private CombatComponent combatComponent;
        /// <summary>
        /// Id of the pending timer from the chain that follows the wind-up; it is cleared to 0
        /// whenever that chain is cancelled.
        /// </summary>
        private uint timerId;
        /// <summary>
        /// Seconds the push lasts, from AttackMeleeBossAttackPush's AttackDuration parameter;
        /// AttackAfterAnimation uses it as the FinishAttack timer.
        /// </summary>
        private readonly float attackDuration;
        /// <summary>
        /// Boost value posted with SetRollingBoostSpeed while dashing; 1 is posted to undo it.
        /// </summary>
        private readonly float dashForce;
        /// <summary>
        /// Seconds between the end of the shoot animation and the start of the push.
        /// </summary>
        private readonly float delayToAttack;
        /// <summary>
        /// Seconds after FinishAttack before the state-change message is posted.
        /// </summary>
        private readonly float timeOutAfterAttack;
        private CharacterAnimationsMeleeBoss characterAnimations;
        private AnimationsParseJsonData animationShoot;
        /// <summary>
        /// Read lazily from the rotation attribute plus 5 and then kept for later entries; for
        /// example, an attribute of 10 gives 15.
        /// </summary>
        private float rotateSpeed;
        /// <summary>
        /// True only from AttackAfterAnimation until FinishAttack, the stun handler or OnExitState;
        /// while it is true, Attack moves along pushDirectionMove instead of turning.
        /// </summary>
        private bool attackPushGoing;
        /// <summary>
        /// Both message objects are reused for every post, so each post overwrites the data set for
        /// the previous one.
        /// </summary>
        private EG_MessageSetBoostMovement messageSetBoostMovement = new EG_MessageSetBoostMovement();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();
        /// <summary>
        /// Horizontal push direction, fixed once in DoAttack so the dash does not follow the
        /// target.
        /// </summary>
        private Vector3 pushDirectionMove = Vector3.zero;

        /// <summary>
        /// Set by DoAttack and cleared only in OnExitState; while it is set, Attack stops turning,
        /// and OnExitState uses it to decide whether the boost and trails must be undone.
        /// </summary>
        private bool isBusy;

        private Camera gameCamera;

        public AiActionAttackMeleeBossAttackPush()
        {
        }

        /// <summary>
        /// Message observers are registered here rather than on entry, so they stay active until
        /// OnDestroy; each handler relies on CanExecute and an entity-id check to ignore unrelated
        /// messages.
        /// </summary>
        public AiActionAttackMeleeBossAttackPush(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyedStunned>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, OnPartBossDestroyedReceivedStunned);
            EG_MessagesController<EG_MessagePartBossRestored>.AddObserver((int)GameEnums.MessageTypes.PartBossRestored, OnPartBossRestored);

            // Parsed with the invariant culture, so a value such as "0.5" reads the same on every
            // system locale.
            attackDuration = float.Parse(this.parameters["AttackDuration"].ToString(), CultureInfo.InvariantCulture);
            dashForce = float.Parse(this.parameters["DashForce"].ToString(), CultureInfo.InvariantCulture);
            delayToAttack = float.Parse(this.parameters["DelayToAttack"].ToString(), CultureInfo.InvariantCulture);
            timeOutAfterAttack = float.Parse(this.parameters["TimeoutAfterAttack"].ToString(), CultureInfo.InvariantCulture);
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
        /// Re-arms the action for a new pass: it looks up components once, hides the trails, stops
        /// movement, subscribes to animation end and selects weapon 1.
        /// </summary>
        public override void OnEnterState()
        {
            base.OnEnterState();
            this.ActionInProgress = false;

            if (movementBase == null)
            {
                // Prefers the controller of the current gameplay scene and falls back to searching
                // the loaded objects only when the scene is of another type.
                GameplayController gameplayController = null;
                GameplayScene scene;
                if ((scene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene) != null)
                {
                    gameplayController = scene.GameplayController;
                }
                else
                {
                    gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
                }

                gameCamera = gameplayController.GetActiveCamera;

                // If several components match a type, the last match wins.
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementRigidbodyBossComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementRigidbodyBossComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsMeleeBoss)
                    {
                        characterAnimations = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsMeleeBoss;
                        animationShoot = characterAnimations.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot2);
                    }
                }

            }

            if (rotateSpeed <= 0)
            {
                rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                rotateSpeed += 5;
            }

            // Trails are switched off, cleared and bound to the active camera so nothing is drawn
            // until DoAttack enables them.
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].SetCamera(gameCamera);

            }


            movementBase.IStop();


            // Subscribed on each entry and removed in OnExitState, so entries and exits must stay
            // paired to avoid duplicate handlers.
            characterAnimations.onAnimationEnded += OnAnimationEnded;
            attackPushGoing = false;

            // Prepared now, but only posted by EndAttackDelayed once the whole push sequence has
            // finished.
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterChargePushAttack");
            combatComponent.ChangeToWeapon(1);
        }

        /// <summary>
        /// Cancels the pending step and returns the animator to a neutral state; movement, boost
        /// and trails are reset only if DoAttack had already started the attack.
        /// </summary>
        public override void OnExitState()
        {
            characterAnimations.AnimIsBlocking = false;
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            if (isBusy)
            {
                movementBase.IStop();
                messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1);
                EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
                {
                    aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                    aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
                }
            }
            isBusy = false;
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

        /// <summary>
        /// Unregisters the constructor's observers and drops component references; the timer stop
        /// is guarded because the core instance may be null during teardown.
        /// </summary>
        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessagePartBossRestored>.RemoveObserver((int)GameEnums.MessageTypes.PartBossRestored, OnPartBossRestored);
            EG_MessagesController<EG_MessagePartBossDestroyedStunned>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, OnPartBossDestroyedReceivedStunned);
            if (characterAnimations != null)
                characterAnimations.onAnimationEnded -= OnAnimationEnded;
            movementBase = null;
            combatComponent = null;
            animationShoot = null;
            characterAnimations = null;
            messageSetBoostMovement = null;

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }

            timerId = 0;
            base.OnDestroy();
        }

        /// <summary>
        /// Has two modes: during the push it keeps feeding the fixed direction and the attack each
        /// tick, and otherwise it turns toward the target until DoAttack locks the animation.
        /// </summary>
        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }

            if (attackPushGoing)
            {
                movementBase.SetData(pushDirectionMove);
                combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
            }
            else
            {
                if (!characterAnimations.AnimIsBlocking && !isBusy)
                {
                    // Despite its name, this holds the target's world position, not a distance.
                    Vector3 distanceBetweenTarget = aiState.EntityBehaviour.GetTarget.position;

                    movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, distanceBetweenTarget, rotateSpeed);

                    // The target position in the entity's local space; the sign of x tells which
                    // side the target is on, and ±0.12 is a dead zone, so x = 0.3 gives 1 and x =
                    // -0.05 gives 0.
                    Vector3 targetPosRelativeNpc = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(distanceBetweenTarget);
                    if (targetPosRelativeNpc.x > 0.12f)
                    {
                        characterAnimations.SetRotationValue(1);
                    }
                    else if (targetPosRelativeNpc.x < -0.12f)
                    {
                        characterAnimations.SetRotationValue(-1);
                    }
                    else
                    {
                        characterAnimations.SetRotationValue(0);
                    }
                }
            }

            // ActionInProgress is reset only in OnEnterState, so the wind-up timer below starts
            // once per entry.
            if (ActionInProgress)
            {
                return;
            }

            this.ActionInProgress = true;
 
            // The callback reaches this instance through the Context passed as the second
            // argument.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.35f, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackMeleeBossAttackPush).DoAttack();
            });

        }

        /// <summary>
        /// Starts the wind-up: it blocks other animations, freezes locomotion in the animator,
        /// fixes the dash direction and applies the boost before the animation plays.
        /// </summary>
        private void DoAttack()
        {
            if (!this.CanExecute)
            {
                return;
            }

            isBusy = true;
            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.AnimIsBlocking = true;
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, true);

            // The vector is normalized before y is zeroed; for example, an offset of (3, 4, 0)
            // becomes (0.6, 0.8, 0) and then (0.6, 0, 0).
            pushDirectionMove = (aiState.EntityBehaviour.GetTarget.position - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
            pushDirectionMove.y = 0;

            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, dashForce);

            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = true;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }

            characterAnimations.PlayAnimation(animationShoot);
        }

        /// <summary>
        /// Reacts only to the end of the shoot animation, matched by hash; any other animation
        /// ending is ignored.
        /// </summary>
        private void OnAnimationEnded(int hash)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            if (animationShoot.Hash != hash)
            {
                return;
            }
            // Storing the id lets OnExitState or the stun handler cancel the delay before the push
            // starts.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToAttack, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackMeleeBossAttackPush).AttackAfterAnimation();
            });
        }

        /// <summary>
        /// Starts the push: with attackPushGoing set, Attack drives movementBase and the attack
        /// every tick until the attackDuration timer calls FinishAttack.
        /// </summary>
        private void AttackAfterAnimation()
        {
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundSecondaryAction();
            attackPushGoing = true;
            movementBase.IStart();
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(attackDuration, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackMeleeBossAttackPush).FinishAttack();
            });
        }

        /// <summary>
        /// Ends the push and plays the end trigger; the state change is then deferred by
        /// timeOutAfterAttack.
        /// </summary>
        private void FinishAttack()
        {
            if (!this.CanExecute)
            {
                return;
            }

            movementBase.IStop();
            attackPushGoing = false;
            characterAnimations.AnimIsBlocking = false;
            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.SetTrigger(Constants.NakedStrings.AnimationEndShoot2);
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            // A boost of 1 is posted to undo dashForce.
            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeOutAfterAttack, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackMeleeBossAttackPush).EndAttackDelayed();
            });

        }

        /// <summary>
        /// The last step of the chain: it posts the state change prepared in OnEnterState, unless
        /// CanExecute is false.
        /// </summary>
        private void EndAttackDelayed()
        {
            if (!this.CanExecute)
            {
                return;
            }
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
        }

        /// <summary>
        /// Acts only while this action can execute, only for this entity, and only when the message
        /// is active; it cancels any pending step and undoes the push, boost and trails without
        /// posting a state change.
        /// </summary>
        private void OnPartBossDestroyedReceivedStunned(EG_MessagePartBossDestroyedStunned message)
        {
            if (!this.CanExecute)
            {
                return;
            }

            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
            {
                return;
            }
            if (!message.IsActive)
            {
                return;
            }

            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            movementBase.IStop();
            attackPushGoing = false;
            characterAnimations.AnimIsBlocking = false;
            characterAnimations.ResetAllAnimationParameters();
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            characterAnimations.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);
            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; i++)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }
        }

        /// <summary>
        /// For this entity, clears only the animator's no-movement flag and the end trigger; timers
        /// and flags are left as they are.
        /// </summary>
        private void OnPartBossRestored(EG_MessagePartBossRestored messsage)
        {
            if (!this.CanExecute)
            {
                return;
            }

            if (aiState.EntityBehaviour.GetEntity.IGetId != messsage.TargetId)
            {
                return;
            }

            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            characterAnimations.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);
        }
    }
}
