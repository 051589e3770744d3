/*
 * Shows a tutorial tip when the player enters the trigger. It posts a skip-step message with
 * tipNumber and switches gameplay flow to Tutorial, unless tutorials are disabled in the options.
 */
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

public class TriggerTutorial : BaseTrigger, IInit
{
    [SerializeField] int tipNumber = 0;

    GameplayController gameplayController = null;

    EG_MessageSkipTutorialStep messageSkipTutorialStep = new EG_MessageSkipTutorialStep();

    public void Init()
    {
        GameplayScene gameplayScene = null;
        // The controller is only taken when the current scene is a GameplayScene; otherwise
        // Activate falls back to a scene search.
        if((gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene) != null)
        {
            gameplayController = gameplayScene.GameplayController;
        }
    }

    public override void Activate()
    {
        if (gameplayController == null)
        {
            gameplayController = GameObject.FindObjectOfType<GameplayController>();
        }

        messageSkipTutorialStep.SetData(0, tipNumber);
        EG_MessagesController<EG_MessageSkipTutorialStep>.Post((int)GameEnums.MessageTypes.SkipTutorialStep, messageSkipTutorialStep);

        gameplayController.GetGameplayFlowController.ChangeFlow(GameEnums.GameFlow.Tutorial);
    }

    public override void IDestroy()
    {
        gameplayController = null;
        base.IDestroy();
    }

    public override void IOnRestart()
    {
        base.IOnRestart();

        detection.EnableCollider();
    }

    protected override void TriggerEnter(Transform transform)
    {
        // Returning early leaves the trigger active, so entering again after tutorials are
        // re-enabled still fires it.
        if(DataDDBB.GetInstance().GetDataOptions.DisableTutorial)
        {
            return;
        }

        Activate();

        // Deactivating right after Activate makes each tip fire once until IOnRestart re-enables
        // the collider.
        Deactivate();
    }
}
