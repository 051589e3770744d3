/*
 * Ends a level: after a short delay with the game paused, it hides the HUD, shows the finish
 * screen with the level's results, awards credits and stops the music. When the player closes that
 * screen, completion is reported and the flow branches on whether another level exists. If one
 * does, the level is unlocked and a loading screen fades in before a new gameplay scene loads. If
 * GetNextLevel returns -1, the end-game intro is spawned, progress is reset to the first level,
 * the end-game screen is pushed, and once the intro ends the game exits to the menu. Init must run
 * before ExecuteInstruction, since every step uses what it caches.
 */
namespace welvalin.welvalin.data
{

	using System.Collections.Generic;
	using util;
	using ui;
	using core;
	using UnityEngine;
    [System.Serializable]
	public class FinishLevelInstruction : Instruction
	{

		private GameplayController _gameplayController;
		private FinishLevelScreen _finishScreen;
		private GameHudScreen _gamehudScreen;
		/// <summary>
		/// Pushed only in the branch where no next level exists.
		/// </summary>
		private EndGameScreen _endGameScreen;

		private readonly uint _credits;

		/// <summary>
		/// Spawned from a prefab only when the last level is finished; PlayIntro and
		/// OnIntroFinished use it to run the end-game intro.
		/// </summary>
		private EndGameIntro _introGame;

		public FinishLevelInstruction()
		{

		}

