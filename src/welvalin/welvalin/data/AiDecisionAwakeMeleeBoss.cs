/*
 * Runs a boss awakening through an awake animation and three intro animations before it hands
 * control on. Entering the state caches the animation component and its four clips and starts a
 * one-second timer for InitBoss. InitBoss blocks other animations, plays the awake clip and the
 * first intro sound, and half a second later calls OnAnimationEnded directly to begin the chain.
 * From then on each end event raised by the component advances nextStep by one and plays intro 1,
 * 2 and 3 in turn. The fourth call unsubscribes, unblocks, starts the entity's components and
 * posts the BossReady and boss UI messages, after which Check returns Action1.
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
    public class AiDecisionAwakeMeleeBoss : AiBaseDecision
    {
        private CharacterAnimationsBase characterAnimationsBase;
        private AnimationsParseJsonData animationAwake;
        private AnimationsParseJsonData animationIntro1;
        private AnimationsParseJsonData animationIntro2;
        private AnimationsParseJsonData animationIntro3;
        /// <summary>
        /// Becomes true only in step 3 of OnAnimationEnded; Check reads it to choose Action1 over
        /// Default.
        /// </summary>
        private bool hasEnded;
        /// <summary>
        /// Reset to 0 only in OnDestroy, not on entry, so a second entry without a destroy resumes
        /// from the old step.
        /// </summary>
        private int nextStep;

        #region Constructor

        public AiDecisionAwakeMeleeBoss() { }

        public AiDecisionAwakeMeleeBoss(List<string> parameters) : base(parameters) { }

        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            nextStep = 0;

            if (characterAnimationsBase != null)
            {
                characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
            }

            animationAwake = null;
            animationIntro1 = null;
            animationIntro2 = null;

            characterAnimationsBase = null;
        }

        public override void OnEnterState()
        {
            hasEnded = false;
            base.OnEnterState();
            // The callback gets the instance from the timer's Context; the component lookup below
            // finishes before the timer can fire.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(1f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeMeleeBoss).InitBoss(); });
            for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
            {
                // The pattern match also accepts subclasses of CharacterAnimationsBase, and when
                // several components match, the last one is kept.
                if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBase iComponent)
                {
                    characterAnimationsBase = iComponent;
                    animationAwake = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationActivate);
                    animationIntro1 = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro1);
                    animationIntro2 = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro2);
                    animationIntro3 = characterAnimationsBase.GetAnimationByVariableName(Constants.NakedStrings.AnimationIntro3);
                }
            }
        }

        public override void OnExitState()
        {
            characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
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
            characterAnimationsBase.AnimIsBlocking = true;
            characterAnimationsBase.PlayAnimation(animationAwake);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundIntro(0);
            // This forced call with nextStep 0 subscribes the handler and plays intro 1; the hash
            // argument is not read.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(.5f, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionAwakeMeleeBoss).OnAnimationEnded(0); });
        }

        private void OnAnimationEnded(int hash)
        {
            switch (nextStep)
            {
                case 0:
                    // Trace: the forced call plays intro 1 (step 0 to 1), its end event plays
                    // intro 2 (1 to 2), that end plays intro 3 (2 to 3), and the last end finishes
                    // the sequence (3 to 4).
                    characterAnimationsBase.onAnimationEnded += OnAnimationEnded;
                    PlayStep1();
                    break;

                case 1:
                    PlayStep2();
                    break;

                case 2:
                    PlayStep3();
                    break;

                case 3:
                    // Unsubscribing first stops later end events from re-entering once the
                    // sequence is done.
                    characterAnimationsBase.onAnimationEnded -= OnAnimationEnded;
                    characterAnimationsBase.AnimIsBlocking = false;
                    hasEnded = true;
                    aiState.EntityBehaviour.GetEntity.StartComponents();
                    EG_MessageBossReady eG_MessageBossReady = new EG_MessageBossReady();
                    EG_MessagesController<EG_MessageBossReady>.Post((int)GameEnums.MessageTypes.BossReady, eG_MessageBossReady);
                    EG_MessageOpenCloseBossUI eG_MessageOpenCloseBossUI = new EG_MessageOpenCloseBossUI();
                    // The boss name is looked up under the BossName key with the suffix 1.
                    eG_MessageOpenCloseBossUI.SetData(aiState.EntityBehaviour.GetEntity.IGetId, true, EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.BossName + "1"), aiState.EntityBehaviour.GetEntity.GetData.GetPortraitName);
                    EG_MessagesController<EG_MessageOpenCloseBossUI>.Post((int)GameEnums.MessageTypes.OpenCloseBossUI, eG_MessageOpenCloseBossUI);

                    break;

                default:
                    break;
            }

            // Incremented after the switch, so each case sees the step it is handling.
            nextStep += 1;
        }

        private void PlayStep1()
        {
            characterAnimationsBase.PlayAnimation(animationIntro1);
        }

        private void PlayStep2()
        {
            characterAnimationsBase.PlayAnimation(animationIntro2);
        }

        private void PlayStep3()
        {
            characterAnimationsBase.PlayAnimation(animationIntro3);
        }
    }
}
