/*
 * Camera visual that triggers a CameraBaseTrigger and reports back after a chain of timed steps.
 * Use executes the trigger and waits transitionTime; EndCinematic then plays the sound and waits
 * waitTransitionTime. RestoreCamera either calls the Use callback at once or, when mustFinish is
 * set, stops the trigger, waits finalDelayObject and ends the camera animations before calling it.
 * Finish stops the trigger, waits finalDelayObject and ends the animations before calling its
 * callback. Each wait is an EG_Core timer whose id overwrites timerId, and a zero or negative wait
 * runs the next step directly.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using DG.Tweening;
using UnityEngine;

public class ObjectVisualsCameraPlacement : ObjectVisualsBase
{
    [SerializeField]
    private CameraBaseTrigger cameraTrigger;
    
    [SerializeField]
    private float transitionTime = 1f;

    /// <summary>
    /// When set, Use also stops the trigger and ends its animations before reporting completion.
    /// </summary>
    [SerializeField]
    private bool mustFinish;
    
    [SerializeField]
    private float waitTransitionTime = 1.5f;
    
    [SerializeField]
    private float finalDelayObject = 1.8f;

    /// <summary>
    /// When true, every timer here is started with the overload that takes an extra true argument.
    /// </summary>
    [SerializeField]
    private bool usesGamePaused;
    
    [Header("Sound")] 
    [SerializeField]
    private AudioFile soundEffect;
    
    /// <summary>
    /// Only the latest step's timer id is kept; each step replaces it, so Restart cancels whichever
    /// step is pending.
    /// </summary>
    private uint timerId;
    

    public override void Init()
    {
        EG_Core.GetInstance().SetId(soundEffect);
    }

    public override void Restart()
    {
        // Resets the trigger and cancels any pending step so no later callback fires.
        cameraTrigger.Restart();
        
        EG_Core.GetInstance().StopTimerWithID(timerId);
    }

    public override void Show(Action oncompleteShow)
    {
        // Show has no effect of its own and completes at once.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }
    
    /// <summary>
    /// Example with the default values and mustFinish false: EndCinematic fires after 1 and
    /// RestoreCamera after a further 1.5, so the callback comes 2.5 after Use. With mustFinish true
    /// another 1.8 is added, 4.3 in total.
    /// </summary>
    public override void Use(Action oncompleteUse)
    {
        base.Use(oncompleteUse);

        cameraTrigger.Execute(null);

        if (usesGamePaused == true)
        {
            if (transitionTime > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(transitionTime, true, this, (cacheAction) =>
                {
                    ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                    placement.EndCinematic();
                });
            }
            else
            {
                EndCinematic();
            }
        }
        else
        {
            if (transitionTime > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(transitionTime, this, (cacheAction) =>
                {
                    ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                    placement.EndCinematic();
                });
            }
            else
            {
                EndCinematic();
            }
        }
        
        
        
    }

    /// <summary>
    /// Example with the default values: the trigger is stopped at once, and 1.8 later the
    /// animations end and the callback fires.
    /// </summary>
    public override void Finish(Action onfinished)
    {
        base.Finish(onfinished);
        
        cameraTrigger.Stop(null);
        
        if (usesGamePaused == true)
        {
            if (finalDelayObject > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(finalDelayObject, true, this, (cacheAction) =>
                {
                    ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                    placement.EndCameraActions();
                });
            }
            else
            {
                EndCameraActions();
            }
        }
        else
        {
            if (finalDelayObject > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(finalDelayObject, this, (cacheAction) =>
                {
                    ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                    placement.EndCameraActions();
                });
            }
            else
            {
                EndCameraActions();
            }

        }
       
    }
    
    private void EndCinematic()
    {
        EG_Core.GetInstance().PlaySound(soundEffect, soundEffect.GetVolume());
        
        if (usesGamePaused == true)
        {
            if (waitTransitionTime > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(waitTransitionTime, true, this, (cacheAction) =>
                {
                    ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                    placement.RestoreCamera();
                });
            }
            else
            {
                RestoreCamera();
            }
        }
        else
        {

            if (waitTransitionTime > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(waitTransitionTime, this, (cacheAction) =>
                {
                    ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                    placement.RestoreCamera();
                });
            }
            else
            {
                RestoreCamera();
            }

        }
    }

    private void EndCameraActions()
    {
        cameraTrigger.EndCameraAnimations();
        // The callback is cleared after it runs, so one Finish reports at most once.
        if(onFinishedBase != null)
        {
            onFinishedBase();
            onFinishedBase = null;
        }
        
    }

    private void RestoreCamera()
    {
        if (mustFinish == true)
        {
            cameraTrigger.Stop(null);
            
            if (usesGamePaused == true)
            {
                if (finalDelayObject > 0)
                {
                    timerId = EG_Core.GetInstance().StartTimerId(finalDelayObject, true, this, (cacheAction) =>
                    {
                        ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                        placement.EndRestoreCameraActions();
                    });
                }
                else
                {
                    EndRestoreCameraActions();
                }
            }
            else
            {
                if (finalDelayObject > 0)
                {
                    timerId = EG_Core.GetInstance().StartTimerId(finalDelayObject, this, (cacheAction) =>
                    {
                        ObjectVisualsCameraPlacement placement = cacheAction.Context as ObjectVisualsCameraPlacement;
                        placement.EndRestoreCameraActions();
                    });
                }
                else
                {
                    EndRestoreCameraActions();
                }

            }

        }
        else
        {
            // Without mustFinish the Use callback fires right after the wait and the trigger is
            // not stopped.
            if (onCompleteUseBase != null)
            {
                onCompleteUseBase();
                onCompleteUseBase = null;
            }
        }
    }

    private void EndRestoreCameraActions()
    {
        cameraTrigger.EndCameraAnimations();

        // Cleared after running, so one Use reports completion at most once.
        if (onCompleteUseBase != null)
        {
            onCompleteUseBase();
            onCompleteUseBase = null;
        }
    }
}
