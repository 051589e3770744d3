/*
 * Runs a robot enemy's death with a dissolve effect. Besides stopping behaviour, movement,
 * collision and attacks, it clears animation parameters, shows an electric effect and plays a
 * death animation chosen from the hit direction. Two processes then run in parallel: a
 * self-rescheduling timer loop that raises each renderer's "_DissolveAmount", and the wait for the
 * death animation to end. The flags endDissolve and animationEnded let whichever process finishes
 * second call MoveOutsideScreen, which posts the remove-enemy message and resets health.
 * InitComponent must run first; IStop cancels the pending dissolve tick and IReset clears the
 * flags.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.game
{
    [Serializable]
    public class DeathAIRobotComponent : DeathComponent
    {
        private EntityController entity;
        
        private AnimationsParseJsonData animationDeath1Data;
        private AnimationsParseJsonData animationDeath2Data;
        /// <summary>
        /// endDissolve becomes true once the dissolve reaches its threshold, animationEnded becomes
        /// true once a death animation ends, and sliceAmount is the dissolve value written to the
        /// materials.
        /// </summary>
        private bool endDissolve;
        private float sliceAmount;
        private bool animationEnded;
        private CharacterAnimationsBase characterAnimationsBase;

        private CombatComponent combatComponent;

        private EG_MessageRemoveEnemy messageRemoveEnemy = new EG_MessageRemoveEnemy();
        private EG_MessageRemoveEnemyFromScene messageRemoveEnemyFromScene = new EG_MessageRemoveEnemyFromScene();

        private uint timerId;
        public DeathAIRobotComponent() : base()
        {
        }

        /// <summary>
        /// Copies by reference, so the clone shares the entity, animation data and messages, and
        /// starts with the source's dissolve state.
        /// </summary>
        public DeathAIRobotComponent(DeathAIRobotComponent data) : base(data)
        {
            entity = data.entity;

            animationDeath1Data = data.animationDeath1Data;
            animationDeath2Data = data.animationDeath2Data;
            messageRemoveEnemy = data.messageRemoveEnemy;

            endDissolve = data.endDissolve;
            sliceAmount = data.sliceAmount;
            animationEnded = data.animationEnded;

            characterAnimationsBase = data.characterAnimationsBase;

            messageRemoveEnemyFromScene = data.messageRemoveEnemyFromScene;

            combatComponent = data.combatComponent;
        }

        public DeathAIRobotComponent(int value)
        {
            
        }

        public override DeathComponent Clone()
        {
            return new DeathAIRobotComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components, args);

            entity = transform.gameObject.GetComponent<EntityController>();


            for (int i = 0; i < entity.GetIComponents.Count; ++i)
            {
                if (entity.GetIComponents[i] is CombatComponent)
                {
                    combatComponent = entity.GetIComponents[i] as CombatComponent;
                }

                if (entity.GetIComponents[i] is CharacterAnimationsBase)
                {
                    characterAnimationsBase = entity.GetIComponents[i] as CharacterAnimationsBase;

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

        public override void IReset()
        {
            base.IReset();

            if(characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }

            // Restores the same starting values that Death sets before the dissolve begins.
            endDissolve = true;
            sliceAmount = 0;
            animationEnded = false;
        }

        public override void IExecute()
        {
            base.IExecute();

            canExecuteComponent = true;
            Death();
        }

        public override void IStop()
        {
            base.IStop();

            // timerId always holds the latest pending dissolve tick, because each tick replaces
            // it, so stopping it ends the loop.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }
        }

        private void Death()
        {
            if (entity.GetBehaviour != null)
            {
                entity.GetBehaviour.Stop();
            }

            endDissolve = true;
            sliceAmount = 0;
            animationEnded = false;

            entity.SetIsPaused(false);

            // Passes minus twice the current health to SetData, for example -60 for 30 health.
            int healthToRemove = healthComponent.GetHealth * 2;
            healthComponent.SetData(-healthToRemove);

            for (int i = 0; i < entity.GetIComponents.Count; ++i)
            {
                if (entity.GetIComponents[i] is MovementBaseComponent)
                {
                    MovementBaseComponent movementBaseComponent = entity.GetIComponents[i] as MovementBaseComponent;
                    movementBaseComponent.IStop();
                    movementBaseComponent.DisableGravity();
                    movementBaseComponent.EnableDisableCollider(false);
                }
            }

            combatComponent.DoStopAttack();


            entity.GetCharacterVisuals.PlayDeadSound();
            entity.GetCharacterVisuals.HideShield();
            characterAnimationsBase.ResetAllAnimationParameters();
            characterAnimationsBase.StopAllAnimationsParameters();
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationStun, false);
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
            characterAnimationsBase.StopAnimations();
            entity.GetCharacterVisuals.SetElectricFX();

            characterAnimationsBase.onAnimationEnded += OnAnimationHashEnded;

            // Both start in the same call: the animation plays and the dissolve loop runs its
            // first tick right away.
            PlayDeathAnimation();

            Dissolve();
        }


        private void PlayDeathAnimation()
        {
            messageRemoveEnemyFromScene.SetData(entity.IGetId, entity.IGetId);
            EG_MessagesController<EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, messageRemoveEnemyFromScene);

            // Mathf.Sign returns 1 for zero and for positive values, so a hit normal with z >= 0
            // plays the second death animation and a negative z plays the first.
            if (Mathf.Sign(hitComponent.NormalHit.z) == 1)
            {
                characterAnimationsBase.PlayAnimation(animationDeath2Data);
            }
            else
            {
                characterAnimationsBase.PlayAnimation(animationDeath1Data);
            }
        }

        /// <summary>
        /// Moves nothing: it clears EndShoot, posts RemoveEnemy with the killer id, score and
        /// countThisEnemy, and resets health.
        /// </summary>
        private void MoveOutsideScreen()
        {
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, false);
            messageRemoveEnemy.SetData(entity.IGetId, entity.IGetId, killerId, entity.GetCharacterVisuals.GetScore, countThisEnemy);
            EG_MessagesController<EG_MessageRemoveEnemy>.Post((int)GameEnums.MessageTypes.RemoveEnemy, messageRemoveEnemy);

            healthComponent.IReset();
        }

        private void OnAnimationHashEnded(int hash)
        {
            if (animationDeath1Data.Hash == hash || animationDeath2Data.Hash == hash)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;

                animationEnded = true;
                entity.GetCharacterVisuals.HideShield();

                // If the dissolve already finished, this path ends the death and clears
                // animationEnded, so a later tick does not also call FinishDeath. Otherwise
                // animationEnded stays true and the loop finishes the death once the threshold is
                // reached.
                if (endDissolve)
                {
                    animationEnded = false;
                    MoveOutsideScreen();
                }
            }
        }

        /// <summary>
        /// Called from the loop when the dissolve ends after the animation; removing the listener
        /// again does nothing if the handler already removed it.
        /// </summary>
        private void FinishDeath()
        {
            entity.GetCharacterVisuals.HideShield();

            characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;

            MoveOutsideScreen();
        }

        void Dissolve()
        {
            // Cleared first, so the end check in the loop cannot pass before this dissolve has
            // reached the threshold.
            endDissolve = false;
            RecursiveDissolve();
        }

        void RecursiveDissolve()
        {
            // The loop stops without finishing once canExecuteComponent is false.
            if (!canExecuteComponent)
                return;

            if (endDissolve && animationEnded)
            {
                FinishDeath();
                return;
            }

            // The next tick is scheduled before the amount is raised, so a tick that reaches the
            // threshold still leaves one pending tick, and that tick checks whether the animation
            // has ended.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(
                0.05f,
                this,
                (EG_Timer cacheAction) =>
                {
                    ((DeathAIRobotComponent)cacheAction.Context).RecursiveDissolve();
                }
            );

            // Grows by the frame's deltaTime, not by the 0.05 s timer interval: with a deltaTime
            // of 0.02 and a dissolve speed of 1.5, each tick adds 0.03, so 0.98 is reached after
            // 33 ticks, roughly 1.65 s.
            sliceAmount += Time.deltaTime * entity.GetCharacterVisuals.GetDissolveSpeed;

            for (int i = 0; i < entity.GetCharacterVisuals.GetRenderers.Length; ++i)
            {
                entity.GetCharacterVisuals.GetRenderers[i].material.SetFloat("_DissolveAmount", sliceAmount);

                // The value is read back from the material. The first renderer at 0.98 or above
                // ends the tick, so later renderers are not updated in that tick.
                if (entity.GetCharacterVisuals.GetRenderers[i].material.GetFloat("_DissolveAmount") >= 0.98f)
                {
                    endDissolve = true;
                    return;
                }
            }
        }
    }
}
