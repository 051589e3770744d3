/*
 * Drives a boss through one lunging smash: it turns toward its target, winds up, dashes along a
 * fixed flat direction with boosted speed, and strikes when the dash ends. Execute keeps the boss
 * rotating and, once per state entry, starts a chain of timers: 0.3 s to DoAttack, _delayToAttack
 * to DoAttackMovement, then _attackDuration to StopAttackMovement. Separately, the end of the
 * shoot animation starts a _timeOutAfterAttack timer that posts a change to
 * "LogicAfterSmashAttack". Every step stores its timer in the shared _timerId, so exit, destroy
 * and the stun handler cancel only the most recently started step.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
	public class AiActionAttackMeleeBossSmashAttack : AiBaseAction
	{
		/// <summary>
		/// Durations in seconds, parsed with the invariant culture so "0.5" reads the same on any
		/// locale; a non-numeric value makes float.Parse throw during construction.
		/// </summary>
		private readonly float _attackDuration;
		private readonly float _delayToAttack;
		private readonly float _timeOutAfterAttack;
		
		private MovementRigidbodyBossComponent _movementBase;
		private CombatComponent _combatComponent;
		private CharacterAnimationsBase _characterAnimationsBase;
		private AnimationsParseJsonData _animationShoot;
		
		/// <summary>
		/// Each step overwrites this id; it is the id that OnExitState, OnDestroy and the stun
		/// handler stop.
		/// </summary>
		private uint _timerId;
		private float _rotateSpeed;

		/// <summary>
		/// Captured when the wind-up starts, so the dash keeps that heading even if the target
		/// moves afterwards.
		/// </summary>
		private Vector3 _pushDirectionMove = Vector3.zero;
		
		/// <summary>
		/// Reused message instances; SetData replaces their contents before each Post.
		/// </summary>
		private readonly EG_MessageSetBoostMovement _messageSetBoostMovement = new EG_MessageSetBoostMovement();
		private readonly EG_MessageChangeAiState _msgChangeState = new EG_MessageChangeAiState();

		public AiActionAttackMeleeBossSmashAttack()
		{
		}

		public AiActionAttackMeleeBossSmashAttack(List<string> parameters) : base(parameters)
		{
			// Registered in the constructor rather than on state entry, so it stays subscribed
			// while the state is inactive, until OnDestroy removes it.
			EG_MessagesController<EG_MessagePartBossDestroyedStunned>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, OnPartBossDestroyedReceivedStunned);
			_attackDuration = float.Parse(this.parameters["AttackDuration"].ToString(), CultureInfo.InvariantCulture);
			_delayToAttack = float.Parse(this.parameters["DelayToAttack"].ToString(), CultureInfo.InvariantCulture);
			_timeOutAfterAttack = float.Parse(this.parameters["TimeoutAfterAttack"].ToString(), CultureInfo.InvariantCulture);
		}

		public override void Execute()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;
			
			Attack();
		}

		public override void OnEnterState()
		{
			base.OnEnterState();

			ActionInProgress = false;
			
			// The scan runs only while _movementBase is null; if several components match a type,
			// the last one in the list is kept.
			if (_movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementRigidbodyBossComponent component)
					{
						_movementBase = component;
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent combat)
					{
						_combatComponent = combat;
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBase anims)
					{
						_characterAnimationsBase = anims;
						_animationShoot = _characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationShoot3);
					}
				}
			}
			
			// Cached on first entry as the rotation attribute plus 5, so an attribute of 10 gives
			// 15; a result of 0 or less is recomputed on the next entry.
			if (_rotateSpeed <= 0)
			{
				_rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				_rotateSpeed += 5f;
			}
			
			// Added on every entry and removed in OnExitState, so repeated entries do not stack
			// handlers.
			_characterAnimationsBase.onAnimationEnded += OnAnimationEnded;
			
			_combatComponent.ChangeToWeapon(2);
			// Movement is stopped so the boss stands still until the dash restarts it.
			_movementBase.IStop();
		}

		public override void OnExitState()
		{
			ActionInProgress = false;

			_characterAnimationsBase.AnimIsBlocking = false;
			_characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
			
			// Cancels whichever step is pending so no callback fires after the state is left.
			EG_Core.GetInstance().StopTimerWithID(_timerId);
			_timerId = 0;
			
			_characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
			
			_combatComponent.DoStopAttack();
			
			_characterAnimationsBase.ResetAllAnimationParameters();

			base.OnExitState();
		}

		public override void OnDestroy()
		{
			EG_MessagesController<EG_MessagePartBossDestroyedStunned>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyedStunned, OnPartBossDestroyedReceivedStunned);
			
			if (_characterAnimationsBase != null)
			{
				_characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
			}
			
			_movementBase = null;
			_animationShoot = null;
			_characterAnimationsBase = null;
			_combatComponent = null;

			// EG_Core may already be gone during teardown, hence the null check before stopping
			// the timer.
			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(_timerId);
			}
			
			base.OnDestroy();
		}

		private void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;
			
			// DoAttack sets AnimIsBlocking, so turning stops once the wind-up begins and the dash
			// uses the stored direction instead.
			if (!_characterAnimationsBase.AnimIsBlocking)
			{
				var dir = aiState.EntityBehaviour.GetTarget.position;
				_movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, dir, _rotateSpeed);
			}
			
			// ActionInProgress is cleared only on enter and exit, so each entry runs one smash and
			// then waits for the state change.
			if (ActionInProgress) return;
			
			ActionInProgress = true;
			_timerId = EG_Core.GetInstance().StartTimerId(0.3f, this, cacheAction =>
			{
				(cacheAction.Context as AiActionAttackMeleeBossSmashAttack)?.DoAttack();
			});
		}

		private void DoAttack()
		{
			if (!CanExecute) return;

			_characterAnimationsBase.AnimIsBlocking = true;

			// Flat unit direction to the target: a relative position of (3,0,4) gives (0.6,0,0.8).
			_pushDirectionMove = (aiState.EntityBehaviour.GetTarget.position - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
			_pushDirectionMove.y = 0;
			
			_characterAnimationsBase.PlayAnimation(_animationShoot);
			
			_timerId = EG_Core.GetInstance().StartTimerId(_delayToAttack, this, cacheAction =>
			{
				(cacheAction.Context as AiActionAttackMeleeBossSmashAttack)?.DoAttackMovement();
			});
		}

		private void DoAttackMovement()
		{
			// Boost 1.2 is posted for this entity when the dash starts, and StopAttackMovement and
			// the stun handler post 1 to undo it.
			_messageSetBoostMovement.SetData( aiState.EntityBehaviour.GetEntity.IGetId, 1.2f);
			EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, _messageSetBoostMovement);

			_movementBase.SetData(_pushDirectionMove);
			_movementBase.IStart();
			
			_timerId = EG_Core.GetInstance().StartTimerId(_attackDuration, this, cacheAction =>
			{
				(cacheAction.Context as AiActionAttackMeleeBossSmashAttack)?.StopAttackMovement();
			});
		}

		private void StopAttackMovement()
		{
			_messageSetBoostMovement.SetData( aiState.EntityBehaviour.GetEntity.IGetId, 1f);
			EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, _messageSetBoostMovement);
			
			_movementBase.IStop();
			// The hit is aimed at the target's current position at the end of the dash.
			_combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);
		}		

		private void OnAnimationEnded(int hash)
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;
			// Other animations ending are ignored; only the shoot animation found on entry
			// completes the attack.
			if (_animationShoot.Hash != hash) return;
			
			EndAttack();
		}

		private void EndAttack()
		{
			_timerId = EG_Core.GetInstance().StartTimerId(_timeOutAfterAttack, this, cacheAction =>
			{
				(cacheAction.Context as AiActionAttackMeleeBossSmashAttack)?.EndAttackDelayed();
			});
		}

		private void EndAttackDelayed()
		{
			_characterAnimationsBase.AnimIsBlocking = false;
			// Blocking is released before the state change so the next state can turn the boss
			// again.
			_msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterSmashAttack");
			EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, _msgChangeState);
		}

		private void OnPartBossDestroyedReceivedStunned(EG_MessagePartBossDestroyedStunned message)
		{
			// Ignored unless CanExecute holds, the message names this entity and it is active.
			if (!CanExecute) return;
			
			if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) return;
			if (message.IsActive == false) return;
			
			// Cancels the pending step and resets blocking and boost, but posts no state change.
			EG_Core.GetInstance().StopTimerWithID(_timerId);

			_characterAnimationsBase.AnimIsBlocking = false;

			_messageSetBoostMovement.SetData( aiState.EntityBehaviour.GetEntity.IGetId, 1f);
			EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, _messageSetBoostMovement);
		}
	}
}
