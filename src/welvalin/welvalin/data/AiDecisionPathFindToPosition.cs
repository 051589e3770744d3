/*
 * Moves the entity once toward a point near the target, within AttackDistanceAttr minus 0.5, and
 * selects Action1 when the path ends. The destination is taken from the target's position at the
 * first Check after entry or after arrival. It is not updated while the target moves. OnEnterState
 * sets the update interval, and OnExitState cancels and stops pathing.
 */
using System.Collections.Generic;

/// <summary>
/// Esta decisión busca un punto dentro del radio de AttackDistanceAttr y se mueve hasta ese punto. 
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToPosition : AiBaseDecision
    {
        private float updateTime;
        private float rangeDistance;
        private bool gotDirection;

        public AiDecisionPathFindToPosition()
        {
        }

        public AiDecisionPathFindToPosition(List<string> parameters) : base(parameters)
        {
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // Read only while the cached value is exactly 0, so later entries reuse the first
            // value.
            if (updateTime == 0)
            {
                updateTime = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.UpdatePathRateAttr);
            }

            if (rangeDistance == 0)
            {
                rangeDistance = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr);
                // Example: AttackDistanceAttr 3 gives a range of 2.5. An attribute of exactly 0.5
                // gives 0, which is then read again on the next entry.
                rangeDistance -= 0.5f;
            }

            // Cleared on entry so the first Check sends a fresh destination.
            gotDirection = false;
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
