/*
 * Restarts a level from its boss and fires the completion callback once the restart sequence ends.
 * ExecuteInstruction stops every running timer. After 0.15 seconds, InitGame blocks pausing, sets
 * up enemies and characters, and points the camera at every character before fading out the
 * loading screen. InitGameDelayed then resumes the camera and shows the stage name, and 2 seconds
 * later ShowMissions calls the controller's boss start routine and invokes the callback. Init must
 * run first to set the controller and HUD.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class RestartGameFromBossInstruction : Instruction
    {
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        private uint timerId;

        public RestartGameFromBossInstruction() { }

        public RestartGameFromBossInstruction(List<string> parameters) : base(parameters) { }


        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // Clears every pending timer before the 0.15-second one is started, so only timers
            // started afterward run.
            EG_Singleton<EG_Core>.GetInstance().StopAllTimers();
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.15f, true, this, cacheAction => { ((RestartGameFromBossInstruction)cacheAction.Context).InitGame(); });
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
            // Only the final 2-second timer is tracked; the 0.15-second timer from
            // ExecuteInstruction has no stored id.
            base.OnRestart();
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        public override void Init()
        {
            var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
            if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; } else { gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>(); }
            hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
        }

        private void InitGame()
        {
            gameplayController.EnablePauseGame();
            gameplayController.SetGameCannotBePaused(true);
            gameplayController.GetEnemiesController.InitGame(gameplayController.GetGameplayCamera.GetCameraReadOnly);
            // Characters are initialized before the fade, unlike the level intro, which does this
            // after it.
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
            gameplayController.GetGameplayCamera.SetPause(false);
            // The intro text is the localized Stage string, a space and the level number.
            string levelName = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.Stage);
            levelName += " " + gameplayController.GetCurrentLevelNumber;
            hudScreen.ShowIntroMessage(levelName);
            // Stored in timerId so OnRestart can cancel the wait before ShowMissions.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(2f, true, this, cacheAction => { ((RestartGameFromBossInstruction)cacheAction.Context).ShowMissions(); });
        }

        private void ShowMissions()
        {
            gameplayController.InitGameFromBossInstruction();
            ExecuteStoredResults();
        }
    }
}
