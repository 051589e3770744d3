/*
 * Makes an AI entity stand, turn toward its target and fire its current weapon's primary shot.
 * Entering the state caches the movement, combat and AI animation components, computes a rotation
 * speed, subscribes to animation-end events and stops movement. Each Execute turns the entity,
 * sets a left/right rotation value for the animator, and when the weapon allows an attack and no
 * animation is blocking, plays the shoot animation and schedules the real attack after the
 * animation's offset. Leaving the state cancels the pending timer, stops attacks and animations,
 * and unsubscribes.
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
	public class AiActionShoot : AiBaseAction
	{
		MovementBaseComponent movementBase;
		CombatComponent combatComponent;
		private uint timerAttackId;

		AnimationsParseJsonData animationShoot;
		float rotateSpeed;
		CharacterAnimationsAI animationsAi;

		public AiActionShoot()
		{
		}

		public AiActionShoot(List<string> parameters)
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
				// There is no break, so if several components match a type, the last one in the
				// list is kept.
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
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsAI)
					{
						animationsAi = (CharacterAnimationsAI)aiState.EntityBehaviour.GetEntity.GetIComponents[i];
						animationShoot = animationsAi.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot1);
					}
				}
			}

			// Computed once and cached: the rotation attribute plus 5, so an attribute of 10 gives
			// 15.
			if (rotateSpeed == 0)
			{
				rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				rotateSpeed += 5;
			}

			// Subscribed on every entry and removed in OnExitState, keeping one handler per active
			// period.
			animationsAi.onAnimationEnded += OnAnimationHashEnded;
			movementBase.IStop();
		}

		public override void OnExitState()
		{
			animationsAi.SetRotationValue(0);
			animationsAi.onAnimationEnded -= OnAnimationHashEnded;
			EG_Core.GetInstance().StopTimerWithID(this.timerAttackId);
			combatComponent.DoStopAttack();
			animationsAi.StopAnimations();
			base.OnExitState();
		}

		public override void OnDestroy()
		{
			if (animationsAi != null)
			{
				animationsAi.onAnimationEnded -= OnAnimationHashEnded;
			}
			movementBase = null;
			animationShoot = null;
			animationsAi = null;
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

			if (movementBase.ICanExecuteComponent)
			{
				movementBase.IStop();
			}

			Vector3 dir = aiState.EntityBehaviour.GetTarget.position;
			movementBase.RotateToDirectionFromPosition(dir, rotateSpeed);

			// The target position in the entity's local frame; the sign of x says whether the
			// target is to the right or left.
			Vector3 localPosB = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(dir);

			// A dead zone of 0.13 on either side: local x 0.5 gives 1, -0.5 gives -1, 0.05 gives
			// 0.
			if (localPosB.x > 0.13f)
			{
				animationsAi.SetRotationValue(1);
			}
			else if (localPosB.x < -0.13f)
			{
				animationsAi.SetRotationValue(-1);
			}
			else
			{
				animationsAi.SetRotationValue(0);
			}

			if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId)
				&& !animationsAi.AnimIsBlocking)
			{
				animationsAi.PlayAnimation(animationShoot);
				// The callback reaches this action through the timer's Context, and the returned
				// id lets exit and destroy cancel the hit if it has not fired.
				this.timerAttackId = EG_Core.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, (cacheAction) =>
				{
					(cacheAction.Context as AiActionShoot).AttackDelayed();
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

			combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
		}

		private void OnAnimationHashEnded(int hash)
		{
			// A dead entity clears the blocking flag for any hash; otherwise only the end of the
			// shoot animation clears it.
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
			{
				animationsAi.AnimIsBlocking = false;
				return;
			}
			if (animationShoot.Hash != hash)
			{
				return;
			}
			animationsAi.AnimIsBlocking = false;
		}
	}
}
