/*
 * Makes an armory object that opens the armory UI when interacted with and becomes usable again
 * when that UI closes. Init registers its sounds and subscribes to the close message; TriggerEnter
 * records the nearby target and shows the HUD prompt; SetInteraction marks it busy, plays a sound
 * and posts the open message; the close message runs OnEndInteraction, which clears the busy flag
 * and fires the finished callback.
 */
using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

using UnityEngine;
using EG_Core = welvalin.EG_Core;

public class InteractableArmory : Interactable
{
    [Header("Sound")]
    [SerializeField]
    private AudioFile interactionSound;
    [SerializeField]
    private AudioFile endInteractionSound;

    // Message data
    private EG_MessageOpenCloseArmory messageOpenCloseArmory = new EG_MessageOpenCloseArmory();

    /*
* I: Objects to check before interacting.
 */
    #region PUBLIC_METHODS
    // Init.
    public override void Init()
    {
        // Sound.
        EG_Singleton<EG_Core>.GetInstance().SetId(endInteractionSound);
        EG_Singleton<EG_Core>.GetInstance().SetId(interactionSound);
        // The close message is not checked for which armory it concerns, so every subscribed
        // armory ends its interaction on any close.
        EG_MessagesController<EG_MessageOpenCloseArmory>.AddObserver((int)GameEnums.MessageTypes.CloseArmoryUI,
            OnCloseArmory);
    }
    #endregion

    /*
	* II: Core MonoBehaviour methods.
	*/
    #region COREMONOBEHAVIOUR
    protected override void Awake()
    {
        base.Awake();

        // Visuals.
        for (int i = 0; i < objectVisuals.Length; i++)
        {
            objectVisuals[i].Restart();
        }

        // Set flag.
        needsObjectToInteract = false;
    }

    public override void IDestroy()
    {
        // Pairs with the subscription made in Init.
        EG_MessagesController<EG_MessageOpenCloseArmory>.RemoveObserver((int)GameEnums.MessageTypes.CloseArmoryUI,
            OnCloseArmory);

        base.IDestroy();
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

        // While busy, approaching targets are ignored so the stored targetId and prompt stay
        // unchanged.
        if (isInteracting)
        {
            return;
        }

        // Target id.
        ITarget target = transform.GetComponent<ITarget>();
        if (target != null)
        {
            // If the entering object has no ITarget, the previous targetId is kept.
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

        // Hide hud.
        hudView.HideTextImg();

        // Interacting.
        isInteracting = true;

        // Play armory sound.
        PlayInteractionSound();

        // Send message open the armory.
        messageOpenCloseArmory.SetData(0);
        // The same message instance is reused for every post; its data is set to 0 just before.
        EG_MessagesController<EG_MessageOpenCloseArmory>.Post((int)GameEnums.MessageTypes.OpenArmoryUI, messageOpenCloseArmory);
    }

    protected override void OnEndInteraction()
    {
        base.OnEndInteraction();

        // The base hides the indicator; showing it again, while the collider stays enabled, lets
        // the armory be used repeatedly.
        EnableVisualIndicator();
    }

    // Callback received when the armory is closed.
    private void OnCloseArmory(EG_MessageOpenCloseArmory message)
    {
        OnEndInteraction();
    }


    #endregion
}
