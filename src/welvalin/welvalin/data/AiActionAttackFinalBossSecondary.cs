/*
 * Runs the final boss's secondary attack: the boss stands still, turns toward its target, and
 * fires paired secondary weapons in a loop for a set time. On entry it stops movement, plays a
 * sound and posts a BossInPhaseFX effect tagged with a fresh handlerId. Each tick, Attack turns
 * the rotation pivot toward the target and, once per entry, starts two timers when the H1Left
 * secondary is ready. The first timer fires after the build-up effect and starts the AttackDelayed
 * loop. The second fires after TimeToShow and calls OnAttackFinish, which stops the loop, stops
 * the effect by the same handlerId and posts "LogicAfterSecondaryAttack".
 */
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
	public class AiActionAttackFinalBossSecondary : AiBaseAction
	{
		/// <summary>
		/// These message objects are created once and refilled before each post.
		/// </summary>
		EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
		EG_MessageFX messageHitFX = new EG_MessageFX();
		EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

		MovementBaseComponent movementBase;
		game.CharacterAnimationsFinalBoss animationsBoss;
		CombatComponent combatComponent;
		uint timerAttackId;
		/// <summary>
		/// The id ties the effect started in OnEnterState to the stop message sent in
		/// OnAttackFinish.
		/// </summary>
		int handlerId;
		uint timerAttackDurationId;

		/// <summary>
		/// The parameterless constructor leaves this at 0; the parameter constructor overwrites it
		/// with TimeToShow.
		/// </summary>
		readonly float attackDuration = 0;
		/// <summary>
		/// The turn speed is fixed here rather than read from the RotationAttr attribute.
		/// </summary>
		readonly float rotateSpeed = 2f;
		bool canAttack = true;

		public AiActionAttackFinalBossSecondary()
		{

		}
		public AiActionAttackFinalBossSecondary(List<string> parameters) : base(parameters)
		{
			// Invariant culture makes "1.5" parse the same under any system locale.
			attackDuration = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);
		}
		public override void Execute()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			Attack();
		}
		public override void OnEnterState()
		{
			base.OnEnterState();
			// Resetting this allows one attack sequence per entry into the state.
			canAttack = true;

			if (movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.MovementBaseComponent)
					{
						movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.MovementBaseComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CombatComponent)
					{
						combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CombatComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CharacterAnimationsFinalBoss)
					{
						animationsBoss = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CharacterAnimationsFinalBoss;
					}
				}
			}
			movementBase.IStop();
			aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();

			// A new id on each entry lets OnAttackFinish stop this entry's effect by that id.
			handlerId = IdGenerator.GetNewId();
			messageHitFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition, aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
			EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BossInPhaseFX, messageHitFX);
		}

		public override void OnExitState()
		{
			// Both timers are stopped, so neither the firing loop nor the finish callback runs
			// after exit.
			EG_Core.GetInstance().StopTimerWithID(timerAttackId);
			EG_Core.GetInstance().StopTimerWithID(timerAttackDurationId);

			timerAttackId = 0;
			timerAttackDurationId = 0;
			combatComponent.DoStopAttack();
			animationsBoss.SetMovement(0f);
			animationsBoss.SetMovementMultiplier(0f);
			base.OnExitState();
		}
		public override void OnDestroy()
		{
			movementBase = null;
			combatComponent = null;
			animationsBoss = null;

			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(timerAttackId);
				EG_Core.GetInstance().StopTimerWithID(timerAttackDurationId);
			}
			base.OnDestroy();
		}
		void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			Vector3 posTarget = aiState.EntityBehaviour.GetTarget.position;
			// The rotation pivot turns toward the target on every tick, whether or not the attack
			// has started.
			movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, posTarget, rotateSpeed);

			Vector3 direction = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(posTarget);
			// This block only sets the animation's turn value; the turn itself happens above.
			if (direction.x > 0.15f)
			{
				animationsBoss.SetRotationValue(1);
			}
			else if (direction.x < -0.15f)
			{
				animationsBoss.SetRotationValue(-1);
			}
			else
			{
				animationsBoss.SetRotationValue(0);
			}

			// Only H1Left readiness is checked, although both sides fire in AttackDelayed.
			if (combatComponent.CheckSecondaryAttack((int)Constants.Finalboss.SecondaryType.H1Left) && canAttack == true)
			{
				canAttack = false;

				aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.ShowBuildUpEffect();
				// The two timers start together, so firing begins after the build-up and
				// everything ends attackDuration after this point; for example, a 1 s build-up
				// with TimeToShow 5 gives firing from 1 s to 5 s.
				timerAttackId = EG_Core.GetInstance().StartTimerId(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetBuildUpEffectDuration, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSecondary).AttackDelayed());
				timerAttackDurationId = EG_Core.GetInstance().StartTimerId(attackDuration, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSecondary).OnAttackFinish());
			}
		}
		void AttackDelayed()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			combatComponent.DoAttackSecondary((int)Constants.Finalboss.SecondaryType.H1Left, aiState.EntityBehaviour.GetEntity.IGetTransform);
			combatComponent.DoAttackSecondary((int)Constants.Finalboss.SecondaryType.H1Right, aiState.EntityBehaviour.GetEntity.IGetTransform);

			// The loop reschedules itself at the H1Left attack rate and fires both sides each
			// time; it ends when its timer is stopped, or when the entity is dead, because the
			// dead check returns before rescheduling.
			timerAttackId = EG_Core.GetInstance().StartTimerId(combatComponent.GetSecondaryWeapon((int)Constants.Finalboss.SecondaryType.H1Left).WeaponStats.AttackRate, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSecondary).AttackDelayed());
		}
		void OnAttackFinish()
		{
			EG_Core.GetInstance().StopTimerWithID(timerAttackId);
			timerAttackId = 0;
			// Keeping canAttack false stops Attack from starting a second sequence before the
			// state is entered again.
			canAttack = false;
			combatComponent.DoStopAttack();
			animationsBoss.StopAllAnimationsParameters();

			messageStopFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, handlerId);
			// The stop message goes out on the StopFx channel but carries the BossInPhaseFX type,
			// together with the handlerId the effect was started with.
			EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
			animationsBoss.AnimIsBlocking = false;
			msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterSecondaryAttack");
			EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
		}
	}
}
