/*
 * Makes an AI entity stop, turn toward its target and fire a secondary attack. Entering caches the
 * movement, combat and AI animation components, resolves the secondary shoot animation, computes a
 * rotation speed, subscribes to animation-end events and stops movement. Each Execute turns toward
 * the target, sets a left/right rotation value, and when the secondary attack at index 0 is
 * available and no animation blocks, plays the animation and fires DoAttackSecondary after its
 * offset. Leaving the state resets the rotation value, cancels the pending attack and
 * unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.data
{
	public class AiActionShootSecondary : AiBaseAction
	{
		MovementBaseComponent movementBase;
		CombatComponent combatComponent;
		private uint timerAttackId;

		AnimationsParseJsonData animationShoot;
		float rotateSpeed;
		CharacterAnimationsAI animationsAi;

		public AiActionShootSecondary()
		{
		}

		public AiActionShootSecondary(List<string> parameters)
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
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsAI)
					{
						animationsAi = (CharacterAnimationsAI)aiState.EntityBehaviour.GetEntity.GetIComponents[i];
						animationShoot = animationsAi.GetAnimationByVariableName(Constants.NakedStrings.AnimationSecondaryShoot);
					}
				}
			}

			// Computed once: the rotation attribute plus 5, so 10 gives 15.
			if (rotateSpeed == 0)
			{
				rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				rotateSpeed += 5;
			}

			animationsAi.onAnimationEnded += OnAnimationHashEnded;
			movementBase.IStop();
		}

		public override void OnExitState()
		{
			if (animationsAi != null)
			{
				animationsAi.SetRotationValue(0);
			}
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
			combatComponent = null;
			animationShoot = null;
			animationsAi = null;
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

			// The target in the entity's local frame; the sign of x tells right from left.
			Vector3 localPosB = aiState.EntityBehaviour.GetEntity.IGetTransform.InverseTransformPoint(dir);

			// A dead zone of 0.15: local x 0.2 gives 1, -0.2 gives -1, 0.1 gives 0.
			if (localPosB.x > 0.15f)
			{
				animationsAi.SetRotationValue(1);
			}
			else if (localPosB.x < -0.15f)
			{
				animationsAi.SetRotationValue(-1);
			}
			else
			{
				animationsAi.SetRotationValue(0);
			}

			// The check also waits until the end handler clears AnimIsBlocking.
			if (combatComponent.CheckSecondaryAttack(0)
				&& !animationsAi.AnimIsBlocking)
			{
				animationsAi.PlayAnimation(animationShoot);
				// The id is kept so exit and destroy can cancel a hit that has not fired yet.
				this.timerAttackId = EG_Core.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, (cacheAction) =>
				{
					(cacheAction.Context as AiActionShootSecondary).AttackDelayed();
				});
			}
		}

		private void AttackDelayed()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead || aiState.EntityBehaviour.GetEntity.GetIsPaused)
			{
				return;
			}

			combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform, aiState.EntityBehaviour.GetTarget);
		}

		private void OnAnimationHashEnded(int hash)
		{
			// A dead entity clears the flag for any hash; otherwise only the end of the secondary
			// shoot animation does.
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
