/*
 * Toggles a level entry point: activating it turns off its own entry trigger, re-enables the
 * linked door's collider and forces that door open, while DisablePoint re-arms the trigger.
 */
using UnityEngine;

public class InitLevelPoint : MonoBehaviour
{
    #region Serialize Fields

    [SerializeField] private AbstractOpenDoors door;
    [SerializeField] private PathWaypoints path;
    [SerializeField] private BoxCollider entryCollider;

    #endregion
    public PathWaypoints GetPath => path;

    public void ActivePoint()
    {
        entryCollider.enabled = false;
        door.GetDoorCollider.enabled = true;
        door.ForceOpenDoor();
    }
    public void DisablePoint()
    {
        entryCollider.enabled = true;
    }
}
