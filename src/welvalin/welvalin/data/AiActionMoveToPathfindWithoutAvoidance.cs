/*
 * Moves an entity along its pathfinding route with no obstacle avoidance and no throttle, driving
 * the first MovementBaseComponent found on the entity. OnEnterState caches and starts the mover.
 * Move then sends a fresh flattened direction through IRefreshData on every call while the path is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfindWithoutAvoidance : AiBaseAction
    {
        /// <summary>
        /// Any MovementBaseComponent subtype can be picked up here. The lookup in OnEnterState
        /// takes the first match.
        /// </summary>
        private MovementBaseComponent move;
        private Vector3 tmpCalculateDirection = Vector3.zero;
        private Vector3 movementVector = Vector3.zero;

        public AiActionMoveToPathfindWithoutAvoidance() : base() { }
        public AiActionMoveToPathfindWithoutAvoidance(List<string> parameters) : base(parameters)
        {
        }

        public override void Execute()
        {
            Move();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            if (move == null)
            {
                for (int a = 0; a < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementBaseComponent)
                    {
                        move = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementBaseComponent;
                        break;
                    }
                }
            }
            aiState.EntityBehaviour.GetEntity.SetBoostMovement(1f);
            move.IStart();
        }

        public override void OnExitState()
        {
            move.IStop();
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            move = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Pauses without a path and stops both path and mover once the path ends. Otherwise it
        /// advances the path and recomputes the heading on every call.
        /// </summary>
        private void Move()
        {
            //no path created
            if (!aiState.EntityBehaviour.GetPathfindComponent.PathStarted)
            {
                move.Pause();
                return;
            }
            //end path
            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                aiState.EntityBehaviour.GetPathfindComponent.Stop();
                move.IStop();
                return;
            }

            //continue with path
            aiState.EntityBehaviour.GetPathfindComponent.Update();

            //calculate movement
            tmpCalculateDirection = (aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
            // Both array entries carry the same x, 0, z values, and neither is renormalised after
            // flattening, so (0.6, 0.8, 0) is sent with length 0.6.
            movementVector.x = tmpCalculateDirection.x;
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;

            //prepare data for sending
            tmpCalculateDirection.y = 0;

            move.IRefreshData(new object[] { movementVector, tmpCalculateDirection });
            move.Resume();
        }
    }
}
