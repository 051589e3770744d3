/*
 * Turns the entity into a delayed explosion. Entering the state caches its movement and combat
 * components and halts movement. Execute arms the entity's DeathMineComponent with its transform,
 * radius and damage, then stops the behaviour and the entity's components and starts a scale punch
 * and a hit sound. After 0.9 seconds, Explode sets the killer id and marks the entity dead. Exit
 * and destroy cancel that timer.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
	public class AiActionExplode : AiBaseAction
	{
		private game.MovementBaseComponent movementBase;
		private game.CombatComponent combatComponent;

		private uint timerAttackId;

		public AiActionExplode() : base() { }

		public AiActionExplode(List<string> parameters) : base(parameters) { }

		public override void Execute()
		{
			if(aiState.EntityBehaviour.GetEntity.IGetIsDead)
			{
				return;
			}

			Attack();
		}

		public override void OnEnterState()
		{
			base.OnEnterState();

			// Components are looked up only while movementBase is unset, and the last match of
			// each type is kept.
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
				}
			}

			movementBase.IStop();
		}

		public override void OnExitState()
		{
			util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
			base.OnExitState();
		}

		public override void OnDestroy()
		{
			movementBase = null;
			combatComponent = null;

			if(util.EG_Singleton<EG_Core>.GetInstance() != null)
			{
				util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerAttackId);
			}

			base.OnDestroy();
		}

		private void Attack()
		{
			if(aiState.EntityBehaviour.GetEntity.IGetIsDead)
			{
				return;
			}

			// Only the first DeathMineComponent found is configured, with values passed in this
			// order: transform, 121, the combat radius and the combat damage.
			for(int i =0; i<aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
			{
				if(aiState.EntityBehaviour.GetEntity.GetIComponents[i] is game.DeathMineComponent)
				{
					(aiState.EntityBehaviour.GetEntity.GetIComponents[i] as game.DeathMineComponent).ISetData(new object[] { 
						aiState.EntityBehaviour.GetEntity.IGetTransform, 
						121,
						combatComponent.GetRadius(),
						combatComponent.GetDamage()});
					break;
				}
			}

			aiState.EntityBehaviour.Stop();
			aiState.EntityBehaviour.GetEntity.StopComponents();

			timerAttackId = util.EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.9f, this, cacheAction =>
			{
				(cacheAction.Context as AiActionExplode).Explode();
			});

			// Each punch lasts 0.2 seconds and loops 4 times as a yoyo, so the effect runs 0.8
			// seconds and ends before the 0.9-second timer fires.
			aiState.EntityBehaviour.GetEntity.IGetTransform.DOPunchScale(new Vector3(1.3f, 1.3f, 1.3f), 0.2f, 10, 1).SetLoops(4, LoopType.Yoyo);
			aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlayGetHitSound();
		}

		private void Explode()
		{
			aiState.EntityBehaviour.GetEntity.SetKillerId(0);
			aiState.EntityBehaviour.GetEntity.SetDead();
		}
	}
}
