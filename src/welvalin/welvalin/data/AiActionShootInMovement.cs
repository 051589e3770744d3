/*
 * Fires the current weapon at the target while the AI entity keeps moving, with no turning.
 * Entering caches the combat and AI animation components and subscribes to animation-end events.
 * Each Execute plays the shoot animation when an attack is allowed and no animation blocks, then
 * fires DoAttackWithTarget after the animation's offset. Leaving cancels the pending attack, stops
 * attacks and animations, and unsubscribes, pairing with the subscription made on each entry.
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
	public class AiActionShootInMovement : AiBaseAction
	{
		CombatComponent combatComponent;

		private uint timerAttackId;

		AnimationsParseJsonData animationShoot;
		CharacterAnimationsAI animationsAi;

		public AiActionShootInMovement()
		{
		}

		public AiActionShootInMovement(List<string> parameters)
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
						animationShoot = animationsAi.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot1);
					}
				}
			}
			// Added on every entry; OnExitState removes it so repeated entries do not stack
			// handlers.
			animationsAi.onAnimationEnded += OnAnimationHashEnded;
		}

		public override void OnExitState()
		{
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

			// AnimIsBlocking gates new shots; the end handler below clears it.
			if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId)
				&& !animationsAi.AnimIsBlocking)
			{
				animationsAi.PlayAnimation(animationShoot);
				// The id is kept so exit and destroy can cancel the delayed hit.
				this.timerAttackId = EG_Core.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, (cacheAction) =>
				{
					(cacheAction.Context as AiActionShootInMovement).AttackDelayed();
				});
			}
		}

		private void AttackDelayed()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead || aiState.EntityBehaviour.GetEntity.GetIsPaused)
			{
				return;
			}

			combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
		}

		/// <summary>
		/// A dead entity clears the flag for any animation hash; otherwise only the end of the
		/// shoot animation clears it.
		/// </summary>
		private void OnAnimationHashEnded(int hash)
		{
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
