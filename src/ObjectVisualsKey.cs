using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
/// This class executes the visual of the key object.
/// </summary>
public class ObjectVisualsKey : ObjectVisualsBase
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
        // Only the key object is shown again.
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
        // Stores oncompleteUse in onCompleteUseBase.
        base.Use(oncompleteUse);

        // Sound and particles start before the key is hidden, so the particles must not be
        // children of objectToUse.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());

        particlesPickup.Play();

        this.Hide();

        // Completion is reported at once, and the field is cleared so the callback runs once.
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
