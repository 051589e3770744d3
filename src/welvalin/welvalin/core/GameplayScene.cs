/*
 * Loads the level named by the current user's level data and runs the "ActionsGameplay" boot
 * actions. A loading bar moves in 1% steps toward target percentages; when it reaches 100 it fires
 * whichever step is stored in onProgressCompleted. On a non-additive entry that step is StartGame.
 * On an additive entry an intro path plays over the menu, and the bar only reaches 100 once both
 * the boot actions and the intro are done; then the custom loading screen closes, a landing screen
 * fades in and StartGame follows. StartGameWithDelay clears the menu objects and starts the
 * GameplayController's flow. Each callback re-queues itself through EG_Core.AddAction while the
 * gamepad-disconnection pause is on.
 */
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using PathCreation.Examples;
using UnityEngine;

namespace welvalin.welvalin.core
{
    public class GameplayScene : EG_Scene
    {
        LoadSceneBootActions gameSceneLoadingBoot;

        public GameplayController GameplayController { get; set; }

        PathFollowerMenu[] shipsMenu;

        GameObject menuIntro;
        PathFollower pathIntro;

        /// <summary>
        /// These two flags are the conditions the additive path waits on. Whichever of
        /// IntroFinished or OnActionsDone runs second drives the bar to 100.
        /// </summary>
        bool introFinished = false;
        bool actionsDone = false;

        /// <summary>
        /// percentageLoaded is the displayed value, raised by 1 on each UpdateProgress tick;
        /// percentageToIncrease is the target it climbs toward.
        /// </summary>
        float percentageLoaded = 0;
        float percentageToIncrease = 0;
        System.Action onProgressCompleted;

        public override void OnEnter(bool isadditive = false)
        {
            base.OnEnter(isadditive);

            // No progress callback is passed here; progress is reported by UpdateProgress instead.
            LoadScene(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelName, null, isadditive);

            percentageToIncrease = 0;
            percentageLoaded = 0;
            introFinished = false;
            actionsDone = false;

            menuIntro = GameObject.Find("MenuIntroGO");
            pathIntro = FindObjectOfType<PathFollower>();
            shipsMenu = FindObjectsOfType<PathFollowerMenu>();

            // Without a menu intro object there is nothing to wait for, so the intro counts as
            // already finished.
            if (menuIntro == null)
            {
                introFinished = true;
            }

            EG_Singleton<EG_Core>.GetInstance().UpdateProgress(0);

            // Only additive entries play the intro, either 0.5 s later or queued through AddAction
            // while the pause is on. The non-additive path in OnActionsDone never reads
            // introFinished.
            if (GetIsAdditive && EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused == false)
            {
                PlayIntroWithDelay();
            }
            else if (GetIsAdditive && EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(PlayIntroWithDelay);
            }
        }

        protected override void OnSceneLoaded()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnSceneLoaded);

