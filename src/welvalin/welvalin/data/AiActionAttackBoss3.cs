/*
 * Runs the boss's gun attack as a series of timed volleys. On its first entry, OnEnterState scans
 * the entity's components and caches the movement, combat and boss-animation components along with
 * both shooting animations. Each entry then stops movement and selects weapon slot 0. On every
 * Execute the boss turns toward the target. While no volley is in progress and the weapon check
 * passes, DoAttack plays both shooting animations and chains two core timers: AttackAfterAnimation
 * fires at the target, then EndAttack either allows the next volley or posts a ChangeAiState
 * message. The shared timerAttackId lets OnExitState and OnDestroy cancel whichever step is still
 * pending.
 */
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.data
{
    public class AiActionAttackBoss3 : AiBaseAction
    {
        /// <summary>
        /// Read from "TotalAttacksGun" by the parameter constructor. The parameterless constructor
        /// leaves it at 0, so the first EndAttack already satisfies the "&gt;=" check.
        /// </summary>
        private readonly float totalAttacks;

        // Components
        private MovementBaseComponent movementBase = null;
        private CombatComponent combatComponent = null;

        // Animations
        private AnimationsParseJsonData animationAtk;
        private AnimationsParseJsonData animationAtk2;

        // Boss 3 Animations
        private CharacterAnimationsBoss3 animationsBoss = null;

        // Logic
        private int currentAttack = 0;

        // Timer
        private uint timerAttackId = 0;
        /// <summary>
        /// Taken from the rotation attribute plus 5 on entry. It is recomputed only while it is not
        /// above zero, so a positive value is reused on later entries.
        /// </summary>
        private float rotateSpeed = 0.0f;
        /// <summary>
        /// One message instance reused for every state change posted by EndAttack.
        /// </summary>
        private EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();


        public AiActionAttackBoss3() : base() { }

        public AiActionAttackBoss3(System.Collections.Generic.List<string> parameters) : base(parameters)
        {
            // The value is a space-trimmed string from the base constructor. A missing key or a
            // non-integer text throws here.
            totalAttacks = int.Parse(this.parameters["TotalAttacksGun"].ToString());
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

            // The scan runs only while movementBase is still null and has no break, so the last
            // matching component of each type is the one kept.
            if (movementBase == null)
            {
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
                    {
                        combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CombatComponent;
                    }

                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBoss3)
                    {
                        animationsBoss = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBoss3;
                        // The left animation's OffsetAnimation is the wind-up time before the shot
                        // in DoAttack.
                        animationAtk = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationShootLeft);
                        animationAtk2 = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationShootRight);
                    }
                }
            }

            if (rotateSpeed <= 0.0f)
            {
                rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
                rotateSpeed += 5.0f;
            }

            //stop movement
            movementBase.IStop();
            // Attack later checks readiness through GetCurrentWeaponId, which is this slot.
            combatComponent.ChangeToWeapon(0);
        }

        public override void OnExitState()
        {
            // Only one of the two chained timers is pending at a time, and it holds this id.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            timerAttackId = 0;

            combatComponent.DoStopAttack();
            animationsBoss.AnimIsBlocking = false;
            animationsBoss.StopAnimations();

            animationsBoss.SetMovement(0.0f);
            animationsBoss.SetMovementMultiplier(0.0f);
            
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            movementBase = null;
            combatComponent = null;
            animationAtk = null;
            animationAtk2 = null;
            animationsBoss = null;

            // The core singleton is checked for null because it may already be gone when this
            // runs.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
            }

            base.OnDestroy();
        }

        private void Attack()
        {
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

            // keep looking the player
            movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, aiState.EntityBehaviour.GetTarget.position, rotateSpeed);

            // Check if you are able to attack
            if (ActionInProgress) return;

            // Rotation above happens on every tick, but a new volley starts only when the flag is
            // clear and the current weapon passes CheckAttack.
            if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId))
            {
                DoAttack();
            }
        }

        private void DoAttack()
        {
            // The counter goes up before the check in EndAttack, which uses ">=", so
            // TotalAttacksGun 3 gives three volleys before the state changes.
            currentAttack++;
            // Stays true through both timers and is cleared only by EndAttack when volleys remain.
            ActionInProgress = true;
            animationsBoss.PlayAnimationLeft(animationAtk);
            animationsBoss.PlayAnimationRight(animationAtk2);

            // The action is passed as Context and cast back in the callback, so the lambda does
            // not capture this instance.
            timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(animationAtk.OffsetAnimation, this, cacheAction =>
            {
                ((AiActionAttackBoss3)cacheAction.Context).AttackAfterAnimation();
            });
        }

        private void AttackAfterAnimation()
        {
            // If the boss dies during the wind-up, the chain stops here and ActionInProgress
            // remains true until the next OnEnterState.
            if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

            

            combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
            // There is a 0.2 s pause after the shot before the count is checked.
            timerAttackId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.2f, this, cacheAction =>
            {
                ((AiActionAttackBoss3)cacheAction.Context).EndAttack();
            });
        }

        private void EndAttack()
        {
            // With TotalAttacksGun 3, counts 1 and 2 clear the flag. Count 3 resets the counter
            // and posts the change, leaving ActionInProgress true so no volley starts before
            // re-entry.
            if (currentAttack >= totalAttacks)
            {
                currentAttack = 0;
                msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterShootGun");
                EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
            }
            else ActionInProgress = false;
        }

    }
}
