/*
 * Plain switch that needs no item: any Pickable validates, and a target entering the trigger shows
 * the HUD prompt and reports the switch through the nearby callback. SetInteraction starts the
 * progress bar with OnEndInteraction as its completion callback and plays the start sound.
 * OnEndInteraction disables the collider, plays the end sound and starts all object visuals at
 * once. pendingVisuals counts down their completions so the base end logic runs after the last
 * one.
 */
using System;
using welvalin;
using welvalin.welvalin.audio;
using UnityEngine;

using DG.Tweening;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

public class InteractableSwitch : Interactable
{
  

    [Header("Sound")]
    [SerializeField]
    private AudioFile interactionSound;

    [SerializeField]
    private AudioFile endInteractionSound;

    private int pendingVisuals;
    
    

    protected override void Awake()
    {
        base.Awake();
        // Set after base.Awake so the switch can be used without carrying an item.
        needsObjectToInteract = false;
    }

    public override void Init ()
    {
        EG_Core.GetInstance().SetId(endInteractionSound);
        EG_Core.GetInstance().SetId(interactionSound);
    }

    
    public override void IDestroy()
    {
        base.IDestroy();
    }


    private void PlayInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(interactionSound, interactionSound.GetVolume());
    }

    private void PlayEndInteractionSound()
    {
        EG_Core.GetInstance().PlaySound(endInteractionSound, endInteractionSound.GetVolume());
    }

    protected override void TriggerEnter (Transform transform)
    {
        base.TriggerEnter (transform);
        // Ignored while an interaction is in progress, so the prompt is not shown again.
        if (isInteracting == true)
        {
            return;
        }


        ITarget target = transform.GetComponent<ITarget>();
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

    public override bool ValidateObject (Pickable item)
    {
        return true;
    }

    public override void SetInteraction (Action onFinished)
    {
        base.SetInteraction(onFinished);
        hudView.HideTextImg();
        isInteracting = true;
        hudView.UpdateProgressBar(interactionTime, OnEndInteraction);
        DisableVisualIndicator();

        PlayInteractionSound();
    }

    protected override void OnEndInteraction()
    {
        DisableCollider();

        PlayEndInteractionSound();
        // The counter is set before any visual starts, so completions reported during the loop
        // still count down from the full total. With zero visuals the base end logic runs
        // immediately instead.
        pendingVisuals = objectVisuals.Length;
        if (pendingVisuals == 0)
        {
            base.OnEndInteraction();
            return;
        }
        for (int i = 0; i < objectVisuals.Length; i++)
        {
            objectVisuals[i].Use(FinishedUse);
        }
    }

    /// <summary>
    /// Called once per visual; the base end logic runs once, after the last visual has finished.
    /// </summary>
    private void FinishedUse()
    {
        pendingVisuals--;
        if (pendingVisuals == 0)
        {
            base.OnEndInteraction();
        }
    }
}
