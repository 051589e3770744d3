/*
 * Walks an entity along a fixed waypoint path for an intro. InitCharacter finds and stops the
 * entity's MovementWaypointsComponent, builds a WaypointsComponent for the path, and places the
 * entity at the path's first point. Init then starts movement and enables per-frame steering. Each
 * Update passes the current position to the path tracker and re-aims movement along its direction.
 * When the path reports it is finished, movement stops and the intro callback fires.
 */
using welvalin.welvalin.game;
using System;
using UnityEngine;

public class IntroLevelCharacter : MonoBehaviour
{
    private WaypointsComponent waypointsComponent;
    private Action<uint> onFinishedPath;
    private EntityController entityController;

    private MovementWaypointsComponent move;

    private bool canUpdate;

    private Action onIntroFinished;

    private void OnDestroy()
    {
        onFinishedPath = null;
        entityController = null;
    }

    void Update()
    {
        if (!canUpdate)
        {
            return;
        }
        Move();
    }

    /// <summary>
    /// Must run before Init, which uses move and waypointsComponent set here; if the entity has no
    /// MovementWaypointsComponent, move stays null.
    /// </summary>
    public void InitCharacter(EntityController entity, PathWaypoints path, Action onIntroFinished)
    {
        this.onIntroFinished = onIntroFinished;
        onFinishedPath = OnFinishedPath;
        entityController = entity;

        for (int i = 0; i < entityController.GetIComponents.Count; i++)
        {
            if (entityController.GetIComponents[i] is MovementWaypointsComponent)
            {
                move = entityController.GetIComponents[i] as MovementWaypointsComponent;
                move.IStop();
                break;
            }
        }

        waypointsComponent = new WaypointsComponent();
        waypointsComponent.ISetData(new object[]{path.WaypointsPath, 0.42f, GameEnums.WaypointsPathType.Straight, null, onFinishedPath});
        waypointsComponent.IStart();

        entityController.ISetStartingPoint(waypointsComponent.GetFirstPoint(), waypointsComponent.GetDirection());
    }

    public void Init()
    {
        move.SetData(waypointsComponent.GetDirection(), true);
        move.IStart();
        canUpdate = true;
    }

    private void OnFinishedPath(uint entityId)
    {
        canUpdate = false;
        move.IStop();

        if(onIntroFinished != null)
        {
            onIntroFinished();
            // Cleared after the call so a repeated finish notification cannot fire the intro
            // callback twice.
            onIntroFinished = null;
        }

    }

    private void Move()
    {
        waypointsComponent.CheckCurrentPositionInPath(move.Position);
        move.SetData(waypointsComponent.GetDirection(), true);
    }
}
