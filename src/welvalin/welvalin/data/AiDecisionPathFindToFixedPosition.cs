/*
 * Moves the entity to a scene object named by the PointName parameter and selects Action1 on
 * arrival. The object is looked up once and cached. On entry the range is fixed at 1.0 and the
 * path update interval at 0. The destination is sent once per trip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionPathFindToFixedPosition : AiBaseDecision
    {
        private float rangeDistance;
        private string pointName = string.Empty;
        private bool gotDirection;
        private Transform positionPointTr;

        public AiDecisionPathFindToFixedPosition()
        {
        }

        public AiDecisionPathFindToFixedPosition(List<string> parameters) : base(parameters)
        {
            pointName = this.parameters["PointName"].ToString();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (positionPointTr == null)
            {
                // GameObject.Find returns null when no active object has that name, and reading
                // .transform then throws. Once found, the Transform is reused on every later
                // entry.
                positionPointTr = GameObject.Find(pointName).transform;
            }
            
            rangeDistance = 1.0f;
            gotDirection = false;
            aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(0);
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
            // gotDirection keeps the destination from being re-sent on each Check. It is cleared
            // on PathEnded, so if the state stays active, the next Check starts another trip.
            if (!gotDirection)
            {
                aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionToCenterDestination(
                    positionPointTr.position, rangeDistance);
                gotDirection = true;
            }

            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                gotDirection = false;
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
