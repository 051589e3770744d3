/*
 * Runs a boss's death as a chain of timed steps. Death halts behaviour, movement and attacks,
 * lowers health and subscribes to clip-end events. When the animation component is present, it
 * also posts the boss-dead, scene-removal and explosion messages and starts a 0.7 s timer for the
 * death clip. When that clip ends, a 0.3 s timer applies the death effect, and a further 0.15 s
 * timer posts RemoveEnemy with the killer, score and count flag. timerId and timerDisabledId hold
 * the pending timers so IReset and IDestroy can cancel them.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.data;

namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class DeathBossComponent : DeathComponent
    {
        private EntityController entity;
        private AnimationsParseJsonData animationDeath1Data;
        private CharacterAnimationsBase characterAnimationsBase;
        private CombatComponent combatComponent;
        /// <summary>
        /// Holds first the 0.7 s clip timer and later the 0.3 s post-clip timer; the first has
        /// already fired by the time the second replaces it.
        /// </summary>
        private uint timerId;
        /// <summary>
        /// Timer for the final 0.15 s step that posts RemoveEnemy.
        /// </summary>
        private uint timerDisabledId;

        private EG_MessageRemoveEnemy messageRemoveEnemy = new EG_MessageRemoveEnemy();
        private EG_MessageRemoveEnemyFromScene messageRemoveEnemyFromScene = new EG_MessageRemoveEnemyFromScene();
        private EG_MessageFX explosionMessageFX = new EG_MessageFX();
        private EG_MessageBossDead messageBossDead = new EG_MessageBossDead();

        public DeathBossComponent()
        {
        }

        /// <summary>
        /// messageBossDead is not copied, so a clone keeps the instance created by its own field
        /// initializer.
        /// </summary>
        public DeathBossComponent(DeathBossComponent data) : base(data)
        {
            entity = data.entity;
            timerId = data.timerId;
            timerDisabledId = data.timerDisabledId;
            animationDeath1Data = data.animationDeath1Data;
            messageRemoveEnemy = data.messageRemoveEnemy;
            characterAnimationsBase = data.characterAnimationsBase;
            messageRemoveEnemyFromScene = data.messageRemoveEnemyFromScene;
            combatComponent = data.combatComponent;
            explosionMessageFX = data.explosionMessageFX;
        }

        public DeathBossComponent(int value)
        {
        }

        public override DeathComponent Clone()
        {
            return new DeathBossComponent(this);
        }

        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            base.InitComponent(transform, data, components, args);

            entity = transform.gameObject.GetComponent<EntityController>();

            for (int i = 0; i < entity.GetIComponents.Count; i++)
            {
                if (entity.GetIComponents[i] is CombatComponent)
                {
                    combatComponent = entity.GetIComponents[i] as CombatComponent;
                }

                if (entity.GetIComponents[i] is CharacterAnimationsBase)
                {
                    characterAnimationsBase = entity.GetIComponents[i] as CharacterAnimationsBase;
                    // Looked up only while null, so a clone keeps the source's clip.
                    if (animationDeath1Data == null)
                    {
                        animationDeath1Data = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationDead1);
                    }
                }
            }
        }

        /// <summary>
        /// Both timers are stopped before the message and component references are set to null,
        /// because every timer callback reads those fields.
        /// </summary>
        public override void IDestroy()
        {
            base.IDestroy();

            //Stops timers when this component is stopped
            if (EG_Singleton<EG_Core>.GetInstance() != null)
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerDisabledId);
            }
            messageBossDead = null;
            messageRemoveEnemy = null;
            messageRemoveEnemyFromScene = null;
            explosionMessageFX = null;
            combatComponent = null;
            characterAnimationsBase = null;
        }

        public override void IReset()
        {
            base.IReset();

            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            }

            // The ids are zeroed after stopping, so later calls pass 0 rather than an id left over
            // from an earlier death.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerDisabledId);
            timerId = 0;
            timerDisabledId = 0;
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
            entity.SetIsPaused(false);

            // SetData receives minus twice the current health: a health of 50 is passed as -100.
            int amount = healthComponent.GetHealth * 2;
            healthComponent.SetData(-amount);

            // Movement components are only stopped here; unlike the robot death, gravity and
            // colliders are left unchanged.
            for (int i = 0; i < entity.GetIComponents.Count; i++)
            {
                if (entity.GetIComponents[i] is MovementBaseComponent)
                {
                    (entity.GetIComponents[i] as MovementBaseComponent).IStop();
                }
            }

            combatComponent.DoStopAttack();
            // Subscribed before the clip starts; OnAnimationHashEnded ignores every hash except
            // the death clip's and removes itself when that one arrives.
            characterAnimationsBase.onAnimationEnded += OnAnimationHashEnded;
            entity.GetCharacterVisuals.PlayDeadSound();

            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.StopAllAnimationsParameters();
                characterAnimationsBase.SetMovement(0);
                characterAnimationsBase.StopAnimations();
                entity.GetCharacterVisuals.SetElectricFX();

                PlayDeathEffects();

                // The 0.7 s delay puts the death effects and messages ahead of the death clip.
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.7f, this, delegate (EG_Timer cacheAction) {
                        (cacheAction.Context as DeathBossComponent).PlayDeathAnimation(); ;
                    }
                );
            }
        }

        private void PlayDeathEffects()
        {
            messageRemoveEnemyFromScene.SetData(entity.IGetId, entity.IGetId);
            messageBossDead.SetData(entityId);
            // The boss-dead message goes out first, then scene removal and the explosion group,
            // all within the same call.
            EG_MessagesController<EG_MessageBossDead>.Post((int)GameEnums.MessageTypes.BossDead, messageBossDead);
            EG_MessagesController<EG_MessageRemoveEnemyFromScene>.Post((int)GameEnums.MessageTypes.RemoveEnemyFromScene, messageRemoveEnemyFromScene);

            // The explosion effect carries the ExplosionMultiple type along with the boss's
            // current position and transform.
            explosionMessageFX.SetData((int)GameEnums.MessageTypes.ExplosionMultiple, entity.IGetTransform.position, entity.IGetTransform, 0);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.ExplosionsGroupFX, explosionMessageFX);
        }

        private void PlayDeathAnimation()
        {
            // These flags are set just before the clip plays; EndShoot is cleared again in
            // OnAnimationEndedDelayed.
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, true);
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationNoMovement, false);
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationStun, false);
            characterAnimationsBase.PlayAnimation(animationDeath1Data);
        }

        private void DisableAfterTimer()
        {
            // Last step of the chain; killerId and countThisEnemy are the values stored earlier
            // through SetKillerData and SetData.
            messageRemoveEnemy.SetData(entity.IGetId, entity.IGetId, killerId, entity.GetCharacterVisuals.GetScore, countThisEnemy);
            EG_MessagesController <EG_MessageRemoveEnemy>.Post((int)GameEnums.MessageTypes.RemoveEnemy, messageRemoveEnemy);
        }

        private void OnAnimationHashEnded(int hash)
        {
            if (animationDeath1Data.Hash != hash)
            {
                return;
            }

            characterAnimationsBase.onAnimationEnded -= OnAnimationHashEnded;
            // Adds a 0.3 s pause between the end of the clip and the death effect.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.3f, this, delegate (EG_Timer cacheAction) {
                    (cacheAction.Context as DeathBossComponent).OnAnimationEndedDelayed(); ;
                }
            );
        }

        private void OnAnimationEndedDelayed()
        {
            entity.GetCharacterVisuals.SetDeathFX();
            characterAnimationsBase.SetBool(Constants.NakedStrings.AnimationEndShoot, false);
            FinishDeath();
        }

        /// <summary>
        /// The total time from Death to RemoveEnemy is 0.7 s plus the clip length plus 0.3 s plus
        /// 0.15 s; with a 2 s clip that comes to 3.15 s.
        /// </summary>
        private void FinishDeath()
        {
            timerDisabledId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.15f, this, delegate (EG_Timer cacheAction) {
                    (cacheAction.Context as DeathBossComponent).DisableAfterTimer(); ;
                }
            );
        }
    }
}
