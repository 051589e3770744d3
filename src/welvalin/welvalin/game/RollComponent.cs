/*
 * Runs a dodge roll for an entity. When allowed, it blocks other animations, shrinks the capsule
 * collider, plays the roll clip, hides the combat component's weapons and effects, and posts a
 * movement boost message carrying the rolling-speed attribute. Three delayed callbacks undo this
 * in stages: a timer at the clip's offset restores weapons, collider and a boost of 1; the stamina
 * HUD's callback allows rolling again; and a 3.5 second backup timer restores the state if rolling
 * is still disabled. InitComponent must run before ISetData supplies the CombatComponent, and both
 * must run before IExecute.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;
using System.Collections.Generic;

namespace welvalin.welvalin.game
{
    public class RollComponent : BaseComponent
    {
        AnimationsParseJsonData animationRollData                       = null;
        CharacterVisualsGameobject characterVisualsAttachedGO           = null;
        CharacterAnimationsBase characterAnimationsBase                 = null;
        CombatComponent combat                                          = null;
        CapsuleCollider collider                                        = null;

        /// <summary>
        /// Height and center captured in InitComponent so RestoreCollider can undo ResizeCollider
        /// exactly.
        /// </summary>
        float initialColliderSize                                       = 0.0f;
        Vector3 initialColliderCenter;
        /// <summary>
        /// Set to false by IExecute until OnRollFinished or the backup check sets it back;
        /// ICanExecute refuses while it is false.
        /// </summary>
        bool canRoll                                                    = true;
        float rollingSpeed                                              = 0.0f;
        /// <summary>
        /// Ids returned by StartTimerId, kept so the pending callbacks can be stopped on reset, on
        /// destroy or by a new roll.
        /// </summary>
        uint timerRollAnimationId                                       = 0;
        uint timerBackupId                                              = 0;
        //
        // Core
        //
        EG_MessageSetBoostMovement messageSetBoostMovement              = new EG_MessageSetBoostMovement();

        public override void InitComponent(Transform transform,
                                           EntityData data,
                                           List<BaseComponent> components,
                                           params object[] args)
        {
            entityId                    = data.GetUniqueId;

            // Assumes the GameObject has a CapsuleCollider; the roll changes its height and center
            // directly.
            collider                    = transform.GetComponent<CapsuleCollider>();
            initialColliderSize         = collider.height;
            initialColliderCenter       = collider.center;

            EntityController entityController = transform.gameObject.GetComponent<EntityController>();

            for (int i = 0; i < components.Count; i++)
            {
                BaseComponent baseComponent = components[i];

                if (baseComponent is CharacterAnimationsBase)
                {
                    characterAnimationsBase = baseComponent as CharacterAnimationsBase;
                    // The roll clip is looked up only once, so a later CharacterAnimationsBase in
                    // the list does not replace it.
                    if (animationRollData == null)
                    {
                        animationRollData = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationRoll);
                    }
                }
            }

            characterVisualsAttachedGO               = entityController.GetCharacterVisuals;
            // Boost factor posted while rolling; a factor of 1.0 is posted to end the boost.
            rollingSpeed                             = data.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RollingSpeedAttr);
        }

        public override void IDestroy()
        {
            if (EG_Core.GetInstance() != null)
            {
                EG_Core.GetInstance().StopTimerWithID(timerRollAnimationId);
                EG_Core.GetInstance().StopTimerWithID(timerBackupId);
            }

            canRoll                         = true;
        }

        public override void IGamePaused(bool ispaused)
        {
            base.IGamePaused(ispaused);

            // Only on pause: posting a factor of 1 drops the roll boost, and nothing is posted
            // when the game resumes.
            if (ispaused)
            {
                messageSetBoostMovement.SetData(entityId, 1.0f);
                EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
            }
        }

        public override void ISetData(params object[] args)
        {
            base.ISetData(args);

            for (int i = 0; i < args.Length; i++)
            {
                object arg = args[i];
                if (arg is CombatComponent)
                {
                    combat = arg as CombatComponent;
                }
            }
        }

        public override bool IIsBusy()
        {
            return animationRollData.AnimationIsPlaying;
        }

        public override void IReset()
        {
            base.IReset();

            // A roll in progress is undone first, so weapons, effects, collider and boost are
            // restored before the timers that would have done it are stopped.
            if (canRoll == false)
            {
                OnRollAnimationEnded();
            }

            canRoll                     = true;

            EG_Core.GetInstance().StopTimerWithID(timerRollAnimationId);
            EG_Core.GetInstance().StopTimerWithID(timerBackupId);
        }

        public override bool ICanExecute()
        {
            // Execute external inputs
            if (canExecuteComponent == false)
            {
                return false;
            }

            if (canRoll == false)
            {
                return false;
            }

            return true;
        }

        public override void IExecute()
        {
            canRoll = false;
            characterAnimationsBase.AnimIsBlocking = true;
            characterAnimationsBase.StopAnimations();

            // The collider is shrunk here and restored by OnRollAnimationEnded or by the backup
            // check.
            ResizeCollider();
            AnimationRoll();

            combat.HideEffects();
            combat.HideAllWeapons();

            // A backup timer left over from an earlier roll is stopped before a new one is
            // started.
            EG_Core.GetInstance().StopTimerWithID(timerBackupId);

            messageSetBoostMovement.SetData(entityId, rollingSpeed);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);

            // The callback reaches this instance through the context passed as this. After the
            // clip's OffsetAnimation seconds it ends the boost and restores weapons and collider,
            // but leaves canRoll false.
            timerRollAnimationId        = EG_Core.GetInstance().StartTimerId(animationRollData.OffsetAnimation, this, (cacheAction => { (cacheAction.Context as RollComponent).OnRollAnimationEnded(); }));
            // The HUD gets 0.3 and the clip length minus 0.35 seconds; for a 1.0 second clip that
            // is 0.65. Its callback, OnRollFinished, is the normal path that allows the next roll.
            characterVisualsAttachedGO.UseStaminaHudViewUI(0.3f, animationRollData.AnimationLength - 0.35f, OnRollFinished);
            // If canRoll is still false 3.5 seconds later, CheckToRestoreRollAfterTime restores
            // the state itself.
            timerBackupId               = EG_Core.GetInstance().StartTimerId(3.5f, this, (cacheAction => { (cacheAction.Context as RollComponent).CheckToRestoreRollAfterTime(); }));
        }

        void OnRollAnimationEnded()
        {
            characterAnimationsBase.AnimIsBlocking = false;
            messageSetBoostMovement.SetData(entityId, 1.0f);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
            combat.ShowCurrentWeapon();
            combat.ShowEffects();
            RestoreCollider();
        }

        void CheckToRestoreRollAfterTime()
        {
            // Backup path. It does nothing once a roll has been released. Unlike
            // OnRollAnimationEnded, it does not show weapons or effects again.
            if (canRoll)
            {
                return;
            }

            characterAnimationsBase.AnimIsBlocking = false;
            messageSetBoostMovement.SetData(entityId, 1.0f);
            EG_MessagesController<EG_MessageSetBoostMovement>.Post((int)GameEnums.MessageTypes.SetRollingBoostSpeed, messageSetBoostMovement);
            RestoreCollider();
            canRoll = true;
        }

        void ResizeCollider()
        {
            // Scaling is relative to the current height, so it relies on RestoreCollider having
            // run since the previous shrink; a height of 2 becomes 0.4.
            collider.height            *= 0.2f;
            // The vector only serves as a holder, since all three components are overwritten. This
            // gives a center of (0, center.y × 0.25, 0); for example, a center height of 1.0
            // becomes 0.25.
            Vector3 colliderSize        = collider.bounds.size;
            colliderSize.x              = 0.0f;
            colliderSize.y              = collider.center.y * 0.25f;
            colliderSize.z              = 0.0f;
            collider.center             = colliderSize;
        }

        void RestoreCollider()
        {
            collider.height             = initialColliderSize;
            collider.center             = initialColliderCenter;
        }

        void AnimationRoll()
        {
            characterAnimationsBase.PlayAnimation(animationRollData);
        }

        void OnRollFinished()
        {
            canRoll                     = true;
        }
    }
}
