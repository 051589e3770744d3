using System;
using UnityEngine;

/// <summary>
/// Visual for a usable object with an enabler spawner that sends enemies with finisher animations.
/// </summary>
public class ObjectVisualsEnableSpawnerWithFinisher : ObjectVisualsBase
{
    /// <summary>
    /// Spawner to be enabled.
    /// </summary>
    [SerializeField]
    protected SpawnerEnemiesTrap spawnerToEnable;

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Completion is reported first, and then the spawner is reset and hidden.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }

        // Show reuses Restart to leave the spawner inactive until Use.
        Restart();
    }

    /// <summary>
    /// Restarts the visual.
    /// </summary>
    public override void Restart()
    {
        // The spawner is reset while active, then deactivated.
        spawnerToEnable.IOnRestart();
        spawnerToEnable.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the visual.
    /// </summary>
    /// <param name="oncompleteUse"> Action to do on complete. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse in onCompleteUseBase.
        base.Use(oncompleteUse);

        // Activated before its reset, the same as in the other spawner visuals.
        spawnerToEnable.gameObject.SetActive(true);

        spawnerToEnable.IOnRestart();
        // Despite its name, this call reports completion immediately, with no delay.
        OnFinishWithDelay();
    }

    /// <summary>
    /// Finishes the used.
    /// </summary>
    private void OnFinishWithDelay()
    {
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
