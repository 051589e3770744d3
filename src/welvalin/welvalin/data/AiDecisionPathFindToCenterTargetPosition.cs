/*
 * Chases the target. On every Check it re-sends the target's position to the pathfinding component
 * as a center, with AttackDistanceAttr as the range, and selects Action1 once the path has ended.
 * OnEnterState sets the path update interval from UpdatePathRateAttr, and OnExitState cancels and
 * stops pathing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Encuentra un punto válido de persecución al objetivo y se mueve a ese punto. este se actualiza en base al UpdatePathRateAttr
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToCenterTargetPosition : AiBaseDecision
    {
        private float updateTime;
        private float rangeDistance;

        public AiDecisionPathFindToCenterTargetPosition()
        {
        }

        public AiDecisionPathFindToCenterTargetPosition(List<string> parameters) : base(parameters)
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // Both attributes are read only while the cached value is exactly 0, so later entries
            // reuse the first values read.
            if (updateTime == 0)
            {
                updateTime = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.UpdatePathRateAttr);
            }

            if (rangeDistance == 0)
            {
                rangeDistance = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr);
            }

            aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(updateTime);
        }

        public override void OnExitState()
        {

            // Cancelled and stopped on exit so that this state's path does not carry over into the
            // next state.
            aiState.EntityBehaviour.GetPathfindComponent.Cancel();
            aiState.EntityBehaviour.GetPathfindComponent.Stop();
            base.OnExitState();
        }

        public override void Check()
        {
            // Sent on every Check, so the destination keeps following a moving target, subject to
            // the update interval set on entry.
            aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionToCenterDestination(
                aiState.EntityBehaviour.GetTarget.position, rangeDistance);

            // PathEnded is read right after the request in the same call.
            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
