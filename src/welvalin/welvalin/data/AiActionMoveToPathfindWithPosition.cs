/*
 * Steers an entity along its pathfinding route with obstacle avoidance, passing the next waypoint
 * position rather than a direction as the mover's second argument. OnEnterState caches the
 * MovementRigidbodyToDirectionComponent and AvoidanceSettings and restarts the mover. Execute's
 * Move then advances the path on every call and recomputes the heading at most every
 * frequencyUpdate seconds. A waypoint near Constants.Static_OutsideScreenPos leaves the mover
 * paused, holding zero movement and that waypoint. That check runs before the throttle, so it
 * takes effect on the same call.
 */
using UnityEngine;
using welvalin.AI;
using welvalin.welvalin.AI;
using welvalin.welvalin.game;
using welvalin.welvalin;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfindWithPosition : AiBaseAction , IAvoidance
    {
        private MovementRigidbodyToDirectionComponent move;
        /// <summary>
        /// Seconds between recomputes of direction and avoidance.
        /// </summary>
        private readonly float frequencyUpdate = 0.1f;
        private float lastUpdate;

        /// <summary>
        /// Looked up from the attached character on entry. The IAvoidance properties below read and
        /// write through it and fail if it is still null.
        /// </summary>
        private AvoidanceSettings avoidance;
        public float AvoidanceDistance { get { return avoidance.GetAvoidanceDistance; } set { avoidance.SetAvoidanceDistance(value); } }
        public float AvoidanceAngle { get { return avoidance.GetAvoidanceAngle; } set { avoidance.SetAvoidanceAngle(value); } }
        public float AvoidanceStrength { get { return avoidance.GetAvoidaceStrength; } set { avoidance.SetAvoidanceStrength(value); } }
        public float AvoidancePower { get { return avoidance.GetAvoidancePower; } set { avoidance.SetAvoidancePower(value); } }
        public float Persistance { get { return avoidance.GetAvoidancePersistance; } set { avoidance.SetAvoidancePersistance(value); } }
        public Transform transform { get { return aiState.EntityBehaviour.GetEntity.IGetTransform; } }
        public ObstacleAI OwnObstacle { get { return aiState.EntityBehaviour.GetObstacle; } }

        private Vector3 tmpCalculateDirection = Vector3.zero;
        private Vector3 directionToTarget = Vector3.zero;
        private Vector3 movementVector = Vector3.zero;

        public AiActionMoveToPathfindWithPosition() : base() { }
        public AiActionMoveToPathfindWithPosition(List<string> parameters) : base(parameters)
        {
            // With 0.1, direction and avoidance refresh on the first frame more than 0.1 seconds
            // after the last refresh.
            frequencyUpdate = 0.1f;
        }

        public override void Execute()
        {
            Move();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // The first MovementRigidbodyToDirectionComponent in the entity's component list is
            // cached and reused across re-entries until OnDestroy clears it.
            if (move == null)
            {
                for (int a = 0; a < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementRigidbodyToDirectionComponent)
                    {
                        move = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementRigidbodyToDirectionComponent;
                        break;
                    }
                }
            }
            if (avoidance == null)
            {
                avoidance = aiState.EntityBehaviour.GetEntity.GetCharacterAttached.GetComponent<AvoidanceSettings>();
            }

            aiState.EntityBehaviour.GetEntity.SetBoostMovement(1f);
            // IStop followed by IStart resets the mover on every entry.
            move.IStop();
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
        /// lastUpdate starts at 0, so the first recompute happens once Time.time exceeds 0.1. After
        /// that, a gap of exactly 0.1 does not pass, because the comparison is strict.
        /// </summary>
        private bool CheckFrequencyTime()
        {
            float tmpCurrentTime = Time.time;
            if (tmpCurrentTime - lastUpdate > frequencyUpdate)
            {
                lastUpdate = tmpCurrentTime;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Early exits send no heading to the mover. The one exception is the off-screen case,
        /// where IRefreshData receives an object array of zero movement and the waypoint before
        /// Pause.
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

            //if the path is set to outside the screen, this means it must move to teleport mode
            if (Helpers.IsVectorApproximately(Constants.Static_OutsideScreenPos, aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition, 1.5f))
            {
                // This pushes data through the generic IRefreshData and pauses, skipping both the
                // throttle and avoidance on this call.
                move.IRefreshData(new object[] { Vector3.zero, aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition });
                move.Pause();
                return;
            }

            //reduce calculation
            if (!CheckFrequencyTime())
            {
                return;
            }

            //calculate movement
            tmpCalculateDirection = (aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
            movementVector.x = tmpCalculateDirection.x;
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;

            //apply obstacle avoidance
            ObstaclesControllerAI.GetInstance().CalculateObstacleAvoidance(ref movementVector, this);

            //prepare data for sending
            movementVector.y = 0;
            movementVector.Normalize();
            // directionToTarget holds a position, normally the next waypoint itself.
            directionToTarget = aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition;

            // If Helpers.IsVectorApproximately finds the avoided heading within 0.05 of zero, the
            // target becomes the entity's own position plus that near-zero vector instead of the
            // waypoint.
            if (Helpers.IsVectorApproximately(movementVector, Vector3.zero, 0.05f))
            {
                directionToTarget = aiState.EntityBehaviour.GetEntity.IGetTransform.position + movementVector;
            }

            // Movement gets the avoided unit heading. The second argument is a world position, not
            // the direction that the plain path action sends.
            move.SetData(movementVector, directionToTarget);
            move.Resume();
        }
    }
}
