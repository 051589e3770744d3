using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsComputer : ObjectVisualsBase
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
        // Registers the sound with the core before Use can play it, so Init has to run before the
        // first Use.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);    
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Nothing is animated, so the callback runs at once and the caller goes on in the same
        // frame.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            // Clears only the local parameter, so it has no effect outside this method.
            oncompleteShow = null;
        }
    }

    /// <summary>
    ///     Show the restart animation.
    /// </summary>
    public override void Restart()
    {
        // Puts back the enabled look by showing the current object and hiding the disabled one,
        // the reverse of Use.
        currentGO.SetActive(true);
        disabledGO.SetActive(false);
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // The base call is expected to store oncompleteUse in onCompleteUseBase, which is invoked
        // below.
        base.Use(oncompleteUse);

        // The volume comes from the sound asset itself, so a null soundEffect throws here before
        // any object is swapped.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());
        currentGO.SetActive(false);
        disabledGO.SetActive(true);

        // Use reports completion within the same call, and clearing the field afterwards means a
        // second invocation from here cannot happen.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
