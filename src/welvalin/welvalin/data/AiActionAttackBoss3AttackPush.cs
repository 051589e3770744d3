/*
 * Runs the boss's charge-push attack as a chain of timers and animation events. On its first
 * entry, OnEnterState finds the active gameplay camera and caches the entity's components. Every
 * entry disables the trails, stops movement, subscribes to animation-end events, prepares the
 * "LogicAfterChargePushAttack" state message and selects weapon slot 1. Execute aims the boss
 * while it is idle, and on its first tick schedules DoAttack after 0.35 s. DoAttack fixes the push
 * direction, boosts speed, enables the trails, plays the shoot animation and spawns an effect.
 * When that animation ends, a delayToAttack timer starts the push; after attackDuration,
 * FinishAttack stops it and undoes the boost and trails, and after timeOutAfterAttack the state
 * change is posted. The flags isBusy, attackPushGoing and handlerId record which of these effects
 * OnExitState still has to undo.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionAttackBoss3AttackPush : AiBaseAction
    {
        // Parameters
        private readonly float attackDuration;
        private readonly float dashForce;
        private readonly float delayToAttack;
        private readonly float timeOutAfterAttack;

        // Components
        private MovementRigidbodyBossComponent movementBase = null;
        private CombatComponent combatComponent = null;

        // Auxiliar
        private uint timerId = 0;
        /// <summary>
        /// A value of -1 means no effect is showing. DoAttack sets it from IdGenerator and
        /// AttackAfterAnimation sets it back to -1.
        /// </summary>
        private int handlerId = -1;
        /// <summary>
        /// Set in DoAttack and cleared only in OnExitState, which uses it to undo movement, boost
        /// and trails. While it is true, Attack skips aiming.
        /// </summary>
        private bool isBusy = false;

        // Animations
        private AnimationsParseJsonData animationShoot;

        // Boss 3 Animations
        private CharacterAnimationsBoss3 characterAnimations = null;

        // Camera
        private Camera gameCamera;

        // Message
        private EG_MessageSetBoostMovement messageSetBoostMovement = new EG_MessageSetBoostMovement();
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageFX messageFX = new EG_MessageFX();

        // Logic
        private float rotateSpeed = 0.0f;
        /// <summary>
        /// True from AttackAfterAnimation until FinishAttack. During that window every Execute
        /// drives the movement component.
        /// </summary>
        private bool attackPushGoing = false;
        /// <summary>
        /// Fixed once in DoAttack and then zeroed on y, without renormalizing. For example, a
        /// direction of (0.6, 0.8, 0) becomes (0.6, 0, 0).
        /// </summary>
        private Vector3 pushDirectionMove = Vector3.zero;
        /// <summary>
        /// Filled with the entity id and target state on each entry. EndAttackDelayed posts it
        /// unchanged.
        /// </summary>
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

        public AiActionAttackBoss3AttackPush() : base() { }

        public AiActionAttackBoss3AttackPush(System.Collections.Generic.List<string> parameters) : base(parameters)
        {
            // All four values use the invariant culture, so "0.5" parses the same under any
            // locale. A missing key throws.
            attackDuration = float.Parse(this.parameters["AttackDuration"].ToString(), CultureInfo.InvariantCulture);
            dashForce = float.Parse(this.parameters["DashForce"].ToString(), CultureInfo.InvariantCulture);
            delayToAttack = float.Parse(this.parameters["DelayToAttack"].ToString(), CultureInfo.InvariantCulture);
            timeOutAfterAttack = float.Parse(this.parameters["TimeoutAfterAttack"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

            Attack();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            ActionInProgress = false;

            if (movementBase == null)
            {
                GameplayController gameplayController=null;

                // Uses the current scene's GameplayController when the scene is a GameplayScene,
                // and otherwise searches the loaded scene for one. The camera is taken from that
                // controller.
                if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is GameplayScene)
                {
                    gameplayController = (EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene).GameplayController;
                }
                else gameplayController = GameObject.FindObjectOfType<GameplayController>();

                gameCamera = gameplayController.GetActiveCamera;

                // There is no break in this loop, so the last matching component of each type
                // wins. Like the camera lookup, it runs only while movementBase is null.
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementRigidbodyBossComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementRigidbodyBossComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBoss3)
                    {
                        characterAnimations = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBoss3;
                        // OnAnimationEnded compares this animation's Hash with the hash of the
                        // animation that ended.
                        animationShoot = characterAnimations.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot2);
                    }
                }
            }

            if (rotateSpeed <= 0.0f)
            {
                rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                rotateSpeed += 5.0f;
            }

            // Every entry disables and clears the trails and points them at the cached camera.
            // DoAttack later turns them on.
            for (int j = 0; j < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; ++j)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[j].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[j].Clear();
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[j].SetCamera(gameCamera);
            }

            //stop movement
            movementBase.IStop();
            // The handler is added on each entry and removed in OnExitState, so successive entries
            // do not stack handlers.
            characterAnimations.onAnimationEnded += OnAnimationEnded;
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterChargePushAttack");
            attackPushGoing = false;
            // Slot 1 is the weapon used by the DoAttackWithTarget calls during the push.
            combatComponent.ChangeToWeapon(1);
        }

        public override void OnExitState()
        {
            // The effect is still showing if the state exits between DoAttack and
            // AttackAfterAnimation.
            if (handlerId != -1)
            {
                messageStopFX.SetData((int)GameEnums.MessageTypes.CharacterTeleportFX, handlerId);
                EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            }

            // This cancels whichever chained step is pending. The untracked 0.35 s start timer is
            // instead stopped by the CanExecute check in DoAttack, because base.OnExitState clears
            // that flag.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            timerId = 0;
            // This undoes what DoAttack set up: it stops movement, restores a boost of 1.0 and
            // turns the trails off.
            if (isBusy)
            {
                movementBase.IStop();
                attackPushGoing = false;

                messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1.0f);
                EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; ++i)
                {
                    aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                    aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
                }
            }
            isBusy = false;

            characterAnimations.AnimIsBlocking = false;
            characterAnimations.onAnimationEnded -= OnAnimationEnded;
            characterAnimations.StopAllAnimationsParameters();
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            // Resets the trigger that FinishAttack sets, so a trigger that has not been consumed
            // does not carry over into the next state.
            characterAnimations.ResetTrigger(Constants.NakedStrings.AnimationEndShoot2);

            combatComponent.DoStopAttack();
            characterAnimations.ResetAllAnimationParameters();
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            // characterAnimations is null if the state was never entered, so the handler is
            // removed only when it exists.
            if (characterAnimations != null)
            {
                characterAnimations.onAnimationEnded -= OnAnimationEnded;
            }

            movementBase = null;
            animationShoot = null;
            characterAnimations = null;
            messageSetBoostMovement = null;
            combatComponent = null;

            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }

            timerId = 0;

            base.OnDestroy();
        }

        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

            if (attackPushGoing)
            {
                // During the push, every tick feeds the same fixed direction to movement and
                // attempts a hit on the target.
                movementBase.SetData(pushDirectionMove);
                combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
            }
            else if (!characterAnimations.AnimIsBlocking && !isBusy)
            {
                Vector3 pointTarget = aiState.EntityBehaviour.GetTarget.position;

                // keep looking the player
                movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, pointTarget, rotateSpeed);
                // InverseTransformPoint expresses the target in the boss's local space, so x is
                // its sideways offset. The ±0.12 band is a dead zone: x = 0.5 gives 1, x = -0.05
                // gives 0, and x = -0.3 gives -1.
                Vector3 directionToTarget = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(pointTarget);

                if (directionToTarget.x > 0.12f) characterAnimations.SetRotationValue(1);
                else if (directionToTarget.x < -0.12f) characterAnimations.SetRotationValue(-1);
                else characterAnimations.SetRotationValue(0);
            }

            // Check if you are able to attack
            if (ActionInProgress) return;

            // Only OnEnterState clears this flag, so each entry schedules one charge.
            ActionInProgress = true;

            // Delay for start charge attack
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.35f, this, cacheAction =>
            {
                ((AiActionAttackBoss3AttackPush)cacheAction.Context).DoAttack();
            });
        }

        private void DoAttack()
        {
            // This check makes the call do nothing if the state exited during the 0.35 s delay.
            if (!CanExecute) return;
            isBusy = true;

            // Reset all states animation parameters
            characterAnimations.ResetAllAnimationParameters();

            // Blocking plus isBusy stop the aiming branch in Attack, so the boss no longer turns
            // during the charge.
            characterAnimations.AnimIsBlocking = true;
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, true);
            // The direction is taken from the boss to the target's position at this moment; the
            // push does not track the target afterward.
            pushDirectionMove = (aiState.EntityBehaviour.GetTarget.position - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
            pushDirectionMove.y = 0.0f;
            // dashForce is sent as the movement boost. FinishAttack, OnExitState and the stun
            // action all reset it to 1.0.
            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, dashForce);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; ++i)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = true;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }

            // The end of this animation starts the next step through OnAnimationEnded.
            characterAnimations.PlayAnimation(animationShoot);

            handlerId = IdGenerator.GetNewId();

            // The effect is placed one forward step ahead of the boss in x and z, and 2.1 units
            // above its position.
            Vector3 posForePelican = new Vector3(aiState.EntityBehaviour.GetEntity.IGetTransform.position.x + aiState.EntityBehaviour.GetEntity.IGetTransform.forward.x, aiState.EntityBehaviour.GetEntity.IGetTransform.position.y + 2.1f, aiState.EntityBehaviour.GetEntity.IGetTransform.position.z + aiState.EntityBehaviour.GetEntity.IGetTransform.forward.z);
            messageFX.SetData((int)GameEnums.MessageTypes.CharacterTeleportFX, posForePelican, aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.Fx, messageFX);
        }

        private void OnAnimationEnded(int hash)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;
            // Other animations ending are ignored, so only the shoot animation advances the chain.
            if (animationShoot.Hash != hash) return;

            // Delay after animation-pause
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayToAttack, this, cacheAction =>
            {
                ((AiActionAttackBoss3AttackPush)cacheAction.Context).AttackAfterAnimation();
            });
        }

        private void AttackAfterAnimation()
        {
            // Stop effect of box, disable delay
            messageStopFX.SetData((int)GameEnums.MessageTypes.CharacterTeleportFX, handlerId);
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            // Set to -1 so OnExitState does not stop the effect a second time.
            handlerId = -1;

            attackPushGoing = true;
            // From this point, Attack's push branch runs on every Execute.
            movementBase.IStart();
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundSecondaryAction();

            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(attackDuration, this, cacheAction =>
            {
                ((AiActionAttackBoss3AttackPush)cacheAction.Context).FinishAttack();
            });
        }

        private void FinishAttack()
        {
            // Returns if the state has exited before attackDuration elapsed.
            if (!CanExecute) return;

            movementBase.IStop();
            attackPushGoing = false;

            // Reset all animation parameters
            characterAnimations.AnimIsBlocking = false;
            characterAnimations.ResetAllAnimationParameters();

            // EndShoot2 and clearing NoMovement release the charge pose that DoAttack set.
            characterAnimations.SetTrigger(Constants.NakedStrings.AnimationEndShoot2);
            characterAnimations.SetBool(Constants.NakedStrings.AnimationNoMovement, false);

            messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1.0f);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails.Length; ++i)
            {
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].enabled = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetTrails[i].Clear();
            }

            // After this cooldown, EndAttackDelayed posts the state change.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeOutAfterAttack, this, cacheAction =>
            {
                ((AiActionAttackBoss3AttackPush)cacheAction.Context).EndAttackDelayed();
            });
        }

        private void EndAttackDelayed()
        {
            if (!CanExecute) return;
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

            // ActionInProgress is still true here, so no new charge starts while the state change
            // is handled.
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
        }
    }
}
