using welvalin.welvalin.game;
using welvalin.game;
using System;
using UnityEngine;

/// <summary>
/// Base for objects a player can use: the detection trigger sets the nearby target and shows a
/// prompt, and subclasses run the interaction and call OnEndInteraction when it ends.
/// </summary>
public abstract class Interactable : MonoBehaviour, welvalin.IRestart
{
    [SerializeField]
    protected float interactionTime = 4.0f;

    // Components.
    [SerializeField]
    protected DetectionComponentGO detection;

    [SerializeField]
    protected Transform pivotInteractionMsgs;

    // UI
    [SerializeField]
    protected HUDObjectsViewUI hudView;

    // Visuals.
    [SerializeField]
    protected ObjectVisualsBase[] objectVisuals;
    [SerializeField]
    protected ObjectVisualsBase objectVisualIndicator;

    // Id.
    [SerializeField]
    protected uint objectId;

    /// <summary>
    /// Far-off placeholder until Init(uint) records the real position that restart goes back to.
    /// </summary>
    private Vector3 initialPosition = new Vector3(-5000.0f, -5000.0f, -5000.0f);

    private Transform tr;
    protected uint id;

    // Used for instance when the user is interacting with this object.
    protected bool isInteracting;

    // Used for keeping record of the object that is being nearby.
    protected uint targetId;

    [SerializeField]
    protected bool isActive;

    protected bool needsObjectToInteract;

    // Callbacks.
    protected Action<uint> onObjectFinishedInteraction;

    // Finished interaction callback.
    protected Action onFinishedCallback;

    protected Action<uint, bool, Interactable> onTargetToInteractNearbyCallback;

    /*
     * I: Objects to check before interacting.
    */
    #region PUBLIC_METHODS

    // Return the current intetable object identifier.
    public uint GetObjectId { get { return objectId; } }

    // Return the current intetable object id.
    public uint GetId { get { return id; } }

    // Return true if the object needs another object to interact with or false.
    public bool GetNeedsObjectToInteract { get { return needsObjectToInteract; } }

    // Return the current status of the object being interact.
    public bool GetIsInteracting { get { return isInteracting; } }

    // Return the target id.
    public uint GetTargetId { get { return targetId; } }

    // Return the interaction pivot component
    public Transform GetPivotInteractionTR { get { return pivotInteractionMsgs; } }

    // Validator.
    public abstract bool ValidateObject(Pickable item);
    #endregion

    /*
	* II: Core Monobehaviour methods.
	*/
    #region COREMONOBEHAVIOUR

    protected virtual void Awake()
    {
        // Cached here because Init(uint) and IOnRestart read it, so Awake must run before either.
        tr = transform;
    }
    #endregion

    /*
	* III: Public methods.
	*/
    #region PUBLIC_METHODS
    public virtual void Init()
    {

    }


    // Set callbacks.
    public void SetCallbacks(Action<uint, bool, Interactable> ontargetNearby)
    {
        onTargetToInteractNearbyCallback = ontargetNearby;
    }

    // Set callbacks.
    public void SetFinishedInteractionCallback(Action<uint> action)
    {
        onObjectFinishedInteraction = action;
    }

    // Init.
    public void Init(uint entityid)
    {
        // Id.
        id = entityid;

        // Initial position.
        initialPosition = tr.position;

        // Hide world space message view.
        if (hudView != null) { hudView.Init(); }

        // Visuals are reset before the active check so the indicator shown below starts from a
        // clean state.
        if (objectVisuals != null)
        {
            for (int i = 0; i < objectVisuals.Length; i++)
            {
                objectVisuals[i].Restart();
            }
        }

        // Enable the object.
        if (isActive)
        {
            EnableObject();
            EnableVisualIndicator();
        }
        else
        {
            DisableObject();
            DisableVisualIndicator();
        }
    }

