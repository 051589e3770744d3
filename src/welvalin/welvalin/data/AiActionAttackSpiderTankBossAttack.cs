/*
 * Makes a boss stand still, turn toward its target, and fire a volley of _totalAttacks shots. Each
 * shot plays the left and right shoot animations, waits the left animation's OffsetAnimation, and
 * fires at the target. After 0.2 s, EndAttack either frees the action for the next shot or, once
 * the count is reached, posts a change to "LogicAfterShootGun". ActionInProgress blocks new shots
 * while a shot's timers are pending. Execute starts a shot only when CheckAttack passes for the
 * current weapon and the animation is not blocking.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	public class AiActionAttackSpiderTankBossAttack : AiBaseAction
	{
		/// <summary>
		/// Parsed as an int with the current culture, then stored as a float; it is used only in
		/// EndAttack's &gt;= test.
		/// </summary>
		private readonly float _totalAttacks;
		
		private MovementBaseComponent _movementBase;
		private CombatComponent _combatComponent;
		
		/// <summary>
		/// Both per-shot timers are stored here in turn, so OnExitState cancels whichever one is
		/// pending.
		/// </summary>
		private uint _timerAttackId;
		private AnimationsParseJsonData _animationAtk;
		private AnimationsParseJsonData _animationAtk2;
		private float _rotateSpeed;

		private CharacterAnimationsSpiderTank _animationsBoss;
		/// <summary>
		/// Not reset on state entry, so a volley cut short by leaving the state resumes its count
		/// on the next entry.
		/// </summary>
		private int _currentAttack;
		private readonly EG_MessageChangeAiState _msgChangeState = new EG_MessageChangeAiState();

		public AiActionAttackSpiderTankBossAttack()
		{
		}

		public AiActionAttackSpiderTankBossAttack(List<string> parameters) : base(parameters)
		{
			_totalAttacks = int.Parse(this.parameters["TotalAttacksGun"].ToString());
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
			
			// Runs only while _movementBase is null; the last matching component of each type is
			// kept.
			if (_movementBase == null)
			{
				for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
				{
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent component)
					{
						_movementBase = component;
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CombatComponent combat)
					{
						_combatComponent = combat;
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsSpiderTank anims)
					{
						_animationsBoss = anims;
						_animationAtk = _animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationShootLeft);
						_animationAtk2 = _animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationShootRight);
					}
				}
			}

			// Cached on first entry as the rotation attribute plus 5; a result of 0 or less is
			// recomputed on the next entry.
			if (_rotateSpeed <= 0)
			{
				_rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				_rotateSpeed += 5f;
			}
			
			_movementBase.IStop();
		}

		public override void OnExitState()
		{
			// Stops the pending shot timer so no delayed shot or state change fires after leaving.
			EG_Core.GetInstance().StopTimerWithID(_timerAttackId);
			_timerAttackId = 0;
			
			_combatComponent.DoStopAttack();

			_animationsBoss.AnimIsBlocking = false;
			// Animations are stopped and the movement parameters zeroed so no shooting or walking
			// pose carries into the next state.
			_animationsBoss.StopAnimations();
			_animationsBoss.SetMovement(0f);
			_animationsBoss.SetMovementMultiplier(0f);
			
			base.OnExitState();
		}

		public override void OnDestroy()
		{
			_movementBase = null;
			_combatComponent = null;
			_animationAtk = null;
			_animationAtk2 = null;
			_animationsBoss = null;
			
			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(_timerAttackId);
			}
			
			base.OnDestroy();
		}

		private void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

			var dir = aiState.EntityBehaviour.GetTarget.position;
			_movementBase.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, dir, _rotateSpeed);

			// Turning continues while a shot is in progress; only starting a new shot is blocked.
			if (ActionInProgress) return;
			
			// Both the weapon check and a non-blocking animation are required; otherwise the shot
			// waits for a later Execute.
			if (_combatComponent.CheckAttack(_combatComponent.GetCurrentWeaponId) && !_animationsBoss.AnimIsBlocking)
			{
				DoAttack();
			}
		}

		private void DoAttack()
		{
			// Counted before firing; with the test in EndAttack, a total of 3 gives 3 shots before
			// the switch.
			_currentAttack++;
			
			ActionInProgress = true;
			
			_animationsBoss.PlayAnimationLeft(_animationAtk);
			_animationsBoss.PlayAnimationRight(_animationAtk2);

			// The fire delay comes from the left animation alone, even though the right one plays
			// at the same time.
			_timerAttackId = EG_Core.GetInstance().StartTimerId(_animationAtk.OffsetAnimation, this, AfterAnimDone =>
			{
				(AfterAnimDone.Context as AiActionAttackSpiderTankBossAttack)?.AttackAfterAnimation();
			});
		}

		private void AttackAfterAnimation()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;
			
			// The target is read when the timer fires, so the shot uses its position at that
			// moment.
			_combatComponent.DoAttackWithTarget(aiState.EntityBehaviour.GetTarget);

			_timerAttackId = EG_Core.GetInstance().StartTimerId(0.2f, this, cacheAction =>
			{
				(cacheAction.Context as AiActionAttackSpiderTankBossAttack)?.EndAttack();
			});
		}

		private void EndAttack()
		{
			// With a total of 0 or 1, the first shot already reaches the test, so the volley ends
			// after one shot.
			if (_currentAttack >= _totalAttacks)
			{
				_currentAttack = 0;
				_msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterShootGun");
				EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, _msgChangeState);
				return;
			}
			
			// Clearing the flag lets the next Execute start another shot; when the volley ends,
			// the flag stays set until the state is re-entered.
			ActionInProgress = false;
		}		
	}
}
