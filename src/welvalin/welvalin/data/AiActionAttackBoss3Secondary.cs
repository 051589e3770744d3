/*
 * Runs a boss's timed secondary-weapon barrage as one AI state action. On entering the state it
 * caches the entity's movement, combat and animation components and halts movement. Each Execute
 * call turns the boss toward its target and, once per entry, starts a build-up effect and two
 * timers. The build-up timer begins a fire loop that reschedules itself at the weapon's attack
 * rate. The duration timer ends that loop, stops the in-phase effect and posts messages that
 * report the attack done and ask for the next AI state, while exiting or destroying the action
 * cancels both timers.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	public class AiActionAttackBoss3Secondary : AiBaseAction
	{
        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;
        private CharacterAnimationsBase characterAnimationsBase;

        /// <summary>
        /// Allows one barrage start per state entry: it is set true in OnEnterState, cleared when
        /// the barrage starts and cleared again in OnAttackFinish.
        /// </summary>
        private bool canAttack = true;

        /// <summary>
        /// These message objects are created once and refilled with SetData before each post
        /// instead of being allocated per post.
        /// </summary>
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageFX messageHitFX = new EG_MessageFX();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();
        private EG_MessageBossSecondaryAttackFinished msgSecondaryFinished = new EG_MessageBossSecondaryAttackFinished();

        /// <summary>
        /// Holds the id of the current pending fire timer: first the build-up timer, then each
        /// rescheduled AttackDelayed timer, so stopping this id cancels the next scheduled shot.
        /// </summary>
        private uint timerAttackId;
        /// <summary>
        /// This id is sent with the BossInPhaseFX message and reused in the stop-FX message, so the
        /// effect stopped is the one Attack started.
        /// </summary>
        private int handlerId;
        private uint timerAttackDurationId;

        /// <summary>
        /// Seconds from barrage start to OnAttackFinish. It is counted from the same moment as the
        /// build-up, so build-up time is part of it, and it stays 0 with the parameterless
        /// constructor.
        /// </summary>
        private readonly float attackDuration;
        private readonly float rotateSpeed = 2f;

        public AiActionAttackBoss3Secondary()
        {
        }
        public AiActionAttackBoss3Secondary(List<string> parameters) : base(parameters)
        {
            // Parsed with the invariant culture so a value such as "2.5" reads the same under any
            // system locale; non-numeric text makes float.Parse throw.
            attackDuration = float.Parse(this.parameters[Constants.ParametersToParse.TimeToShow].ToString(), CultureInfo.InvariantCulture);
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
            // Components are looked up only while movementBase is still unset, so the scan runs on
            // the first entry and the cached references are reused afterwards; if a type appears
            // more than once, the last match wins.
            if(movementBase == null)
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
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBase)
                    {
                        characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBase;
                    }
                }
            }

            // The boss stands still during the barrage, and afterwards Attack only applies
            // rotation.
            movementBase.IStop();
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();
        }

        public override void OnExitState()
        {
            // Cancels any timers still pending so no shot or finish callback runs after the state
            // is left; the ids are zeroed to mark that nothing is pending.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackDurationId);
            timerAttackId = 0;
            timerAttackDurationId = 0;

            combatComponent.DoStopAttack();
            characterAnimationsBase.SetMovement(0);
            characterAnimationsBase.SetMovementMultiplier(0); 
            base.OnExitState();
        }
        public override void OnDestroy()
        {
            movementBase = null;
            combatComponent = null;

            // The core singleton may already be gone during teardown, so the timers are stopped
            // only if it still exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackDurationId);
            }
            base.OnDestroy();
        }

        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            // Turning toward the target runs on every call, during build-up and firing too, so the
            // barrage follows a moving target.
            movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, aiState.EntityBehaviour.GetTarget.position, rotateSpeed);
            // canAttack makes this branch run once per state entry even while
            // CheckSecondaryAttack(0) keeps passing.
            if (combatComponent.CheckSecondaryAttack(0) && canAttack)
            {
                handlerId = IdGenerator.GetNewId();
                messageHitFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition, aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
                EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BossInPhaseFX, messageHitFX);

                canAttack = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.ShowBuildUpEffect();
                // Both timers start together. With a 1 s build-up, a 0.5 s attack rate and
                // attackDuration 4, shots fire at about 1, 1.5 and 2 s and onward, until
                // OnAttackFinish cuts the loop at 4 s.
                timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetBuildUpEffectDuration, this, (cacheAction) =>
                {
                    (cacheAction.Context as AiActionAttackBoss3Secondary).AttackDelayed();
                });
                timerAttackDurationId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(attackDuration, this, (cacheAction) =>
                {
                    (cacheAction.Context as AiActionAttackBoss3Secondary).OnAttackFinish();
                });
            }
        }
        private void AttackDelayed()
        {
            // A dead boss ends the loop here, because no further timer is scheduled.
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) { return; }
            // Fires one secondary shot, then schedules the next one after the weapon's AttackRate
            // and replaces timerAttackId so the newest pending shot is the one that gets
            // cancelled.
            combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform);
            timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(combatComponent.GetSecondaryWeapon(0).WeaponStats.AttackRate, this, (cacheAction) =>
            {
                (cacheAction.Context as AiActionAttackBoss3Secondary).AttackDelayed();
            });
        }
        private void OnAttackFinish()
        {
            // The repeating fire timer is stopped first, so the barrage ends before the effect and
            // state messages go out.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            timerAttackId = 0;
            canAttack = false;
            combatComponent.DoStopAttack();
            characterAnimationsBase.StopAllAnimationsParameters();
            messageStopFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, this.handlerId);
            // Posted on the StopFx channel with the same handlerId that was used when the effect
            // started.
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            characterAnimationsBase.AnimIsBlocking = false;
            msgSecondaryFinished.SetData(aiState.EntityBehaviour.GetEntity.IGetId);
            // The completion notice is posted ahead of the request to move to
            // LogicAfterSecondaryAttack.
            EG_MessagesController<EG_MessageBossSecondaryAttackFinished>.Post((int)GameEnums.MessageTypes.BossSecondaryAttackDone, msgSecondaryFinished);
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, Constants.AiStates.LogicAfterSecondaryAttack);
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
        }
    }
}
