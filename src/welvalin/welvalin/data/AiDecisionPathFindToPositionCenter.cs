/*
 * Sends one destination centered on the target's position, with VeryCloseDistanceAttr as the
 * range, on the first Check after entry. It selects Action1 once the path has ended. OnEnterState
 * resets the one-shot flag and sets the update interval, and OnExitState cancels and stops
 * pathing.
 */
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToPositionCenter : AiBaseDecision
    {
        private float updateTime;
        private float rangeDistance;
        private bool gotDirection;

        public AiDecisionPathFindToPositionCenter()
        {
        }

        public AiDecisionPathFindToPositionCenter(List<string> parameters) : base(parameters)
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // Cleared on every entry so each visit to the state sends one new destination.
            gotDirection = false;

            // Both attributes are re-read only while the cached value is zero or negative.
            if (updateTime <= 0)
            {
                updateTime = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.UpdatePathRateAttr);
            }

            if (rangeDistance <= 0)
            {
                rangeDistance = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
            }

            aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(updateTime);
        }

        public override void OnExitState()
        {
            gotDirection = false;
            aiState.EntityBehaviour.GetPathfindComponent.Cancel();
            aiState.EntityBehaviour.GetPathfindComponent.Stop();
            base.OnExitState();
        }

        public override void Check()
        {
            // Only the first Check of each entry sends the destination, so later target movement
            // is ignored.
            if (!gotDirection)
            {
                aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionToCenterDestination(
                    aiState.EntityBehaviour.GetTarget.position, rangeDistance);
                gotDirection = true;
            }

            // gotDirection is not cleared here. If the state stays active after arrival, no new
            // destination is sent until the state is entered again.
            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
