/*
 * Runs the death of a robot enemy whose kill also posts an achievement message. InitComponent
 * caches the entity, its combat and animation components and two death clips. IExecute calls
 * Death, which halts behaviour, movement, attacks and animations, posts the achievement and
 * scene-removal messages, starts a death clip chosen by hit direction and begins a timer-driven
 * dissolve. The clip-end handler and the dissolve loop share the endDissolve and animationEnded
 * flags, and whichever of the two finishes second calls MoveOutsideScreen, which posts RemoveEnemy
 * and resets health. IStop cancels the pending dissolve tick.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using welvalin.welvalin.parsedata;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class DeathAIRobotComponentAchievement : DeathComponent
    {
        private EntityController entity;
        /// <summary>
        /// Both death clips are looked up in InitComponent only while these fields are null, so an
        /// instance built by the copy constructor keeps the source's clips.
        /// </summary>
        private AnimationsParseJsonData animationDeath1Data;
        private AnimationsParseJsonData animationDeath2Data;
        /// <summary>
        /// endDissolve turns true once a renderer's _DissolveAmount reaches 0.98, and
        /// animationEnded turns true once a death clip ends; the death finishes only when both have
        /// happened.
        /// </summary>
        private bool endDissolve;
        /// <summary>
        /// Dissolve progress written to every renderer's _DissolveAmount; Death and IReset set it
        /// back to 0.
        /// </summary>
        private float sliceAmount;
        private bool animationEnded;
        private CharacterAnimationsBase characterAnimationsBase;
        private CombatComponent combatComponent;
        /// <summary>
        /// Id of the most recently scheduled dissolve tick, kept so IStop can cancel it.
        /// </summary>
        private uint timerId;

        private EG_MessageRemoveEnemy messageRemoveEnemy = new EG_MessageRemoveEnemy ();
        private EG_MessageRemoveEnemyFromScene messageRemoveEnemyFromScene = new EG_MessageRemoveEnemyFromScene();
        private EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked ();


    public DeathAIRobotComponentAchievement(){
    }

        /// <summary>
        /// Copies every field from the source, including the cached entity and components, so a
        /// clone refers to the same objects until its own InitComponent reassigns them.
        /// </summary>
        public DeathAIRobotComponentAchievement(DeathAIRobotComponentAchievement data) : base(data){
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
            timerId = data.timerId;
            messageAchievementUnlocked  = data.messageAchievementUnlocked;
        }

        public DeathAIRobotComponentAchievement(int value){
        }

        public override DeathComponent Clone()
        {
            return new DeathAIRobotComponentAchievement(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components, args);

            // Every later step reads components and visuals through this controller, so
            // InitComponent must run before IExecute.
            entity = transform.gameObject.GetComponent<EntityController>();

            // The achievement message is filled once here, and the same instance is posted again
            // on each death.
            messageAchievementUnlocked.SetData(0, Constants.NakedStrings.Kill10Achievement, Constants.NakedStrings.None, false);

            // When several components match a type, the last one in the list wins because each
            // match overwrites the field.
            for (int i = 0; i < entity.GetIComponents.Count; i++)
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

        /// <summary>
        /// Removes the clip-end handler so a reused instance does not react to a clip from an
        /// earlier death, and restores the idle flag values that Death also writes.
        /// </summary>
        public override void IReset()
        {
            base.IReset();

            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }

            endDissolve = true;
            sliceAmount = 0;
            animationEnded = false;
        }

        public override void IExecute()
        {
            base.IExecute();
            // RecursiveDissolve checks this flag on every tick and stops rescheduling itself once
            // it is false.
            canExecuteComponent = true;
            Death();
        }
        public override void IStop()
        {
            base.IStop();
            
            //Stops timers when this component is stopped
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

            // SetData receives minus twice the current health: a health of 30 is passed as -60.
            int amount = healthComponent.GetHealth * 2;
            healthComponent.SetData(-amount);

            // Every movement component is stopped and loses gravity and its collider for the rest
            // of the death.
            for (int i = 0; i < entity.GetIComponents.Count; i++)
            {
                if (entity.GetIComponents[i] is MovementBaseComponent)
                {
                    MovementBaseComponent move = entity.GetIComponents[i] as MovementBaseComponent;
                    move.IStop();
                    move.DisableGravity();
                    move.EnableDisableCollider(false);
                }
            }


            combatComponent.DoStopAttack();
            entity.GetCharacterVisuals.PlayDeadSound();
            entity.GetCharacterVisuals.HideShield();

            // Animator state is cleared before the death clip is requested, with EndShoot left
            // true until MoveOutsideScreen sets it back to false.
            characterAnimationsBase.ResetAllAnimationParameters();
            characterAnimationsBase.StopAllAnimationsParameters();
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationStun, false);
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
            characterAnimationsBase.StopAnimations();
            entity.GetCharacterVisuals.SetElectricFX();

            // Added here and removed in OnAnimationHashEnded, FinishDeath and IReset, so the
            // handler is attached only for the span of one death.
            characterAnimationsBase.onAnimationEnded += OnAnimationHashEnded;

            EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);

            // The clip and the dissolve start together, and neither waits for the other.
            PlayDeathAnimation();
            Dissolve();
        }

        private void PlayDeathAnimation()
        {
            messageRemoveEnemyFromScene.SetData(entity.IGetId, entity.IGetId);
            EG_MessagesController<EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, messageRemoveEnemyFromScene);

            // Mathf.Sign returns 1 for zero and for positive values, so a hit normal with z of 0
            // or more plays the second clip, and only a negative z plays the first.
            if (Mathf.Sign(hitComponent.NormalHit.z) == 1)
            {
                characterAnimationsBase.PlayAnimation(animationDeath2Data);
            }
            else
            {
                characterAnimationsBase.PlayAnimation(animationDeath1Data);
            }
        }

        private void MoveOutsideScreen()
        {
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, false);

            messageRemoveEnemy.SetData(entity.IGetId, entity.IGetId, killerId, entity.GetCharacterVisuals.GetScore, countThisEnemy);
            EG_MessagesController <EG_MessageRemoveEnemy>.Post((int)GameEnums.MessageTypes.RemoveEnemy, messageRemoveEnemy);
            healthComponent.IReset();
        }

        private void OnAnimationHashEnded(int hash)
        {
            // Clip-end events for any other animation are ignored.
            if (animationDeath1Data.Hash == hash || animationDeath2Data.Hash == hash)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
                animationEnded = true;
                entity.GetCharacterVisuals.HideShield();

                // If the dissolve already passed its threshold, this handler finishes the death
                // itself; clearing animationEnded first keeps the dissolve loop's own finish check
                // from firing a second time.
                if (endDissolve)
                {
                    animationEnded = false;
                    MoveOutsideScreen();
                }
            }
        }

        /// <summary>
        /// Finish path taken by the dissolve loop when the clip ended before the dissolve did.
        /// </summary>
        private void FinishDeath()
        {
            entity.GetCharacterVisuals.HideShield();
            characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            MoveOutsideScreen();
        }

        private void Dissolve()
        {
            // Clearing endDissolve holds off the finish until a renderer's amount crosses 0.98.
            endDissolve = false;
            RecursiveDissolve();
        }

        private void RecursiveDissolve()
        {
            if (!canExecuteComponent)
            {
                return;
            }
            if (endDissolve && animationEnded)
            {
                FinishDeath();
                return;
            }
            // The next tick is scheduled before this tick's work, so it is still queued when the
            // threshold return below is hit; that queued tick is where FinishDeath runs if the
            // clip has already ended.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.05f, this, delegate (EG_Timer cacheAction) {
                    (cacheAction.Context as DeathAIRobotComponentAchievement).RecursiveDissolve(); ;
                }
            );
            // Progress grows by the frame delta times the dissolve speed, not by the 0.05 s
            // interval: with a delta of 0.016 and a speed of 2, each tick adds 0.032, so about 31
            // ticks reach 0.98.
            sliceAmount += Time.deltaTime * entity.GetCharacterVisuals.GetDissolveSpeed;

            for (int i = 0; i < entity.GetCharacterVisuals.GetRenderers.Length; i++)
            {
                entity.GetCharacterVisuals.GetRenderers[i].material.SetFloat("_DissolveAmount", sliceAmount);

                // The value just written is read back, and the first renderer that reaches 0.98
                // ends the tick, so renderers after it keep the previous tick's amount.
                if (entity.GetCharacterVisuals.GetRenderers[i].material.GetFloat("_DissolveAmount") >= 0.98f)
                {
                    endDissolve = true;
                    return;
                }
            }
        }
    }
}
