/*
 * Loads the boss-rush level named by the current user's boss progression and reports load progress
 * to EG_Core. It then runs the "ActionsBossRush" boot actions and hands control to the
 * GameplayController's flow controller. Control passes through timers: OnSceneLoaded schedules
 * LoadActions, and its completion callback OnActionsDone schedules StartGame. Each step after
 * loading first checks the gamepad-disconnection pause; while the pause is on, the step hands
 * itself to EG_Core.AddAction and returns without doing its work. GameplayController must be
 * assigned from outside before StartGame runs, because StartGame uses it without a null check.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using PathCreation.Examples;
using UnityEngine;

namespace welvalin.welvalin.core
{
    public class BossRushScene : EG_Scene
    {
        LoadSceneBootActions loadingBootActions;
        public GameplayController GameplayController { get; set; }

        /// <summary>
        /// Menu ship path followers are collected on entry, before the level loads, so StartGame
        /// can stop them. FindObjectsOfType gives an empty array rather than null when there are
        /// none.
        /// </summary>
        PathFollowerMenu[] shipsMenu;

        GameObject menuIntro;

        public override void OnEnter(bool isadditive = false)
        {
            base.OnEnter(isadditive);

            menuIntro = GameObject.Find("MenuIntroGO");
            shipsMenu = FindObjectsOfType<PathFollowerMenu>();

            LoadScene(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetBossProgression.GetLevelName, OnUpdateProgressCallback, isadditive);
        }

        void OnUpdateProgressCallback(float progress)
        {
            EG_Singleton<EG_Core>.GetInstance().UpdateProgress(progress);
        }

        protected override void OnSceneLoaded()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnSceneLoaded);
                
                return;
            }
            // The scene is passed as the timer context and cast back in the callback. The timer
            // fires 0.1 s later, after the following line has created loadingBootActions, so
            // LoadActions finds it set.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as BossRushScene).LoadActions();
            });
            loadingBootActions = new LoadSceneBootActions();
            base.OnSceneLoaded();
        }

        public override void OnExit()
        {
            if (loadingBootActions != null)
            {
                loadingBootActions.Destroy();
            }
            if (GameplayController != null)
            {
                GameplayController.Destroy();
            }
            EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
            // The base exit is put off 0.5 s, through FinishedExit, until the controller and boot
            // actions are torn down and the pause flag is cleared.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5f, true, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as BossRushScene).FinishedExit();
            });
        }

        void LoadActions()
        {
            loadingBootActions.Init("ActionsBossRush", OnActionsDone);
        }

        void OnActionsDone()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnActionsDone);

                return;
            }
            loadingBootActions.Destroy();
            // Nulling the field keeps OnExit from destroying these boot actions a second time.
            loadingBootActions = null;
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2f, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as BossRushScene).StartGame();
            });
        }

        void FinishedExit()
        {
            base.OnExit();
        }

        void StartGame()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(StartGame);

                return;
            }

            for (int i = 0; i < shipsMenu.Length; i++)
            {
                shipsMenu[i].Stop();
            }

            if (menuIntro != null)
            {
                GameObject.Destroy(menuIntro);
            }

            EG_Singleton<EG_Core>.GetInstance().StopMusic(Constants.NakedStrings.MenuMusic, 0.8f);
            GameplayController.StopLevelMusic();
            GameplayController.GetGameplayFlowController.StartFlow();
        }
    }
}
