using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
/// Plays a camera moment that opens the linked door: first the transition time, then the door
/// opens, then the wait time, and finally either completion or a further camera stop.
/// </summary>
public class ObjectVisualsDoorHack : ObjectVisualsBase
{
    /// <summary>
    /// The door that is linked to the computer.
    /// </summary>
    [SerializeField]
    private AbstractOpenDoors connectedDoor;

    /// <summary>
    /// Transition time value.
    /// </summary>
    [SerializeField]
    private float transitionTime = 1f;

    /// <summary>
    /// Wait time value.
    /// </summary>
    [SerializeField]
    private float waitTransitionTime = 1.5f;

    /// <summary>
    /// Final delay on object restoration.
    /// </summary>
    [SerializeField]
    private float finalDelayObject = 1.8f;

    /// <summary>
    /// Must finish the object.
    /// </summary>
    [SerializeField]
    private bool mustFinish;

    /// <summary>
    /// Uses the game paused for waits.
    /// </summary>
    [SerializeField]
    private bool usesGamePaused;

    /// <summary>
    /// Trigger that moves the camera to the desired position.
    /// </summary>
    [SerializeField]
    private CameraBaseTrigger cameraTrigger;

    /// <summary>
    ///     The sound that plays when the object is used.
    /// </summary>
    [Header("Sound")]
    [SerializeField]
    private AudioFile soundEffect;

    /// <summary>
    ///     The second sound that plays when the object is used.
    /// </summary>
    [SerializeField]
    private AudioFile soundEffect2;

    /// <summary>
    /// Current timer.
    /// </summary>
    private uint timerId;

    /// <summary>
    ///     Initializes the vbisual.
    /// </summary>
    public override void Init()
    {
        // Both sounds are registered, because EndCinematic plays them together.
        EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect);
        EG_Singleton<EG_Core>.GetInstance().SetId(soundEffect2);
    }

    /// <summary>
    ///     Show the restart animation.
    /// </summary>
    public override void Restart()
    {
        // The camera trigger is restored first, then any pending step in the timer chain is
        // cancelled.
        cameraTrigger.Restart();
        // Only the most recent timer id is stored, which is enough because each step starts the
        // next one.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Completion is reported at once, since there is no show animation.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse; it is invoked later, at the end of the chain of timers.
        base.Use(oncompleteUse);

        // The camera moves toward the door before the door opens.
        this.cameraTrigger.Execute(null);

        // Both branches start the same wait; the first passes true explicitly, and the second uses
        // the overload without a pause flag.
        if (usesGamePaused)
        {
            // With the default of 1, the door opens one second after Use.
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.transitionTime, true, this, delegate (EG_Timer cacheAction)
            {
                ((ObjectVisualsDoorHack)cacheAction.Context).EndCinematic();
            });
        }
        else
        {
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.transitionTime, this, delegate (EG_Timer cacheAction)
            {
                ((ObjectVisualsDoorHack)cacheAction.Context).EndCinematic();
            });
        }
    }

    /// <summary>
    ///     Finish the Object interaction.
    /// </summary>
    /// <param name="onfinished"> Action to call when complete. </param>
    public override void Finish(Action onfinished)
    {
        // Stores onfinished in onFinishedBase, which EndCameraActions invokes.
        base.Finish(onfinished);

        // The camera is stopped right away, and its animations end only after the final delay.
        cameraTrigger.Stop(null);

        // Overwrites timerId, so Restart cancels this step and no longer the Use chain.
        if(usesGamePaused)
        {
            // With the default of 1.8, completion is reported 1.8 seconds after Finish.
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.finalDelayObject, true, this, delegate (EG_Timer cacheAction)
            {
                ((ObjectVisualsDoorHack)cacheAction.Context).EndCameraActions();
            });
        }
        else
        {
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.finalDelayObject, this, delegate (EG_Timer cacheAction)
            {
                ((ObjectVisualsDoorHack)cacheAction.Context).EndCameraActions();
            });
        }
    }

    /// <summary>
    /// End the cinematic.
    /// </summary>
    private void EndCinematic()
    {
        // Both sounds start together as the door opens.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect2, this.soundEffect2.GetVolume());
        // Opens the door with its own key id, so this path needs no key from the player.
        this.connectedDoor.OpenDoor(this.connectedDoor.GetKeyId);

        // Waits for the door to be seen before the camera comes back.
        if (usesGamePaused)
        {
            // With the defaults of 1 and 1.5, this step fires 2.5 seconds after Use.
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.waitTransitionTime, true, this, delegate (EG_Timer cacheAction)
            {
                ((ObjectVisualsDoorHack)cacheAction.Context).RestoreCamera();
            });
        }
        else
        {
            this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.waitTransitionTime, this, delegate (EG_Timer cacheAction)
            {
                ((ObjectVisualsDoorHack)cacheAction.Context).RestoreCamera();
            });
        }
    }

    /// <summary>
    /// End the camera actions.
    /// </summary>
    private void EndCameraActions()
    {
        // Camera animations end before the caller is told the finish is done.
        this.cameraTrigger.EndCameraAnimations();

        if (this.onFinishedBase != null)
        {
            this.onFinishedBase();
            this.onFinishedBase = null;
        }
    }

    /// <summary>
    /// Restore the camera.
    /// </summary>
    private void RestoreCamera()
    {
        // When mustFinish is set, the camera is stopped here, and completion is delayed by the
        // final delay.
        if (this.mustFinish)
        {
            this.cameraTrigger.Stop(null);

            if (usesGamePaused)
            {
                // With the defaults, completion comes 1 + 1.5 + 1.8 = 4.3 seconds after Use.
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.finalDelayObject, true, this, delegate (EG_Timer cacheAction)
                {
                    ((ObjectVisualsDoorHack)cacheAction.Context).EndRestoreCameraActions();

                });
            }
            else
            {
                this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.finalDelayObject, this, delegate (EG_Timer cacheAction)
                {
                    ((ObjectVisualsDoorHack)cacheAction.Context).EndRestoreCameraActions();

                });
            }
        }
        else
        {
            // Without mustFinish, completion is reported while the camera is still active, so the
            // caller is expected to call Finish to stop it.
            if (this.onCompleteUseBase != null)
            {
                this.onCompleteUseBase();
                this.onCompleteUseBase = null;
            }
        }
        
    }

    /// <summary>
    /// End the camera transition.
    /// </summary>
    private void EndRestoreCameraActions()
    {
        // Ends the camera animations before reporting completion of Use.
        this.cameraTrigger.EndCameraAnimations();

        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
