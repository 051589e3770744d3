/*
 * Runs a boss's shield stun attack: the boss halts, waits _timeToStart seconds, then plays a
 * charge animation with a build-up effect. When a ShieldAttackDone message arrives, it looks for a
 * target within _radiusToCheck on the configured layer and, if one is found, applies a stun
 * modifier to it. It then requests "LogicAfterStunAttack" after _timeToStart if the stun landed,
 * or after 0.1 s if it missed. _canAttack gates the charge: it is false on entry, set by the
 * RaiseShield timer, and cleared as soon as the charge starts. The ShieldAttackDone observer
 * exists only between OnEnterState and OnExitState or OnDestroy.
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
	public class AiActionAttackMeleeBossStunAttack : AiBaseAction
	{
		/// <summary>
		/// Read from the "TimeToShow" key; it serves both as the delay before charging and as the
		/// delay after a stun lands.
		/// </summary>
		private readonly float _timeToStart;
		private readonly float _radiusToCheck;
		/// <summary>
		/// Resolved by name through InspectorStorage; applied to the raycast component just before
		/// each overlap test.
		/// </summary>
		private readonly LayerMask _targetLayerMask;

		private MovementBaseComponent _movementBase;
		private CombatComponent _combatComponent;
		
		/// <summary>
		/// Two timer ids are kept so the start delay and any attack timer can be cancelled
		/// independently on exit and destroy.
		/// </summary>
		private uint _timerAttackId;
		private uint _timerStartId;
		private AnimationsParseJsonData _animationShoot;
		private float _rotateSpeed;

		private ShieldHitBossMeleeComponent _hitBossMeleeComponent;
		
		private int _handlerId;

		private CharacterAnimationsMeleeBoss _animationsBoss;
		/// <summary>
		/// The stun attribute is truncated to a whole number, so 2.9 becomes 2.
		/// </summary>
		private int _timeStunned;
		private Modifier _modifierStun;
		private bool _canAttack = true;
		private readonly EG_MessageFX _messageHitFx = new EG_MessageFX();
		private readonly EG_MessageChangeAiState _msgChangeState = new EG_MessageChangeAiState();
		/// <summary>
		/// A single effect instance is reused for every hit; AttackAfterEffect calls Reset and Init
		/// before each use.
		/// </summary>
		private readonly StunModifierEffect _stunEffect = new StunModifierEffect();

		public AiActionAttackMeleeBossStunAttack()
		{
		}

		public AiActionAttackMeleeBossStunAttack(List<string> parameters) : base(parameters)
		{
			_timeToStart = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);
			_radiusToCheck = float.Parse(this.parameters["RadiusToCheck"].ToString(), CultureInfo.InvariantCulture);
			string targetLayer = this.parameters["TargetLayer"].ToString();
			_targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(targetLayer);
		}

		public override void Execute()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;
			
			Attack();
		}

		public override void OnEnterState()
		{
			base.OnEnterState();
			
			_canAttack = false;
			
			EG_MessagesController<EG_MessageBossShieldAttackDone>.AddObserver((int)GameEnums.MessageTypes.ShieldAttackDone, OnAttackEnded);
			
			// Runs once, while _movementBase is null; the modifier created here belongs to the
			// boss until AttackAfterEffect re-initializes it for the target.
			if (_movementBase == null)
			{
				_timeStunned = (int)aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.StunAttr);
				_modifierStun = AttributesAndModifiersController.CreateModifier(IdGenerator.GetNewUId(), aiState.EntityBehaviour.GetEntity.GetData.GetUniqueId, _timeStunned, GameEnums.AttributeFormulas.Addition, 0f, GameEnums.AttributeType.StunAttr, true, null);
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
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is ShieldHitBossMeleeComponent hitComponent)
					{
						_hitBossMeleeComponent = hitComponent;
					}
					if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsMeleeBoss anims)
					{
						_animationsBoss = anims;
						_animationShoot = _animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationSecondaryShoot);
					}
				}
			}

			// Cached on first entry as the rotation attribute plus 3, so 10 gives 13.
			if (_rotateSpeed <= 0)
			{
				_rotateSpeed = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RotationAttr);
				_rotateSpeed += 3f;
			}
			
			// Attacks, shield hits and movement are halted for the wind-up; OnAttackEnded restarts
			// the shield hit component.
			_combatComponent.DoStopAttack();
			_hitBossMeleeComponent.IStop();
			_movementBase.IStop();

			
			aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundAction();
			// After _timeToStart seconds, RaiseShield enables the charge on the next Execute.
			_timerStartId = EG_Core.GetInstance().StartTimerId(_timeToStart, this, cacheAction =>
			{
				(cacheAction.Context as AiActionAttackMeleeBossStunAttack)?.RaiseShield();
			});
		}

		public override void OnExitState()
		{
			// Unlike OnAttackEnded, this does not clear AnimIsBlocking.
			_animationsBoss.ResetAllAnimationParameters();
			
			EG_MessagesController<EG_MessageBossShieldAttackDone>.RemoveObserver((int)GameEnums.MessageTypes.ShieldAttackDone, OnAttackEnded);

			// Both pending timers are stopped so neither RaiseShield nor the state change fires
			// after leaving.
			EG_Core.GetInstance().StopTimerWithID(_timerAttackId);
			EG_Core.GetInstance().StopTimerWithID(_timerStartId);
			
			_combatComponent.DoStopAttack();
			
			_animationsBoss.SetMovement(0f);
			_animationsBoss.SetMovementMultiplier(0f);
			
			base.OnExitState();
		}

		public override void OnDestroy()
		{
			EG_MessagesController<EG_MessageBossShieldAttackDone>.RemoveObserver((int)GameEnums.MessageTypes.ShieldAttackDone, OnAttackEnded);
			
			if (_animationsBoss != null)
			{
				_animationsBoss.ResetAllAnimationParameters();
			}
			
			// The shared stun effect is released along with the component references.
			_stunEffect.Destroy();
			
			_modifierStun = null;
			
			_movementBase = null;
			_animationShoot = null;
			_hitBossMeleeComponent = null;
			_combatComponent = null;

			
			if (EG_Core.GetInstance() != null)
			{
				EG_Core.GetInstance().StopTimerWithID(_timerAttackId);
				EG_Core.GetInstance().StopTimerWithID(_timerStartId);
			}
			
			base.OnDestroy();
		}

		private void RaiseShield()
		{
			_canAttack = true;
		}

		private void Attack()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return;

			var dir = aiState.EntityBehaviour.GetTarget.position;
			// Turning happens on every call, before and after the charge, and uses the overload
			// without a rotation pivot.
			_movementBase.RotateToDirectionFromPosition(dir, _rotateSpeed);

			if (!_canAttack) return;

			// Every build-up effect message carries this same handler id.
			_handlerId = 99999999;
			_messageHitFx.SetData((int)GameEnums.MessageTypes.BuildUpCharge, aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition, aiState.EntityBehaviour.GetEntity.IGetTransform, _handlerId);
			EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BuildUpCharge, _messageHitFx);
			
			// Cleared before playing, so each RaiseShield allows exactly one charge.
			_canAttack = false;
			
			// The animation stays blocking until OnAttackEnded clears it.
			_animationsBoss.AnimIsBlocking = true;
			_animationsBoss.PlayAnimation(_animationShoot);
		}
		
		private void OnAttackEnded(EG_MessageBossShieldAttackDone message)
		{
			_animationsBoss.AnimIsBlocking = false;
			
			// A landed stun waits _timeToStart before the state change; a miss or a dead boss
			// waits only 0.1 s.
			if (AttackAfterEffect())
			{
				_timerStartId = EG_Core.GetInstance().StartTimerId(_timeToStart, this, cacheAction =>
				{
					(cacheAction.Context as AiActionAttackMeleeBossStunAttack)?.OnChangeStateAfterAttack();
				});
			}
			else
			{
				_timerStartId = EG_Core.GetInstance().StartTimerId(0.1f, this, cacheAction =>
				{
					(cacheAction.Context as AiActionAttackMeleeBossStunAttack)?.OnChangeStateAfterAttack();
				});
			}
			
			_canAttack = false;

			_animationsBoss.ResetAllAnimationParameters();
			_hitBossMeleeComponent.IStart();
		}

		private bool AttackAfterEffect()
		{
			if (aiState.EntityBehaviour.GetEntity.IGetIsDead) return false;

			// The layer is set before the overlap test so only targets on that layer count.
			aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(_targetLayerMask);
			if (!aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(_radiusToCheck))
				return false;
			
			var targetEntity = aiState.EntityBehaviour.GetTarget.GetComponent<EntityController>();
			
			_stunEffect.Reset();
			_stunEffect.Init(targetEntity);

			// The modifier is re-initialized for the target's id with the stun effect attached,
			// keeping the id it was created with.
			_modifierStun.Init(
				_modifierStun.Id,
				targetEntity.GetData.GetUniqueId,
				_timeStunned, 
				0f, 
				GameEnums.AttributeFormulas.Addition, 
				GameEnums.AttributeType.StunAttr,
				true,
				_stunEffect
				);

			// The modifier is added and then executed immediately.
			targetEntity.GetData.GetAttributesController.AddModifier(_modifierStun, true);
			targetEntity.GetData.GetAttributesController.ExecuteModifier(_modifierStun);

			return true;
		}
		
		private void OnChangeStateAfterAttack()
		{
			_msgChangeState.SetData(aiState.EntityBehaviour.GetEntity.IGetId, "LogicAfterStunAttack");
			EG_MessagesController<EG_MessageChangeAiState>.Post((int)GameEnums.MessageTypes.ChangeAiState, _msgChangeState);
		}
	}
}
