/*
 * Waits, while its state is active, for a boss-activation message, then plays a warning sound and
 * selects the Action1 transition. OnEnterState subscribes the handler and OnExitState unsubscribes
 * it, so only messages posted while the state is current have any effect. Check is empty because
 * the handler, not Check, picks the transition.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionActivateBoss : AiBaseDecision
    {
        public AiDecisionActivateBoss()
        {
        }

        public AiDecisionActivateBoss(List<string> parameters) : base(parameters)
        {
            // Starts on Default so the state holds until the activation message arrives.
            selectedTransition = SelectedTransition.Default;
        }
        
        public override void OnEnterState()
        {
            base.OnEnterState();
            
            EG_MessagesController<EG_MessageBossActivate>.AddObserver((int)GameEnums.MessageTypes.BossActivate,OnBossActivate);
        }
        
        public override void OnExitState()
        {
            EG_MessagesController<EG_MessageBossActivate>.RemoveObserver((int)GameEnums.MessageTypes.BossActivate,OnBossActivate);
            base.OnExitState();
        }
        
        public override void Check()
        {
            
        }
        
        private void OnBossActivate(EG_MessageBossActivate message)
        {
            // If any link from the state to the character visuals is still missing, the handler
            // tries again every 0.2 seconds until the chain is complete. The message argument is
            // never read, so the retry passes null.
            if (aiState == null || aiState.EntityBehaviour == null || aiState.EntityBehaviour.GetEntity == null || aiState.EntityBehaviour.GetEntity.GetCharacterVisuals == null)
            {
                EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2f,this, (cacheAction) =>
                {
                    (cacheAction.Context as AiDecisionActivateBoss).OnBossActivate( null);
                });
                return;
            }
            
            aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlayRandomWarningEnemySound();
            selectedTransition = SelectedTransition.Action1;
        }
    }
}
