/*
 * A tutorial step that, once executed, locks player controls and pausing and, after a 0.1 second
 * timer, shows a popup whose text is built in the constructor from localized message keys with
 * button image names put in place of "%s". Confirming the popup closes the screen, and
 * ExecuteStoredResults then restores controls and pausing and invokes the completion callback.
 * Init must run before ExecuteInstruction so the controller and screen are resolved. An observer
 * of skip-tutorial-step messages sets wasExecuted from whether the message number matches this
 * step's Number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using welvalin.welvalin.util;
using welvalin.welvalin.core;
using UnityEngine;

namespace welvalin.welvalin.data {
  [Serializable]
  public class TutorialShootInstruction : Instruction {
    private GameplayController gameplayController;

    private TutorialScreen tutorialScreen;
    private readonly float timeToShow;
    private string[] tutorialMessages;
    private readonly int number;

    public TutorialShootInstruction() { }

    public TutorialShootInstruction(List<string> parameters) : base(parameters) {
      timeToShow = float.Parse(this.parameters["TimeToShow"].ToString(), CultureInfo.InvariantCulture);

      var totalMessages = int.Parse(this.parameters["TotalMessages"].ToString());
      var messages = new string[totalMessages];
      var finalMessages = new string[totalMessages];
      // Every message is appended to this single element; it starts as null, and string
      // concatenation with null yields just the appended text.
      tutorialMessages = new string[1];

      number = int.Parse(this.parameters["Number"].ToString());

      var totalButtons = int.Parse(this.parameters["TotalButtons"].ToString());
      var buttons = new string[totalButtons];

      // Button1 is kept raw and is never read, because message 1 gets no substitution; message i
      // uses buttons[i], so TotalButtons must be at least TotalMessages or buttons[i] throws.
      for (var i = 0; i < totalButtons; i++) {
        buttons[i] = this.parameters["Button" + (i+1)].ToString();
        if (i != 0) {
          buttons[i] = EG_Singleton<InspectorStorage>.GetInstance().GetImageName(buttons[i]);
        }
      }

      for (var i = 0; i < totalMessages; i++) {
        messages[i] = this.parameters["Message" + (i+1)].ToString();
        if (i == 0) {
          finalMessages[i] = EG_Singleton<EG_Core>.GetInstance().GetString(messages[i]);
          tutorialMessages[0] += finalMessages[i];
        }
        else {
          // Each "%s" is replaced, for example "Tap %s" with Button2 mapped to its image name.
          finalMessages[i] = Regex.Replace(EG_Singleton<EG_Core>.GetInstance().GetString(messages[i]), "%s", buttons[i]);
          tutorialMessages[0] += finalMessages[i];
        }
      }

      // Registered per instance here and removed again in Destroy.
      EG_MessagesController<EG_MessageSkipTutorialStep>.AddObserver((int)GameEnums.MessageTypes.SkipTutorialStep, OnMessageTutorialReceived);
    }

    public override bool CheckInstruction() {
      return true;
    }

    public override bool ExecuteInstruction() {
      // A pending wasExecuted first re-enables controls and fires the callback, then the step
      // still runs anew.
      if (wasExecuted) {
        ExecuteStoredResults();
      }
      wasExecuted = false;

      gameplayController.DisableControls();
      gameplayController.SetGameCannotBePaused(true);

      // The instance goes in as timer context, so the callback casts it back.
      EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, true, this, cacheAction => {
        var instruction = cacheAction.Context as TutorialShootInstruction;
        instruction.ShowPopup();
      });

      return true;
    }

    public override void ExecuteStoredResults() {
      gameplayController.EnableControls();
      gameplayController.SetGameCannotBePaused(false);
      wasExecuted = true;

      if (onCompleteInstruction != null) {
        onCompleteInstruction(this);
        onCompleteInstruction = null;
      }
    }

    public override void Destroy() {
      EG_MessagesController<EG_MessageSkipTutorialStep>.RemoveObserver((int)GameEnums.MessageTypes.SkipTutorialStep, OnMessageTutorialReceived);

      tutorialMessages = null;
      gameplayController = null;
      base.Destroy();
    }

    public override void OnRestart() {
      base.OnRestart();
      wasExecuted = false;
    }

    public override void Init() {
      var gameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
      if (gameplayScene != null) {
        gameplayController = gameplayScene.GameplayController;
      }
      else {
        gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
      }

      tutorialScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<TutorialScreen>();
    }

    private void ShowPopup() {
      tutorialScreen.InitWithPanel(1, EG_Singleton<EG_Core>.GetInstance().GetString("EnemyTutorial"), tutorialMessages, timeToShow, OkButton);
      tutorialScreen.OpenScreen(null);
    }

    private void OkButton() {
      OnFinishedTutorial();
    }

    private void OnFinishedTutorial() {
      tutorialScreen.DisableControls();

      // ExecuteStoredResults runs only after the screen has finished closing.
      tutorialScreen.CloseScreen(ExecuteStoredResults);
    }

    private void OnMessageTutorialReceived(EG_MessageSkipTutorialStep message) {
      // A matching number clears wasExecuted; any other number sets it.
      if (message.Number == number) {
        wasExecuted = false;
      }
      else {
        wasExecuted = true;
      }
    }
  }
}
