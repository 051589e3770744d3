using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsDisableObject : ObjectVisualsBase
{
    /// <summary>
    /// The GameObject that will be enabled.
    /// </summary>
    [SerializeField]
    private GameObject enabledGO;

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
        // Registers the sound with the core so that Use can play it later.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // There is no show animation, so completion is reported at once.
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
        // Restart only turns the object back on, leaving Use free to be run again.
        enabledGO.SetActive(true);
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse in onCompleteUseBase through the base class.
        base.Use(oncompleteUse);

        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        // The sound is started before the object is hidden, so it plays even if that object's own
        // components are disabled along with it.
        enabledGO.SetActive(false);

        // Completion is reported at once, and the field is cleared so the callback runs no more
        // than once.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
