using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsItem : ObjectVisualsBase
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
    private ParticleSystem particlesPickup;

    /// <summary>
    /// Particles that show enable the object as a permanent effect.
    /// </summary>
    [SerializeField]
    private ParticleSystem particlesShowObject;

    /// <summary>
    ///     The sound that plays when the object is used.
    /// </summary>
    [Header("Sound")]
    [SerializeField]
    protected AudioFile soundEffect;

    /// <summary>
    ///     Initialize the visual.
    /// </summary>
    public override void Init()
    {
        // Registers the sound with the core for Use.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Registers the sound again here, so the sound id is also set when Show is called without
        // Init.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);

        objectToUse.SetActive(true);
        // Stops a pickup burst that may still be running from an earlier Use.
        particlesPickup.Stop();

        // Completion is reported once the item is visible.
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
        // Restores the item along with its idle particles, which Use stops.
        objectToUse.SetActive(true);
        particlesShowObject.Play();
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

        // The pickup burst starts as the idle particles stop and the item hides.
        particlesPickup.Play();
        particlesShowObject.Stop();
        objectToUse.SetActive(false);

        // Completion is reported in the same frame, and the field is cleared so the callback runs
        // once.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
