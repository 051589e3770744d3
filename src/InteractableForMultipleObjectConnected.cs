/*
 * A group member that plays its own visuals, reports objectId through onObjectFinishedInteraction,
 * and on the group's go-ahead plays a chain of connected objects before a delayed final step.
 * counterObjects walks objectVisuals, and each next visual is started by a timer of that visual's
 * initial delay, with usesGamePaused passed to the timer. When
 * OnObjectFinishedFromGroupInteraction(true) arrives, visualsExecuted walks
 * connectedObjForMultipleObjects through OnFinishedConnected. After the last one, a
 * finalDelayObject timer calls Finish on the first connected object, and its callback posts the
 * item-activated message and runs the base end-of-interaction. With false, those two steps run at
 * once.
 */
using UnityEngine;
using System;
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.core;
using welvalin.welvalin.audio;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

public class InteractableForMultipleObjectConnected : Interactable
{
    [SerializeField]
    float showMessageTime = 0.7f;

    /// <summary>
    /// Seconds between the last connected object finishing and the Finish call on the first one.
    /// </summary>
    [SerializeField]
    float finalDelayObject = 0.8f;

    [SerializeField]
    int uiMessageId = 0;

    /// <summary>
    /// Played in array order on the true path. Element 0 also receives the final Finish call.
    /// </summary>
    [SerializeField]
    ObjectVisualsBase[] connectedObjForMultipleObjects = null;

    /// <summary>
    /// Passed to every timer this class starts.
    /// </summary>
    [SerializeField]
    bool usesGamePaused = false;

    EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();

    [Header("Sound")]
    [SerializeField]
    AudioFile interactionSound = null;
    [SerializeField]
    AudioFile endInteractionSound = null;

    /// <summary>
    /// Index into objectVisuals; it is reset by IOnRestart and Stop.
    /// </summary>
    int counterObjects = 0;

    /// <summary>
    /// Number of connected objects started so far. Only IOnRestart resets it.
    /// </summary>
    int visualsExecuted = 0;

    uint timerId;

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
        // Connected objects are restarted alongside the visuals so that both chains begin from
        // their initial state.
        for (int i = 0; i < connectedObjForMultipleObjects.Length; i++)
        {
            connectedObjForMultipleObjects[i].Restart();
        }
    }

    public override void IDestroy ()
    {
        // Here the base teardown runs before the arrays are dropped.
        base.IDestroy();
        messageObjectUsed = null;
        objectVisuals = null;
        connectedObjForMultipleObjects = null;
    }

    public override void IOnRestart ()
    {
        EG_Core.GetInstance().StopTimerWithID(timerId);
        base.IOnRestart();

        visualsExecuted = 0;
        counterObjects = 0;
        // Restarting the connected objects lets the chain play again after a level restart.
        for (int i = 0; i < connectedObjForMultipleObjects.Length; i++)
        {
            connectedObjForMultipleObjects[i].Restart();
        }
    }

    public override void Stop()
    {
        base.Stop();
        EG_Core.GetInstance().StopTimerWithID(timerId);

        // visualsExecuted is left unchanged by Stop.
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

        if (objectVisuals.Length > 0)
        {
            objectVisuals[0].Use(OnFinishedUseVisualObject);
        }
        else
        {
            // With no visuals, the object reports straight to the callback, and finishing waits
            // for the group's answer.
            if (onObjectFinishedInteraction != null)
                onObjectFinishedInteraction(objectId);
        }
    }

    void OnFinishedUseVisualObject ()
    {
        counterObjects++;

        if (counterObjects >= objectVisuals.Length)
        {
            if (onObjectFinishedInteraction != null)
                onObjectFinishedInteraction(objectId);
        }
        else
        {
            {
                // Even a zero initial delay goes through a timer here, so the next visual always
                // starts asynchronously.
                timerId = EG_Core.GetInstance().StartTimerId(objectVisuals[counterObjects].GetInitialDelay, usesGamePaused, this, (cacheAction) =>
                {
                    (cacheAction.Context as InteractableForMultipleObjectConnected).ExecuteNextVisuals();
                });
            }
        }
    }

    void ExecuteNextVisuals()
    {
        objectVisuals[counterObjects].Use(OnFinishedUseVisualObject);
    }

    public override void OnObjectFinishedFromGroupInteraction(bool canContinue)
    {
        if (canContinue == false)
        {
            OnVisualObjectUsed();
            base.OnEndInteraction();
        }
        else
        {
            // The counter is raised before the first Use, so it already counts the object being
            // played.
            visualsExecuted++;
            connectedObjForMultipleObjects[0].Use(OnFinishedConnected);
        }
    }

    void OnFinishedConnected ()
    {
        // Example with 3 connected objects: the true path sets the count to 1 and plays [0]. Its
        // completion sets 2 and plays [1], then 3 and plays [2]. At the next completion 3 < 3
        // fails, and the final timer starts.
        if (visualsExecuted < connectedObjForMultipleObjects.Length)
        {
            visualsExecuted++;
            connectedObjForMultipleObjects[visualsExecuted - 1].Use(OnFinishedConnected);
        }
        else
        {
            timerId = EG_Core.GetInstance().StartTimerId(finalDelayObject, usesGamePaused, this, (cacheAction) =>
            {
                (cacheAction.Context as InteractableForMultipleObjectConnected).EnableFinalObject();
            });
        }
    }

    void ExecuteNextItem ()
    {
        connectedObjForMultipleObjects[visualsExecuted].Use(OnFinishedConnected);
    }

    void EnableFinalObject ()
    {
        // Finish is called on element 0, not on the last one played. Its callback completes the
        // interaction.
        connectedObjForMultipleObjects[0].Finish(OnFinishedUseFinalObject);
    }

    void OnFinishedUseFinalObject ()
    {
        OnVisualObjectUsed();
        // Runs only after the whole connected chain and the final delay.
        base.OnEndInteraction();
    }

    void OnVisualObjectUsed()
    {
        messageItemActivated.SetData(0, objectId);
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
}
