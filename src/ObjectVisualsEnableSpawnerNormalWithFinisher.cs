using welvalin;
using welvalin.welvalin.audio;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using System;
using UnityEngine;

/// <summary>
///  Visual of a usable bject with a spawner that does not have enemies with finishers.
/// </summary>
public class ObjectVisualsEnableSpawnerNormalWithFinisher : ObjectVisualsBase
{
    /// <summary>
    /// Spawner to be enabled.
    /// </summary>
    [SerializeField]
    protected SpawnerEnemies spawnerToEnable;

    /// <summary>
    /// The game is paused?
    /// </summary>
    [SerializeField]
    private bool usesGamePaused;

    /// <summary>
    /// Timer id.
    /// </summary>
    private uint timerId;

    /// <summary>
    ///     Show the object
    /// </summary>
    /// <param name="oncompleteShow"> Callback executed when the show animation is completed. </param>
    public override void Show(Action oncompleteShow)
    {
        // Completion is reported first, and then the spawner is put back into its inactive state.
        if (oncompleteShow != null)
        {
            oncompleteShow();
            oncompleteShow = null;
        }

        // Show reuses Restart, so it also cancels any pending completion timer.
        Restart();
    }

    /// <summary>
    /// Restarts the visual.
    /// </summary>
    public override void Restart()
    {
        // Cancels a pending completion so that it cannot fire after the reset.
        EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(this.timerId);

        // The spawner is reset while still active, then deactivated.
        spawnerToEnable.IOnRestart();
        spawnerToEnable.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the visual.
    /// </summary>
    /// <param name="oncompleteUse"> Action to do on complete. </param>
    public override void Use(Action oncompleteUse)
    {
        // Stores oncompleteUse, which is invoked by the timer.
        base.Use(oncompleteUse);

        // The spawner is activated before its reset so that the reset runs on an active object.
        spawnerToEnable.gameObject.SetActive(true);

        spawnerToEnable.IOnRestart();

        // Completion is reported 0.1 seconds after Use, not in the same frame.
        this.timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, this.usesGamePaused, this, delegate (EG_Timer cacheAction)
        {
            ((ObjectVisualsEnableSpawnerNormalWithFinisher)cacheAction.Context).OnFinishWithDelay();
        });
    }

    /// <summary>
    /// Finishes the used.
    /// </summary>
    private void OnFinishWithDelay()
    {
        // Clearing the field after the call keeps completion to a single call.
        if (this.onCompleteUseBase != null)
        {
            this.onCompleteUseBase();
            this.onCompleteUseBase = null;
        }
    }
}
