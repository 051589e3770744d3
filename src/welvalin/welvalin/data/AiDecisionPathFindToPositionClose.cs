/*
 * Moves the entity once toward a point near the target, within VeryCloseDistanceAttr, and selects
 * Action1 when the path ends. The destination comes from the target's position at the first Check
 * after entry or after arrival. OnEnterState sets the update interval and resets the one-shot
 * flag, and OnExitState cancels and stops pathing.
 */
using System.Collections.Generic;

/// <summary>
/// Esta decisión busca un punto dentro del radio de VeryCloseDistanceAttr y se mueve hasta ese punto.
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToPositionClose : AiBaseDecision
    {
        private float updateTime;
        private float rangeDistance;
        private bool gotDirection;

        public AiDecisionPathFindToPositionClose()
        {
        }

        public AiDecisionPathFindToPositionClose(List<string> parameters) : base(parameters)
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
                    .GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
            }

            // Reset here rather than on exit, so every entry starts with a fresh destination.
            gotDirection = false;
            aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(updateTime);
        }

        public override void OnExitState()
        {
            aiState.EntityBehaviour.GetPathfindComponent.Cancel();
            aiState.EntityBehaviour.GetPathfindComponent.Stop();
            base.OnExitState();
        }

        public override void Check()
        {
            // Sent once per trip, so the entity heads for where the target was when the trip
            // began.
            if (!gotDirection)
            {
                aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionDestination(
                    aiState.EntityBehaviour.GetTarget.position, rangeDistance);
                gotDirection = true;
            }

            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                // Cleared so that if the state stays active, the next Check aims at the target's
                // current position.
                gotDirection = false;
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
