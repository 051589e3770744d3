/*
 * Fires a secondary attack at the AI entity's target while it keeps moving, without turning it.
 * Entering caches the combat and AI animation components, resolves the secondary shoot animation
 * and subscribes to animation-end events. Each Execute, when the secondary attack at index 0 is
 * available and no animation blocks, plays the animation and schedules DoAttackSecondary from the
 * entity's transform after the animation's offset. Leaving resets the rotation value, cancels the
 * pending attack, stops attacks and animations, and unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.data
{
	/// <summary>
	/// Este script dispara mientras se mueve
	/// </summary>
	public class AiActionShootSecondaryInMovement : AiBaseAction
	{
		CombatComponent combatComponent;

		private uint timerAttackId;

		AnimationsParseJsonData animationShoot;
		CharacterAnimationsAI animationsAi;

		public AiActionShootSecondaryInMovement()
		{
		}

		public AiActionShootSecondaryInMovement(List<string> parameters)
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

			// The lookup runs only while no combat component is cached, and the last match of each
			// type is kept.
			if (combatComponent == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
				{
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
			
			// Added on each entry and removed on exit, so handlers do not stack.
			animationsAi.onAnimationEnded += OnAnimationHashEnded;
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

			if (combatComponent.CheckSecondaryAttack(0)
				&& !animationsAi.AnimIsBlocking)
			{
				animationsAi.PlayAnimation(animationShoot);
				// The timer hands this action back as Context, and the kept id lets exit and
				// destroy cancel the delayed hit.
				this.timerAttackId = EG_Core.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, (cacheAction) =>
				{
					(cacheAction.Context as AiActionShootSecondaryInMovement).AttackDelayed();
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

			combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform, aiState.EntityBehaviour.GetTarget);
		}

		private void OnAnimationHashEnded(int hash)
		{
			// A dead entity clears the blocking flag for any hash; otherwise only the end of the
			// secondary shoot animation does.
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
