using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsDisableObjects : ObjectVisualsBase
{
    /// <summary>
    /// The GameObject array that will be enabled.
    /// </summary>
    [SerializeField]
    private GameObject[] enabledGO;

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
        // Registers the sound with the core before any Use plays it.
        welvalin.welvalin.util.EG_Singleton<EG_Core>.GetInstance().SetId(this.soundEffect);
    }

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // There is no show animation, so completion is reported right away.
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
        // A null array throws here, while an empty array does nothing and Restart still succeeds.
        for (int i = 0; i < enabledGO.Length; i++)
        {
            enabledGO[i].SetActive(true);
        }
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse through the base class so it can be invoked below.
        base.Use(oncompleteUse);

        // The sound plays once for the whole group, not once per object.
        EG_Singleton<EG_Core>.GetInstance().PlaySound(this.soundEffect, this.soundEffect.GetVolume());

        // Every entry has to be assigned, because a missing element throws partway through and
        // leaves the group half hidden.
        for (int i = 0; i < enabledGO.Length; i++)
        {
            enabledGO[i].SetActive(false);
        }

        // Completion is reported only after all the objects have been hidden.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
