using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsIndicator : ObjectVisualsBase
{
    /// <summary>
    /// Effect to stop.
    /// </summary>
    [SerializeField]
    private BaseFX effect;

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
        // Registers the sound with the core before Show plays it.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // The effect object is activated before the effect starts playing, so it is actually
        // visible.
        effect.gameObject.SetActive(true);
        effect.PlayEffect(0, null);
        // Show invokes oncompleteShow once the effect and sound have been started.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        oncompleteShow?.Invoke();
    }

    /// <summary>
    ///     Show the restart animation.
    /// </summary>
    public override void Restart()
    {
        // The effect is stopped first, and then its object is hidden.
        effect.StopEffect();
        effect.gameObject.SetActive(false);
    }
}
