/*
 * Handles game over. ExecuteInstruction asks the HUD to show the game-over display, and that
 * display's callback pauses the game and opens a play-again popup with two actions. Choosing yes
 * fades in a loading screen and then restarts the level; choosing no exits to the menu. Both paths
 * report completion before the restart or exit call.
 */
namespace welvalin.welvalin.data
{

	using System.Collections.Generic;
	using util;
	using ui;
	using core;
	using UnityEngine;
    [System.Serializable]
	public class GameoverInstruction : Instruction
	{

		private GameplayController _gameplayController;
		private GameHudScreen _gamehudScreen;
		private PopupScreen _popupScreen;

		public GameoverInstruction()
		{

		}
		
		
		public GameoverInstruction(List<string> parameters) : base(parameters)
		{
		}


		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			// Completion is not reported here; it waits for the player's choice in the popup.
			_gamehudScreen.ShowGameOver(OnGameoverCallback);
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
			// The popup screen is looked up by name as well as type, unlike the HUD, which is
			// looked up by type alone.
			_popupScreen = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
		}



		// Private Methods

		private void OnGameoverCallback()
		{
			EG_Core.GetInstance().GamePaused = true;
			LogicSelection();
		}

		private void OnFadeInFinished()
		{
			ExecuteStoredResults();
			_gameplayController.Restart();
		}

		private void LogicSelection()
		{
			// Uses no character id (-1), an empty title, the localized play-again text and a 0.5
			// delay, and passes the actions in the order YesButton, NoButton.
			ShowPopupScreen(-1,"",
				EG_Core.GetInstance().GetString(Constants.NakedStrings.PlayAgain),0.5f,null,
				new System.Action[] {YesButton,NoButton});
		}
		
		private void RepeatLevel()
		{
			// Restart waits until the 1.2 fade-in finishes and then runs through OnFadeInFinished.
			EG_Core.GetInstance().FadeInLoadingScreen("",OnFadeInFinished,1.2f);
		}

		private void ExitLevel()
		{
			ExecuteStoredResults();
			_gameplayController.ExitGameToMenu();
		}
		
		private void ShowPopupScreen(int characterIdForGamepad,string aTitle, string aMessage, float delay,UISprite icon,System.Action[] onpopupClosed)
		{
			_popupScreen.Init(true,characterIdForGamepad);
			_popupScreen.Configure(characterIdForGamepad,aTitle,aMessage,icon,delay,true,onpopupClosed);
			_popupScreen.OpenScreen();
		}

		private void YesButton()
		{
			RepeatLevel();
		}

		private void NoButton()
		{
			ExitLevel();
		}
	}
}
