/*
 * Restarts a boss stage. ExecuteInstruction stops every core timer, and 0.15 s later InitGame
 * re-initialises enemies, characters and camera targets and fades out the loading screen. The fade
 * callback unpauses the camera and shows the stage message. A 2 s timer then has the controller
 * start its game instruction and fires the stored completion callback, and OnRestart stops that
 * pending 2 s timer.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.factory;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class RestartGameBossInstruction : Instruction
    {
        #region private vars
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        private uint timerId;
        #endregion

        #region constructors
        public RestartGameBossInstruction() { }

        public RestartGameBossInstruction(List<string> parameters) : base(parameters) { }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // All timers are stopped before this instruction schedules its own, so callbacks left
            // by earlier steps cannot fire into the restarted stage.
            EG_Singleton<EG_Core>.GetInstance().StopAllTimers();
            // The id returned here is not kept; timerId holds only the 2 s timer started in
            // InitGameDelayed.
            EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.15f, true, this, (cacheAction) =>
            {      
                (cacheAction.Context as RestartGameBossInstruction).InitGame();
            }); 

            return true;
        }

        public override void ExecuteStoredResults()
        {
            if (onCompleteInstruction != null)
            {
                onCompleteInstruction(this);
                onCompleteInstruction = null;
            }
        }

        public override void OnRestart()
        {
            base.OnRestart();
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        public override void Init()
        {
            if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is BossRushScene bossRushScene)
            {
                gameplayController = bossRushScene.GameplayController;
            }
            else
            {
                gameplayController = GameObject.FindObjectOfType<GameplayController>();
            }
            hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
        }

        private void InitGame()
        {
            gameplayController.EnablePauseGame();
            gameplayController.GetEnemiesController.InitGame(gameplayController.GetGameplayCamera.GetCameraReadOnly);
            // Characters are initialised before their transforms are gathered as camera targets.
            gameplayController.InitCharacters();

            //Init camera position
            List<Transform> targets = new List<Transform>();
            for (int j = 0, jlength = gameplayController.GetCharacters.Count; j < jlength; j++)
            {
                targets.Add(gameplayController.GetCharacters[j].IGetTransform);
            }
            // SetPause(false) is left to InitGameDelayed and runs only after the fade calls back.
            gameplayController.GetGameplayCamera.SetTargets(targets);

            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(InitGameDelayed, 1.2f, 0.3f);
        }

        private void InitGameDelayed()
        {
            gameplayController.GetGameplayCamera.SetPause(false);

            string stageLink = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.Stage);

            //Show message stage
            hudScreen.ShowIntroMessage(stageLink);

            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(2, this, (cacheAction) =>
            {
                (cacheAction.Context as RestartGameBossInstruction).ShowMissions();
            });
        }

        private void ShowMissions()
        {
            // The controller's game instruction is started before the completion callback fires.
            gameplayController.InitGameInstruction();

            ExecuteStoredResults();
        }
        #endregion
    }
}
