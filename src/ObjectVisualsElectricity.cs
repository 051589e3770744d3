using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using System;
using UnityEngine;

///<summary>
/// This class represents the ObjectVisuals for an electricity object.
/// </summary>
public class ObjectVisualsElectricity : ObjectVisualsBase
{
    /// <summary>
    /// Game object to be hidden.
    /// </summary>
    [SerializeField]
    protected GameObject objectToUse;

    /// <summary>
    /// Particles effect to be hided.
    /// </summary>
    [SerializeField]
    private BaseFX[] particlesPickup;

    /// <summary>
    /// Camera Trigger to be used.
    /// </summary>
    [SerializeField]
    private CameraBaseTrigger cameraTrigger;

    /// <summary>
    /// Duration of action.
    /// </summary>
    [SerializeField]
    private float durationTime = 6f;

    /// <summary>
    /// The game is paused?
    /// </summary>
    [SerializeField]
    private bool usesGamePaused;

    /// <summary>
    ///     The sound that plays when the object is used.
    /// </summary>
    [Header("Sound")]
    [SerializeField]
    protected AudioFile soundEffect;

    /// <summary>
    /// Current timer.
    /// </summary>
    private uint timerId;

    /// <summary>
    ///     Initialize the visual.
    /// </summary>
    public override void Init()
    {
        // Registers the sound before Hide plays it.
        EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);
    }

    /// <summary>
    ///     Show the restart animation.
    /// </summary>
    public override void Restart()
    {
        // The camera trigger is reset first, and then a pending Hide or camera end is cancelled.
        cameraTrigger.Restart();

        // Guards against the core being gone before the timer is stopped.
        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
        }
        for (int i = 0; i < particlesPickup.Length; i++)
        {
            // Restarts every effect; the meaning of the -1 argument is defined by BaseFX.
            particlesPickup[i].PlayEffect(-1, null);
        }
        // Shows the hazard again after its effects have been restarted.
        objectToUse.SetActive(true);
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Completion is reported immediately, since there is no show animation.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse; it is invoked only after both timers have run.
        base.Use(oncompleteUse);

        // The camera moves while the particle effects stop.
        this.cameraTrigger.Execute(null);

        for (int i = 0; i < particlesPickup.Length; i++)
        {
            particlesPickup[i].StopEffect();
        }

        // The hazard stays visible for durationTime after the effects stop; the default of 6 hides
        // it six seconds after Use.
        this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.durationTime, this.usesGamePaused, this, delegate (EG_Timer cacheAction)
        {
            ((ObjectVisualsElectricity)cacheAction.Context).Hide();
        });
    }

    /// <summary>
    /// Hide the electricity.
    /// </summary>
    private void Hide()
    {
        // The sound plays at the same moment the object is hidden.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        this.objectToUse.SetActive(false);

        // delayToInit comes from the base class, so the total time to completion is durationTime
        // plus delayToInit.
        this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayToInit, this.usesGamePaused, this, delegate (EG_Timer cacheAction)
        {
            ((ObjectVisualsElectricity)cacheAction.Context).FinishCameraAnimation();
        });
    }

    /// <summary>
    /// Finish the camera action.
    /// </summary>
    private void FinishCameraAnimation()
    {
        // The camera is released before completion is reported.
        this.cameraTrigger.EndCameraAnimations();

        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
