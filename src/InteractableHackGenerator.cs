/*
 * Runs a timed interaction needing no item that posts a HackedGeneratorUI message at the start and
 * then plays its visuals in order with a fixed delay. SetInteraction starts the progress bar,
 * whose completion calls OnEndInteraction. That method starts objectVisuals[0], and FinishedUse
 * advances counterObjects and schedules each next visual through a delayBetweenObjects timer.
 * After the last visual, or at once with none, the base end-of-interaction runs and an
 * item-activated message is posted. IOnRestart and Stop cancel the pending timer and reset the
 * counter.
 */
using UnityEngine;
using System;
using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using welvalin.welvalin.data;
using welvalin.welvalin.audio;
using welvalin.welvalin.game;

public class InteractableHackGenerator : Interactable
{
    [SerializeField]
    float showMessageTime = 0.7f;

    /// <summary>
    /// The same gap is applied before every visual after the first.
    /// </summary>
    [SerializeField]
    float delayBetweenObjects = 0.3f;

    EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();

    [Header("Sound")]
    [SerializeField]
    AudioFile interactionSound = null;
    [SerializeField]
    AudioFile endInteractionSound = null;

    /// <summary>
    /// Counts finished visuals, from 0 to objectVisuals.Length.
    /// </summary>
    int counterObjects = 0;

    /// <summary>
    /// Latest timer id, used by IOnRestart and Stop to cancel a pending step.
    /// </summary>
    uint timerId = 0;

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
        messageObjectUsed = null;
        base.IDestroy();
    }

    public override void IOnRestart()
    {
        // Here the base restart runs before the timer is cancelled.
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

    public override bool ValidateObject (Pickable item)
    {
        return true;
    }

    public override void SetInteraction(Action onFinished)
    {
        base.SetInteraction(onFinished);

        hudView.HideTextImg();

        isInteracting = true;

        // OnEndInteraction runs only when the bar completes after interactionTime.
        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);

        // The message id is fixed at 0 here, and the post goes to the HackedGeneratorUI channel
        // rather than the generic one.
        messageObjectUsed.SetData(0, (uint)0, targetId, showMessageTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.HackedGeneratorUI, messageObjectUsed);
        DisableVisualIndicator();

        PlayInteractionSound();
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
            // Without visuals, the interaction completes as soon as the bar ends.
            base.OnEndInteraction();

            OnVisualObjectUsed();
        }
    }

    void FinishedUse ()
    {
        // Example with 3 visuals: calls one and two start visuals 1 and 2 after the delay, and
        // call three reaches 3 and finishes.
        counterObjects++;

        if (counterObjects >= objectVisuals.Length)
        {
            base.OnEndInteraction();

            OnVisualObjectUsed();
        }
        else
        {
            // A timer is started even when delayBetweenObjects is 0, so the next visual never
            // starts synchronously here.
            timerId = EG_Core.GetInstance().StartTimerId(delayBetweenObjects, this, (cacheAction) =>
            {
                (cacheAction.Context as InteractableHackGenerator).ExecuteNextVisuals();
            });
        }
    }

    void ExecuteNextVisuals()
    {
        // Reads the index already advanced in FinishedUse.
        objectVisuals[counterObjects].Use(FinishedUse);
    }

    void OnVisualObjectUsed()
    {
        messageItemActivated.SetData(0, objectId);
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
}
