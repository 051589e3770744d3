/*
 * Makes an AI entity stop, turn toward its target and fire its current weapon. Entering caches the
 * movement, combat and animation components and a rotation speed, then stops movement. Each
 * Execute rotates toward the target and, whenever the combat component allows an attack, plays the
 * shoot animation and schedules a DoAttack from the entity's transform after the animation's
 * offset. Unlike the CharacterAnimationsAI variants, it sets no rotation value and does not wait
 * on an animation blocking flag.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.data
{
	/// <summary>
	/// Este script simula el Shoot del player, pero rotando antes de disparar
	/// </summary>
	public class AiActionShootAvoidingSelf : AiBaseAction
	{
		MovementBaseComponent movementBase;
		CombatComponent combatComponent;
		CharacterAnimationsBase characterAnimationsBase;
		private uint timerAttackId;

		AnimationsParseJsonData animationShoot;
		float rotateSpeed;

		public AiActionShootAvoidingSelf()
		{
		}

		public AiActionShootAvoidingSelf(List<string> parameters)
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

		public override void OnEnterState()
		{
			base.OnEnterState();

			if (movementBase == null)
			{
				// There is no break, so the last matching component of each type is kept.
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
					{
						movementBase = (MovementBaseComponent)aiState.EntityBehaviour.GetEntity.GetIComponents[i];
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent)
					{
						combatComponent = (CombatComponent)aiState.EntityBehaviour.GetEntity.GetIComponents[i];
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBase)
					{
						characterAnimationsBase = (CharacterAnimationsBase)aiState.EntityBehaviour.GetEntity.GetIComponents[i];
						animationShoot = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot1);
					}
				}
			}

			// Computed once and cached: the rotation attribute plus 5.
			if (rotateSpeed == 0)
			{
				rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				rotateSpeed += 5;
			}
			
			movementBase.IStop();
		}

		public override void OnExitState()
		{
			EG_Core.GetInstance().StopTimerWithID(this.timerAttackId);
			combatComponent.DoStopAttack();
			characterAnimationsBase.StopAnimations();
			base.OnExitState();
		}

		public override void OnDestroy()
		{
			movementBase = null;
			animationShoot = null;
			combatComponent = null;
			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(this.timerAttackId);
			}
			base.OnDestroy();
		}

		private void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead || aiState.EntityBehaviour.GetEntity.GetIsPaused)
			{
				return;
			}

			// Movement is stopped on every tick where it could run, so the entity keeps turning in
			// place.
			if (movementBase.ICanExecuteComponent)
			{
				movementBase.IStop();
			}

			movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetTarget.position, rotateSpeed);
			if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId))
			{
				characterAnimationsBase.PlayAnimation(animationShoot);
				// The returned id lets OnExitState and OnDestroy cancel a shot that has not fired
				// yet.
				this.timerAttackId = EG_Core.GetInstance().StartTimerId(animationShoot.OffsetAnimation, false, this, (cacheAction) =>
				{
					(cacheAction.Context as AiActionShootAvoidingSelf).AttackDelayed();
				});
			}
		}

		private void AttackDelayed()
		{
			// Rechecked because the entity may have died or paused during the delay.
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead || aiState.EntityBehaviour.GetEntity.GetIsPaused)
			{
				return;
			}

			combatComponent.DoAttack(aiState.EntityBehaviour.GetEntity.IGetTransform, aiState.EntityBehaviour.GetTarget);
		}
	}
}
