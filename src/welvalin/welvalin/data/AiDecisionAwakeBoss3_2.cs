/*
 * Runs a timed boss-awakening sequence and then lets the state leave through Action1. OnEnterState
 * finds the boss animation component and schedules InitBoss one second later. InitBoss blocks
 * animations, plays the awake animation and the intro sound, and schedules OnAnimationEnded 1.5
 * seconds on. Step 0 unblocks animations and schedules step 1 for 0.3 seconds later. Step 1 starts
 * the entity's components, posts BossReady and opens the boss UI with the second line of the boss
 * name string. The handler is detached from the component's animation-ended event in step 0, on
 * exit and on destroy.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.parsedata;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionAwakeBoss3_2 : AiBaseDecision
    {
        private CharacterAnimationsBoss3 animationsBoss;
        private AnimationsParseJsonData animationAwake;
        /// <summary>
        /// Set by step 1 and read by Check to switch from Default to Action1.
        /// </summary>
        private bool hasEnded;
        /// <summary>
        /// Counts the steps handled by OnAnimationEnded. Only 0 and 1 do anything; higher values
        /// fall through the switch and keep incrementing.
        /// </summary>
        private int nextStep;
        
        public AiDecisionAwakeBoss3_2()
        {
        }

        public AiDecisionAwakeBoss3_2(List<string> parameters) : base(parameters)
        {
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            nextStep = 0;
            
            // animationsBoss stays null if OnEnterState never ran or found no
            // CharacterAnimationsBoss3, so the detach is guarded here.
            if (animationsBoss != null)
            {
                animationsBoss.onAnimationEnded -= OnAnimationEnded;
            }
            
            animationAwake = null;
            animationsBoss = null;
        }
        
        public override void OnEnterState()
        {
            // Cleared before the sequence restarts, so Check reports Default until step 1 runs.
            hasEnded = false;
            base.OnEnterState();

            EG_Singleton<EG_Core>.GetInstance().StartTimer(1.0f,this, (cacheAction) =>
            {
                (cacheAction.Context as AiDecisionAwakeBoss3_2).InitBoss();
            });
            
            // Keeps the last CharacterAnimationsBoss3 found among the entity's components, along
            // with its activate animation. This happens before the one-second timer calls
            // InitBoss, which relies on both fields.
            for (global::System.Int32 i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
            {
                if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is CharacterAnimationsBoss3)
                {
                    animationsBoss = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as CharacterAnimationsBoss3;
                    animationAwake = animationsBoss.GetAnimationByVariableName(Constants.NakedStrings.AnimationActivate);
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
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
      
        private void InitBoss()
        {
            animationsBoss.AnimIsBlocking = true; //en este caso para esperar a que quede seteado el animator del player en el estado Idle
            animationsBoss.PlayAnimation(animationAwake);
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlaySoundIntro(0);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(1.5f,this, (cacheAction) =>
            {
                (cacheAction.Context as AiDecisionAwakeBoss3_2).OnAnimationEnded(0);
            });
        }

        private void OnAnimationEnded(int hash)
        {
            // Each call advances one step. nextStep 0 comes from InitBoss's 1.5-second timer, and
            // nextStep 1 from the 0.3-second timer set in step 0.
            switch (nextStep)
            {
                case 0:
                    EG_Singleton<EG_Core>.GetInstance().StartTimer(0.3f,this, (cacheAction) =>
                    {
                        (cacheAction.Context as AiDecisionAwakeBoss3_2).NextStep();
                    });
                    // Detaches this handler from the component's animation-ended event. In C#,
                    // removing a delegate that is not attached has no effect.
                    animationsBoss.onAnimationEnded -= OnAnimationEnded;
                    animationsBoss.AnimIsBlocking = false;
                    
                    break;
                case 1:
                    hasEnded = true;
                    aiState.EntityBehaviour.GetEntity.StartComponents();

                    EG_MessageBossReady messageBossReady = new EG_MessageBossReady();
                    EG_MessagesController<EG_MessageBossReady>.Post((int)GameEnums.MessageTypes.BossReady, messageBossReady);
                    
                    // Splits the string stored under BossName plus "3" into lines and always shows
                    // the line at index 1. A single-line string throws IndexOutOfRangeException.
                    string[] split = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.BossName + "3").Split(new[]{'\n'});
                    EG_MessageOpenCloseBossUI messageNpcClose = new EG_MessageOpenCloseBossUI();
                    messageNpcClose.SetData(aiState.EntityBehaviour.GetEntity.IGetId,true,split[1],aiState.EntityBehaviour.GetEntity.GetData.GetPortraitName);
                    EG_MessagesController<EG_MessageOpenCloseBossUI>.Post((int)GameEnums.MessageTypes.OpenCloseBossUI, messageNpcClose);
                    
                    break;
            }
            
            nextStep++;
        }
        
        /// <summary>
        /// Timer target for step 1; it passes 0 because the hash argument is not read.
        /// </summary>
        private void NextStep()
        {
            OnAnimationEnded(0);
        }
    }
}
