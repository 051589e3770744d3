/*
 * Starts a boss stage. Init takes the controller from a boss-rush scene, or searches for it, along
 * with the HUD, init point and intro character. ExecuteInstruction snapshots character data and
 * blocks pausing. After 0.1 s InitGame sets up enemies, the HUD with the equipped weapon name and
 * the camera, starts the first character's walk-in and fades the loading screen. The fade callback
 * initialises characters, activates the init point and shows the stage message. When the walk ends
 * the point is disabled, and 0.3 s later the character gets its new components and completion is
 * reported.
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
    public class IntroBossInstruction : Instruction
    {
        #region private vars
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        private uint timerId;
        private InitLevelPoint initLevelPoint;
        private IntroLevelCharacter introLevelCharacter;
        #endregion

        #region constructors
        public IntroBossInstruction() { }

        public IntroBossInstruction(List<string> parameters) : base(parameters) { }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // The list is built at execution time and captured by the timer callback that hands it
            // to InitGame.
            List<EntityData> tmpDataCharacters = new List<EntityData>();
            for (int j = 0, jlength = gameplayController.GetCharacters.Count; j < jlength; j++)
            {
                tmpDataCharacters.Add(gameplayController.GetCharacters[j].GetData);
            }
            gameplayController.SetGameCannotBePaused(true);
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as IntroBossInstruction).InitGame(tmpDataCharacters);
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

        public override void Destroy()
        {
            initLevelPoint = null;
            introLevelCharacter = null;
            // Guarded so Destroy can run when no core instance exists.
            if (EG_Singleton<EG_Core>.GetInstance() != null)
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
            if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is BossRushScene bossRushScene)
            {
                gameplayController = bossRushScene.GameplayController;
            }
            else
            {
                gameplayController = Object.FindObjectOfType<GameplayController>();
            }
            hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
            initLevelPoint = Object.FindObjectOfType<InitLevelPoint>();
            introLevelCharacter = Object.FindObjectOfType<IntroLevelCharacter>();
        }

        private void InitGame(List<EntityData> tmpDataCharacters)
        {
            gameplayController.EnablePauseGame();
            gameplayController.GetEnemiesController.InitGame(gameplayController.GetGameplayCamera.GetCameraReadOnly);

            string weaponName = "";
            // The last equipped weapon that has data sets the name; if none qualifies, the HUD
            // gets an empty string.
            for (int i = 0; i < EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState.Count; i++)
            {
                if (EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].WasEquipped)
                {
                    BaseWeapon tmpWeaponData = EG_Singleton<DataDDBB>.GetInstance().GetWeaponData(EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetStoreData.GetWeaponsState[i].Name);

                    if (tmpWeaponData != null)
                    {
                        weaponName = tmpWeaponData.WeaponName;
                    }
                }
            }

            hudScreen.Init(gameplayController, tmpDataCharacters, weaponName);
            hudScreen.OpenScreen();

            //Init camera position
            List<Transform> targets = new List<Transform>();
            // Camera targets are taken here, before InitCharacters, which runs only in
            // InitGameDelayed after the fade.
            for (int j = 0, jlength = gameplayController.GetCharacters.Count; j < jlength; j++)
            {
                targets.Add(gameplayController.GetCharacters[j].IGetTransform);
            }
            gameplayController.GetGameplayCamera.SetTargets(targets);
            gameplayController.GetGameplayCamera.SetInitialPosition();
            gameplayController.GetGameplayCamera.SetPause(false);

            // timerId keeps only the latest timer. FinishedCharacterIntro overwrites it again, and
            // Destroy and OnRestart stop whichever is current.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as IntroBossInstruction).InitIntroCharacter();
            });

            // The fade and the 0.1 s walk-in timer run together; the stage message waits for the
            // fade's callback.
            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(InitGameDelayed, 0.3f, 0.9f);
        }

        private void InitGameDelayed()
        {
            // The stage string is shown without a level number appended.
            string stageLink = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.Stage);

            gameplayController.InitCharacters();

            //Init init point
            initLevelPoint.ActivePoint();
            introLevelCharacter.Init();

            //Show message stage
            hudScreen.ShowIntroMessage(stageLink);
        }

        private void InitIntroCharacter()
        {
            // Requires at least one character; FinishedCharacterIntro runs at the end of the path.
            introLevelCharacter.InitCharacter(gameplayController.GetCharacters[0], initLevelPoint.GetPath, FinishedCharacterIntro);
        }

        private void FinishedCharacterIntro()
        {
            initLevelPoint.DisablePoint();
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.3f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as IntroBossInstruction).FinishedIntro();
            });
        }

        private void FinishedIntro()
        {
            // Waypoint movement is swapped for the movement, hit and input components before
            // onCompleteInstruction fires, so they are in place when completion is reported.
            gameplayController.GetCharacters[0].RemoveComponent("MovementWaypointsComponent");
            gameplayController.GetCharacters[0].AddNewComponent("MovementCharactersComponent");
            gameplayController.GetCharacters[0].AddNewComponent("PlayerHitComponent");
            gameplayController.GetCharacters[0].AddNewComponentFirst("EntityInputActionsComponent");

            ExecuteStoredResults();
        }
        #endregion
    }
}
