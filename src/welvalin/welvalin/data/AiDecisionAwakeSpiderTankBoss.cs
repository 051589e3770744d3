/*
 * Drives the spider tank boss's awakening, where the two intro clips play on the left and right
 * sides with their own sounds and each is delayed by its own clip length. Entering the state
 * caches the component and its clips. After one second InitBoss plays the awake clip with blocking
 * on and forces the first call to OnAnimationEnded half a second later. Each call then advances
 * the step by one. At step 3 the handler unsubscribes, unblocks and schedules step 4 itself
 * through NextStep; step 4 posts the ready and boss UI messages and lets Check return Action1.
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
    public class AiDecisionAwakeSpiderTankBoss : AiBaseDecision
    {
        private CharacterAnimationsSpiderTank animationsSpiderTank;
        private AnimationsParseJsonData animationAwake;
        private AnimationsParseJsonData animationIntro1;
        private AnimationsParseJsonData animationIntro2;
        /// <summary>
        /// Set only in step 4; Check maps it to Action1, otherwise Default.
        /// </summary>
        private bool hasEnded;
        /// <summary>
        /// Cleared only in OnDestroy, so it keeps its value across exits and re-entries.
        /// </summary>
        private int nextStep;

        #region Constructor

        public AiDecisionAwakeSpiderTankBoss() { }

        public AiDecisionAwakeSpiderTankBoss(List<string> parameters) : base(parameters) { }

        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            nextStep = 0;

            if (animationsSpiderTank != null)
            {
                animationsSpiderTank.onAnimationEnded -= OnAnimationEnded;
            }
            animationAwake = null;
            animationIntro1 = null;
            animationIntro2 = null;

            animationsSpiderTank = null;
        }

        public override void OnEnterState()
        {
            hasEnded = false;
            base.OnEnterState();
            // The instance comes back through the timer's Context; the lookup loop below runs
            // before the timer fires.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(1f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeSpiderTankBoss).InitBoss(); });
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
            {
                if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsSpiderTank iComponent)
                {
                    animationsSpiderTank = iComponent;
                    animationAwake = animationsSpiderTank.GetAnimationByVariableName(Constants.NakedStrings.AnimationActivate);
                    animationIntro1 = animationsSpiderTank.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro1);
                    animationIntro2 = animationsSpiderTank.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro2);
                    
                }
            }
        }

        public override void OnExitState()
        {
            animationsSpiderTank.onAnimationEnded -= OnAnimationEnded;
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
            animationsSpiderTank.AnimIsBlocking = true;
            animationsSpiderTank.PlayAnimation(animationAwake);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundIntro(0);
            // Forced first call; nextStep is 0 here unless an earlier run in this instance
            // advanced it without OnDestroy.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(.5f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeSpiderTankBoss).OnAnimationEnded(0); });
        }

        private void OnAnimationEnded(int hash)
        {
            switch (nextStep)
            {
                case 0:
                    animationsSpiderTank.onAnimationEnded += OnAnimationEnded;
                    // The delay before playing intro 1 equals intro 1's own length; for a 2-second
                    // clip, the left animation and sound 1 start 2 seconds after this
                    // subscription.
                    EG_Singleton<EG_Core>.GetInstance().StartTimer(animationIntro1.AnimationLength, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeSpiderTankBoss).PlayStep1(); });
                    break;

                case 1:
                    // The next end event schedules intro 2 on the right side after a delay equal
                    // to intro 2's length.
                    EG_Singleton<EG_Core>.GetInstance().StartTimer(animationIntro2.AnimationLength, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeSpiderTankBoss).PlayStep2(); });
                    break;

                // A call that finds nextStep 2 takes the default branch and only increments, so
                // the end event after that one reaches this case.
                case 3:
                    // The handler is removed just below, so step 4 is reached only through this
                    // 0.3-second timer, by way of NextStep.
                    EG_Singleton<EG_Core>.GetInstance().StartTimer(.3f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeSpiderTankBoss).NextStep(); });
                    animationsSpiderTank.onAnimationEnded -= OnAnimationEnded;
                    animationsSpiderTank.AnimIsBlocking = false;
                    break;

                case 4:
                    hasEnded = true;
                    aiState.EntityBehaviour.GetEntity.StartComponents();
                    EG_MessageBossReady eG_MessageBossReady = new EG_MessageBossReady();
                    EG_MessagesController<EG_MessageBossReady>.Post((int)GameEnums.MessageTypes.BossReady, eG_MessageBossReady);
                    EG_MessageOpenCloseBossUI eG_MessageOpenCloseBossUI = new EG_MessageOpenCloseBossUI();
                    // The boss name is looked up under the BossName key with the suffix 2.
                    eG_MessageOpenCloseBossUI.SetData(aiState.EntityBehaviour.GetEntity.IGetId, true, EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.BossName + "2"), aiState.EntityBehaviour.GetEntity.GetData.GetPortraitName);
                    EG_MessagesController<EG_MessageOpenCloseBossUI>.Post((int)GameEnums.MessageTypes.OpenCloseBossUI, eG_MessageOpenCloseBossUI);
                    break;

                default:
                    break;
            }

            nextStep += 1;
        }

        private void PlayStep1()
        {
            animationsSpiderTank.PlayAnimationLeft(animationIntro1);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundIntro(1);
        }

        private void PlayStep2()
        {
            animationsSpiderTank.PlayAnimationRight(animationIntro2);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundIntro(2);
        }

        /// <summary>
        /// Timer target that re-enters OnAnimationEnded, which now finds nextStep 4.
        /// </summary>
        private void NextStep()
        {
            OnAnimationEnded(0);
        }
    }
}
