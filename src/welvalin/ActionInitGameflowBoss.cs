/*
 * Boot step that initialises the boss rush scene's gameplay flow controller with the user's boss
 * progression number and the Intro flow state. It then calls Complete from a 0.1 timer callback,
 * which casts its context back to this action.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin
{
    [System.Serializable]
    public class ActionInitGameflowBoss : EG_BootAction
    {
        protected override void DoStart()
        {
            Setup();
            
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, cacheAction =>
            {
                (cacheAction.Context as ActionInitGameflowBoss).Wait();
            });
        }

        private void Setup()
        {
            (EG_Singleton<EG_Core>.GetInstance().CurrentScene as BossRushScene).GameplayController.GetGameplayFlowController.Init(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.GetNumber, GameEnums.GameFlow.Intro);
        }

        private void Wait()
        {
            Complete();
        }
          
    }
}
