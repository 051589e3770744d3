/*
 * Shows the objectives tutorial popup while the game is paused, opening it through a short timer,
 * and continues the instruction chain once it is confirmed. The constructor combines the localized
 * MessageN texts into one string with "%s" replaced by the ButtonN image, reads the step Number,
 * and subscribes to skip-step messages. ExecuteInstruction locks controls and pausing, sets
 * GamePaused, then starts a 0.1-second timer that calls ShowPopup. OkButton closes the screen,
 * after which ExecuteStoredResults unpauses, restores controls and fires the completion callback
 * once. The skip-step flag decides whether the next run first releases stored results.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	using global::welvalin.welvalin.core;
	using System;
	
	[Serializable]
	public class TutorialObjectivesInstruction : Instruction
	{
		
		private GameplayController gameplayController;
		private readonly float timeToShow;

		private TutorialScreen tutorialScreen;
		private string[] tutorialMessages;
		private readonly int number;

		public TutorialObjectivesInstruction(){}

		public TutorialObjectivesInstruction(List<string> parameters) : base(parameters)
		{
			timeToShow = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);
			var totalMessages = int.Parse(this.parameters["TotalMessages"].ToString());
			var messages = new string[totalMessages];
			var messagesFormated = new string[totalMessages];
			// This holds one string made of all formatted messages. The initial null slot acts as
			// empty for the first +=.
			tutorialMessages = new string[1];
			number = int.Parse(this.parameters["Number"].ToString());

			var totalButtons = int.Parse(this.parameters["TotalButtons"].ToString());
			var buttons = new string[totalButtons];
			
			// Button names are resolved to image names before the message loop, which reads them
			// by the same index.
			for (var i = 0; i < totalButtons; i++)
			{
				buttons[i] = this.parameters[$"Button{i + 1}"].ToString();
				buttons[i] = EG_Singleton<InspectorStorage>.GetInstance().GetImageName(buttons[i]);
			}
			
			// This loop relies on TotalButtons being at least TotalMessages, since message i reads
			// buttons[i].
			for (var i = 0; i < totalMessages; i++)
			{
				messages[i] = this.parameters[$"Message{i + 1}"].ToString();
				messagesFormated[i] = Regex.Replace(EG_Singleton<EG_Core>.GetInstance().GetString(messages[i]), "%s", buttons[i]);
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
			// When the flag is already set (a repeat run, or a skip message for another number),
			// stored results are released first: controls are restored, the game is unpaused and
			// any pending callback fires, before the step locks again.
			if (wasExecuted)
			{
				ExecuteStoredResults();
			}
			
			wasExecuted = true;

			gameplayController.DisableControls();
			gameplayController.SetGameCannotBePaused(true);
			EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
			// This call passes an extra true argument that the other tutorial timers in these
			// files do not pass. The instance rides along as the context, so the lambda captures
			// nothing.
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this,
				(cacheAction) => {
					(cacheAction.Context as TutorialObjectivesInstruction).ShowPopup();
				}
			);
			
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
				onCompleteInstruction = null;
			}
		}

		public override void Destroy()
		{
			// The skip-step observer is removed first, then the references are cleared and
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
			// Clearing the flag after base.OnRestart makes the next run go straight to the timer
			// and popup.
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
			tutorialScreen.InitWithPanel(1,
				EG_Singleton<EG_Core>.GetInstance().GetString("ObjectivesTutorial"), tutorialMessages,
				timeToShow, OkButton);
			tutorialScreen.OpenScreen();
		}
		
		private void OkButton()
		{
			tutorialScreen.DisableControls();
			tutorialScreen.CloseScreen(ExecuteStoredResults);
		}
		
		private void OnMessageTutorialReceived(EG_MessageSkipTutorialStep message)
		{
			// Example: with Number 4, a skip message carrying 4 clears the flag, while any other
			// number sets it, so the next run releases stored results before showing the popup.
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
