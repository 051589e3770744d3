using System;
using UnityEngine;

/// <summary>
///     This class executes the visual of the usable object.
/// </summary>
public class ObjectVisualsDisableSound : ObjectVisualsBase
{
    /// <summary>
    /// The GameObject that will be disabled.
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
        // Reports completion immediately, since nothing is animated.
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
        // Only the object is turned back on; the ambience sound is not restarted here.
        enabledGO.SetActive(true);
    }

    /// <summary>
    ///     Execute the use animation.
    /// </summary>
    /// <param name="oncompleteUse"> Callback Executed when the use animation is completed. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse in onCompleteUseBase.
        base.Use(oncompleteUse);

        enabledGO.SetActive(false);
        // Stopping the ambience sound runs straight after hiding the object, so both switch off in
        // the same frame.
        this.sound.StopSound();

        // Completion is reported at once, and the field is cleared so the callback runs once.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
