/*
 * Ends a level with an achievement: after a short delay with the game paused, it posts an
 * achievement-unlocked message, swaps the HUD for the finish screen, awards credits and stops the
 * level music. When the player dismisses the finish screen, completion is reported, the level is
 * marked complete and unlocked, and a loading screen fades in before a new gameplay scene is
 * loaded. Init must run before ExecuteInstruction because every later step uses the controller,
 * screens and message it prepares. Steps hand off through timers and screen callbacks, and each
 * timer gets this instance as its Context.
 */
namespace welvalin.welvalin.data
{

	using System.Collections.Generic;
	using util;
	using ui;
	using core;
	using UnityEngine;
    [System.Serializable]
	public class FinishLevelAchievementInstruction : Instruction
	{

		private GameplayController _gameplayController;
		private FinishLevelScreen _finishScreen;
		private GameHudScreen _gamehudScreen;

		/// <summary>
		/// Base credit reward from the Credits parameter; it is shown on the finish screen and is
		/// also the starting value of the awarded total.
		/// </summary>
		private readonly uint _credits;


		/// <summary>
		/// Created with the instance, filled in by Init and posted by Execute, so Init has to run
		/// before Execute.
		/// </summary>
		private EG_MessageAchievementUnlocked _messageAchievementUnlocked = new ();

		public FinishLevelAchievementInstruction()
		{

		}

		public FinishLevelAchievementInstruction(List<string> parameters) : base(parameters)
		{

			// uint.Parse throws if the value is negative, not an integer, or above uint.MaxValue.
			_credits = uint.Parse(this.parameters["Credits"].ToString());

		}


		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			// The game is paused for the 0.3 s wait and stays paused; nothing in this class sets
			// GamePaused back to false.
			EG_Core.GetInstance().GamePaused = true;
			EG_Core.GetInstance().StartTimer(0.3f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as FinishLevelAchievementInstruction).Execute();
			});
			return true;
		}
		
		public override void ExecuteStoredResults()
		{

			// Completion is reported at most once, because the callback is cleared after it runs
			// and a second call finds it null.
			if (onCompleteInstruction != null)
			{
				onCompleteInstruction(this);
				onCompleteInstruction = null;
			}
		}


		public override void Init()
		{
			// Prefers the controller held by the current gameplay scene and searches loaded
			// objects only when the current scene is some other type.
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
			_messageAchievementUnlocked.SetData(0,Constants.NakedStrings.LevelCompletedAchievement,Constants.NakedStrings.None);
		}



		// Private Methods

		private void Execute()
		{
			EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock,_messageAchievementUnlocked);
			_gamehudScreen.CloseScreen();
			// The finish screen receives the base credits, per-objective credit values, completed
			// and total counts, kills and shots, plus OnScreenClosed to call when the player
			// dismisses it.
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
			// Total awarded is base + primary rate × primary completed + secondary rate ×
			// secondary completed; for example, Credits 100 with 50 per objective and 3 done, plus
			// 20 per secondary and 2 done, gives 100 + 150 + 40 = 290.
			uint extraCredits = _credits;
			extraCredits += _gameplayController.GetGameLogic.
				GetCreditsObjectives * _gameplayController.GetGameLogic.
				GetTotalObjectivesCompleted;
			extraCredits += _gameplayController.GetGameLogic.
				GetCreditsSecondaryObjectives * _gameplayController.GetGameLogic.
				GetTotalSecondaryObjectivesCompleted;
			_gameplayController.GetGameLogic.NewSpecialPurchase( (int)extraCredits); 
			_gameplayController.StopLevelMusic();
		}

		private void OnScreenClosed()
		{
			_finishScreen.DisableControls();
			// ExecuteStoredResults is the close callback, so completion is reported only once the
			// screen has finished closing, while LoadNextLevel starts immediately.
			_finishScreen.CloseScreen(ExecuteStoredResults);
			LoadNextLevel();
		}

		private void LoadNextLevel()
		{
			EG_MessageLevelComplete _data = new EG_MessageLevelComplete();
			_data.SetData(0);
			EG_MessagesController<EG_MessageLevelComplete>.Post((int)GameEnums.MessageTypes.LevelComplete,_data);
			// The return value is not used here; this flow always continues to a loading screen.
			_gameplayController.GetGameLogic.GetNextLevel();
			_gameplayController.GetGameLogic.UnlockLevel();
			EG_Core.GetInstance().SetLoadingScreen(EG_Singleton<InspectorStorage>.GetInstance().GetLoadingScreen);
			// LoadNextScene runs once the loading screen has faded in.
			EG_Core.GetInstance().FadeInLoadingScreen(EG_Core.GetInstance().GetString(Constants.NakedStrings.LoadingText),LoadNextScene,0.6f,0);
		}

		private void OnEndGameScreenClosedBackToMenu()
		{
			EG_Core.GetInstance().StopAllTimers();
			_gameplayController.ExitGameToMenu();
		}

		private void LoadNextScene()
		{
			EG_Singleton<DataDDBB>.GetInstance().SaveData(_gameplayController.GetGameLogic);
			EG_Core.GetInstance().PopAllScreens();
			// The scene load waits 0.45 s after the screens are popped, while SyncPlayerData runs
			// right away, before the new scene exists.
			EG_Core.GetInstance().StartTimer(0.45f,true,this,(cacheAction) =>
			{
				(cacheAction.Context as FinishLevelAchievementInstruction).LoadDelayed();
			});
			_gameplayController.SyncPlayerData();
		}

		private void LoadDelayed()
		{
			// A new GameplayScene object is built for every load rather than reusing the current
			// one.
			GameplayScene gameplayScene = new GameplayScene();
			EG_Core.GetInstance().LoadNewScene(gameplayScene,false);
		}

	}
}
