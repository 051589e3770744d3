/*
 * Fires the current weapon at the AI entity's target without stopping or turning it, so it can
 * shoot while other logic moves it. Entering caches the combat and animation components once. Each
 * Execute, when the combat component allows an attack, plays the shoot animation and schedules
 * DoAttack from the entity's transform after the animation's offset. Leaving the state cancels the
 * pending timer and stops attacks and animations.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.data
{
	/// <summary>
	/// Este script simula el Shoot del player, pero no rota
	/// </summary>
	public class AiActionShootAvoidingSelfInMovement : AiBaseAction
	{
		CombatComponent combatComponent;
		CharacterAnimationsBase characterAnimationsBase;
		private uint timerAttackId;

		AnimationsParseJsonData animationShoot;

		public AiActionShootAvoidingSelfInMovement()
		{
		}

		public AiActionShootAvoidingSelfInMovement(List<string> parameters)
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

			// The lookup runs only while no combat component is cached, and with several matches
			// the last one is kept.
			if (combatComponent == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; ++i)
				{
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

			if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId))
			{
				characterAnimationsBase.PlayAnimation(animationShoot);
				// The timer passes this action back as Context, so the lambda captures nothing and
				// calls AttackDelayed on it.
				this.timerAttackId = EG_Core.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, (cacheAction) =>
				{
					(cacheAction.Context as AiActionShootAvoidingSelfInMovement).AttackDelayed();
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
