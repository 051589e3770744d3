/*
 * Puts the entity into its dead state when the AI enters this state, while Execute does nothing.
 * Entry caches the combat, movement and animation components once. It then stops movement and
 * attacks, resets the animation parameters, stops the behaviour and the entity's components, and
 * finally calls SetDead on the entity.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	[System.Serializable]
	public class AiActionIsDead : AiBaseAction
	{
		private game.MovementBaseComponent movementBase;
		private game.CharacterAnimationsBase characterAnimationsBase;
		private game.CombatComponent combat;

		public AiActionIsDead() : base() { }

		public AiActionIsDead(List<string> parameters) : base(parameters) { }

		public override void Execute()
		{
		}

		public override void OnEnterState()
		{

			base.OnEnterState();

			// The lookup runs only while movementBase is unset, so later entries reuse the cached
			// references; all three components must exist because they are used without checks.
			if (movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.CombatComponent)
					{
						combat = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.CombatComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.MovementBaseComponent)
					{
						movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.MovementBaseComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.CharacterAnimationsBase)
					{
						characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.CharacterAnimationsBase;
					}
				}
			}

			movementBase.IStop();
			combat.DoStopAttack();
			characterAnimationsBase.ResetAllAnimationParameters();

			aiState.EntityBehaviour.Stop();
			aiState.EntityBehaviour.GetEntity.StopComponents();
			aiState.EntityBehaviour.GetEntity.SetDead();
		}

		public override void OnDestroy()
		{
			movementBase = null;
			combat = null;
			characterAnimationsBase = null;
			base.OnDestroy();
		}
	}

}
