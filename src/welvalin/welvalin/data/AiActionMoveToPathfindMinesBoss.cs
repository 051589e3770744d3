/*
 * Steers a torque-driven entity along its pathfinding route with obstacle avoidance, recomputing
 * at most once per frequencyUpdate seconds. OnEnterState caches the
 * MovementRigidbodyTorqueComponent and AvoidanceSettings, and Move relies on both. The IAvoidance
 * members forward to those settings, and Move hands this action to the obstacle controller through
 * that interface. Move sends two different vectors: the avoidance-adjusted, renormalised heading
 * and the raw flattened direction to the waypoint.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.AI;
using welvalin.welvalin.AI;
using welvalin.welvalin.game;
using welvalin.welvalin;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfindMinesBoss : AiBaseAction , IAvoidance
    {
        private MovementRigidbodyTorqueComponent move;

        private readonly float frequencyUpdate;
        private float lastUpdate;

        /// <summary>
        /// Set from the attached character on entry. Reading any IAvoidance property before that
        /// dereferences null.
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

        public AiActionMoveToPathfindMinesBoss() : base() { }
        public AiActionMoveToPathfindMinesBoss(List<string> parameters) : base(parameters)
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
            // The loop has no break, so when several components match, the last one in
            // GetIComponents is kept.
            if (move == null)
            {
                for (int a = 0; a < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementRigidbodyTorqueComponent)
                    {
                        move = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementRigidbodyTorqueComponent;
                    }
                }
            }
            if (avoidance == null)
            {
                avoidance = aiState.EntityBehaviour.GetEntity.GetCharacterAttached.GetComponent<AvoidanceSettings>();
            }
            aiState.EntityBehaviour.GetEntity.SetBoostMovement(1f);
            // The mover is started without a preceding IStop.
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
        /// Returns true only when more than frequencyUpdate seconds have passed since the last
        /// true. For example, 0.12 s since then passes and 0.08 s does not.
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
        /// Path progress advances on every call. The direction and avoidance steps run only on
        /// calls the throttle lets through, and the calls it skips send no new data to the mover.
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
            movementVector.x = tmpCalculateDirection.x;
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;
            // tmpCalculateDirection is flattened but not renormalised and never goes through
            // avoidance. It still points straight at the waypoint when avoidance bends
            // movementVector.
            tmpCalculateDirection.y = 0;

            //apply obstacle avoidance
            ObstaclesControllerAI.GetInstance().CalculateObstacleAvoidance(ref movementVector, this);

            //prepare data for sending
            movementVector.y = 0;
            // Renormalising after avoidance yields a unit heading, unless avoidance cancelled it
            // to zero.
            movementVector.Normalize();

            // The first argument is the avoided heading, and the second is the direct flattened
            // waypoint direction.
            move.SetData(movementVector, tmpCalculateDirection);
            move.Resume(); ;
        }
    }
}