    /// <summary>
    /// Cuts the trigger hooks and every callback so nothing calls back into this object after it is
    /// torn down.
    /// </summary>
    public virtual void IDestroy()
    {
        if (detection != null)
        {
            detection.OnEvntTriggerEnter = null;
            detection.OnEvntTriggerExit = null;
        }

        // Callbacks.
        onObjectFinishedInteraction = null;
        onTargetToInteractNearbyCallback = null;
        onFinishedCallback = null;

        // Destroy hudview.
        if (hudView != null) { hudView.Destroy(); }

        // Clear visuals.
        objectVisuals = null;
    }

    public virtual void IOnRestart()
    {
        // This is used to store the target that nearby the object.
        targetId = 0;

        // Initial position.
        tr.position = initialPosition;

        // Remove trigger callbacks.
        if (detection != null)
        {
            // Callbacks are cleared first; EnableObject below hooks them again only when isActive
            // is set.
            detection.OnEvntTriggerEnter = null;
            detection.OnEvntTriggerExit = null;
        }

        // Hide world space message view.
        if (hudView != null)
        {
            hudView.Init();
            hudView.Hide();
        }

        if (objectVisuals != null)
        {
            for (int i = 0; i < objectVisuals.Length; i++)
            {
                objectVisuals[i].Restart();
            }
        }

        // Enable the object.
        if (isActive)
        {
            EnableObject();
            EnableVisualIndicator();
        }
        else
        {
            DisableObject();
            DisableVisualIndicator();
        }
    }
    #endregion
    /*
	* IV: Callback methods.
	*/
    #region CALLBACK_METHODS
    protected virtual void TriggerEnter(Transform transform) { }

    protected virtual void TriggerExit(Transform transform)
    {
        // While an interaction runs, leaving the trigger neither hides the prompt nor clears the
        // target.
        if (isInteracting)
        {
            return;
        }

        if (hudView != null)
        {
            hudView.HideTextImg();
        }


        if (onTargetToInteractNearbyCallback != null)
        {
            // Tells the listener no target is nearby any more, with null in place of this object.
            onTargetToInteractNearbyCallback(targetId, false, null);
        }

        targetId = 0;
    }

    /// <summary>
    /// Stores the callback that OnEndInteraction runs once and then clears.
    /// </summary>
    public virtual void SetInteraction(Action onFinished)
    {
        onFinishedCallback = onFinished;
    }

    public virtual void Stop()
    {
    }

    public void EnableObject()
    {
        EnableCollider();
    }


    public void DisableObject()
    {
        DisableCollider();
    }

    // Enable visual indicator.
    public virtual void EnableVisualIndicator()
    {
        if (objectVisualIndicator != null)
        {
            objectVisualIndicator.Show(null);
        }
    }

    // Disable visual indicator.
    public virtual void DisableVisualIndicator()
    {
        if (objectVisualIndicator != null)
        {
            objectVisualIndicator.Restart();
        }
    }
    /// <summary>
    /// Switching the collider off also removes the trigger hooks, so no prompt appears for an
    /// object that is off.
    /// </summary>
    protected void DisableCollider()
    {
        if (detection != null)
        {
            detection.DisableCollider();

            // Callbacks.
            detection.OnEvntTriggerEnter = null;
            detection.OnEvntTriggerExit = null;
        }
    }

    /// <summary>
    /// Hooking the trigger handlers here is the only way TriggerEnter and TriggerExit get called.
    /// </summary>
    private void EnableCollider()
    {
        if (detection != null)
        {
            detection.EnableCollider();

            // Callbacks.
            detection.OnEvntTriggerEnter = TriggerEnter;
            detection.OnEvntTriggerExit = TriggerExit;
        }
    }

    /// <summary>
    /// The finished callback is cleared after it runs, so a second end does not call it again.
    /// </summary>
    protected virtual void OnEndInteraction()
    {
        isInteracting = false;
        targetId = 0;

        if (onFinishedCallback != null)
        {
            onFinishedCallback();
            onFinishedCallback = null;
        }

        DisableVisualIndicator();
    }

    public virtual void OnObjectFinishedFromGroupInteraction(bool canContinue)
    {

    }
    #endregion
}
