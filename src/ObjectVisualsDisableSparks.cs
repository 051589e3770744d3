using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsDisableSparks : ObjectVisualsBase
{
    /// <summary>
    /// The GameObject that represents the enabled object.
    /// </summary>
    [SerializeField]
    private GameObject enabledGO;

    /// <summary>
    /// Delay on end.
    /// </summary>
    [SerializeField]
    private float delayOnEnd = .5f;

    /// <summary>
    /// The game is paused?
    /// </summary>
    [SerializeField]
    private bool usesGamePaused;

    /// <summary>
    /// Current timer.
    /// </summary>
    private uint timerId;

    /// <summary>
    ///     The sound that plays when the object is used.
    /// </summary>
    [Header("Sound")]
    [SerializeField]
    private AudioFile soundEffect;

    /// <summary>
    ///     Initialize the visual.
    /// </summary>
    public override void Init()
    {
        // Registers the sound with the core ahead of Use.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);

    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // There is no show animation, so completion is reported immediately.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }
    }

    /// <summary>
    ///     Show the restart animation.
    /// </summary>
    public override void Restart()
    {
        // The core may already be gone, for example during teardown, so it is checked before the
        // pending timer is stopped.
        if (welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance() != null)
        {
            // Cancels a pending finish so the callback cannot fire after the object has been
            // reset.
            welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);
        }
        // Shows the sparks again after any pending finish has been cancelled.
        enabledGO.SetActive(true);
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse through the base class.
        base.Use(oncompleteUse);

        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        enabledGO.SetActive(false);

        // The visual is passed as the timer context, so the delegate captures nothing; with the
        // default 0.5, completion is reported half a second after the sparks vanish.
        this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(this.delayOnEnd, this.usesGamePaused, this, delegate (EG_Timer cacheAction)
        {
            ((ObjectVisualsDisableSparks)cacheAction.Context).OnFinishedUsing();
        });
    }

    /// <summary>
    /// Finish the object interaction.
    /// </summary>
    private void OnFinishedUsing()
    {
        // Runs from the timer; clearing the field afterwards stops a late timer from calling it
        // twice.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
