/*
 * Runs a timed interaction that needs no carried item, posts a fixed achievement message, then
 * plays a chain of visual objects one after another. TriggerEnter records the entering target and
 * shows the HUD prompt, and SetInteraction starts a progress bar whose completion calls
 * OnEndInteraction. That method starts objectVisuals[0], and each visual's completion callback,
 * FinishedUse, advances counterObjects and starts the next visual, waiting first for that visual's
 * initial delay when it is positive. After the last visual, or at once when there are none, the
 * base end-of-interaction runs and an item-activated message is posted.
 */
using UnityEngine;
using System;
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.core;
using welvalin.welvalin.audio;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

public class InteractableForAnyObjectAchievementDoors : Interactable
{
    [SerializeField]
    float showMessageTime = 0.7f;

    [SerializeField]
    int uiMessageId = 0;

    /// <summary>
    /// These message instances are created once and refilled with SetData before each post, so
    /// every post reuses the same object.
    /// </summary>
    EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();
    EG_MessageAchievementUnlocked messageAchievementUnlocked = new EG_MessageAchievementUnlocked();

    [Header("Sound")]
    [SerializeField]
    AudioFile interactionSound = null;
    [SerializeField]
    AudioFile endInteractionSound = null;

    /// <summary>
    /// Index of the visual now playing; it runs from 0 up to objectVisuals.Length as FinishedUse is
    /// called.
    /// </summary>
    int counterObjects = 0;

    /// <summary>
    /// Holds the id of the latest inter-visual timer so that IOnRestart and Stop can cancel it.
    /// </summary>
    uint timerId = 0;

    protected override void Awake()
    {
        base.Awake();

        // Assigned after base.Awake so this value replaces whatever the base set.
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

        // The achievement content never changes, so it is filled once here and posted unchanged in
        // OnEndInteraction.
        messageAchievementUnlocked.SetData(0u, Constants.NakedStrings.UnlockDoorsByComputerAchievement, Constants.NakedStrings.None, false);
    }

    public override void IDestroy ()
    {
        messageObjectUsed = null;
        base.IDestroy();
    }

    public override void IOnRestart ()
    {
        // The pending timer is cancelled before the reset, so a delayed ExecuteNextVisuals cannot
        // fire after counterObjects returns to 0.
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

        // While an interaction runs, entering the trigger again neither replaces targetId nor
        // re-shows the prompt.
        if (isInteracting == true)
            return;

        ITarget target = transform.GetComponent<ITarget>();

        // A transform without ITarget leaves targetId at its previous value.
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

        // Only the progress bar calls OnEndInteraction, after interactionTime; everything below
        // runs immediately.
        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);

        messageObjectUsed.SetData(0, (uint)uiMessageId, targetId, showMessageTime);
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.GenericObjectUsed, messageObjectUsed);
        DisableVisualIndicator();

        PlayInteractionSound();
    }

    protected override void OnEndInteraction()
    {
        DisableCollider();
        PlayEndInteractionSound();
        EG_MessagesController<EG_MessageAchievementUnlocked>.Post((int)GameEnums.MessageTypes.AchievementUnlock, messageAchievementUnlocked);

        if (objectVisuals.Length > 0)
        {
            // Only the first visual starts here; each later one is started from FinishedUse.
            objectVisuals[0].Use(FinishedUse);
        }
        else
        {
            base.OnEndInteraction();

            OnVisualObjectUsed();
        }
    }

    void FinishedUse ()
    {
        // Example with 3 visuals: the first two calls raise the counter to 1 and 2 and start
        // visuals 1 and 2. The third call reaches 3 and finishes.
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
                // The context passed is this instance, so the lambda casts it back to reach the
                // private ExecuteNextVisuals. timerId is overwritten at each step.
                timerId = EG_Core.GetInstance().StartTimerId(objectVisuals[counterObjects].GetInitialDelay, this, (cacheAction) =>
                {
                    (cacheAction.Context as InteractableForAnyObjectAchievementDoors).ExecuteNextVisuals();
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
        // Relies on counterObjects having already been advanced by FinishedUse.
        objectVisuals[counterObjects].Use(FinishedUse);
    }

    void OnVisualObjectUsed()
    {
        messageItemActivated.SetData(0, objectId);
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
}
