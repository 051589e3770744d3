using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsLED : ObjectVisualsBase
{
    /// <summary>
    /// The GameObject that represents the enabled object.
    /// </summary>
    [SerializeField]
    private GameObject currentGO;

    /// <summary>
    /// The GameObject that represents the disabled object.
    /// </summary>
    [SerializeField]
    private GameObject disabledGO;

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
        // Registers the sound with the core before Use.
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
        // Restores the lit state, the reverse of the swap that Use makes.
        currentGO.SetActive(true);
        disabledGO.SetActive(false);
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse through the base class.
        base.Use(oncompleteUse);

        // The sound plays in the same frame that the current object is swapped for the disabled
        // one.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        currentGO.SetActive(false);
        disabledGO.SetActive(true);

        // Completion is reported at once, and the field is cleared so the callback runs once.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
