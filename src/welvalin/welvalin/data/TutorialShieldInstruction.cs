/*
 * Shows the shield tutorial popup with the game paused and continues the instruction chain when
 * the player confirms it. The constructor reads TimeToShow and Number, localizes each MessageN and
 * joins the results into one string without placeholder substitution, then subscribes to skip-step
 * messages. ExecuteInstruction disables controls, sets GamePaused, blocks pausing and opens the
 * popup. Closing the screen through OkButton runs ExecuteStoredResults, which reverses those
 * changes and fires the completion callback once. Init must be called before execution to resolve
 * the controller and the screen.
 */
using System.Collections.Generic;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	using System.Globalization;
	using global::welvalin.welvalin.core;
	using System;

	[Serializable]
	public class TutorialShieldInstruction : Instruction
	{
		
		private GameplayController gameplayController;
		private TutorialScreen tutorialScreen;
		private readonly float timeToShow;
		private string[] tutorialMessages;
		private readonly int number;

		public TutorialShieldInstruction(){}

		public TutorialShieldInstruction(List<string> parameters) : base(parameters)
		{
			timeToShow = float.Parse(this.parameters["TimeToShow"].ToString(),CultureInfo.InvariantCulture);

			var totalMessages = int.Parse(this.parameters["TotalMessages"].ToString());
			var messages = new string[totalMessages];
			var messagesFormated = new string[totalMessages];
			// All messages end up concatenated in this one slot. C# treats the initial null as
			// empty on the first +=.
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
			// If the flag is already true (a repeat run, or a skip message for another number),
			// stored results are released first, restoring controls and firing any pending
			// callback, before the popup is shown again.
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
			
			if (onCompleteInstruction != null)
			{
				onCompleteInstruction.Invoke(this);
				// Nulling the callback after invoking it keeps it from firing twice.
				onCompleteInstruction = null;
			}
		}

		public override void Destroy()
		{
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
			// This is reset after base.OnRestart so the next run takes the direct path to the
			// popup.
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
			tutorialScreen.InitWithPanel(1, EG_Singleton<EG_Core>.GetInstance().GetString("ShieldTutorial"), tutorialMessages, timeToShow, OkButton);
			tutorialScreen.OpenScreen();
		}
		
		private void OkButton()
		{
			tutorialScreen.DisableControls();
			tutorialScreen.CloseScreen(ExecuteStoredResults);
		}
		
		private void OnMessageTutorialReceived(EG_MessageSkipTutorialStep message)
		{
			// Example: with Number 6, a skip message carrying 6 clears the flag, while a message
			// carrying 7 sets it, so the next run releases stored results first.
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
