/*
 * Finishes a boss level. ExecuteInstruction pauses the game and starts a 0.3 second timer, and
 * when it fires Execute closes the HUD, opens the finish screen with the stats and credits read
 * from the game logic, and records the credits earned as a special purchase. When the finish
 * screen reports it was closed, OnScreenClosed closes it with ExecuteStoredResults as the close
 * callback, posts a level-complete message, stops every timer and returns to the menu. Init must
 * run before ExecuteInstruction, because it fills the controller and screen fields that Execute
 * reads.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using welvalin;

[System.Serializable]
public class FinishLevelBossInstruction : Instruction
{
	//FF ************************************************************************ VARIABLES

	//DD INSPECTOR ***********************
#pragma warning disable 0649
	//inspector variables with set values

	//private variables

	private GameplayController gameplayController;
	private FinishLevelScreen finishScreen;
	private GameHudScreen gamehudScreen;
	private readonly uint credits;
#pragma warning restore 0649

	//DD CLASS ***********************

	public FinishLevelBossInstruction() : base()
	{
	}

	public FinishLevelBossInstruction(List<string> parameters) : base(parameters)
	{
		// uint.Parse throws unless the Credits value is a whole number from 0 to uint.MaxValue, so
		// a bad value makes construction fail; the parameterless constructor leaves credits at 0.
		credits = uint.Parse(this.parameters["Credits"].ToString());
	}

	public override bool CheckInstruction()
	{
		return true;
	}

	public override bool ExecuteInstruction()
	{
		// The game is paused before the delay starts; the timer lambda casts the stored context
		// back to this instruction so it can call the private Execute.
		EG_Core.GetInstance().GamePaused = true;

		// Start a timer to end the level and show the coin feedback
		EG_Core.GetInstance().StartTimer(0.3f, true, this, (cacheAction) => ((FinishLevelBossInstruction)cacheAction.Context).Execute());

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

	//commands all the elements to init (like creation of special particles or stuff like that not to leave when actually calling execute)
	public override void Init()
	{
		if (EG_Core.GetInstance().CurrentScene is BossRushScene)
			gameplayController = (EG_Core.GetInstance().CurrentScene as BossRushScene).GameplayController;
		else
			gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();

		gamehudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
		finishScreen = EG_Core.GetInstance().GetScreen<FinishLevelScreen>();
	}

	private void Execute()
	{
		gamehudScreen.CloseScreen();

		finishScreen.Init(credits, gameplayController.GetGameLogic.GetCreditsObjectives, gameplayController.GetGameLogic.GetCreditsSecondaryObjectives, gameplayController.GetGameLogic.GetTotalObjectivesCompleted,
			gameplayController.GetGameLogic.GetTotalObjectives, gameplayController.GetGameLogic.GetTotalSecondaryObjectivesCompleted, gameplayController.GetGameLogic.GetTotalSecondaryObjectives,
			gameplayController.GetGameLogic.GetTotalEnemiesDead, gameplayController.GetGameLogic.GetTotalShotsFired, OnScreenClosed);

		finishScreen.OpenScreen();
		
		// The reward is the base credits plus, for each objective type, its credits times how many
		// were completed; for example 100 base, 20 per objective with 3 done and 10 per secondary
		// with 2 done gives 100 + 60 + 20 = 180.
		uint totalCredits = this.credits;
		totalCredits += gameplayController.GetGameLogic.GetCreditsObjectives * gameplayController.GetGameLogic.GetTotalObjectivesCompleted;
		totalCredits += gameplayController.GetGameLogic.GetCreditsSecondaryObjectives * gameplayController.GetGameLogic.GetTotalSecondaryObjectivesCompleted;
		this.gameplayController.GetGameLogic.NewSpecialPurchase((int)totalCredits);
	}

	private void OnScreenClosed()
	{
		//close the finish level
		finishScreen.DisableControls();
		// ExecuteStoredResults is the close callback, so the completion handler runs once the
		// screen has closed; it clears itself after the first call, so it cannot fire twice.
		finishScreen.CloseScreen(ExecuteStoredResults);

		LoadNextLevel();
	}

	//***********************************METHODS
	private void LoadNextLevel()
	{
		// Posts the level-complete message with data 0, then stops all timers, including any still
		// pending from this instruction, before leaving for the menu.
		EG_MessageLevelComplete msgLevelComplete = new EG_MessageLevelComplete();
		msgLevelComplete.SetData(0);
		EG_MessagesController<EG_MessageLevelComplete>.Post((int)GameEnums.MessageTypes.LevelComplete, msgLevelComplete);

		EG_Core.GetInstance().StopAllTimers();
        gameplayController.ExitGameToMenu();
	}
}
