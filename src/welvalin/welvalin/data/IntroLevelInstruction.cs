/*
 * Plays the opening of a level and fires the completion callback only when that opening ends.
 * ExecuteInstruction snapshots each character's data and blocks pausing. After 0.1 seconds,
 * InitGame sets up enemies, the HUD with the equipped weapon name and the camera, then fades out
 * the loading screen into InitGameDelayed, which shows the stage name and starts the scene's intro
 * objects. A second timer walks the first character along the init point's path. When that walk
 * ends the game is paused and the intro characters screen opens after its own delay; closing it
 * unpauses the game and gives the first character its player components. Init must run first, and
 * at least one character must exist.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class IntroLevelInstruction : Instruction
    {
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        /// <summary>
        /// Holds the id of the latest tracked timer: first the intro-character timer, then the
        /// delay before the intro characters screen. Destroy and OnRestart stop whichever one is
        /// current.
        /// </summary>
        private uint timerId;
        private InitLevelPoint initLevelPoint;
        private IntroLevelCharacter introLevelCharacter;
        private IntroCharactersScreen introCharactersScreen;

        public IntroLevelInstruction() { }

        public IntroLevelInstruction(List<string> parameters) : base(parameters) { }


        /// <summary>
        /// Always true; completion is reported through the callback at the end of the intro
        /// sequence instead.
        /// </summary>
        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // Character data is gathered now and captured by the timer lambda, so InitGame
            // receives this list.
            List<EntityData> tmpDataCharacters = new List<EntityData>();
            for (int i = 0, count = gameplayController.GetCharacters.Count; i < count; i++)
            {
                tmpDataCharacters.Add(gameplayController.GetCharacters[i].GetData);
            }
            gameplayController.SetGameCannotBePaused(true);
            // This timer's id is not stored, so Destroy and OnRestart cannot stop it. Only the
            // later intro-character timers are tracked in timerId.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, cacheAction => { ((IntroLevelInstruction)cacheAction.Context).InitGame(tmpDataCharacters); });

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

        public override void Destroy()
        {
            initLevelPoint = null;
            introLevelCharacter = null;
            // Destroy checks for a core instance before stopping the timer; OnRestart makes the
            // same call without that check.
            if ((EG_Singleton<EG_Core>.GetInstance() != null))
            {
                EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            }
            base.Destroy();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        }

        public override void Init()
        {
            // Looks everything up on each call, with no check for existing references.
            // FindObjectOfType returns null when the scene has no InitLevelPoint or
            // IntroLevelCharacter.
            var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
            if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; } else { gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>(); }
            hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
            introCharactersScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<IntroCharactersScreen>();
            initLevelPoint = UnityEngine.Object.FindObjectOfType<InitLevelPoint>();
            introLevelCharacter = UnityEngine.Object.FindObjectOfType<IntroLevelCharacter>();
        }

        private void InitGame(List<EntityData> tmpDataCharacters)
        {
            gameplayController.EnablePauseGame();
            gameplayController.GetEnemiesController.InitGame(gameplayController.GetGameplayCamera.GetCameraReadOnly);

            // Scans all weapon states, and each equipped one whose data is found overwrites the
            // name, so the last one wins. Example: A equipped, B not, C equipped gives C's name;
            // with none found the HUD gets an empty string.
            string equippedWeapon = "";
            for (int i = 0; i < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i++)
            {
                if (EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].WasEquipped)
                {
                    BaseWeapon tmpWeapon = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].Name);
                    if (tmpWeapon != null)
                    {
                        equippedWeapon = tmpWeapon.WeaponName;
                    }
                }
            }
            hudScreen.Init(gameplayController, tmpDataCharacters, equippedWeapon);
            hudScreen.OpenScreen();

            // The camera targets every character's transform.
            List<UnityEngine.Transform> tmpChars = new List<UnityEngine.Transform>();
            var charactersCount = gameplayController.GetCharacters.Count;
            for (int i = 0; i < charactersCount; i++)
            {
                tmpChars.Add(gameplayController.GetCharacters[i].IGetTransform);
            }

            gameplayController.GetGameplayCamera.SetTargets(tmpChars);
            gameplayController.GetGameplayCamera.SetInitialPosition();
            gameplayController.GetGameplayCamera.SetPause(false);
            // Stored in timerId so Destroy or OnRestart can cancel the start of the intro
            // character.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, true, this, cacheAction => { ((IntroLevelInstruction)cacheAction.Context).InitIntroCharacter(); });
            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(InitGameDelayed,0.3f,0.9f);
        }

        private void InitGameDelayed()
        {
            string levelName = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.Stage);
            levelName += " " + gameplayController.GetCurrentLevelNumber;
            // Characters are initialized here, after the fade, and before the intro point and
            // intro character start.
            gameplayController.InitCharacters();
            initLevelPoint.ActivePoint();
            introLevelCharacter.Init();
            hudScreen.ShowIntroMessage(levelName);
        }

        private void InitIntroCharacter()
        {
            // Walks character 0 along the init point's path and calls OnFinishedCharacterIntro
            // when done.
            introLevelCharacter.InitCharacter(gameplayController.GetCharacters[0], initLevelPoint.GetPath, OnFinishedCharacterIntro);
        }

        private void OnFinishedCharacterIntro()
        {
            // The game stays paused while the intro characters screen is pending and open;
            // OnFinishedIntroCharactersScreen clears the pause.
            EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
            initLevelPoint.DisablePoint();
            // timerId is replaced, so a stop from now on cancels this delay, whose length comes
            // from the intro characters screen.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(introCharactersScreen.GetDelayOpenScreen, true, this, cacheAction => { ((IntroLevelInstruction)cacheAction.Context).StartIntroAfterDelay(); });
        }

        private void StartIntroAfterDelay()
        {
            // The phrase key is LevelPhrase followed by the level number; for example, level 3
            // looks up LevelPhrase plus "3".
            introCharactersScreen.Init(OnFinishedIntroCharactersScreen, gameplayController.GetCharacters[0], EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.LevelPhrase + gameplayController.GetCurrentLevelNumber));
            introCharactersScreen.OpenScreen();
        }

        private void OnFinishedIntroCharactersScreen()
        {
            // Hands character 0 to the player. Waypoint movement is removed, character movement
            // and hit handling are added, and the input component goes in through
            // AddNewComponentFirst before completion is reported.
            EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
            gameplayController.GetCharacters[0].RemoveComponent("MovementWaypointsComponent");
            gameplayController.GetCharacters[0].AddNewComponent("MovementCharactersComponent");
            gameplayController.GetCharacters[0].AddNewComponent("PlayerHitComponent");
            gameplayController.GetCharacters[0].AddNewComponentFirst("EntityInputActionsComponent");
            ExecuteStoredResults();
        }
    }
}
