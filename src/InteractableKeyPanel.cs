/*
 * Gates a door behind a key: the panel accepts only a PickableKey whose custom id matches the
 * connected door's key id. When the target enters the trigger, the panel shows the HUD prompt and
 * reports itself through the nearby callback. SetInteraction then starts the progress bar with
 * OnEndInteraction as its completion callback, posts a UsedKeyUI message and plays the start
 * sound. OnEndInteraction disables the collider and plays the object visuals one after another
 * through FinishedUse, which uses counterObjects as the shared index. Once the last visual reports
 * back, the door opens and the base end logic runs.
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

/// <summary>
/// Interaction is done by user
/// NOTE: Checks if item is a key with the connected door's key id,
/// if the item has the connected id the interaction is allowed.
/// </summary>
public class InteractableKeyPanel : Interactable
{
    [SerializeField]
    private AbstractOpenDoors connectedDoor;
    [Header("Sound")] 
    [SerializeField]
    private AudioFile interactionSound;
    [SerializeField]
    private AudioFile endInteractionSound;
    [SerializeField]
    private AudioFile endInteractionSound2;
    
    
    /// <summary>
    /// Index of the visual currently playing; IOnRestart resets it to 0 so a replay starts from the
    /// first visual.
    /// </summary>
    private int counterObjects;
    [SerializeField]
    private float disableMessagesTime = 0.3f;
    
    /// <summary>
    /// One message instance is reused and refilled on each SetInteraction before it is posted.
    /// </summary>
    private EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();

    public void SetConnectedDoor(AbstractOpenDoors door)
    {
        connectedDoor = door;
    }
    
    protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake, so this value replaces whatever the base assigned and the panel
        // requires an item before it can be used.
        needsObjectToInteract = true;
    }

    public override void Init ()
    {
        EG_Core.GetInstance().SetId(endInteractionSound);
        EG_Core.GetInstance().SetId(endInteractionSound2);
        EG_Core.GetInstance().SetId(interactionSound);
    }
    
    public override void IDestroy()
    {
        messageObjectUsed = null;
        base.IDestroy();
    }

    public override void IOnRestart()
    {
        base.IOnRestart();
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
        // While an interaction is running, entering the trigger again must not reshow the prompt
        // or re-announce the panel.
        if (isInteracting == true)
        {
            return;
        }


        ITarget target = transform.GetComponent<ITarget>();
        // If the entering transform has no ITarget, targetId keeps its previous value.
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

    /// <summary>
    /// Returns true only for a PickableKey whose GetCustomId equals the connected door's GetKeyId;
    /// any other Pickable, including a key for another door, is refused.
    /// </summary>
    public override bool ValidateObject (Pickable item)
    {
        var key = item as PickableKey;
        if (key == null)
        {
            return false;
        }
        
        if (connectedDoor.GetKeyId == key.GetCustomId)
        {
            return true;
        }

        return false;
    }

    public override void SetInteraction (Action onFinished)
    {
        base.SetInteraction(onFinished);
        hudView.HideTextImg();
        isInteracting = true;
        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);
        
        // The message carries the door's key id, the interacting target and how long the message
        // stays, and is posted as UsedKeyUI.
        messageObjectUsed.SetData(0, connectedDoor.GetKeyId, targetId, disableMessagesTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.UsedKeyUI, messageObjectUsed);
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
        
        // With no visuals the door opens at once; otherwise opening waits for the chain started
        // here.
        if (objectVisuals.Length > 0)
        {
            objectVisuals[0].Use(FinishedUse);
        }
        else
        {
            
            connectedDoor.OpenDoor(connectedDoor.GetKeyId);
            base.OnEndInteraction();
            
        }
    }

    /// <summary>
    /// Example with three visuals: after visual 0 finishes the counter becomes 1 and visual 1
    /// starts, then it becomes 2 and visual 2 starts. At 3 the counter reaches the length, so the
    /// door opens and the base end logic runs once.
    /// </summary>
    private void FinishedUse()
    {
        counterObjects++;
        if (counterObjects >= objectVisuals.Length)
        {
            connectedDoor.OpenDoor(connectedDoor.GetKeyId);
            base.OnEndInteraction();
        }
        else
        {
            objectVisuals[counterObjects].Use(FinishedUse);
        }
        
    }
    
    
    
    
}
