/*
 * Runs a secondary attack for an AI state. Entering the state caches the entity's movement, combat
 * and animation components, stops movement and subscribes to animation-end events. Each Execute
 * rotates toward the target. Whenever CheckSecondaryAttack accepts, it plays the secondary shoot
 * animation and schedules AttackDelayed after that animation's offset, and AttackDelayed fires the
 * attack from the entity's own transform at the target. The animation-end handler clears the
 * blocking flag, and exit and destroy unsubscribe and cancel the pending timer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	public class AiActionAttackSecondary : AiBaseAction
	{
		private game.MovementBaseComponent movementBase;
		private game.CombatComponent combatComponent;
		private game.CharacterAnimationsBase characterAnimationsBase;

		private uint timerAttackId;

		private parsedata.AnimationsParseJsonData animationShoot;

		private float rotateSpeed;

		public AiActionAttackSecondary() : base() { }

		public AiActionAttackSecondary(List<string> parameters) : base(parameters){ }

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

			// The lookup runs only while movementBase is unset, and the last match of each type
			// wins; the cached components are used later without null checks.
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
						animationShoot = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationSecondaryShoot);
					}
				}
			}

			// Rotation attribute plus 5, so an attribute of 10 gives a speed of 15; it is
			// recomputed only while the stored value is zero or below.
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

			// Unlike the close-combat action, the AnimIsBlocking flag is not consulted here; the
			// combat check alone decides whether the animation and timer start.
			if (combatComponent.CheckSecondaryAttack(0))
			{
				characterAnimationsBase.PlayAnimation(animationShoot);
				// The callback gets this action back through the timer's Context, and the returned
				// id is stored so exit and destroy can stop it.
				timerAttackId = util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(animationShoot.OffsetAnimation, this, cacheAction =>
				{
					(cacheAction.Context as AiActionAttackSecondary).AttackDelayed();
				});
			}
		}

		private void AttackDelayed()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
				return;


			// Passes the entity's own transform together with the target to the combat component.
			combatComponent.DoAttackSecondary(aiState.EntityBehaviour.GetEntity.IGetTransform, aiState.EntityBehaviour.GetTarget);
		}

		private void OnAnimationHashEnded(int hash)
		{
			// Returns without effect when any reference the handler needs is null.
			if(aiState == null || aiState.EntityBehaviour == null || 
				aiState.EntityBehaviour.GetEntity == null || characterAnimationsBase == null)
			{
				return;
			}

			// A dead entity always releases the block, whatever animation ended.
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead)
			{
				characterAnimationsBase.AnimIsBlocking = false;
				return;
			}

			// With no shoot animation cached, any ended animation releases the block; with one
			// cached, only its hash does. For example, a cached hash of 42 and an ended hash of 7
			// return with the block still set.
			if(animationShoot != null && animationShoot.Hash != hash)
				return;

			characterAnimationsBase.AnimIsBlocking = false;
		}

		public override void OnDestroy()
		{
			if(characterAnimationsBase != null)
			{
				characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
			}
			movementBase = null;
			animationShoot = null;
			combatComponent = null;

			if (util.EG_Singleton<EG_Core>.GetInstance() != null)
			{
				util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
			}

			base.OnDestroy();
		}
	}
}
