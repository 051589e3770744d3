/*
 * Switch that needs no item and, unlike the door switches, does not end its own interaction after
 * its visuals. SetInteraction starts the progress bar with OnEndInteraction as its completion
 * callback, plays the start sound and posts an OpenPanelDoorUI message. OnEndInteraction plays the
 * visuals one by one, delayBetweenObjects apart through an EG_Core timer. After the last visual,
 * or at once when there are none, it reports objectId through onObjectFinishedInteraction. The
 * base end logic runs only when OnObjectFinishedFromGroupInteraction is called, after that method
 * posts an ItemActivatedUI message.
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

public class InteractableSwitchMultiple : Interactable
{
   
    [Header("Sound")]
    [SerializeField]
    private AudioFile interactionSound;

    [SerializeField]
    private AudioFile endInteractionSound;

    [SerializeField]
    private float delayBetweenObjects = 0.5f;
    
    /// <summary>
    /// How long the OpenPanelDoorUI message is set to stay, passed in SetData.
    /// </summary>
    [SerializeField]
    private float showMessageTime = 1f;
    private int counterObjects;
    
    /// <summary>
    /// Holds the pending between-visuals timer so IOnRestart and Stop can cancel it.
    /// </summary>
    private uint timerId;
    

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
    }

    
    public override void IDestroy()
    {
        base.IDestroy();

        // Cleared only after base.IDestroy has run, so the base still sees the array.
        objectVisuals = null;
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
        // The prompt and nearby callback happen only while no interaction is running.
        if (isInteracting == false)
        {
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
        
        // The key id slot is passed as 0; the message carries the target and the display time.
        messageObjectUsed.SetData(0, 0, targetId, showMessageTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.OpenPanelDoorUI, messageObjectUsed);
    }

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
        // Once the counter reaches the number of visuals, the switch hands off to
        // onObjectFinishedInteraction instead of ending itself; before that, the next visual
        // starts after delayBetweenObjects. Example with two visuals: visual 0 ends, the counter
        // becomes 1, a timer starts visual 1; it ends, the counter becomes 2, and the hand-off
        // happens.
        if (counterObjects >= objectVisuals.Length)
        {
            if (onObjectFinishedInteraction != null)
            {
                onObjectFinishedInteraction(objectId);
            }
        }
        else
        {
                timerId = EG_Core.GetInstance().StartTimerId(delayBetweenObjects,  this, (cacheAction) =>
                {
                    var cacheInteractable = cacheAction.Context as InteractableSwitchMultiple;
                    cacheInteractable.ExecuteNextVisualObject();
                });
        }
    }

    private  void ExecuteNextVisualObject()
    {
        objectVisuals[counterObjects].Use(OnFinishedUseVisualObject);
    }

    /// <summary>
    /// Posts the ItemActivatedUI message first, then runs the base end logic; this is the only
    /// place this class calls base.OnEndInteraction.
    /// </summary>
    public override void OnObjectFinishedFromGroupInteraction(bool canContinue)
    {
        OnVisualObjectUsed();
        base.OnEndInteraction();
    }

    private void OnVisualObjectUsed()
    {
        // The message carries this switch's objectId.
        messageItemActivated.SetData(0, objectId);
        
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
}
