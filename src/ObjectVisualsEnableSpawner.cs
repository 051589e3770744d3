using System;
using UnityEngine;

/// <summary>
/// Visual that enables a spawner that does not have a finisher.
/// </summary>
public class ObjectVisualsEnableSpawner : ObjectVisualsBase
{
    /// <summary>
    /// Spawner to be enabled.
    /// </summary>
    [SerializeField]
    protected SpawnerEnemiesTrap spawnerToEnable;

    /// <summary>
    /// Restarts the vusual.
    /// </summary>
    public override void Restart()
    {
        // The spawner is reset while still active, then deactivated, so its reset code runs before
        // it is turned off.
        spawnerToEnable.IOnRestart();
        spawnerToEnable.gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the visual.
    /// </summary>
    /// <param name="oncompleteUse"> Action to do on complete. </param>
    public override void Use(Action oncompleteUse)
    {
        // Base.Use is not called; completion is reported directly once the spawner is enabled.
        spawnerToEnable.gameObject.SetActive(true);

        // The spawner is activated first so that the reset runs on an active object.
        spawnerToEnable.IOnRestart();

        oncompleteUse?.Invoke();
    }
}
