/*
 * Shows the grenades tutorial popup while the game is paused, and releases the instruction chain
 * when the player confirms it. The constructor joins the localized MessageN texts into one string,
 * with "%s" replaced by the image for ButtonN. It also reads the step Number and subscribes to
 * skip-step messages. ExecuteInstruction locks controls, sets GamePaused and opens the popup at
 * once. OkButton closes the screen, and ExecuteStoredResults then unpauses, restores controls and
 * fires the completion callback once. A skip message sets wasExecuted, which decides whether the
 * next run first releases stored results.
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
	public class TutorialGrenadesInstruction : Instruction
	{
		
		private GameplayController gameplayController;
		private readonly float timeToShow;

		private TutorialScreen tutorialScreen;
		private string[] tutorialMessages;
		private readonly int number;

		public TutorialGrenadesInstruction(){}

		public TutorialGrenadesInstruction(List<string> parameters) : base(parameters)
		{
			timeToShow = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);
			var totalMessages = int.Parse(this.parameters["TotalMessages"].ToString());
			var messages = new string[totalMessages];
			var messagesFormated = new string[totalMessages];
			// This single slot receives every formatted message joined with no separator. The
			// first += treats its initial null as an empty string.
			tutorialMessages = new string[1];
			number = int.Parse(this.parameters["Number"].ToString());

			var totalButtons = int.Parse(this.parameters["TotalButtons"].ToString());
			var buttons = new string[totalButtons];
			
			for (var i = 0; i < totalButtons; i++)
			{
				buttons[i] = this.parameters[$"Button{i + 1}"].ToString();
				buttons[i] = EG_Singleton<InspectorStorage>.GetInstance().GetImageName(buttons[i]);
			}
			
			// Message i reads buttons[i], so TotalMessages must not exceed TotalButtons, or the
			// index throws.
			for (var i = 0; i < totalMessages; i++)
			{
				messages[i] = this.parameters[$"Message{i + 1}"].ToString();
				messagesFormated[i] = Regex.Replace(EG_Singleton<EG_Core>.GetInstance().GetString(messages[i]), "%s", buttons[i]);
				tutorialMessages[0] += messagesFormated[i];
			}
			
			// This subscription is made at construction and undone in Destroy.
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
			// If wasExecuted is already true (from a repeat run, or from a skip message for
			// another step number), stored results are released first. That unpauses the game and
			// fires any pending callback before the popup is shown again.
			if (wasExecuted)
			{
				ExecuteStoredResults();
			}
			
			wasExecuted = true;

			gameplayController.DisableControls();
			gameplayController.SetGameCannotBePaused(true);
			// GamePaused stays true until ExecuteStoredResults clears it after the popup closes.
			EG_Singleton<EG_Core>.GetInstance().GamePaused = true;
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
				onCompleteInstruction = null;
			}
		}

		public override void Destroy()
		{
			// The observer is removed before the references are nulled and base.Destroy runs.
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
			// This is reset after base.OnRestart so the next run goes straight to the popup.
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
				EG_Singleton<EG_Core>.GetInstance().GetString("GrenadesTutorial"), tutorialMessages,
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
			// Example: with Number 3, a skip message with Number 3 clears wasExecuted, so the next
			// run shows the popup directly. Any other number sets the flag, so the next run first
			// releases stored results.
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
