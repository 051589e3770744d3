/*
 * Runs a close-combat attack for an AI state. On entry it caches the entity's movement, combat and
 * animation components, stops movement and listens for animation ends. Each Execute turns the
 * entity toward its target. When the combat component allows an attack and no animation is
 * blocking, it plays the shoot animation and schedules the hit in AttackDelayed after the
 * animation's offset. OnAnimationHashEnded clears the blocking flag when the shoot animation
 * finishes, and exit or destroy unsubscribe and cancel the pending hit timer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	public class AiActionAttackCloseCombat : AiBaseAction
	{
		private game.MovementBaseComponent movementBase;
		private game.CombatComponent combatComponent;
		private game.CharacterAnimationsBase characterAnimationsBase;

		/// <summary>
		/// Id of the pending delayed-hit timer, kept so OnExitState and OnDestroy can cancel a hit
		/// that has not landed yet.
		/// </summary>
		private uint timerAttackId;

		private parsedata.AnimationsParseJsonData animationShoot;

		private float rotateSpeed;

		public AiActionAttackCloseCombat() : base() { }

		public AiActionAttackCloseCombat(List<string> parameters) : base(parameters) { }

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

			// The lookup runs only while movementBase is unset, and the loop visits every
			// component, so if several match one type the last one wins; all three are used below
			// without null checks.
			if (movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.MovementBaseComponent)
					{
						movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.MovementBaseComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.CombatComponent)
					{
						combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.CombatComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.CharacterAnimationsBase)
					{
						characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.CharacterAnimationsBase;
						animationShoot = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot1);
					}
				}
			}

			// Cached as the rotation attribute plus 5, so an attribute of 10 gives 15; it is read
			// again only while the cached value is zero or below.
			if (rotateSpeed <= 0)
			{
				rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				rotateSpeed = rotateSpeed + 5;
			}

			characterAnimationsBase.onAnimationEnded += OnAnimationHashEnded;

			movementBase.IStop();
		}

		public override void OnExitState()
		{
			characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
			util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
			combatComponent.DoStopAttack();
			characterAnimationsBase.SetMovement(0);
			characterAnimationsBase.SetMovementMultiplier(0);

			base.OnExitState();
		}

		private void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
			{
				return;
			}

			movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetTarget.position, rotateSpeed);

			if (combatComponent.CheckAttack(combatComponent.GetCurrentWeaponId))
			{
				// A new attack starts only when no animation is blocking, and the block is
				// released in OnAnimationHashEnded.
				if (!characterAnimationsBase.AnimIsBlocking)
				{
					characterAnimationsBase.PlayAnimation(animationShoot);
					// The hit is applied OffsetAnimation seconds after the animation starts; the
					// callback reaches this action through the timer's Context rather than
					// capturing it.
					timerAttackId = util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, cacheAction =>
					{
						(cacheAction.Context as AiActionAttackCloseCombat).AttackDelayed();
					});
				}
			}
		}

		private void AttackDelayed()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
				return;

			combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
		}

		private void OnAnimationHashEnded(int hash)
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
				return;

			// Only the end of the shoot animation releases the block; other animations ending
			// leave it set.
			if(animationShoot.Hash != hash)
				return;
			
			characterAnimationsBase.AnimIsBlocking = false;
		}

		public override void OnDestroy()
		{
			if (characterAnimationsBase != null)
			{
				characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
			}
			movementBase = null;
			animationShoot = null;
			combatComponent = null;

			// GetInstance can return null here, so it is checked before the pending timer is
			// stopped.
			if(util.EG_Singleton<EG_Core>.GetInstance() != null)
			{
				util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
			}

			base.OnDestroy();
		}
	}
}
