using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsGeneric : ObjectVisualsBase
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
        // Registers the sound ahead of Use.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);
    }

    /// <summary>
    ///     Show the restart animation.
    /// </summary>
    public override void Restart()
    {
        // Only the object is shown again; the pickup particles are left as they are.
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
        // Stores oncompleteUse through the base class.
        base.Use(oncompleteUse);

        // Sound and particles start before the object is hidden, so the particles system has to
        // live outside objectToUse to stay visible.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());

        particlesPickup.Play();

        this.Hide();

        // Completion is reported in the same frame as the pickup.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }

    /// <summary>
    /// Hide the object.
    /// </summary>
    private void Hide()
    {
        objectToUse.SetActive(false);
    }
}
