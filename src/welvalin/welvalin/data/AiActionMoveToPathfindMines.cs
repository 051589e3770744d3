/*
 * Moves an entity along its pathfinding route with a MovementRigidbodyTorqueComponent, without
 * obstacle avoidance or a frequency throttle. OnEnterState finds and starts the mover. Execute's
 * Move then advances the path and sends the flattened direction to the next waypoint on every
 * call.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfindMines : AiBaseAction
    {
        private MovementRigidbodyTorqueComponent move;

        private Vector3 tmpCalculateDirection = Vector3.zero;
        private Vector3 movementVector = Vector3.zero;

        public AiActionMoveToPathfindMines() : base() { }
        public AiActionMoveToPathfindMines(List<string> parameters) : base(parameters)
        {
        }

        public override void Execute()
        {
            Move();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // Only the first matching component is kept. It is started without the preceding IStop
            // used by some of the direction-based actions.
            if (move == null)
            {
                for (int a = 0; a < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementRigidbodyTorqueComponent)
                    {
                        move = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementRigidbodyTorqueComponent;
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
        /// Pauses when there is no path and stops both path and mover once the path ends. Otherwise
        /// it recomputes the heading on every call, since there is no frequency check here.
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
            // Both SetData arguments end up holding the same x, 0, z values: movementVector is
            // built from the components, and tmpCalculateDirection has its y cleared. Neither is
            // renormalised, so a waypoint above or below shortens them; for example, (0.6, 0.8, 0)
            // gives length 0.6.
            movementVector.x = tmpCalculateDirection.x;
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;
            tmpCalculateDirection.y = 0;

            move.SetData(movementVector, tmpCalculateDirection);
            move.Resume(); ;
        }
    }
}
