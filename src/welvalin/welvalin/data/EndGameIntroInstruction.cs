/*
 * Runs a level start that plays an intro sequence. Init finds the controller, HUD, character-intro
 * screen and scene points, and adds the EndGame prefab once under the HUD's parent.
 * ExecuteInstruction blocks pausing, and after 0.1 s InitGame sets up enemies, HUD, characters and
 * camera, then walks the first character along the init point's path while the loading screen
 * fades. When the walk ends the game is paused, PlayIntro runs the intro once and shows the stage
 * message, and the character screen opens. Closing that screen unpauses the game, swaps the
 * character's components and fires the completion callback.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EndGameIntroInstruction : Instruction
    {
        #region private vars
        /// <summary>
        /// Extra seconds added to the character screen's open delay after the intro. It is parsed
        /// with the invariant culture, so "1.5" reads as 1.5 on any locale.
        /// </summary>
        private readonly float timeToWait;
        private GameplayController gameplayController;
        private GameHudScreen hudScreen;
        /// <summary>
        /// Holds only the most recent id from StartTimerId; each timer in the chain overwrites it,
        /// and Destroy and OnRestart stop that one.
        /// </summary>
        private uint timerId;
        private InitLevelPoint initLevelPoint;
        private IntroLevelCharacter introLevelCharacter;
        private IntroCharactersScreen introCharactersScreen;
        /// <summary>
        /// OnRestart does not reset this. After a restart PlayIntro skips the intro, its music
        /// cleanup and the stage message, and goes straight to the character screen.
        /// </summary>
        private bool introWasPlayed;
        private EndGameIntro endGameIntro;
        #endregion

        #region constructors
        public EndGameIntroInstruction() { }

        public EndGameIntroInstruction(List<string> parameters) : base(parameters)
        {
            timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // Character data is copied into a list now and captured by the timer callback, so
            // InitGame receives the list built at execution time.
            List<EntityData> tmpDataCharacters = new List<EntityData>();
            for (int j = 0, jlength = gameplayController.GetCharacters.Count; j < jlength; j++)
            {
                tmpDataCharacters.Add(gameplayController.GetCharacters[j].GetData);
            }
            gameplayController.SetGameCannotBePaused(true);
            // The instruction passes itself as the timer context, and the callback casts it back
            // to reach the private InitGame.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as EndGameIntroInstruction).InitGame(tmpDataCharacters);
            });

            return true;
        }

        /// <summary>
        /// The callback is cleared after use, so each assigned callback fires at most once even if
        /// this runs again.
        /// </summary>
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
            if (endGameIntro != null)
            {
                GameObject.Destroy(endGameIntro);
            }
            initLevelPoint = null;
            introLevelCharacter = null;
            // The core singleton is checked so Destroy can run when no core instance exists;
            // OnRestart makes no such check.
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
            if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is GameplayScene gameplayScene)
            {
                gameplayController = gameplayScene.GameplayController;
            }
            else
            {
                gameplayController = Object.FindObjectOfType<GameplayController>();
            }
            hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
            introCharactersScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<IntroCharactersScreen>();
            initLevelPoint = Object.FindObjectOfType<InitLevelPoint>();
            introLevelCharacter = Object.FindObjectOfType<IntroLevelCharacter>();
            // The prefab is loaded and attached only while no EndGameIntro is held, so repeated
            // Init calls reuse it; its music is loaded straight away.
            if (endGameIntro == null)
            {
                string url = "Components/EndGame";
                GameObject go = NGUITools.AddChild(hudScreen.transform.parent, Resources.Load(url) as GameObject);
                endGameIntro = go.GetComponent<EndGameIntro>();
                endGameIntro.LoadIntroMusic();
            }
        }

        private void InitGame(List<EntityData> tmpDataCharacters)
        {
            gameplayController.EnablePauseGame();
            gameplayController.GetEnemiesController.InitGame(gameplayController.GetGameplayCamera.GetCameraReadOnly);

            string weaponName = "";
            // Every weapon state is scanned, and the name is overwritten for each equipped entry
            // that has data, so the last one wins. With equipped entries at 1 and 3, entry 3's
            // name is used; with none, the name stays the empty string.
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
            // Characters are initialised before their transforms are gathered below as camera
            // targets.
            gameplayController.InitCharacters();
            //Init camera position
            List<Transform> targets = new List<Transform>();
            for (int j = 0, jlength = gameplayController.GetCharacters.Count; j < jlength; j++)
            {
                targets.Add(gameplayController.GetCharacters[j].IGetTransform);
            }
            gameplayController.GetGameplayCamera.SetTargets(targets);
            gameplayController.GetGameplayCamera.SetInitialPosition();
            gameplayController.GetGameplayCamera.SetPause(false);

            // Player UI stays hidden through the walk-in and intro; StartIntroCharacterAfterDelay
            // shows it again.
            hudScreen.HidePlayersUI();

            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as EndGameIntroInstruction).InitIntroCharacter();
            });

            // The fade runs alongside the 0.1 s timer above; InitGameDelayed activates the init
            // point and intro character when the fade calls back.
            EG_Singleton<EG_Core>.GetInstance().FadeOutLoadingScreen(InitGameDelayed, 0.4f, 0.8f);
        }

        private void InitGameDelayed()
        {
            //Init init point
            initLevelPoint.ActivePoint();
            introLevelCharacter.Init();
        }

        private void InitIntroCharacter()
        {
            // Only the first character walks the path, so at least one character must exist;
            // OnFinishedCharacterIntro runs at the end of the path.
            introLevelCharacter.InitCharacter(gameplayController.GetCharacters[0], initLevelPoint.GetPath, OnFinishedCharacterIntro);
        }

        private void OnFinishedCharacterIntro()
        {
            // The game stays paused from here until the character screen closes in
            // OnFinishedIntroCharactersScreen.
            EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
            initLevelPoint.DisablePoint();
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.3f, true, this, (cacheAction) =>
            {
                (cacheAction.Context as EndGameIntroInstruction).PlayIntro();
            });
        }

        private void PlayIntro()
        {
            if (!introWasPlayed)
            {
                introWasPlayed = true;
                endGameIntro.PlayIntro(OnIntroFinished, false);
            }
            else
            {
                StartIntroCharacterAfterDelay();
            }
        }

        private void OnIntroFinished()
        {
            endGameIntro.DestroyIntroMusic();

            string stringLink = EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.Stage);
            // The level number is appended after a space; a "Stage" string and level 3 give "Stage
            // 3".
            stringLink = stringLink + " " + gameplayController.GetCurrentLevelNumber;
            //Show message stage
            hudScreen.ShowIntroMessage(stringLink);
            // The wait is the screen's own open delay plus TimeToWait; 0.5 and 1.5 give a 2 s
            // timer.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(introCharactersScreen.GetDelayOpenScreen + timeToWait, true, this, (cacheAction) =>
            {
                (cacheAction.Context as EndGameIntroInstruction).StartIntroCharacterAfterDelay();
            });
        }

        private void StartIntroCharacterAfterDelay()
        {
            hudScreen.ShowPlayersUI();
            // The phrase key is LevelPhrase with the level number appended, so each level looks up
            // its own string.
            introCharactersScreen.Init(OnFinishedIntroCharactersScreen, gameplayController.GetCharacters[0], EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.LevelPhrase + gameplayController.GetCurrentLevelNumber));
            introCharactersScreen.OpenScreen();
        }

        private void OnFinishedIntroCharactersScreen()
        {
            EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
            // The waypoint movement used for the walk-in is removed, and the movement, hit and
            // input components are added before ExecuteStoredResults. They are therefore in place
            // when onCompleteInstruction is called; input goes in through AddNewComponentFirst.
            gameplayController.GetCharacters[0].RemoveComponent("MovementWaypointsComponent");
            gameplayController.GetCharacters[0].AddNewComponent("MovementCharactersComponent");
            gameplayController.GetCharacters[0].AddNewComponent("PlayerHitComponent");
            gameplayController.GetCharacters[0].AddNewComponentFirst("EntityInputActionsComponent");

            ExecuteStoredResults();
        }
        #endregion
    }
}