                return;
            }
            gameSceneLoadingBoot = new LoadSceneBootActions();
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as GameplayScene).LoadActions();
            });
            // Raises the target to 15, so about 15 ticks of 0.03 s move the bar from 0 to 15.
            percentageToIncrease = 15;
            UpdateProgress();
            base.OnSceneLoaded();
        }

        public override void OnExit()
        {
            onProgressCompleted = null;
            menuIntro = null;
            pathIntro = null;

            if (gameSceneLoadingBoot != null)
            {
                gameSceneLoadingBoot.Destroy();
            }
            if (GameplayController != null)
            {
                GameplayController.Destroy();
            }
            // The base exit runs 0.5 s later, via FinishedExit.
            EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5f, true, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as GameplayScene).FinishedExit();
            });
        }

        void LoadActions()
        {
            gameSceneLoadingBoot.Init("ActionsGameplay", OnActionsDone);
        }

        void OnActionsDone()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(OnActionsDone);

                return;
            }
            gameSceneLoadingBoot.Destroy();
            actionsDone = true;
            // Switches the core loading screen to the one held by InspectorStorage before the bar
            // finishes.
            EG_Singleton<EG_Core>.GetInstance().SetLoadingScreen(EG_Singleton<InspectorStorage>.GetInstance().GetLoadingScreen);

            if (!GetIsAdditive)
            {
                onProgressCompleted = StartGame;
                percentageToIncrease = 100;
                UpdateProgress();
            }
            else
            {
                if (introFinished)
                {
                    onProgressCompleted = CloseLoadingScreen;
                    percentageToIncrease = 100;
                    UpdateProgress();
                }
                else
                {
                    // This is a partial step while the intro still plays. With the 15 set in
                    // OnSceneLoaded, the target becomes 55, and the bar waits there until
                    // IntroFinished sets 100.
                    percentageToIncrease = percentageToIncrease + 40;
                    UpdateProgress();
                }
            }
        }

        void FinishedExit()
        {
            base.OnExit();
        }

        void PlayIntroWithDelay()
        {
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.5f, this, delegate (EG_Timer cacheAction)
            {
                (cacheAction.Context as GameplayScene).PlayIntro();
            });
        }

        void CloseLoadingScreen()
        {
            // Closing the custom loading screen calls ShowLoadingScreen, which fades in the
            // landing text and then calls StartGame.
            EG_Singleton<InspectorStorage>.GetInstance().GetCustomLoadingScreen.Close(ShowLoadingScreen, 0.1f);
        }

        void PlayIntro()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(PlayIntro);

                return;
            }
            if (pathIntro != null)
            {
                pathIntro.Init(IntroFinished);
            }
        }

        void IntroFinished()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(IntroFinished);

                return;
            }
            introFinished = true;
            // Before the gameplay actions have loaded, only the flag is set, and the additive branch of
            // OnActionsDone picks it up.
            if (actionsDone)
            {
                onProgressCompleted = CloseLoadingScreen;
                percentageToIncrease = 100;
                UpdateProgress();
            }
        }

        void ShowLoadingScreen()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(ShowLoadingScreen);

                return;
            }
            EG_Singleton<EG_Core>.GetInstance().FadeInLoadingScreen(EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.LandingOnPlanet), StartGame, 0.75f, 0.1f);
        }

        void StartGame()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(StartGame);

                return;
            }
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this, delegate (EG_Timer cacheAction) {
                (cacheAction.Context as GameplayScene).StartGameWithDelay();
            });
        }

        void StartGameWithDelay()
        {
            if (EG_Singleton<EG_Core>.GetInstance().GetGamepadDisconnectionIsPaused)
            {
                EG_Singleton<EG_Core>.GetInstance().AddAction(StartGameWithDelay);

                return;
            }
            EG_Singleton<EG_Core>.GetInstance().StopMusic(Constants.NakedStrings.MenuMusic, 0.8f);
            if (pathIntro != null)
            {
                pathIntro.Stop();
            }

            for (int i = 0; i < shipsMenu.Length; i++)
            {
                shipsMenu[i].Stop();
            }

            if (menuIntro != null)
            {
                GameObject.Destroy(menuIntro);
            }
            pathIntro = null;
            menuIntro = null;

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.15f, this, delegate (EG_Timer cacheAction) {
                (cacheAction.Context as GameplayScene).StartFlow();
            });
        }

        void StartFlow()
        {
            GameplayController.GetGameplayFlowController.StartFlow();
        }

        /// <summary>
        /// While the bar is below both 100 and the target, each call schedules the next call 0.03 s
        /// later, adds 1 and reports the value after Helpers.Map01 over 0 to 100. When the bar
        /// reaches the target, the chain stops until the target is raised and this method is called
        /// again. Once the bar is at 100, a call runs onProgressCompleted, so the tick that reaches
        /// 100 schedules one more call, and that call fires it. Example: from 55 to a target of 100
        /// takes 45 ticks (about 1.35 s), plus the final call.
        /// </summary>
        void UpdateProgress()
        {
            if (percentageLoaded < 100)
            {
                if (percentageLoaded < percentageToIncrease)
                {

                    EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.03f, this, delegate (EG_Timer cacheAction)
                    {
                        (cacheAction.Context as GameplayScene).UpdateProgress();
                    });
                    percentageLoaded = percentageLoaded + 1;
                    float progress = Helpers.Map01(percentageLoaded, 0, 100);
                    EG_Singleton<EG_Core>.GetInstance().UpdateProgress(progress);
                }
            }
            else if (percentageLoaded >= 100)
            {
                if (onProgressCompleted != null)
                {
                    onProgressCompleted();
                }
            }
        }

    }
}
