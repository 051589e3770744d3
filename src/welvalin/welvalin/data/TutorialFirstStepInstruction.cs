/*
 * Shows the opening controls tutorial popup and holds the instruction chain until the player
 * dismisses it. The constructor turns each ButtonN parameter into an image name, localizes each
 * MessageN, replaces "%s" with the matching image name and joins the results into one string.
 * ExecuteInstruction locks controls and pausing, then opens the popup after 0.6 seconds. OkButton
 * closes the screen, and ExecuteStoredResults restores controls and fires the completion callback
 * once. When the tutorial is disabled in the options, the callback fires at once and no popup is
 * shown. Init must run first to supply the controller and the screen.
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
	public class TutorialFirstStepInstruction : Instruction
	{
		
		private GameplayController gameplayController;
		private readonly float timeToShow;

		private TutorialScreen tutorialScreen;
		private string[] tutorialMessages;

		public TutorialFirstStepInstruction(){}

		public TutorialFirstStepInstruction(List<string> parameters) : base(parameters)
		{
			timeToShow = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);
			var totalMessages = int.Parse(this.parameters["TotalMessages"].ToString());
			var messages = new string[totalMessages];
			var messagesFormated = new string[totalMessages];
			// This array has a single slot because the popup receives all messages joined as one
			// entry. The slot starts null, and C# treats null as an empty string in the first +=.
			tutorialMessages = new string[1];

			var totalButtons = int.Parse(this.parameters["TotalButtons"].ToString());
			var buttons = new string[totalButtons];
			
			for (var i = 0; i < totalButtons; i++)
			{
				buttons[i] = this.parameters[$"Button{i + 1}"].ToString();
				buttons[i] = EG_Singleton<InspectorStorage>.GetInstance().GetImageName(buttons[i]);
			}
			
			// Message i uses buttons[i], so TotalButtons must be at least TotalMessages or the
			// index throws. With zero messages, tutorialMessages[0] stays null.
			for (var i = 0; i < totalMessages; i++)
			{
				messages[i] = this.parameters[$"Message{i + 1}"].ToString();
				// "%s" contains no regex metacharacters, so every literal "%s" is replaced. For
				// example, "Press %s" becomes "Press " followed by the image name.
				messagesFormated[i] = Regex.Replace(EG_Singleton<EG_Core>.GetInstance().GetString(messages[i]), "%s", buttons[i]);
				tutorialMessages[0] += messagesFormated[i];
			}
		}

		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			// On a repeat run, the stored results are released first (controls are re-enabled and
			// any pending callback fires) before the step locks controls and schedules the popup
			// again.
			if (wasExecuted)
			{
				ExecuteStoredResults();
			}
			
			wasExecuted = true;

			if (!EG_Singleton<DataDDBB>.GetInstance().GetDataOptions.DisableTutorial)
			{
				gameplayController.DisableControls();
				gameplayController.SetGameCannotBePaused(true);
				
				EG_Singleton<EG_Core>.GetInstance().StartTimer(0.6f, this,
					(cacheAction) => {
						(cacheAction.Context as TutorialFirstStepInstruction).ShowPopup();
					}
				);
			}
			else
			{
				// With the tutorial disabled, the controls were never locked, so only the callback
				// needs to fire.
				if (onCompleteInstruction != null)
				{
					onCompleteInstruction.Invoke(this);
					onCompleteInstruction = null;
				}
			}
			return true;
		}

		public override void ExecuteStoredResults()
		{
			gameplayController.EnableControls();
			gameplayController.SetGameCannotBePaused(false);
			
			if (onCompleteInstruction != null)
			{
				onCompleteInstruction.Invoke(this);
				onCompleteInstruction = null;
			}
		}

		public override void Destroy()
		{
			base.Destroy();
			tutorialMessages = null;
			tutorialScreen = null;
			gameplayController = null;
		}

		public override void OnRestart()
		{
			base.OnRestart();
			// This is reset after base.OnRestart so the next ExecuteInstruction takes the
			// first-run path.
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
				EG_Singleton<EG_Core>.GetInstance().GetString("ControlsTutorial"), tutorialMessages,
				timeToShow, OkButton);
			tutorialScreen.OpenScreen();
		}
		
		private void OkButton()
		{
			tutorialScreen.DisableControls();
			// ExecuteStoredResults is handed to CloseScreen as its callback rather than called
			// directly.
			tutorialScreen.CloseScreen(ExecuteStoredResults);
		}
	}
}
