/*
 * Keeps chasing the target. On every Check it re-sends the target's position, with
 * AttackDistanceAttr as the range, and selects Action1 once the path has ended. OnEnterState sets
 * the path update interval from UpdatePathRateAttr, and OnExitState cancels and stops pathing.
 */
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToPositionUpdate : AiBaseDecision
    {
        private float updateTime;
        private float rangeDistance;

        public AiDecisionPathFindToPositionUpdate()
        {
        }

        public AiDecisionPathFindToPositionUpdate(List<string> parameters) : base(parameters)
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // Both attributes are read only while the cached value is zero or negative, so valid
            // values from an earlier entry are reused.
            if (updateTime <= 0)
            {
                updateTime = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.UpdatePathRateAttr);
            }

            if (rangeDistance <= 0)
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
            // Sent on every Check, so the destination tracks a moving target. PathEnded is read
            // right after the request.
            aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionDestination(
                aiState.EntityBehaviour.GetTarget.position, rangeDistance);

            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
