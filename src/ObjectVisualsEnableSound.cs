using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsEnableSound : ObjectVisualsBase
{
    /// <summary>
    /// The GameObject that will be enabled.
    /// </summary>
    [SerializeField]
    private GameObject enabledGO;

    /// <summary>
    /// Data relative to the sound played.
    /// </summary>
    [SerializeField]
    private AmbienceSound sound;

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Completion is reported immediately, since nothing is animated.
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
        // Hides the object, but any ambience sound already playing is not stopped here.
        enabledGO.SetActive(false);
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse in onCompleteUseBase.
        base.Use(oncompleteUse);

        enabledGO.SetActive(true);
        // The ambience sound starts only after the object is enabled, in case it needs the object
        // to be active.
        this.sound.PlaySound();

        // Completion is reported at once, and the field is cleared so the callback runs once.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
