/*
 * Steers an entity along its pathfinding route with obstacle avoidance while turning its rotation
 * pivot toward the AI target on every call. OnEnterState caches the
 * MovementRigidbodyToDirectionComponent and AvoidanceSettings and starts the mover. Move rotates
 * first, then handles a missing or finished path, the off-screen waypoint case and the throttled
 * heading recompute. The rotation step comes before all early returns, so it runs even when the
 * path is absent or has ended.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.AI;
using welvalin.welvalin.AI;
using welvalin.welvalin.game;
using welvalin.welvalin;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfindWithRotation : AiBaseAction , IAvoidance
    {
        /// <summary>
        /// time in seconds to wait for update
        /// </summary>
        private readonly float frequencyUpdate;
        private MovementRigidbodyToDirectionComponent move;
        private float lastUpdate;

        /// <summary>
        /// Taken from the attached character on entry. The IAvoidance properties below dereference
        /// it, so using them earlier fails.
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

        public AiActionMoveToPathfindWithRotation() : base() { }
        public AiActionMoveToPathfindWithRotation(List<string> parameters) : base(parameters)
        {
            frequencyUpdate = 0.1f;
        }

        public override void Execute()
        {
            Move();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // The first matching component is cached and kept across re-entries until OnDestroy
            // clears it.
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
            // The mover is started without the IStop that the WithPosition variant issues first.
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
        /// Returns true at most once per frequencyUpdate seconds. With lastUpdate 5.00, Time.time
        /// 5.10 is not above 0.1 and fails, while 5.11 passes and becomes the new lastUpdate.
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
        /// GetTarget must be set whenever this action executes, since its position is read before
        /// any path check.
        /// </summary>
        private void Move()
        {
            //rotate to target
            move.RotateToDirectionFromPosition(aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.GetRotationPivot, aiState.EntityBehaviour.GetTarget.position, 10f);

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
                // Zero movement and the waypoint position go through the generic IRefreshData,
                // then the mover is paused, skipping the throttle and avoidance on this call.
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
            // Only the horizontal part of the unit direction is kept. Unity returns a zero vector
            // from normalized when the entity is on the waypoint, so movement starts out zero
            // then.
            movementVector.x = tmpCalculateDirection.x;
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;

            //apply obstacle avoidance
            ObstaclesControllerAI.GetInstance().CalculateObstacleAvoidance(ref movementVector, this);

            //prepare data for sending
            movementVector.y = 0;
            // Avoidance may alter length and height, so y is cleared and the vector is
            // renormalised. A zero result stays zero.
            movementVector.Normalize();
            directionToTarget = aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition;

            // When the avoided heading is within 0.05 of zero, the target becomes the entity's own
            // position plus that near-zero vector instead of the waypoint.
            if (Helpers.IsVectorApproximately(movementVector, Vector3.zero, 0.05f))
            {
                directionToTarget = aiState.EntityBehaviour.GetEntity.IGetTransform.position + movementVector;
            }

            // The first argument is the avoided unit heading, and the second is a world position.
            move.SetData(movementVector, directionToTarget);
            move.Resume();
        }
    }
}
