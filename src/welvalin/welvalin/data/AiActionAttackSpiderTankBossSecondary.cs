/*
 * Runs a boss's secondary attack as an AI state action. On entering the state it caches the
 * entity's movement, combat and animation components, stops movement and plays an action sound.
 * Each Execute turns the visual pivot toward the target. The first time the combat component
 * allows the secondary attack after entering, it posts an in-phase FX, shows a build-up effect and
 * starts two timers: one fires the secondary weapon after the build-up and re-arms itself at the
 * weapon's attack rate, the other ends the attack after the configured duration. Finishing stops
 * the fire loop and the FX, announces the finished attack and requests the
 * "LogicAfterSecondaryAttack" AI state.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionAttackSpiderTankBossSecondary : AiBaseAction
    {
        private MovementBaseComponent movementBase;
        private CombatComponent combatComponent;
        private CharacterAnimationsBase characterAnimationsBase;

        /// <summary>
        /// Id of the pending fire timer. The build-up timer and every re-armed fire timer overwrite
        /// it, so stopping this id stops whichever of them is waiting.
        /// </summary>
        private uint timerAttackId;
        /// <summary>
        /// Id attached to the in-phase FX when it is posted; OnAttackFinish sends the same id in
        /// the stop message so that exact FX is ended.
        /// </summary>
        private int handlerId;
        private uint timerAttackDurationId;

        /// <summary>
        /// Lets Attack start the sequence once per entry into the state. OnEnterState sets it true;
        /// Attack and OnAttackFinish set it false.
        /// </summary>
        private bool canAttack = true;

        /// <summary>
        /// Seconds from the start of the attack until OnAttackFinish runs, read from the
        /// "TimeToShow" parameter.
        /// </summary>
        private readonly float attackDuration;
        private readonly float rotateSpeed = 2f;

        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageFX messageHitFX = new EG_MessageFX();
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();
        private EG_MessageBossSecondaryAttackFinished msgSecondaryFinished = new EG_MessageBossSecondaryAttackFinished();

        public AiActionAttackSpiderTankBossSecondary() {}

        public AiActionAttackSpiderTankBossSecondary(List<string> parameters) : base(parameters)
        {
            // Parsed with the invariant culture so "2.5" reads as 2.5 on any device locale; a
            // missing key or non-numeric text throws during construction.
            attackDuration = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void Execute()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            Attack();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            canAttack = true;
            // The component search runs only while movementBase is unset, so later entries reuse
            // the cached references; when several components match a type, the last one in the
            // list is kept.
            if (this.movementBase == null)
            {
                int countComponents = aiState.EntityBehaviour.GetEntity.GetIComponents.Count;
                for (int a = 0; a < countComponents; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementBaseComponent)
                    {
                        this.movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementBaseComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is CombatComponent)
                    {
                        this.combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as CombatComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is CharacterAnimationsBase)
                    {
                        this.characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as CharacterAnimationsBase;
                    }
                }
            }
            // Movement is stopped so the boss stands in place while it aims and fires; Attack only
            // rotates it.
            this.movementBase.IStop();
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();
        }

        public override void OnExitState()
        {
            // Both timers are stopped so no pending build-up, fire or finish callback runs after
            // the state is left, and their ids go back to 0.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerAttackId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerAttackDurationId);
            this.timerAttackId = 0;
            this.timerAttackDurationId = 0;

            this.combatComponent.DoStopAttack();
            this.characterAnimationsBase.SetMovement(0f);
            this.characterAnimationsBase.SetMovementMultiplier(0f);
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            this.movementBase = null;
            this.combatComponent = null;
            // The core singleton may already be gone during teardown, so timers are only stopped
            // when it still exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerAttackId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerAttackDurationId);
            }
            base.OnDestroy();
        }

        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            // Rotation runs on every Execute, including after the attack has started, so the boss
            // keeps tracking the target while firing.
            movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot,
                aiState.EntityBehaviour.GetTarget.position, this.rotateSpeed);

            // Slot 0 is checked here, the same slot whose weapon attack rate later paces the fire
            // loop in AttackDelayed.
            if (this.combatComponent.CheckSecondaryAttack(0) && this.canAttack)
            {
                // A fresh id per attack keeps this FX distinct from earlier ones when the stop
                // message is posted.
                handlerId = IdGenerator.GetNewId();
                messageHitFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition,
                    aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
                EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BossInPhaseFX, messageHitFX);

                this.canAttack = false;
                aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.ShowBuildUpEffect();
                // Callbacks get this instance back through Context and cast it, instead of
                // capturing it; the fire loop begins once the build-up effect's duration has
                // passed.
                this.timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetBuildUpEffectDuration, this,
                    cacheAction => {
                        var self = cacheAction.Context as AiActionAttackSpiderTankBossSecondary;
                        self.AttackDelayed();
                    }
                );
                // Started at the same moment as the build-up timer, so with a 1 s build-up and
                // TimeToShow 5 the weapon fires for about 4 s before OnAttackFinish.
                this.timerAttackDurationId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.attackDuration, this,
                    cacheAction => {
                        var self = cacheAction.Context as AiActionAttackSpiderTankBossSecondary;
                        self.OnAttackFinish();
                    }
                );
            }
        }

        private void AttackDelayed()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
            {
                return;
            }
            this.combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform);
            // Re-arms itself: with an attack rate of 0.5 the weapon fires at the end of the
            // build-up and then every 0.5 s until OnAttackFinish stops this id. If the entity is
            // dead, the early return skips re-arming and the loop ends.
            this.timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.combatComponent.GetSecondaryWeapon(0).WeaponStats.AttackRate, this,
                    cacheAction => {
                        var self = cacheAction.Context as AiActionAttackSpiderTankBossSecondary;
                        self.AttackDelayed();
                    }
                );
        }

        private void OnAttackFinish()
        {
            // Stops the waiting fire timer so no shot follows the finish.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerAttackId);
            this.timerAttackId = 0;
            this.canAttack = false;
            this.combatComponent.DoStopAttack();

            messageStopFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, handlerId);
            // Posted on the StopFx channel; the payload carries the BossInPhaseFX type and
            // handlerId to identify which effect to stop.
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            this.characterAnimationsBase.AnimIsBlocking = false;
            msgSecondaryFinished.SetData(aiState.EntityBehaviour.GetEntity.IGetId);
            EG_MessagesController<EG_MessageBossSecondaryAttackFinished>.Post((int)GameEnums.MessageTypes.BossSecondaryAttackDone, msgSecondaryFinished);
            // The next state is requested by name for this entity's id, through a message rather
            // than a direct call.
            msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterSecondaryAttack");
            EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
        }
    }
}
