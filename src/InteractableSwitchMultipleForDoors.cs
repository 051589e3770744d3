/*
 * Switch that needs no item, plays its own visuals and reports objectId through
 * onObjectFinishedInteraction. Depending on the canContinue flag it gets back, it either ends at
 * once or first plays a chain of connected visuals. Each later own visual waits for its
 * GetInitialDelay through an EG_Core timer, with usesGamePaused passed on. On the continue path
 * connectedDoors play in order; after finalDelayObject the first one's Finish runs, and its
 * completion posts ItemActivatedUI and runs the base end logic. counterObjects, visualsExecuted
 * and timerId carry progress between callbacks.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using DG.Tweening;
using UnityEngine;

public class InteractableSwitchMultipleForDoors : Interactable
{
   
    [Header("Sound")]
    [SerializeField]
    private AudioFile interactionSound;

    [SerializeField]
    private AudioFile endInteractionSound;

    /// <summary>
    /// Visuals played in order when the group callback allows continuing; index 0 also receives the
    /// final Finish call.
    /// </summary>
    [SerializeField]
    private ObjectVisualsBase[] connectedDoors;
    /// <summary>
    /// Wait after the last connected visual before Finish is called on the first one.
    /// </summary>
    [SerializeField]
    private float finalDelayObject = 0.8f;
    [SerializeField]
    private bool usesGamePaused;
    [SerializeField]
    private float showMessageTime = 1f;

    private int counterObjects;

    private uint timerId;

    /// <summary>
    /// Count of connected visuals started so far on the continue path.
    /// </summary>
    private int visualsExecuted;
    
    private EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    private EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();
     
     protected override void Awake()
    {
        base.Awake();
        needsObjectToInteract = false;
    }

    public override void Init ()
    {
        EG_Core.GetInstance().SetId(endInteractionSound);
        EG_Core.GetInstance().SetId(interactionSound);

        for (int i = 0; i < objectVisuals.Length; i++)
        {
            objectVisuals[i].Restart();
        }

        // Connected visuals are put back to their start state together with the switch's own
        // visuals.
        for (int i = 0; i < connectedDoors.Length; i++)
        {
            connectedDoors[i].Restart();
        }
    }

    
    public override void IDestroy()
    {
        base.IDestroy();

        objectVisuals = null;
    }

    public override void IOnRestart()
    {
        // Resets both counters and cancels the pending timer before restarting the visuals, so no
        // scheduled step fires into the restarted state.
        base.IOnRestart();

        visualsExecuted = 0;
        counterObjects = 0;

        EG_Core.GetInstance().StopTimerWithID(timerId);
        
        for (int i = 0; i < objectVisuals.Length; i++)
        {
            objectVisuals[i].Restart();
        }

        for (int i = 0; i < connectedDoors.Length; i++)
        {
            connectedDoors[i].Restart();
        }
    }
    
    public override void Stop()
    {
        base.Stop();
        
        EG_Core.GetInstance().StopTimerWithID(timerId);
        counterObjects = 0;
    }


    private void PlayInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(interactionSound, interactionSound.GetVolume());
    }

    private void PlayEndInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume());
    }

    protected override void TriggerEnter (Transform transform)
    {
        base.TriggerEnter (transform);
        if (isInteracting == true)
        {
            return;
        }


        ITarget target = transform.GetComponent<ITarget>();
        if (target != null)
        {
            targetId = target.IGetId;
        }

        hudView.ShowTextImg();
        if (onTargetToInteractNearbyCallback != null)
        {
            onTargetToInteractNearbyCallback(targetId, true, this);
        }

        
    }

    public override bool ValidateObject (Pickable item)
    {
        return true;
    }

    public override void SetInteraction (Action onFinished)
    {
        base.SetInteraction(onFinished);
        hudView.HideTextImg();
        isInteracting = true;
        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);
        PlayInteractionSound();
        DisableVisualIndicator();
        
        messageObjectUsed.SetData(0, 0, targetId, showMessageTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.OpenPanelDoorUI, messageObjectUsed);
    }

    /// <summary>
    /// visual effects for opening door 
    /// </summary>
    protected override void OnEndInteraction()
    {
        DisableCollider();
        PlayEndInteractionSound();
        

        if (objectVisuals.Length > 0)
        {
            objectVisuals[0].Use(OnFinishedUseVisualObject);
        }
        else
        {
  
            if (onObjectFinishedInteraction != null)
            {
                onObjectFinishedInteraction(objectId);
            }
        }

    }

    private void OnFinishedUseVisualObject()
    {
        counterObjects++;
        
        if (counterObjects >= objectVisuals.Length)
        {
            if (onObjectFinishedInteraction != null)
            {
                onObjectFinishedInteraction(objectId);
            }
        }
        else
        {
            // The wait comes from the visual about to start rather than from a fixed delay, and
            // usesGamePaused is passed straight to the timer.
            timerId = EG_Core.GetInstance().StartTimerId(objectVisuals [counterObjects].GetInitialDelay, usesGamePaused, this, (cacheAction) =>
            {
                var cacheInteractable = cacheAction.Context as InteractableSwitchMultipleForDoors;
                cacheInteractable.ExecuteNextVisualObject();
            });
            
        }
    }

    private  void ExecuteNextVisualObject()
    {
        objectVisuals[counterObjects].Use(OnFinishedUseVisualObject);
    }

    public override void OnObjectFinishedFromGroupInteraction(bool canContinue)
    {
        // canContinue false ends the interaction here with the ItemActivatedUI message.
        // canContinue true starts connectedDoors[0] and counts it, so at least one connected
        // visual is needed on that path.
        if (canContinue == false)
        {
            OnVisualObjectUsed();
            base.OnEndInteraction();
        }
        else
        {
            visualsExecuted++;
            connectedDoors[0].Use(OnFinishedConnected);
        }
    }

    /// <summary>
    /// Example with three connected visuals: the group callback sets visualsExecuted to 1 and
    /// starts index 0. Completions raise it to 2 and start index 1, then to 3 and start index 2.
    /// The next completion finds 3 not below 3 and schedules EnableFinalObject after
    /// finalDelayObject.
    /// </summary>
    private void OnFinishedConnected()
    {
        if (visualsExecuted < connectedDoors.Length)
        {
            visualsExecuted++;

            connectedDoors[visualsExecuted-1].Use(OnFinishedConnected);
        }
        else
        {
            timerId = EG_Core.GetInstance().StartTimerId(finalDelayObject, usesGamePaused, this, (cacheAction) =>
            {
                var cacheInteractable = cacheAction.Context as InteractableSwitchMultipleForDoors;
                cacheInteractable.EnableFinalObject();
            });
        }
    }

    /// <summary>
    /// Finish is sent to the first connected visual only, and its completion closes the
    /// interaction.
    /// </summary>
    private void EnableFinalObject()
    {
        connectedDoors[0].Finish(OnFinishedUseFinalObject);
    }

    /// <summary>
    /// The ItemActivatedUI message is posted before the base end logic runs.
    /// </summary>
    private  void OnFinishedUseFinalObject()
    {
        OnVisualObjectUsed();
        base.OnEndInteraction();
    }

    private void OnVisualObjectUsed()
    {
        messageItemActivated.SetData(0, objectId);
        
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
    
}
