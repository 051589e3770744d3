/*
 * Handles losing a boss level. ExecuteInstruction asks the HUD to show the game-over display, and
 * its callback pauses the game and opens a popup asking whether to play again. Yes fades in the
 * loading screen and, once the fade ends, runs the completion handler and restarts the gameplay
 * controller; No runs the completion handler and exits to the menu. Init fills the controller, HUD
 * and popup fields and must run before ExecuteInstruction.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.ui;
using welvalin.welvalin.util;
using welvalin;

[System.Serializable]
public class GameoverBossInstruction : Instruction
{
	//FF ************************************************************************ VARIABLES

	//DD INSPECTOR ***********************
#pragma warning disable 0649
	//inspector variables with set values

	//private variables
	private GameplayController gameplayController;
	private GameHudScreen gamehudScreen;
	private PopupScreen popupScreen;
#pragma warning restore 0649

	//DD CLASS ***********************

	public GameoverBossInstruction() : base()
	{
	}

	public GameoverBossInstruction(List<string> parameters) : base(parameters)
	{
	}

	public override bool CheckInstruction()
	{
		return true;
	}

	public override bool ExecuteInstruction()
	{
		gamehudScreen.ShowGameOver(OnGameoverCallback);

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
		if (EG_Core.GetInstance().CurrentScene is BossRushScene)
			gameplayController = (EG_Core.GetInstance().CurrentScene as BossRushScene).GameplayController;
		else
			gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();

		gamehudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();

		// The popup is fetched by the name PopupScreen as well as by type.
		popupScreen = EG_Core.GetInstance().GetScreen<PopupScreen>("PopupScreen");
	}

	private void OnGameoverCallback()
	{
		//pause all timers
		EG_Core.GetInstance().GamePaused = true;

		//ask to repeat level
		LogicSelection();
	}

	/// <summary>
	/// Runs as the fade-in callback, so nothing restarts until the loading screen has finished
	/// fading in; the completion handler runs before the controller is restarted.
	/// </summary>
	private void OnFadeInFinished()
	{
		//we have to execute the repeat stored functions
		ExecuteStoredResults();

		//reset the gameplay controller
		gameplayController.Restart();
	}

	private void LogicSelection()
	{
		// YesButton and NoButton are passed in that order as the popup's close actions, with -1 as
		// the character id, an empty title and a 0.5 second delay.
		ShowPopupScreen(-1, "", EG_Core.GetInstance().GetString(Constants.NakedStrings.PlayAgain), 0.5f, null, new Action[] { YesButton, NoButton });
	}

	private void RepeatLevel()
	{
		//we dont unlock the level
		EG_Core.GetInstance().FadeInLoadingScreen("", OnFadeInFinished, 1.2f);
	}

	private void ExitLevel()
	{
		//we have to execute the repeat stored functions
		this.ExecuteStoredResults();

		this.gameplayController.ExitGameToMenu();
	}

	private void ShowPopupScreen(int characterIdForGamepad, string aTitle, string aMessage, float aDelay, UISprite aIcon, Action[] onpopupClosed)
	{
		//set data
		popupScreen.Init(true, characterIdForGamepad);
		// The same character id goes to both Init and Configure so the popup is set up for one
		// gamepad owner.
		popupScreen.Configure(characterIdForGamepad, aTitle, aMessage, aIcon, aDelay, true, onpopupClosed);

		//open
		popupScreen.OpenScreen();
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
