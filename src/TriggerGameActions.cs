/*
 * One-shot scripted trigger. On entry it posts a trigger-game-action message with its mission
 * object id, blocks pausing, sets the game paused, and starts a camera animation. After
 * audioDelayStart the trigger sound plays. After finishTime the camera animation is ended; one
 * second later the camera is stopped, and when that stop completes, pausing is allowed again and
 * the game is unpaused. timerId holds the most recent camera-step timer, so a restart can cancel
 * it.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

public class TriggerGameActions : BaseTrigger, IInit
{
    [SerializeField] uint missionObjectId;
    [SerializeField] float finishTime = 2.0f;
    [SerializeField] CameraBaseTrigger cameraAnimations;
    [SerializeField] float audioDelayStart = 0.6f;

    GameplayController gameplayController;
    uint timerId;

    [Header("Sound")]
    [SerializeField] AudioFile triggerSound;

    EG_MessageTriggerGameAction messageTrigger = new EG_MessageTriggerGameAction();

    //Methods
    public void Init()
    {
        EG_Core.GetInstance().SetId(triggerSound);

        // Prefers the controller exposed by the current gameplay scene and searches the scene only
        // when the current scene is another type.
        if (!gameplayController)
        {
            var scene = EG_Core.GetInstance().CurrentScene;
            if (scene is welvalin.welvalin.core.GameplayScene gameplayScene)
            {
                gameplayController = gameplayScene.GameplayController;
            }
            else
            {
                gameplayController = FindObjectOfType<GameplayController>();
            }
        }
    }

    //Abstract methods
    public override void Activate()
    {
        // If Init has not set the controller, it is searched for here before first use.
        if (!gameplayController)
        {
            gameplayController = FindObjectOfType<GameplayController>();
        }

        messageTrigger.SetData(0, missionObjectId);
        EG_MessagesController<EG_MessageTriggerGameAction>.Post((int)GameEnums.MessageTypes.TriggerGameAction, messageTrigger);

        // Both flags stay set until OnFinishedTriggerActions clears them at the end of the camera
        // chain.
        gameplayController.SetGameCannotBePaused(true);
        EG_Core.GetInstance().GamePaused = true;

        cameraAnimations.Execute();

        // With the defaults: the sound plays at 0.6 s, EndCameraActions runs at 2.0 s,
        // RestoreCamera at 3.0 s, and the game unpauses once the camera stop completes.
        timerId = EG_Core.GetInstance().StartTimerId(finishTime, true, this, (cacheAction) =>
        {
            (cacheAction.Context as TriggerGameActions).EndCameraActions();
        });

        EG_Core.GetInstance().StartTimer(audioDelayStart, true, this, (cacheAction) =>
        {
            (cacheAction.Context as TriggerGameActions).PlaySound();
        });
    }

    void PlaySound()
    {
        EG_Core.GetInstance().PlaySound(triggerSound, triggerSound.GetVolume(), false);
    }

    public override void IDestroy()
    {
        gameplayController = null;
        cameraAnimations = null;
        base.IDestroy();
    }

    public override void IOnRestart()
    {
        base.IOnRestart();

        // Cancels only the stored camera-step timer; the audio timer keeps no id.
        EG_Core.GetInstance().StopTimerWithID(timerId);
        cameraAnimations.Restart();
        detection.EnableCollider();
    }

    protected override void TriggerEnter(Transform transform)
    {
        Activate();
        // Turns the collider off, so entering again does nothing until IOnRestart re-enables it.
        Deactivate();
    }

    void EndCameraActions()
    {
        cameraAnimations.EndCameraAnimations();
        // Overwrites timerId so a restart cancels this second stage rather than the finished first
        // one.
        timerId = EG_Core.GetInstance().StartTimerId(1f, true, this, (cacheAction) =>
        {
            (cacheAction.Context as TriggerGameActions).RestoreCamera();
        });
    }

    void RestoreCamera()
    {
        cameraAnimations.Stop(OnFinishedTriggerActions);
    }

    void OnFinishedTriggerActions()
    {
        gameplayController.SetGameCannotBePaused(false);
        EG_Core.GetInstance().GamePaused = false;
    }
}
