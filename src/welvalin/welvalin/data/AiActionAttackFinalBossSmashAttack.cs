/*
 * Runs the final boss's smash: a wind-up, a boosted charge along a fixed horizontal direction, a
 * hit, and then a hand-off to the next AI state. On entry it caches the rigidbody movement, combat
 * and animation components, switches to weapon 2 and subscribes to the end of animations. Attack
 * turns the boss while animation is not blocking, and on its first tick schedules DoAttack. The
 * chain then runs DoAttack, DoAttackMovement after DelayToAttack, and StopAttackMovement after
 * AttackDuration. Separately, the end of the shoot animation leads to EndAttackDelayed after
 * TimeoutAfterAttack, which posts "LogicAfterSmashAttack". A stun message, observed from
 * construction until OnDestroy, cancels the pending timer and halts the charge.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
	public class AiActionAttackFinalBossSmashAttack : AiBaseAction
	{
		EG_MessageSetBoostMovement messageSetBoostMovement = new EG_MessageSetBoostMovement();
		EG_MessageChangeAiState msgChangeState = new EG_MessageChangeAiState();
		/// <summary>
		/// It must be the rigidbody boss component, because the charge passes its direction through
		/// SetData.
		/// </summary>
		MovementRigidbodyBossComponent movementBase;
		CombatComponent combatComponent;
		CharacterAnimationsBase characterAnimationsBase;
		/// <summary>
		/// Every step stores its timer here, so a stop call cancels only the most recently
		/// scheduled step.
		/// </summary>
		uint timerId;
		parsedata.AnimationsParseJsonData animationShoot;
		/// <summary>
		/// The direction is fixed in DoAttack, so the charge heads where the target was at that
		/// moment.
		/// </summary>
		Vector3 pushDirectionMove = Vector3.zero;
		float rotateSpeed;
		readonly float attackDuration;
		readonly float delayToAttack;
		readonly float timeOutAfterAttack;

		public AiActionAttackFinalBossSmashAttack()
		{

		}
		public AiActionAttackFinalBossSmashAttack(List<string> parameters) : base(parameters)
		{
			// The observer is added for the whole life of the action and removed in OnDestroy; the
			// handler itself ignores messages while CanExecute is false.
			EG_MessagesController<EG_MessagePartBossDestroyedStunned>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, new System.Action<EG_MessagePartBossDestroyedStunned>(OnPartBossDestroyedReceivedStunned));
			// Invariant culture keeps decimal parsing the same under any locale; all three keys
			// must be present.
			attackDuration = float.Parse(this.parameters["AttackDuration"].ToString(), CultureInfo.InvariantCulture);
			delayToAttack = float.Parse(this.parameters["DelayToAttack"].ToString(), CultureInfo.InvariantCulture);
			timeOutAfterAttack = float.Parse(this.parameters["TimeoutAfterAttack"].ToString(), CultureInfo.InvariantCulture);
		}
		public override void Execute()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			Attack();
		}
		public override void OnEnterState()
		{
			base.OnEnterState();
			ActionInProgress = false;

			if (movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.MovementRigidbodyBossComponent)
					{
						movementBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.MovementRigidbodyBossComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CombatComponent)
					{
						combatComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CombatComponent;
					}

					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CharacterAnimationsBase)
					{
						characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as welvalin.game.CharacterAnimationsBase;
						animationShoot = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot3);
					}
				}
			}
			if (rotateSpeed <= 0f)
			{
				rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				// For example, an attribute of 4 gives a turn speed of 9.
				rotateSpeed += 5f;
			}
			// The handler is added on every entry and removed on exit, so it stays attached
			// exactly once while the state is active.
			characterAnimationsBase.onAnimationEnded += OnAnimationEnded;

			// Weapon 2 is the weapon DoAttackWithTarget uses when the charge stops.
			combatComponent.ChangeToWeapon(2);
			movementBase.IStop();
		}

		public override void OnExitState()
		{
			ActionInProgress = false;
			characterAnimationsBase.AnimIsBlocking = false;
			characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
			EG_Core.GetInstance().StopTimerWithID(timerId);
			timerId = 0;
			// The handler is removed here so animations that end outside this state do not call
			// EndAttack.
			characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
			combatComponent.DoStopAttack();
			characterAnimationsBase.ResetAllAnimationParameters();
			base.OnExitState();
		}
		public override void OnDestroy()
		{
			EG_MessagesController<EG_MessagePartBossDestroyedStunned>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, new System.Action<EG_MessagePartBossDestroyedStunned>(OnPartBossDestroyedReceivedStunned));

			if (characterAnimationsBase != null)
			{
				characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
			}
			movementBase = null;
			animationShoot = null;
			combatComponent = null;
			characterAnimationsBase = null;

			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(timerId);
			}
			base.OnDestroy();
		}

		void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			// Turning freezes while AnimIsBlocking is set, which runs from DoAttack until the end
			// of the attack or a stun.
			if (characterAnimationsBase.AnimIsBlocking == false)
			{
				Vector3 posTarget = aiState.EntityBehaviour.GetTarget.position;
				movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, posTarget, rotateSpeed);
			}

			if (ActionInProgress == true)
			{
				return;
			}
			// ActionInProgress stays true until exit, so a smash is scheduled only once per stay
			// in this state.
			ActionInProgress = true;

			timerId = EG_Core.GetInstance().StartTimerId(0.3f, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSmashAttack).DoAttack());
		}

		void DoAttack()
		{
			if (CanExecute == false)
			{
				return;
			}
			characterAnimationsBase.AnimIsBlocking = true;
			// Because y is zeroed after normalizing, the push is shorter than 1 when the heights
			// differ; for example, an offset of (3,4,0) becomes (0.6,0.8,0) and then (0.6,0,0).
			pushDirectionMove = (aiState.EntityBehaviour.GetTarget.position - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
			pushDirectionMove.y = 0;
			characterAnimationsBase.PlayAnimation(animationShoot);
			timerId = EG_Core.GetInstance().StartTimerId(delayToAttack, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSmashAttack).DoAttackMovement());
		}

		void DoAttackMovement()
		{
			// The 1.3 boost lasts for the charge; StopAttackMovement and the stun handler set it
			// back to 1.
			messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1.3f);
			EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
			movementBase.SetData(pushDirectionMove);

			movementBase.IStart();
			timerId = EG_Core.GetInstance().StartTimerId(attackDuration, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSmashAttack).StopAttackMovement());
		}
		void StopAttackMovement()
		{
			messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1f);
			EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
			movementBase.IStop();
			// The hit is dealt only after the charge has stopped.
			combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
		}
		void OnAnimationEnded(int hash)
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead == true)
			{
				return;
			}
			// onAnimationEnded reports every animation, so only the end of the shoot animation
			// leads on to the state change.
			if (animationShoot.Hash != hash)
			{
				return;
			}
			EndAttack();
		}
		void EndAttack()
		{
			timerId = EG_Core.GetInstance().StartTimerId(timeOutAfterAttack, this, (cacheAction) => (cacheAction.Context as AiActionAttackFinalBossSmashAttack).EndAttackDelayed());
		}
		void EndAttackDelayed()
		{
			characterAnimationsBase.AnimIsBlocking = false;

			msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterSmashAttack");
			EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, msgChangeState);
		}
		void OnPartBossDestroyedReceivedStunned(EG_MessagePartBossDestroyedStunned message)
		{
			if (CanExecute == false)
			{
				return;
			}
			if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
			{
				return;
			}
			if (message.IsActive == false)
			{
				return;
			}
			// This stops whichever step is pending, but posts no state change and leaves
			// ActionInProgress set, so Attack does not start another smash.
			EG_Core.GetInstance().StopTimerWithID(timerId);
			movementBase.IStop();
			characterAnimationsBase.AnimIsBlocking = false;
			messageSetBoostMovement.SetData(aiState.EntityBehaviour.GetEntity.IGetId, 1f);
			EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
		}

	}
}
