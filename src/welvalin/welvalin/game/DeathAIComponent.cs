/*
 * Runs an AI enemy's death. It stops the enemy's behaviour, movement, collision and attacks and
 * plays the first death animation, then schedules removal when a death animation ends.
 * InitComponent must run before IExecute, because it caches the EntityController, the combat and
 * animation components and the two death animation entries. Death posts the remove-from-scene
 * message at once. OnAnimationHashEnded then starts two timers: one parks the entity off screen
 * after 0.2 s, and the other posts the remove-enemy message with killer, score and count at 0.3 s.
 * IReset and IDestroy detach the animation listener and stop both timers.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class DeathAIComponent : DeathComponent
    {
        private EntityController entity;

        private uint timerId;
        private uint timerDisabledId;

        private AnimationsParseJsonData animationDeath1Data;
        private AnimationsParseJsonData animationDeath2Data;
        private CharacterAnimationsBase characterAnimationsBase;

        private CombatComponent combatComponent;

        private EG_MessageRemoveEnemy messageRemoveEnemy = new EG_MessageRemoveEnemy();
        private EG_MessageRemoveEnemyFromScene messageRemoveEnemyFromScene = new EG_MessageRemoveEnemyFromScene();

        public DeathAIComponent() : base()
        {

        }

        /// <summary>
        /// Copies fields by reference, so the clone shares the entity, the animation data and the
        /// message objects with the source and takes over its timer ids.
        /// </summary>
        public DeathAIComponent(DeathAIComponent data) : base(data)
        {
            entity = data.entity;

            timerId = data.timerId;
            timerDisabledId = data.timerDisabledId;

            animationDeath1Data = data.animationDeath1Data;
            animationDeath2Data = data.animationDeath2Data;
            messageRemoveEnemy = data.messageRemoveEnemy;

            characterAnimationsBase = data.characterAnimationsBase;

            messageRemoveEnemyFromScene = data.messageRemoveEnemyFromScene;
            combatComponent = data.combatComponent;
        }

        /// <summary>
        /// Ignores value; the base parameterless constructor runs and the field initializers still
        /// create both messages.
        /// </summary>
        public DeathAIComponent( int value)
        {
            
        }

        public override DeathComponent Clone()
        {
            return new DeathAIComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components, args);

            entity = transform.gameObject.GetComponent<EntityController>();

            // There is no break, so if several components match a type, the last one is kept.
            for (int i = 0; i < entity.GetIComponents.Count; ++i)
            {
                if (entity.GetIComponents[i] is CombatComponent)
                {
                    combatComponent = entity.GetIComponents[i] as CombatComponent;
                }

                if (entity.GetIComponents[i] is CharacterAnimationsBase)
                {
                    characterAnimationsBase = entity.GetIComponents[i] as CharacterAnimationsBase;

                    // Animation entries are looked up only while null, so a clone that copied
                    // them, or a repeated InitComponent, keeps the first lookup.
                    if (animationDeath1Data == null)
                    {
                        animationDeath1Data = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationDead1);
                    }

                    if (animationDeath2Data == null)
                    {
                        animationDeath2Data = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationDead2);
                    }
                }
            }
        }

        public override void IDestroy()
        {
            base.IDestroy();

            if(characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }

            // The singleton is checked first, which IReset does not do, so IDestroy can run when
            // no EG_Core instance exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerDisabledId);
            }
        }

        public override void IReset()
        {
            base.IReset();

            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }

            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerDisabledId);
        }

        public override void IExecute()
        {
            base.IExecute();

            canExecuteComponent = true;
            Death();
        }

        private void Death()
        {
            if (entity.GetBehaviour != null)
            {
                entity.GetBehaviour.Stop();
            }

            // Passes minus twice the current health to SetData: with 40 health it sends -80.
            int healthToRemove = healthComponent.GetHealth * 2;
            healthComponent.SetData(-healthToRemove);

            // Every movement component is stopped and loses gravity and its collider, unlike
            // MoveOutsideScreen, which uses only the first one.
            for (int i = 0; i < entity.GetIComponents.Count; ++i)
            {
                if(entity.GetIComponents[i] is MovementBaseComponent)
                {
                    MovementBaseComponent movementBaseComponent = entity.GetIComponents[i] as MovementBaseComponent;
                    movementBaseComponent.IStop();
                    movementBaseComponent.DisableGravity();
                    movementBaseComponent.EnableDisableCollider(false);
                }
            }

            combatComponent.DoStopAttack();

            // Subscribing before the death animation starts lets OnAnimationHashEnded see it end;
            // the handler unsubscribes itself.
            characterAnimationsBase.onAnimationEnded += OnAnimationHashEnded;

            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationStun, false);
            entity.GetCharacterVisuals.PlayDeadSound();

            if(characterAnimationsBase != null)
            {
                characterAnimationsBase.SetMovement(0);
                characterAnimationsBase.StopAnimations();
                characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationStun, false);
                characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, false);

                // PlayDeathAnimation always plays the first death animation, while the end handler
                // accepts the hash of either animation.
                PlayDeathAnimation();
            }
        }

        private void PlayDeathAnimation()
        {
            // The entity id fills both values. This removal message goes out when the animation
            // starts; the RemoveEnemy message follows only after the timers.
            messageRemoveEnemyFromScene.SetData(entity.IGetId, entity.IGetId);
            EG_MessagesController<EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, messageRemoveEnemyFromScene);

            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
            characterAnimationsBase.PlayAnimation(animationDeath1Data);
        }

        private void MoveOutsideScreen()
        {
            // Only the first movement component is reset off screen; after that the animation is
            // disabled and health is reset.
            for (int i = 0; i < entity.GetIComponents.Count; ++i)
            {
                if (entity.GetIComponents[i] is MovementBaseComponent)
                {
                    MovementBaseComponent movementBaseComponent = entity.GetIComponents[i] as MovementBaseComponent;
                    movementBaseComponent.ResetOutsideScreen();
                    break;
                }
            }

            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.EnableAnimation(false);
            }
            healthComponent.IReset();
        }

        private void DisableAfterTimer()
        {
            // Reports the killer id, the score from the visuals and countThisEnemy, again with the
            // entity id in both id slots.
            messageRemoveEnemy.SetData(entity.IGetId, entity.IGetId, killerId, entity.GetCharacterVisuals.GetScore, countThisEnemy);
            EG_MessagesController<EG_MessageRemoveEnemy>.Post((int)GameEnums.MessageTypes.RemoveEnemy, messageRemoveEnemy);
        }

        private void OnAnimationHashEnded(int hash)
        {
            // The end of either death animation starts the sequence; when other animations end,
            // nothing happens and the listener stays attached.
            if (animationDeath1Data.Hash == hash || animationDeath2Data.Hash == hash)
            {
                entity.GetCharacterVisuals.SetDeathFX();

                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;

                // Each timer gets this as its Context and casts it back, so the lambdas capture
                // nothing. The 0.2 s timer parks the entity and the 0.3 s timer posts RemoveEnemy
                // 0.1 s later; both ids are kept so IReset and IDestroy can stop them.
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(
                    0.2f,
                    this,
                    (EG_Timer cacheAction) =>
                    {
                        ((DeathAIComponent)cacheAction.Context).MoveOutsideScreen();
                    }
                );

                timerDisabledId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(
                    0.3f,
                    this,
                    (EG_Timer cacheAction) =>
                    {
                        ((DeathAIComponent)cacheAction.Context).DisableAfterTimer();
                    }
                );
            }
        }
    }
}
