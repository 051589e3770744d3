/*
 * Runs an interaction that requires a carried item whose custom id equals objectId, then plays its
 * visual objects in sequence. Entering the trigger records the target and shows the prompt.
 * Leaving it hides the prompt, reports false to the nearby callback and clears targetId, except
 * while interacting. SetInteraction starts the progress bar, posts the object-used message, plays
 * the start sound, disables the collider and runs the base end-of-interaction at once. When the
 * bar completes, OnEndInteraction plays the visuals through FinishedUse, which waits for each
 * visual's initial delay and, after the last one, runs the base end-of-interaction again and posts
 * an item-activated message.
 */
using UnityEngine;
using System;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

public class InteractableForExplosives : Interactable
{
    [SerializeField]
    float showMessageTime = 0.7f;

    [SerializeField]
    int uiMessageId = 0;

    EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();

    [Header("Sound")]
    [SerializeField]
    AudioFile interactionSound = null;
    [SerializeField]
    AudioFile endInteractionSound = null;

    /// <summary>
    /// Position in objectVisuals; it is reset to 0 by IOnRestart and Stop.
    /// </summary>
    int counterObjects = 0;

    /// <summary>
    /// Latest inter-visual timer, kept so that a restart or stop can cancel it.
    /// </summary>
    uint timerId = 0;

    protected override void Awake()
    {
        base.Awake();

        // Set after base.Awake, so this class's true value takes precedence.
        needsObjectToInteract = true;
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

    public override void IDestroy ()
    {
        messageObjectUsed = null;
        base.IDestroy();
    }

    public override void IOnRestart ()
    {
        EG_Core.GetInstance().StopTimerWithID(timerId);

        base.IOnRestart();

        counterObjects = 0;
    }

    public override void Stop()
    {
        base.Stop();
        EG_Core.GetInstance().StopTimerWithID(timerId);

        counterObjects = 0;
    }

    void PlayInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(interactionSound, interactionSound.GetVolume());
    }

    void PlayEndInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume());
    }

    protected override void TriggerEnter(Transform transform)
    {
        base.TriggerEnter(transform);

        if (isInteracting == true)
            return;

        ITarget target = transform.GetComponent<ITarget>();

        if (target != null)
            targetId = target.IGetId;

        hudView.ShowTextImg();

        if (onTargetToInteractNearbyCallback != null)
            onTargetToInteractNearbyCallback(targetId, true, this);
    }

    protected override void TriggerExit(Transform transform)
    {
        // During an interaction, leaving the trigger keeps the prompt hidden and keeps targetId.
        if (isInteracting == true)
            return;

        // hudView is null-checked here but not in TriggerEnter.
        if (hudView != null)
            hudView.HideTextImg();

        if (onTargetToInteractNearbyCallback != null)
            onTargetToInteractNearbyCallback(targetId, false, null);

        // Cleared so that a later TriggerEnter without an ITarget leaves it at 0 rather than at
        // the old target.
        targetId = 0;
    }

    public override bool ValidateObject (Pickable item)
    {
        // With no item held, the interaction is refused. Example: an item whose GetCustomId equals
        // objectId passes, and any other id fails.
        if (item == null)
            return false;

        if (objectId == item.GetCustomId)
            return true;

        return false;
    }

    public override void SetInteraction(Action onFinished)
    {
        base.SetInteraction(onFinished);

        hudView.HideTextImg();

        isInteracting = true;

        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);

        messageObjectUsed.SetData(0, (uint)uiMessageId, targetId, showMessageTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.GenericObjectUsed, messageObjectUsed);
        DisableVisualIndicator();

        PlayInteractionSound();
        // The collider is disabled and the base end-of-interaction runs here, before the progress
        // bar finishes. The base end-of-interaction then runs once more from FinishedUse after the
        // last visual.
        DisableCollider();

        base.OnEndInteraction();
    }

    protected override void OnEndInteraction()
    {
        DisableCollider();
        PlayEndInteractionSound();

        if (objectVisuals.Length > 0)
        {
            objectVisuals[0].Use(FinishedUse);
        }
        else
        {
            // With no visuals, only the activated message is posted. The base end-of-interaction
            // already ran in SetInteraction.
            OnVisualObjectUsed();
        }
    }

    void FinishedUse ()
    {
        // Example with 2 visuals: the first call sets the counter to 1 and starts visual 1, and
        // the second call sets it to 2 and ends.
        counterObjects++;

        if (counterObjects >= objectVisuals.Length)
        {
            base.OnEndInteraction();

            OnVisualObjectUsed();
        }
        else
        {
            if (objectVisuals[counterObjects].GetInitialDelay > 0)
            {
                // The next visual waits for its own initial delay, and the timer id is kept for
                // cancellation.
                timerId = EG_Core.GetInstance().StartTimerId(objectVisuals[counterObjects].GetInitialDelay, this, (cacheAction) =>
                {
                    (cacheAction.Context as InteractableForExplosives).ExecuteNextVisuals();
                });
            }
            else
            {
                ExecuteNextVisuals();
            }
        }
    }

    void ExecuteNextVisuals()
    {
        objectVisuals[counterObjects].Use(FinishedUse);
    }

    void OnVisualObjectUsed()
    {
        messageItemActivated.SetData(0, objectId);
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
}
