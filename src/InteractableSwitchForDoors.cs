/*
 * Switch that needs no item and opens every door in connectedDoor once its visuals have played.
 * SetInteraction starts the progress bar with OnEndInteraction as its completion callback, posts
 * an OpenPanelDoorUI message with the first door's key id and plays the start sound.
 * OnEndInteraction plays the first visual, and each completion enters FinishedUse. FinishedUse
 * either schedules the next visual after delayBetweenObjects through an EG_Core timer or, after
 * the last, opens all doors and runs the base end logic. counterObjects and timerId are shared
 * across these calls, and IOnRestart and Stop cancel the timer and reset the counter.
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

public class InteractableSwitchForDoors : Interactable
{
    [SerializeField]
    private AbstractOpenDoors[] connectedDoor;
    [Header("Sound")] 
    [SerializeField]
    private AudioFile interactionSound;
    [SerializeField]
    private AudioFile endInteractionSound;
    [SerializeField]
    private AudioFile endInteractionSound2;
    [SerializeField]
    private float disableMessagesTime = 0.3f;
    /// <summary>
    /// Wait between one visual finishing and the next one starting.
    /// </summary>
    [SerializeField]
    private float delayBetweenObjects = 0.1f;
    
    private int counterObjects;
    
    /// <summary>
    /// Id of the pending timer between visuals, kept so IOnRestart and Stop can cancel it before it
    /// fires.
    /// </summary>
    private uint timerId;
    
    
    private EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();

    
    protected override void Awake()
    {
        base.Awake();
        needsObjectToInteract = false;
    }

    public override void Init ()
    {
        EG_Core.GetInstance().SetId(endInteractionSound);
        EG_Core.GetInstance().SetId(interactionSound);
        EG_Core.GetInstance().SetId(endInteractionSound2);


        // Init puts every visual and every connected door back to its start state.
        for (int i = 0; i < objectVisuals.Length; i++)
        {
            objectVisuals[i].Restart();
        }

        for (int i = 0; i < connectedDoor.Length; i++)
        {
            connectedDoor[i].IOnRestart();
        }
        
    }
    
    public override void IDestroy()
    {
        base.IDestroy();
        connectedDoor = null;
    }

    public override void IOnRestart()
    {
        base.IOnRestart();

        EG_Core.GetInstance().StopTimerWithID(timerId);
        counterObjects = 0;
    }

    public override void Stop()
    {
        base.Stop();
        
        // Cancelling the timer keeps a scheduled ExecuteNextVisuals from running after the switch
        // is stopped.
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

    private void PlayEndInteractionSound2()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound2, endInteractionSound2.GetVolume());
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
        
        // Reads connectedDoor[0], so at least one door must be connected.
        messageObjectUsed.SetData(0, connectedDoor[0].GetKeyId, targetId, disableMessagesTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.OpenPanelDoorUI, messageObjectUsed);
        DisableVisualIndicator();

        PlayInteractionSound();
    }

    /// <summary>
    /// visual effects for opening door 
    /// </summary>
    protected override void OnEndInteraction()
    {
        DisableCollider();
        PlayEndInteractionSound2();
        PlayEndInteractionSound();
        
        if (objectVisuals.Length > 0)
        {
            objectVisuals[0].Use(FinishedUse);
        }
        else
        {
            
            // With no visuals the doors are opened straight away, then the base end logic runs.
            FinishedUse();
            
        }
    }

    private void FinishedUse()
    {
        // Example with two visuals and delayBetweenObjects 0.1: visual 0 ends, the counter becomes
        // 1, and a 0.1 timer starts visual 1. When it ends the counter becomes 2, reaches the
        // length, and every door is opened with its own key id.
        counterObjects++;
        if (counterObjects >= objectVisuals.Length)
        {
            for (int i = 0; i < connectedDoor.Length; i++)
            {
                connectedDoor[i].OpenDoor(connectedDoor[i].GetKeyId);
            }

            base.OnEndInteraction();
        }
        else
        {
            
            // The timer gets this instance as its context, and the callback casts it back to reach
            // ExecuteNextVisuals.
            timerId = EG_Core.GetInstance().StartTimerId(delayBetweenObjects,  this, (cacheAction) =>
            {
                var cacheInteractable = cacheAction.Context as InteractableSwitchForDoors;
                cacheInteractable.ExecuteNextVisuals();
            });
            
        }
        
    }

    private void ExecuteNextVisuals()
    {
        // FinishedUse has already advanced counterObjects, so this plays the next visual in order.
        objectVisuals[counterObjects].Use(FinishedUse);
    }
}
