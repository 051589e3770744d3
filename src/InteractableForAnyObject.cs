using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

using UnityEngine;
using EG_Core = welvalin.EG_Core;

/*
 * This interactable object needs nothing to start interacting and can be used by an IA.
 * The visual object must derive from "VisualsForInteractableForAnyObject".
*/
public class InteractableForAnyObject : Interactable
{
    [SerializeField]
    private float showMessageTime = 0.7f;

    [SerializeField]
    private int uiMessageId;

    [Header("Sound")]
    [SerializeField]
    private AudioFile interactionSound;
    [SerializeField]
    private AudioFile endInteractionSound;

    // Message data
    private EG_MessageObjectUsed messageObjectUsed = new EG_MessageObjectUsed();
    private EG_MessageItemActivated messageItemActivated = new EG_MessageItemActivated();

    // Delay between the actions on the visuals.
    private int counterObjects = 0;
    /// <summary>
    /// Id of the pending delay timer, kept so restart and Stop can cancel it.
    /// </summary>
    private uint timerId;
    /*
* I: Objects to check before interacting.
 */
    #region PUBLIC_METHODS

    /*
	* II: Core MonoBehaviour methods.
	*/
    protected override void Awake()
    {
        base.Awake();

        // Set flag.
        needsObjectToInteract = false;
    }
    #endregion

    // Init.
    public override void Init()
    {
        // Sound.
        EG_Singleton<EG_Core>.GetInstance().SetId(endInteractionSound);
        // Both sounds must be given an id before PlaySound can use them.
        EG_Singleton<EG_Core>.GetInstance().SetId(interactionSound);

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
        // The timer is cancelled before the base restart so no delayed visual runs on the reset
        // object.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
        base.IOnRestart();

        // Without this reset the next use would start its visual sequence part way through.
        counterObjects = 0;
    }

    public override void Stop()
    {
        base.Stop();

        // Stop cancels the visual sequence without running the finished callback.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);

        counterObjects = 0;
    }

    #region PRIVATE_METHODS
    private void PlayInteractionSound()
    {
        EG_Singleton<EG_Core>.GetInstance().PlaySound(interactionSound, interactionSound.GetVolume(), false);
    }

    private void PlayEndInteractionSound()
    {
        EG_Singleton<EG_Core>.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume(), false);
    }

    #endregion

    /*
	* IV: Callbacks methods.
	*/
    #region CALLBACK_METHODS
    protected override void TriggerEnter(Transform transform)
    {
        base.TriggerEnter(transform);

        if (isInteracting)
        {
            return;
        }

        // Target id.
        ITarget target = transform.GetComponent<ITarget>();
        if (target != null)
        {
            targetId = target.IGetId;
        }

        // Send action to the hud to show img.
        hudView.ShowTextImg();

        if (onTargetToInteractNearbyCallback != null)
        {
            onTargetToInteractNearbyCallback(targetId, true, this);
        }
    }

    // Validator from Interactable class.
    public override bool ValidateObject(Pickable item) { return true; }

    public override void SetInteraction(System.Action onFinished)
    {
        // Set callback action.
        base.SetInteraction(onFinished);

        // The prompt is hidden while the progress bar runs.
        hudView.HideTextImg();

        // Interacting.
        isInteracting = true;

        // Update progress bar.
        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);

        // Send a message to the ui to show a specific text image and synchronizate with the ui progress bar.
        messageObjectUsed.SetData(0, (uint)uiMessageId, targetId, showMessageTime);
        // uiMessageId picks the UI text, and showMessageTime keeps it in step with the progress
        // bar.
        EG_MessagesController<EG_MessageObjectUsed>.Post((int)GameEnums.MessageTypes.GenericObjectUsed, messageObjectUsed);


        DisableVisualIndicator();

        PlayInteractionSound();
    }

    // Called when the ui gauge is completed.
    protected override void OnEndInteraction()
    {
        // The collider goes off as soon as the bar fills, so the object cannot be used a second
        // time.
        DisableCollider();

        PlayEndInteractionSound();

        // Visuals.
        if (objectVisuals.Length > 0)
        {
            // Visuals run one after another; FinishedUse goes on to the next and ends the
            // interaction after the last.
            objectVisuals[0].Use(FinishedUse);
            return;
        }

        base.OnEndInteraction();

        OnVisualObjectUsed();
    }

    private void FinishedUse()
    {
        counterObjects += 1;

        if (counterObjects >= objectVisuals.Length)
        {
            // The base end and ITEM_ACTIVATED wait until every visual has finished.
            base.OnEndInteraction();

            OnVisualObjectUsed();
        }
        else
        {
            // Each later visual sets its own wait; zero or less runs it at once in the same call.
            if (objectVisuals[counterObjects].GetInitialDelay > 0)
            {
                // Start a delay time between visual uses.
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(objectVisuals[counterObjects].GetInitialDelay, this, (cacheAction) => {

                    (cacheAction.Context as InteractableForAnyObject).ExecuteNextVisuals();

                });
            }
            else
            {
                // With no delay this runs at once, so a chain of zero-delay visuals runs inside
                // one call.
                ExecuteNextVisuals();
            }

        }
    }

    private void ExecuteNextVisuals()
    {
        objectVisuals[counterObjects].Use(FinishedUse);
    }

    private void OnVisualObjectUsed()
    {
        // Send a message to the board.
        messageItemActivated.SetData(0, objectId);
        // Posted once per completed use, after all visuals finish or straight away when there are
        // none.
        EG_MessagesController<EG_MessageItemActivated>.Post((int)GameEnums.MessageTypes.ItemActivatedUI, messageItemActivated);
    }
    #endregion
}
