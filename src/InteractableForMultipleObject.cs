/*
 * Acts as a group member: a timed interaction needing no item whose visuals play in order with a
 * fixed delay between them. After the last visual it reports objectId through
 * onObjectFinishedInteraction instead of finishing. InteractableGroup then calls
 * OnObjectFinishedFromGroupInteraction. With false, the base end-of-interaction runs and an
 * item-activated message is posted. With true, connectedObjForMultipleObjects plays first, and the
 * same two steps run in its completion callback. With no visuals, OnEndInteraction finishes
 * directly and posts the message without calling the finished callback.
 */
using UnityEngine;
using System;
using welvalin;
using welvalin.welvalin.data;
using welvalin.welvalin.core;
using welvalin.welvalin.audio;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

public class InteractableForMultipleObject : Interactable
{
    [SerializeField]
    float showMessageTime = 0.7f;

    [SerializeField]
    float delayBetweenObjects = 0.3f;

    [SerializeField]
    int uiMessageId = 0;

    [SerializeField]
    ObjectVisualsBase connectedObjForMultipleObjects;

    EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();

    [Header("Sound")]
    [SerializeField]
    AudioFile interactionSound = null;
    [SerializeField]
    AudioFile endInteractionSound = null;

    /// <summary>
    /// Counts finished visuals; it is reset to 0 by IOnRestart and Stop.
    /// </summary>
    int counterObjects = 0;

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
            objectVisuals[0].Use(FinishedUse);
        }
        else
        {
            // The finished callback is not called on this path, so the object completes on its
            // own.
            base.OnEndInteraction();

            OnVisualObjectUsed();
        }
    }

    void FinishedUse ()
    {
        counterObjects++;

        if (counterObjects >= objectVisuals.Length)
        {
            // With no callback set, nothing more happens here, and the object stays unfinished
            // until OnObjectFinishedFromGroupInteraction is called.
            if (onObjectFinishedInteraction != null)
                onObjectFinishedInteraction(objectId);
        }
        else
        {
            // Example with delayBetweenObjects 0.3 and 3 visuals: visual 1 starts 0.3 seconds
            // after visual 0 finishes, and visual 2 starts 0.3 seconds after visual 1.
            if (delayBetweenObjects > 0)
            {
                timerId = EG_Core.GetInstance().StartTimerId(delayBetweenObjects, this, (cacheAction) =>
                {
                    (cacheAction.Context as InteractableForMultipleObject).ExecuteNextVisuals();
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
        // Uses the index that FinishedUse has already advanced.
        objectVisuals[counterObjects].Use(FinishedUse);
    }

    void OnVisualObjectUsed()
    {
        messageItemActivated.SetData(0, objectId);
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }

    public override void OnObjectFinishedFromGroupInteraction(bool canContinue)
    {
        // For a member that is not the last to report, the object finishes at once without the
        // connected visual.
        if (canContinue == false)
        {
            base.OnEndInteraction();
            OnVisualObjectUsed();
        }
        else
        {
            // For the last member, the connected object plays first, and finishing is deferred to
            // OnFinishedUseFinalObject.
            connectedObjForMultipleObjects.Use(OnFinishedUseFinalObject);
        }
    }

    void OnFinishedUseFinalObject()
    {
        // The message is posted before the base end-of-interaction here, which is the reverse of
        // the order in the false branch.
        OnVisualObjectUsed();
        base.OnEndInteraction();
    }
}