		public FinishLevelInstruction(List<string> parameters) : base(parameters)
		{

			// Throws if Credits is not a non-negative integer within uint range.
			_credits = uint.Parse(this.parameters["Credits"].ToString());
		}


		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			// The timer passes this instance as Context, and the lambda casts it back to reach the
			// private Execute after 0.3 s.
			EG_Core.GetInstance().GamePaused = true;
			EG_Core.GetInstance().StartTimer(0.3f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as FinishLevelInstruction).Execute();
			});
			return true;
		}
		
		public override void ExecuteStoredResults()
		{

			// Clearing the callback after the call keeps completion from being reported twice.
			if (onCompleteInstruction != null)
			{
				onCompleteInstruction(this);
				onCompleteInstruction = null;
			}
		}


		public override void Init()
		{
			if (EG_Core.GetInstance().CurrentScene is GameplayScene gameplayScene)
			{
				_gameplayController = gameplayScene.GameplayController;
			}
			else
			{
				_gameplayController = Object.FindObjectOfType<GameplayController>();
			}
			_gamehudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
			_finishScreen = EG_Core.GetInstance().GetScreen<FinishLevelScreen>();
			_endGameScreen = EG_Core.GetInstance().GetScreen<EndGameScreen>();
		}



		// Private Methods

		private void Execute()
		{
			_gamehudScreen.CloseScreen();
			_finishScreen.Init(_credits,_gameplayController.
				GetGameLogic.GetCreditsObjectives,
			_gameplayController.GetGameLogic.
				GetCreditsSecondaryObjectives,_gameplayController.
				GetGameLogic.GetTotalObjectivesCompleted,
			_gameplayController.GetGameLogic.GetTotalObjectives,_gameplayController.
				GetGameLogic.GetTotalSecondaryObjectivesCompleted,_gameplayController.
				GetGameLogic.GetTotalSecondaryObjectives,
			_gameplayController.GetGameLogic.GetTotalEnemiesDead,_gameplayController.
				GetGameLogic.GetTotalShotsFired,OnScreenClosed);
			_finishScreen.OpenScreen();
			// Example: Credits 100, 2 primary objectives done at 50 each and 1 secondary done at
			// 20 give 100 + 100 + 20 = 220 credits.
			uint extraCredits = _credits;
			extraCredits += _gameplayController.GetGameLogic.
				GetCreditsObjectives * _gameplayController.GetGameLogic.
				GetTotalObjectivesCompleted;
			extraCredits += _gameplayController.GetGameLogic.
				GetCreditsSecondaryObjectives * _gameplayController.GetGameLogic.
				GetTotalSecondaryObjectivesCompleted;
			_gameplayController.GetGameLogic.NewSpecialPurchase((int)extraCredits); 
			_gameplayController.StopLevelMusic();
		}

		private void OnScreenClosed()
		{
			_finishScreen.DisableControls();
			// Completion is reported only after the screen has closed, while the next-level logic
			// below starts right away.
			_finishScreen.CloseScreen(ExecuteStoredResults);
			LoadNextLevel();
		}

		private void LoadNextLevel()
		{
			EG_MessageLevelComplete _data = new EG_MessageLevelComplete();
			_data.SetData(0);
			EG_MessagesController<EG_MessageLevelComplete>.Post((int)GameEnums.MessageTypes.LevelComplete,_data);
			// A result of -1 from GetNextLevel means there is no following level, which leads to
			// the end-game sequence instead of a new level load.
			if (_gameplayController.GetGameLogic.GetNextLevel()==-1)
			{
				string _prefabEndGame = "Components/EndGame";
				// The prefab is added under the HUD's parent so that it sits in the same UI
				// hierarchy as the screens.
				GameObject _endGame = NGUITools.AddChild(_gamehudScreen.transform.parent,(Resources.Load(_prefabEndGame) as GameObject));
				_introGame = _endGame.GetComponent<EndGameIntro>();
				_introGame.LoadIntroMusic();
				
				_gameplayController.GetGameLogic.UnlockLevel();
				EG_Singleton<DataDDBB>.GetInstance().SaveToMemory(_gameplayController.GetGameLogic);
				// Read before ResetToBeginning, after this run's unlock and save; its negation
				// becomes the last argument of the reset level data.
				bool _bIsResetRun = EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.
					GetAllLevelsCompleted;
				EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.ResetToBeginning();
				LevelData _levelData =EG_Singleton<DataDDBB>.GetInstance().GetCurrentUserData.GetUser.GetLevel.
					GetFirstLevel();
				// Copies the first level's numbers and names and adds only the flag derived from
				// _bIsResetRun.
				LevelData _levelUpdate = new LevelData(_levelData.GetLevelNumber,
					_levelData.GetNextLevelNumber,_levelData.GetLevelName,_levelData.GetNextLevelName,!_bIsResetRun);
				_gameplayController.GetGameLogic.ResetToBeginning(_levelUpdate);
				_endGameScreen.Init();
				EG_Core.GetInstance().PushScreen(_endGameScreen);
				// The end-game intro starts 0.3 s after the end-game screen is pushed.
				EG_Core.GetInstance().StartTimer(0.3f,true,this,(cacheAction) =>
				{
					(cacheAction.Context as FinishLevelInstruction).PlayIntro();
				});
				// Returning here skips the loading-screen path below, so this branch never loads a
				// new gameplay scene.
				return;
			}
			_gameplayController.GetGameLogic.UnlockLevel();
			EG_Core.GetInstance().SetLoadingScreen(EG_Singleton<InspectorStorage>.GetInstance().GetLoadingScreen);
			EG_Core.GetInstance().FadeInLoadingScreen(EG_Core.GetInstance().GetString(Constants.NakedStrings.LoadingText),LoadNextScene,0.6f,0);
		}

		private void OnEndGameScreenClosedBackToMenu()
		{
			EG_Core.GetInstance().StopAllTimers();
			_gameplayController.ExitGameToMenu();
		}

		private void LoadNextScene()
		{
			// Progress is saved before the screens are popped and before the delayed 0.45 s scene
			// load is scheduled.
			EG_Singleton<DataDDBB>.GetInstance().SaveData(_gameplayController.GetGameLogic);
			EG_Core.GetInstance().PopAllScreens();
			EG_Core.GetInstance().StartTimer(0.45f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as FinishLevelInstruction).LoadDelayed();
			});
			_gameplayController.SyncPlayerData();
		}

		private void LoadDelayed()
		{
			GameplayScene gameplayScene = new GameplayScene();
			EG_Core.GetInstance().LoadNewScene(gameplayScene,false);
		}

		
		private void PlayIntro()
		{
			_introGame.PlayIntro(OnIntroFinished,false);
		}

		private void OnIntroFinished()
		{
			_introGame.DestroyIntroMusic();
			// Waits 0.2 s after the intro ends, then stops every timer and returns to the menu.
			EG_Core.GetInstance().StartTimerId(0.2f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as FinishLevelInstruction).OnEndGameScreenClosedBackToMenu();
			});
		}

	}
}
