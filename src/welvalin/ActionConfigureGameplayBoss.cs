/*
 * Boot step for the boss rush scene. It hands every PathWaypoints object found in the scene to the
 * current BossRushScene's gameplay controller and configures that controller with the user's coin
 * count. It then calls Complete from a 0.1 timer callback, which casts its context back to this
 * action.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin
{
    [System.Serializable]
    public class ActionConfigureGameplayBoss : EG_BootAction
    {
        protected override void DoStart()
        {
            Setup();
            
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, cacheAction =>
            {
                (cacheAction.Context as ActionConfigureGameplayBoss).Wait();
            });
        }

        private void Setup()
        {
            PathWaypoints[] levelPaths = Object.FindObjectsOfType<PathWaypoints>();
            BossRushScene sceneManager = EG_Singleton<EG_Core>.GetInstance().CurrentScene as BossRushScene;
            for (int i = 0; i < levelPaths.Length; i++)
            {
                sceneManager.GameplayController.AddLevelPath(levelPaths[i]);
            }

            // Configure is called only after every path found above has been added.
            sceneManager.GameplayController.Configure(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetCoins);
        }

        private void Wait()
        {
            Complete();
        }
    }
}
