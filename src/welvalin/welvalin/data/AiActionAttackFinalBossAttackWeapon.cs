/*
 * Makes the final boss turn toward its target and fire its first weapon in a fixed number of timed
 * shots, then hand control to the next AI state. OnEnterState has to run before Execute, because
 * it caches the movement, combat and animation components and the two shoot animations that every
 * later step uses. On each tick, Execute calls Attack, which turns the boss and starts a shot only
 * when none is pending and the combat component allows it. A shot runs through a chain of timers:
 * DoAttack, then AttackAfterAnimation after 0.35 s, then CheckEndAttack after 0.2 s, then
 * EndAttack. EndAttack either frees the action for the next shot or posts the "LogicAfterShootGun"
 * state change. timerAttackId holds the one pending timer, so that exit and destroy can cancel it.
 */
using System.Collections.Generic;

using UnityEngine;

namespace welvalin.welvalin.data
{
	public class AiActionAttackFinalBossAttackWeapon : AiBaseAction
	{
		/// <summary>
		/// A single message instance is reused for every state-change post.
		/// </summary>
		EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();

		/// <summary>
		/// The value is parsed as an int but stored as a float, and EndAttack compares the shot
		/// count against it.
		/// </summary>
		readonly float totalAttacks;
		private parsedata.AnimationsParseJsonData animationShoot;
		private parsedata.AnimationsParseJsonData animationEndShoot;
		game.MovementBaseComponent movementBase;
		game.CombatComponent combatComponent;
		uint timerAttackId;
		float rotateSpeed;
		/// <summary>
		/// Shots fired in the current cycle; it is reset only when EndAttack reaches totalAttacks.
		/// </summary>
		int currentAttack;
		game.CharacterAnimationsFinalBoss animationsBoss;

		public AiActionAttackFinalBossAttackWeapon()
		{

		}
		public AiActionAttackFinalBossAttackWeapon(List<string> parameters) : base(parameters)
		{
			// int.Parse throws on a value that is not a whole number, so a value such as "2.5"
			// fails here.
			totalAttacks = int.Parse(this.parameters["TotalAttacksGun"].ToString());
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
			ActionInProgress = false;

			// The components are looked up only while movementBase is still null, so later entries
			// reuse the cached references.
			if (movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.MovementBaseComponent)
					{
						movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.MovementBaseComponent;
					}

					// Each component is tested against all three types, so if two components match
					// the same type, the later one wins.
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CombatComponent)
					{
						combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CombatComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CharacterAnimationsFinalBoss)
					{
						animationsBoss = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CharacterAnimationsFinalBoss;
						animationShoot = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot1);
						animationEndShoot = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationEndShoot);
					}
				}
			}
			// The rotation speed is read once from the attribute and raised by 2; for example, an
			// attribute of 3 gives 5.
			if (rotateSpeed <= 0f)
			{
				rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				rotateSpeed += 2f;
			}
			movementBase.IStop();
			animationsBoss.PlayAnimation(false, animationEndShoot);
			// Weapon 0 becomes the current weapon, which Attack later checks through
			// GetCurrentWeaponId.
			combatComponent.ChangeToWeapon(0);
		}

		public override void OnExitState()
		{
			// This cancels whichever shot step is pending, so no callback runs after the state is
			// left.
			EG_Core.GetInstance().StopTimerWithID(timerAttackId);
			timerAttackId = 0;

			animationsBoss.PlayAnimation(animationEndShoot);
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
			animationShoot = null;
			animationsBoss = null;
			combatComponent = null;
			msgChangeState = null;

			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(timerAttackId);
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
			// This is the target in the boss's local space, so the sign of x tells whether it is
			// to the right or to the left.
			Vector3 direction = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(posTarget);

			// Inside the ±0.15 band the boss does not turn and the rotation value is 0; for
			// example, a local x of 0.1 leaves it still, while 0.2 gives 1.
			if (direction.x > 0.15f)
			{
				animationsBoss.SetRotationValue(1);
				movementBase.RotateToDirectionFromPosition(posTarget, rotateSpeed);
			}
			else if (direction.x < -0.15f)
			{
				animationsBoss.SetRotationValue(-1);
				movementBase.RotateToDirectionFromPosition(posTarget, rotateSpeed);
			}
			else
			{
				animationsBoss.SetRotationValue(0);
			}

			// Turning goes on while a shot is pending; only the start of a new shot is blocked.
			if (ActionInProgress == true)
			{
				return;
			}
			if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId) == true)
			{
				DoAttack();
			}
		}
		void DoAttack()
		{
			// The count goes up at the start of the shot, before any damage is dealt.
			currentAttack++;
			ActionInProgress = true;
			AnimationShoot(true);
			// The instance is passed as the timer context and cast back in the callback, so the
			// timer reaches this action.
			timerAttackId = EG_Core.GetInstance().StartTimerId(0.35f, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossAttackWeapon).AttackAfterAnimation());
		}
		void AttackAfterAnimation()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			// The damage lands 0.35 s after the shoot animation starts.
			combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
			AnimationShoot(false);

			timerAttackId = EG_Core.GetInstance().StartTimerId(0.2f, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossAttackWeapon).CheckEndAttack());
		}
		void CheckEndAttack()
		{
			animationsBoss.PlayAnimation(false, animationEndShoot);
			EndAttack();
		}
		void EndAttack()
		{

			// currentAttack is increased before this check, so with TotalAttacksGun 3 the change
			// fires after the third shot.
			if (currentAttack >= totalAttacks)
			{
				// Resetting here means the next entry into this state counts from zero.
				currentAttack = 0;

				msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterShootGun");
				EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
				return;
			}

			// ActionInProgress is cleared only when shots remain, so the next Execute can start
			// another shot; after the last shot it stays true until OnEnterState clears it.
			ActionInProgress = false;
		}
		void AnimationShoot(bool isactive)
		{
			if (isactive == true)
			{
				animationsBoss.PlayAnimation(animationShoot);
			}
			else
			{
				animationsBoss.PlayAnimation(true, animationEndShoot);
			}
		}
	}
}
