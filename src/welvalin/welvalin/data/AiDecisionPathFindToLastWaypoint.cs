/*
 * Moves the entity to a point within RangeAttr of the current waypoint and selects Action1 when
 * the path has ended. While a path is running, Check does nothing but report Default. Otherwise it
 * requests a destination around the current waypoint and checks for the end. OnEnterState sets the
 * update interval, and OnExitState only stops the pathfinding component.
 */
using System.Collections.Generic;

/// <summary>
/// Esta decisión busca un punto dentro del radio de RangeAttr alrededor del waypoint actual y se mueve hasta ese punto.
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToLastWaypoint : AiBaseDecision
    {
        private float updateTime;
        private float rangeDistance;

        public AiDecisionPathFindToLastWaypoint()
        {
        }

        public AiDecisionPathFindToLastWaypoint(List<string> parameters) : base(parameters)
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // Both attributes are read only while the cached value is exactly 0, so later entries
            // reuse the first values.
            if (updateTime == 0)
            {
                  updateTime = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                .GetAttributeValue(GameEnums.AttributeType.UpdatePathRateAttr);
            }

            if (rangeDistance == 0)
            {
                 rangeDistance = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                .GetAttributeValue(GameEnums.AttributeType.RangeAttr);
            }

            aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(updateTime);
        }

        public override void OnExitState()
        {
            aiState.EntityBehaviour.GetPathfindComponent.Stop();
            base.OnExitState();
        }

        public override void Check()
        {
            // While a path is running, no new destination is sent, so a change of waypoint
            // mid-path does not redirect the entity.
            if (aiState.EntityBehaviour.GetPathfindComponent.PathStarted)
            {
                selectedTransition = SelectedTransition.Default;
                return;
            }

            // Reached only when no path is running. The request is followed in the same call by
            // the PathEnded check.
            aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionToCenterDestination(
                aiState.EntityBehaviour.GetCurrentWaypointPosition, rangeDistance);

            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
