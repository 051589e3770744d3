/*
 * Steers an entity along its pathfinding route with obstacle avoidance, as an AI action whose
 * steps the AI state drives. OnEnterState caches the entity's
 * MovementRigidbodyToDirectionComponent and AvoidanceSettings and restarts the mover. Execute then
 * runs Move, which relies on that cached mover, so it must run after OnEnterState. Move advances
 * the path on every call but recomputes the flattened, avoidance-adjusted heading at most once per
 * frequencyUpdate seconds, then hands it to the mover. The IAvoidance members forward to the
 * cached AvoidanceSettings, and Move passes this action to the obstacle controller as an
 * IAvoidance.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.AI;
using welvalin.welvalin;
using welvalin.welvalin.AI;
using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfind : AiBaseAction, IAvoidance
    {
        /// <summary>
        /// time in seconds to wait for update
        /// </summary>
        private readonly float frequencyUpdate;
        private MovementRigidbodyToDirectionComponent move;
        private float lastUpdate;

        /// <summary>
        /// Looked up on the attached character in OnEnterState. The IAvoidance properties below
        /// dereference it, so they fail if used before that.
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
        private Vector3 movementVector = Vector3.zero;

        public AiActionMoveToPathfind() : base() { }
        public AiActionMoveToPathfind(List<string> parameters) : base(parameters)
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
            // The lookup runs once. The first component that is a
            // MovementRigidbodyToDirectionComponent is kept until OnDestroy clears it, and a later
            // entry then searches again.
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
            // Calling IStop before IStart resets the mover on every entry into the state.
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
        /// Returns true at most once per frequencyUpdate seconds. With lastUpdate 2.00, Time.time
        /// 2.05 gives a gap of 0.05, which is not above 0.1, so it returns false. Time.time 2.11
        /// passes, returns true and sets lastUpdate to 2.11.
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
        /// Pauses while no path exists and stops both path and mover once the path has ended.
        /// Otherwise it advances the path on every call and only then applies the throttle, so
        /// waypoint progress is not skipped on calls that send no new heading.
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

            //reduce calculation
            if (!CheckFrequencyTime())
            {
                return;
            }

            //calculate movement
            tmpCalculateDirection = (aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;
            // Only the horizontal part of the unit vector to the waypoint is kept, so it is
            // shorter than 1 when heights differ: (0.6, 0.8, 0) becomes (0.6, 0, 0). Unity's
            // normalized gives zero when the entity stands on the waypoint.
            movementVector.x = tmpCalculateDirection.x;
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;

            //apply obstacle avoidance
            ObstaclesControllerAI.GetInstance().CalculateObstacleAvoidance(ref movementVector, this);

            //prepare data for sending
            movementVector.y = 0;
            // Avoidance may change the length and add height, so y is cleared again and the vector
            // is renormalised. A zero vector stays zero.
            movementVector.Normalize();

            // The same avoided unit heading is passed as both SetData arguments.
            move.SetData(movementVector, movementVector);
            move.Resume();
        }
    }
}
