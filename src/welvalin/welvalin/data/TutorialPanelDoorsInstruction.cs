/*
 * Shows the interactive-panel tutorial popup over a paused game and continues the instruction
 * chain after confirmation. Unlike the button-based tutorials, the constructor only localizes each
 * MessageN and joins them, with no "%s" substitution. It also reads Number and subscribes to
 * skip-step messages. ExecuteInstruction locks controls, pauses the game, blocks pausing and shows
 * the popup at once. OkButton closes the screen with ExecuteStoredResults as its callback, which
 * undoes those three changes and fires the completion callback once. Init must run first so the
 * controller and screen references exist.
 */
using System.Collections.Generic;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	using System.Globalization;
	using global::welvalin.welvalin.core;
	using System;
	
	[Serializable]
	public class TutorialPanelDoorsInstruction : Instruction
	{
		
		private GameplayController gameplayController;
		private readonly float timeToShow;
		
		private string[] tutorialMessages;
		private TutorialScreen tutorialScreen;
		private readonly int number;

		public TutorialPanelDoorsInstruction(){}

		public TutorialPanelDoorsInstruction(List<string> parameters) : base(parameters)
		{
			timeToShow = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);

			var totalMessages = int.Parse(this.parameters["TotalMessages"].ToString());
			var messages = new string[totalMessages];
			var messagesFormated = new string[totalMessages];
			// This is a single entry because the popup receives all messages joined together. The
			// first += treats the null slot as empty, and with zero messages it stays null.
			tutorialMessages = new string[1];
			number = int.Parse(this.parameters["Number"].ToString());

			for (var i = 0; i < totalMessages; i++)
			{
				messages[i] = this.parameters[$"Message{i + 1}"].ToString();
				messagesFormated[i] = EG_Singleton<EG_Core>.GetInstance().GetString(messages[i]);
				tutorialMessages[0] += messagesFormated[i];
			}
			
			EG_MessagesController< EG_MessageSkipTutorialStep >.AddObserver(
				(int)GameEnums.MessageTypes.SkipTutorialStep,
				OnMessageTutorialReceived
			);
		}

		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			// A set flag, from a repeat run or from a skip message for a different number,
			// releases stored results (unpausing and firing any pending callback) before the popup
			// is shown again.
			if (wasExecuted)
			{
				ExecuteStoredResults();
			}
			
			wasExecuted = true;

			gameplayController.DisableControls();
			EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
			gameplayController.SetGameCannotBePaused(true);
			ShowPopup();
			
			return true;
		}

		public override void ExecuteStoredResults()
		{
			gameplayController.EnableControls();
			EG_Singleton<EG_Core>.GetInstance().GamePaused = false;
			gameplayController.SetGameCannotBePaused(false);
			
			// The callback is nulled after the invoke so it fires at most once per assignment.
			if (onCompleteInstruction != null)
			{
				onCompleteInstruction.Invoke(this);
				onCompleteInstruction = null;
			}
		}

		public override void Destroy()
		{
			// This removes the constructor's subscription before the references are cleared and
			// base.Destroy runs.
			EG_MessagesController< EG_MessageSkipTutorialStep >.RemoveObserver(
				(int)GameEnums.MessageTypes.SkipTutorialStep,
				OnMessageTutorialReceived
			);
			
			tutorialMessages = null;
			tutorialScreen = null;
			gameplayController = null;
			base.Destroy();
		}

		public override void OnRestart()
		{
			base.OnRestart();
			wasExecuted = false;
		}

		public override void Init()
		{
			if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is GameplayScene gameplayScene)
			{
				gameplayController = gameplayScene.GameplayController;
			}
			else
			{
				gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
			}
			tutorialScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<TutorialScreen>();
		}

		private void ShowPopup()
		{
			tutorialScreen.InitWithPanel(1, EG_Singleton<EG_Core>.GetInstance().GetString("InteractivePanelTutorial"), tutorialMessages, timeToShow, OkButton);
			tutorialScreen.OpenScreen();
		}

		private void OkButton()
		{
			tutorialScreen.DisableControls();
			tutorialScreen.CloseScreen(ExecuteStoredResults);
		}
		
		private void OnMessageTutorialReceived(EG_MessageSkipTutorialStep message)
		{
			// A message whose Number equals this step's clears the flag, so the next run shows the
			// popup directly. For example, 1 against 1 clears it, and 1 against 2 sets it.
			if (message.Number == number)
			{
				wasExecuted = false;
			}
			else
			{
				wasExecuted = true;
			}
		}
	}
}
