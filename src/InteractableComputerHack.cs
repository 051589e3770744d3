using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;
using EG_Core = welvalin.EG_Core;

/*
 * This is an special C.C.T.V. It has visuals that will show a text on an electronic screen. Also uses a particle system.
 * 
 * The interactable object is: InteractableComputerHack.
 * the visual script is:       VisualsForInteractableComputerHack.

*/
public class InteractableComputerHack : Interactable
{
    // Time the message is shown in the visual on the screen.
    [SerializeField]
    private float showMessageTime = 0.7f;

    // Delay time between showing a message and another.
    [SerializeField]
    private float delayTimeBetweenVisualActions = 1.3f;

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
    // Init.
    public override void Init()
    {
        // Sound.
        EG_Singleton<EG_Core>.GetInstance().SetId(endInteractionSound);
        // Both sounds must be given an id before PlaySound can use them.
        EG_Singleton<EG_Core>.GetInstance().SetId(interactionSound);

        // Animation.
        for (int i = 0; i < objectVisuals.Length; i++)
        {
            objectVisuals[i].Restart();
        }
    }
    #endregion

    /*
	* II: Core MonoBehaviour methods.
	*/
    #region COREMONOBEHAVIOUR
    protected override void Awake()
    {
        base.Awake();

        // Set flag.
        needsObjectToInteract = false;
    }

    public override void IDestroy()
    {
        messageObjectUsed = null;
        base.IDestroy();
    }

    public override void IOnRestart()
    {
        base.IOnRestart();

        // Cancels a pending delay so ExecuteNextVisuals does not fire after the reset.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);

        // Without this reset the next use would start its visual sequence part way through.
        counterObjects = 0;
    }

    public override void Stop()
    {
        base.Stop();

        // Stop cancels the visual sequence; it does not call OnEndInteraction, so the finished
        // callback is not run.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);

        counterObjects = 0;
    }
    #endregion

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
        messageObjectUsed.SetData(0, (uint)GameEnums.MessageTypes.HackedComputerUI, targetId, showMessageTime);
        // The message carries showMessageTime so the UI text stays in step with the progress bar.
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
            // Start a delay time between visual uses.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(delayTimeBetweenVisualActions, this, (cacheAction) => {

                (cacheAction.Context as InteractableComputerHack).ExecuteNextVisuals();

            });
        }
    }

    private void ExecuteNextVisuals()
    {
        // counterObjects stays below objectVisuals.Length here, because FinishedUse only goes on
        // while it is smaller.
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
