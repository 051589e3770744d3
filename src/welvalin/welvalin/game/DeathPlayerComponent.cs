/*
 * Runs a player's death. InitComponent finds the entity's combat and animation components and
 * caches two death animations. IExecute then calls Death, which disables controls, drives health
 * negative, stops every movement component and combat, and schedules the first death animation
 * after 0.08 seconds. When that animation ends, a player-dead message is posted. If the entity has
 * no lives left, a game-over message follows 0.3 seconds later. IReset stops the timers whose ids
 * are held in the two timer fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
	/// <summary>
	/// Death component for the player.
	/// </summary>
	[System.Serializable]
	public class DeathPlayerComponent : DeathComponent
	{
		private EntityController entity;
		private uint timerId;
		private uint timerDisabledId;
		
		private parsedata.AnimationsParseJsonData animationDeath1Data;
		private parsedata.AnimationsParseJsonData animationDeath2Data;
		
		// Class references
		private CharacterAnimationsBase characterAnimationsBase;
		private CombatComponent combatComponent;

		// Data object
		private data.EG_MessagePlayerDead messagePlayerDead = new data.EG_MessagePlayerDead();

		private data.EG_MessageGameover messageGameOver = new data.EG_MessageGameover();
		
		
		/// <summary>
		/// Default constructor.
		/// </summary>
		public DeathPlayerComponent()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="data"></param>
		public DeathPlayerComponent(DeathPlayerComponent data) : base(data)
		{
			// Fields are copied by reference, so a clone shares the entity, message objects and
			// sibling components with its source.
			this.entity = data.entity;
			this.timerId = data.timerId;
			this.timerDisabledId = data.timerDisabledId;
			this.animationDeath1Data = data.animationDeath1Data;
			this.animationDeath2Data = data.animationDeath2Data;
			this.messagePlayerDead = data.messagePlayerDead;
			this.messageGameOver = data.messageGameOver;
			this.characterAnimationsBase = data.characterAnimationsBase;
			this.combatComponent = data.combatComponent;
		}
		
		/// <summary>
		/// Constructor. Mainly used when creating components without key.
		/// </summary>
		/// <param name="value"></param>
		public DeathPlayerComponent(int value)
		{
		}

		/// <summary>
		/// Clones the object. Need to implement in child classes.
		/// </summary>
		/// <returns></returns>
		public override DeathComponent Clone()
		{
			return new DeathPlayerComponent(this);
		}

		/// <summary>
		/// Initializes main variables for the component.
		/// </summary>
		/// <param name="transform"></param>
		/// <param name="data"></param>
		/// <param name="components"></param>
		public override void InitComponent(Transform transform, EntityData data,
			List<BaseComponent> components, params object[] args)
		{
			base.InitComponent(transform, data, components, args);
		
			this.entity = transform.GetComponent<EntityController>();
		
			// If several components match a type, the last one in the list is kept.
			for (int i = 0; i < this.entity.GetIComponents.Count; i++)
			{
				if (entity.GetIComponents[i] is CombatComponent)
				{
					this.combatComponent = entity.GetIComponents[i] as CombatComponent;
				}
			
				if (entity.GetIComponents[i] is CharacterAnimationsBase)
				{
					this.characterAnimationsBase = entity.GetIComponents[i] as CharacterAnimationsBase;
					// Lookups run only while the field is null, so a clone that already carries
					// animation data keeps it.
					if(this.animationDeath1Data==null)
						this.animationDeath1Data = this.characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationDead1);
					if(this.animationDeath2Data==null)
						this.animationDeath2Data = this.characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationDead2);
				}
			}
		}

		/// <summary>
		/// Component reset.
		/// </summary>
		public override void IReset()
		{
			base.IReset();
		
			EG_Core.GetInstance().StopTimerWithID(timerId);
			EG_Core.GetInstance().StopTimerWithID(timerDisabledId);
		}

		/// <summary>
		/// Executes component.
		/// </summary>
		public override void IExecute()
		{
			base.IExecute();
		
			canExecuteComponent = true;
			Death();
		}
	
		
		/// <summary>
		/// Called when player dies.
		/// </summary>
		private void Death()
		{
			entity.DisableControls();

			//	We give him some extra damage so that the health is negative
			int health = healthComponent.GetHealth * 2;
			// The health is doubled and negated before being passed on: with health 30 this passes
			// -60. healthComponent is not declared in this class, so it comes from the base.
			healthComponent.SetData(-health);

			// Disable movement and gravity
			for (int i = 0; i < this.entity.GetIComponents.Count; i++)
			{
				// Every movement component on the entity loses gravity and collider and is
				// stopped, not just the first one found.
				if (entity.GetIComponents[i] is MovementBaseComponent)
				{
					MovementBaseComponent move = entity.GetIComponents[i] as MovementBaseComponent;
					move.DisableGravity();
					move.EnableDisableCollider(false);
					move.IStop();
				}
			}

			combatComponent.DoStopAttack();
			combatComponent.IStop();
		
			characterAnimationsBase.SetMovements(0.0f, 0.0f);
			characterAnimationsBase.StopAnimations();
			characterAnimationsBase.AnimIsBlocking = true;
			
			entity.DisableObjects();
			
			// The callback gets this component back through cacheAction.Context, which is the
			// second argument here, rather than capturing it.
			EG_Core.GetInstance().StartTimerId(0.08f, this, (cacheAction) =>
			{
				DeathPlayerComponent component = cacheAction.Context as DeathPlayerComponent;
				
				component.PlayDeathAnimation();
			});

			entity.GetCharacterVisuals.RestartHudViewUI();

			entity.GetCharacterVisuals.PlayDeadSound();
		}

		
		private void PlayDeathAnimation()
		{
			characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
			// OnDeadAnimationEnded is passed as the completion callback, which continues the death
			// sequence.
			characterAnimationsBase.PlayAnimation(
				this.animationDeath1Data,
				this.OnDeadAnimationEnded);
		}

		
		private void OnDeadAnimationEnded()
		{
			// On the last life, SetGameOver posts the dead message itself, and the return keeps it
			// from being posted twice.
			if (entity.IGetIsDeadNoMoreLives == true)
			{
				SetGameOver();
				return;
			}

			NotifyOnDead();
		}

		
		private void NotifyOnDead()
		{			
			// The first argument is 0 and the second is the entity id.
			this.messagePlayerDead.SetData(0, this.entity.IGetId);
			EG_MessagesController<data.EG_MessagePlayerDead>.Post((int)GameEnums.MessageTypes.PlayerDead, this.messagePlayerDead);
		}
		
		
		private void SetGameOver()
		{
			NotifyOnDead();
			// Game over is posted 0.3 seconds after the player-dead message, through the same
			// Context pattern as Death.
			EG_Core.GetInstance().StartTimer(0.3f, this, (cacheAction) =>
			{
				DeathPlayerComponent component = cacheAction.Context as DeathPlayerComponent;
				component.GameOver();
			});
		}
		private void GameOver()
		{
			this.messageGameOver.SetData(0, this.entity.IGetId);
			EG_MessagesController<data.EG_MessageGameover>.Post((int)GameEnums.MessageTypes.GameOver, this.messageGameOver);
		}

		
	}
}
