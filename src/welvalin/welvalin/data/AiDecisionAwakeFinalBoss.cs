/*
 * Plays a boss awakening sequence and reports when it is done. Entering the state finds the boss
 * animation component, and one second later a timer turns on blocking mode and starts the awake
 * animation and intro sound. Half a second after that, the first intro step is forced by calling
 * the end-of-animation handler directly, which also subscribes it to the component's end event;
 * from then on each end event advances nextStep. After the last step the boss is unblocked, its
 * components are started and the BossReady and boss UI messages are posted, after which Check
 * selects Action1.
 */
namespace welvalin.welvalin.data
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.game;
    using global::welvalin.welvalin.parsedata;
    using global::welvalin.welvalin.util;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class AiDecisionAwakeFinalBoss : AiBaseDecision
    {
        private CharacterAnimationsFinalBoss animationsBoss;
        private AnimationsParseJsonData animationAwake;
        private AnimationsParseJsonData animationIntro1;
        private AnimationsParseJsonData animationIntro2;
        /// <summary>
        /// Set only by the final step of OnAnimationEnded and cleared on entry; Check maps true to
        /// Action1 and false to Default.
        /// </summary>
        private bool hasEnded;
        /// <summary>
        /// Index of the next intro step; it is reset to 0 only in OnDestroy, so re-entering the
        /// state without a destroy keeps counting from the previous run.
        /// </summary>
        private int nextStep;

        #region Constructor

        public AiDecisionAwakeFinalBoss() { }

        public AiDecisionAwakeFinalBoss(List<string> parameters) : base(parameters) { }

        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            nextStep = 0;

            if (animationsBoss != null)
            {
                animationsBoss.onAnimationEnded -= OnAnimationEnded;
            }

            animationAwake = null;
            animationIntro1 = null;
            animationIntro2 = null;
        }

        public override void OnEnterState()
        {
            hasEnded = false;
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            // The timer hands this instance back as Context and the callback casts it instead of
            // capturing it; the loop below runs synchronously first, so the fields InitBoss uses
            // are set before the timer can fire.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(1f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeFinalBoss).InitBoss(); });
            // If several components match, the last one found is the one kept.
            for(int i = 0; i  < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++ )
            {
                if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsFinalBoss iComponent)
                {
                    animationsBoss = iComponent;
                    animationAwake = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationActivate);
                    animationIntro1 = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro1);
                    animationIntro2 = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro2);
                }
            }
        }

        public override void OnExitState()
        {
            animationsBoss.onAnimationEnded -= OnAnimationEnded;
            base.OnExitState();
        }

        public override void Check()
        {
            if (hasEnded)
            {
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                selectedTransition = SelectedTransition.Default;
            }
        }

        private void InitBoss()
        {
            animationsBoss.AnimIsBlocking = true;
            animationsBoss.PlayAnimation(animationAwake);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundIntro(0);
            // Nothing is subscribed yet, so this manual call with nextStep 0 is what starts the
            // chain; the hash argument is never read.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(.5f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeFinalBoss).OnAnimationEnded(0); });
        }

        private void OnAnimationEnded(int hash)
        {
            switch (nextStep)
            {
                case 0:
                    // Subscribing here, while the awake animation is already playing, means the
                    // next end event the component raises drives step 1.
                    animationsBoss.onAnimationEnded += OnAnimationEnded;
                    PlayStep1();
                    break;

                case 1:
                    // Waits 0.95 seconds after the first intro ends before the second intro is
                    // played.
                    EG_Singleton<EG_Core>.GetInstance().StartTimer(.95f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeFinalBoss).PlayStep2(); });
                    break;

                case 2:
                    animationsBoss.onAnimationEnded -= OnAnimationEnded;
                    animationsBoss.AnimIsBlocking = false;
                    hasEnded = true;
                    aiState.EntityBehaviour.GetEntity.StartComponents();
                    EG_MessageBossReady eG_MessageBossReady = new EG_MessageBossReady();
                    EG_MessagesController<EG_MessageBossReady>.Post((int)GameEnums.MessageTypes.BossReady, eG_MessageBossReady);
                    EG_MessageOpenCloseBossUI eG_MessageOpenCloseBossUI = new EG_MessageOpenCloseBossUI();
                    // The UI title is looked up under the BossName key with the suffix 4, next to
                    // the entity id and its portrait name.
                    eG_MessageOpenCloseBossUI.SetData(aiState.EntityBehaviour.GetEntity.IGetId, true, EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.BossName + "4"), aiState.EntityBehaviour.GetEntity.GetData.GetPortraitName);
                    EG_MessagesController<EG_MessageOpenCloseBossUI>.Post((int)GameEnums.MessageTypes.OpenCloseBossUI, eG_MessageOpenCloseBossUI);
                    break;

                default:
                    break;
            }

            // Runs after every case, including default, so calls after step 2 only raise the
            // counter.
            nextStep += 1;
        }

        private void PlayStep1()
        {
            animationsBoss.PlayAnimationWeapon(animationIntro1);
        }

        private void PlayStep2()
        {
            animationsBoss.PlayAnimation(animationIntro2);
        }
    }
}
