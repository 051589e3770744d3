/*
 * Restarts the current level and fires the completion callback once the restart sequence ends.
 * ExecuteInstruction stops every running timer. After 0.15 seconds, InitGame blocks pausing, sets
 * up enemies and characters, and targets the camera on each character, then fades out the loading
 * screen. InitGameDelayed resumes the camera and shows the stage name, and 2 seconds later
 * ShowMissions calls the controller's InitGameInstruction and invokes the callback. The sequence
 * matches the boss restart except for that final controller call.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class RestartGameInstruction : Instruction
    {
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        private uint timerId;

        public RestartGameInstruction() { }

        public RestartGameInstruction(List<string> parameters) : base(parameters) { }


        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // Clearing all timers first leaves only timers started afterward running.
            EG_Singleton<EG_Core>.GetInstance().StopAllTimers();
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.15f, true, this, cacheAction => { ((RestartGameInstruction)cacheAction.Context).InitGame(); });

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
            // Stops the 2-second timer if it is still pending; the 0.15-second timer from
            // ExecuteInstruction keeps no id.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        public override void Init()
        {
            // Init must run before ExecuteInstruction: it sets the controller, preferring the
            // current scene's, and the HUD.
            var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
            if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; } else { gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>(); }
            hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
        }

        private void InitGame()
        {
            gameplayController.EnablePauseGame();
            gameplayController.SetGameCannotBePaused(true);
            gameplayController.GetEnemiesController.InitGame(gameplayController.GetGameplayCamera.GetCameraReadOnly);
            gameplayController.InitCharacters();

            List<UnityEngine.Transform> tmpChars = new List<UnityEngine.Transform>();
            var charactersCount = gameplayController.GetCharacters.Count;
            for (int i = 0; i < charactersCount; i++)
            {
                tmpChars.Add(gameplayController.GetCharacters[i].IGetTransform);
            }

            gameplayController.GetGameplayCamera.SetTargets(tmpChars);
            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(InitGameDelayed, 1.2f, 0.3f);
        }

        private void InitGameDelayed()
        {
            // The camera is unpaused only after the fade completes.
            gameplayController.GetGameplayCamera.SetPause(false);
            string levelName = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.Stage);
            levelName += " " + gameplayController.GetCurrentLevelNumber;
            hudScreen.ShowIntroMessage(levelName);
            // The id is stored so OnRestart can cancel this wait.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(2f, true, this, cacheAction => { ((RestartGameInstruction)cacheAction.Context).ShowMissions(); });
        }

        private void ShowMissions()
        {
            // The controller sets up play first, and then the callback reports completion.
            gameplayController.InitGameInstruction();
            ExecuteStoredResults();
        }
    }
}
