/*
 * Runs a boss's special attack as an AI state action: the boss turns toward a named scene point,
 * builds up, sets that point's effect going and fires its secondary weapon repeatedly until a
 * fixed duration ends. On entry it finds the point by name, caches the entity's components and
 * halts movement. Each Execute call turns the boss and gives the animator a left, right or
 * straight rotation value. Once per entry it starts three timers: two that fire after the build-up
 * to start the point effect and the fire loop, and one that ends everything. The finish disables
 * the point effect, stops the FX whose id came through SetHandlerId, starts the shield-hit
 * component and asks for the next AI state.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	public class AiActionAttackBoss3Special : AiBaseAction
	{
        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;

        /// <summary>
        /// Allows one attack start per state entry; it is reset to true in OnEnterState.
        /// </summary>
        private bool canAttack = true;

        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

        private uint timerAttackId;
        /// <summary>
        /// Assigned only through SetHandlerId. OnAttackFinish uses it to stop the matching
        /// BossInPhaseFX effect, so it needs to be set before the attack ends.
        /// </summary>
        private int handlerEffectId;
        private uint timerAttackDurationId;
        /// <summary>
        /// A separate id for the build-up timer that starts the point effect, so exiting can cancel
        /// it apart from the fire loop.
        /// </summary>
        private uint timerStartAttackId;

        /// <summary>
        /// Name of a scene object, read from the parameters; the object is looked up once in
        /// OnEnterState.
        /// </summary>
        private readonly string pointName = string.Empty;
        private readonly float attackDuration;
        private readonly float rotateSpeed = 9f;
        
        private Transform positionPointTr;
        private INavigationItemEffect movePositionAndBackFX;

        private CharacterAnimationsBoss3 animationsAi;

        private ShieldHitBoss2Component hitBossComponent;

        /// <summary>
        /// Lets outside code pass in the id of the effect this attack stops when it finishes.
        /// </summary>
        public void SetHandlerId(int id) { handlerEffectId = id; }

        public AiActionAttackBoss3Special()
        {
        }
        public AiActionAttackBoss3Special(List<string> parameters) : base(parameters)
        {
            // The invariant-culture parse keeps a value such as "3.5" the same under any locale.
            attackDuration = float.Parse(this.parameters[Constants.ParametersToParse.TimeToShow].ToString(), CultureInfo.InvariantCulture);
            pointName = this.parameters[Constants.ParametersToParse.PointName].ToString();
        }
        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            Attack();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            canAttack = true;

            // GameObject.Find runs only on the first entry because the transform is then cached.
            // It returns null when no active object has that name, and reading .transform from
            // null throws.
            if(positionPointTr == null)
            {
                positionPointTr = GameObject.Find(pointName).transform;
                movePositionAndBackFX = positionPointTr.GetComponent<INavigationItemEffect>();
            }

            // Components are scanned only while movementBase is unset; hitBossComponent and
            // animationsAi are filled in the same pass.
            if (movementBase == null)
            {
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is ShieldHitBoss2Component)
                    {
                        hitBossComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as ShieldHitBoss2Component;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBoss3)
                    {
                        animationsAi = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBoss3;
                    }
                }
            }

            movementBase.IStop();
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();
        }

        public override void OnExitState()
        {
            // All three timers are cancelled before the animator and weapon are reset, so no
            // pending callback can start them again.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackDurationId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerStartAttackId);

            timerAttackId = 0;
            timerAttackDurationId = 0;
            timerStartAttackId = 0;
            
            animationsAi.ResetAllAnimationParameters();
            combatComponent.DoStopAttack();
            base.OnExitState();
        }
        public override void OnDestroy()
        {
            movementBase = null;
            animationsAi = null;
            combatComponent = null;

            // Timers are stopped only if the core singleton still exists during teardown.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackDurationId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerStartAttackId);
            }
            base.OnDestroy();
        }

        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            Vector3 targetPosition = positionPointTr.position;
            // Rotates toward the scene point, not the target, at a fixed speed of 9.
            movementBase.RotateToDirectionFromPosition(targetPosition, rotateSpeed);

            // The point is converted into the boss's local space so that x is its sideways offset.
            // For example, x = 0.4 gives 1 (to the right) and x = -0.4 gives -1, while anything
            // within ±0.15 gives 0, so small offsets do not flip the turn value.
            Vector3 localTargetPosition = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(targetPosition);
            if (localTargetPosition.x > 0.15f)
            {
                animationsAi.SetRotationValue(1);
            }
            else if (localTargetPosition.x < -0.15f)
            {
                animationsAi.SetRotationValue(-1);
            }else
            {
                animationsAi.SetRotationValue(0);
            }

            // Turning continues on every call even after the attack has started; only the start
            // below is gated.
            if (!canAttack) { return; }
            if (combatComponent.CheckSecondaryAttack(0))
            {
                canAttack = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.ShowBuildUpEffect();
                // This timer and the next use the same build-up duration, so the point effect and
                // the first shot begin together; attackDuration runs from this moment and so
                // includes the build-up.
                timerStartAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetBuildUpEffectDuration, this, (cacheAction) =>
                {
                    (cacheAction.Context as AiActionAttackBoss3Special).StartAttackMovement();
                });
                timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetBuildUpEffectDuration, this, (cacheAction) =>
                {
                    (cacheAction.Context as AiActionAttackBoss3Special).AttackDelayed();
                });
                timerAttackDurationId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(attackDuration, this, (cacheAction) =>
                {
                    (cacheAction.Context as AiActionAttackBoss3Special).OnAttackFinish();
                });
            }
        }
        
        private void StartAttackMovement()
        {
            // Starts the effect on the named point's component, passing null.
            movePositionAndBackFX.DoItemEffect(null);
        }

        private void AttackDelayed()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            // Fires, then reschedules at the weapon's AttackRate, overwriting timerAttackId so
            // OnAttackFinish and OnExitState cancel the pending shot.
            combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform);
            timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(combatComponent.GetSecondaryWeapon(0).WeaponStats.AttackRate, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackBoss3Special).AttackDelayed();
            });
        }
        private void OnAttackFinish()
        {
            // The fire loop is stopped first, and the point effect is disabled after it.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            timerAttackId = 0;
            canAttack = false;
            movePositionAndBackFX.DoDisableEffect(null);
            combatComponent.DoStopAttack();
            // The stop-FX message carries the id passed in through SetHandlerId.
            messageStopFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, this.handlerEffectId);
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            animationsAi.AnimIsBlocking = false;

            hitBossComponent.IStart();
            // Asks for the LogicAfterSpecialAttack state for this entity, after the shield-hit
            // component has been started.
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, Constants.AiStates.LogicAfterSpecialAttack);
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
        }
    }
}
