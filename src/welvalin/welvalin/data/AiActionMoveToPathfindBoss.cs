/*
 * Drives a boss along a pathfinding route as an AI state action, steering a rigidbody movement
 * component with obstacle avoidance. On entering the state it caches the movement and animation
 * components and the character's avoidance settings, resets the movement boost to 1 and restarts
 * movement. Each Execute advances the pathfind component every frame, but it recomputes the
 * steering at most every 0.1 s: it takes the flat direction to the next waypoint, lets the
 * obstacle controller adjust it, normalizes it and hands it to movement. The IAvoidance members
 * expose this action's settings and transform to that controller.
 */
using System;
using System.Collections.Generic;
using welvalin.AI;
using welvalin.welvalin.AI;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    public class AiActionMoveToPathfindBoss : AiBaseAction, IAvoidance
    {
        #region AvoidB interface
        /// <summary>
        /// These properties forward to the AvoidanceSettings fetched in OnEnterState, so they are
        /// usable only after the state has been entered once.
        /// </summary>
        public float AvoidanceDistance { get {return avoidance.GetAvoidanceDistance;} set {avoidance.SetAvoidanceDistance(value);}}
        public float AvoidanceAngle { get {return avoidance.GetAvoidanceAngle;} set {avoidance.SetAvoidanceAngle(value);} }
        public float AvoidanceStrength { get {return avoidance.GetAvoidaceStrength;} set {avoidance.SetAvoidanceStrength(value);} }
        public float AvoidancePower { get {return avoidance.GetAvoidancePower;} set {avoidance.SetAvoidancePower(value);} }
        public float Persistance { get {return avoidance.GetAvoidancePersistance;} set {avoidance.SetAvoidancePersistance(value);} }
        public Transform transform { get {return aiState.EntityBehaviour.GetEntity.IGetTransform;} }
        public ObstacleAI OwnObstacle { get {return aiState.EntityBehaviour.GetObstacle;} }
        #endregion

        /// <summary>
        /// Minimum seconds between steering updates, fixed at 0.1 by the constructor.
        /// </summary>
        private readonly float frequencyUpdate;

        private MovementRigidbodyBossComponent move;
        private CharacterAnimationsBase characterAnimationsBase;
        /// <summary>
        /// Time.time of the last steering update. It starts at 0, so the first check passes once
        /// game time exceeds 0.1 s.
        /// </summary>
        private float lastUpdate;
        private Vector3 tmpCalculateDirection = Vector3.zero;
        private Vector3 movementVector = Vector3.zero;
        private AvoidanceSettings avoidance;

        public AiActionMoveToPathfindBoss() {}

        public AiActionMoveToPathfindBoss(List<string> parameters) : base(parameters)
        {
            this.frequencyUpdate = 0.1f;
        }

        public override void Execute()
        {
            Move();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // The search runs only while move is unset; when several components match a type, the
            // last match wins.
            if (this.move == null)
            {
                for (int a = 0; a < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; a++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is MovementRigidbodyBossComponent)
                    {
                        this.move = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as MovementRigidbodyBossComponent;
                    }
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[a] is CharacterAnimationsBase)
                    {
                        this.characterAnimationsBase = aiState.EntityBehaviour.GetEntity.GetIComponents[a] as CharacterAnimationsBase;
                    }
                }
            }

            if (this.avoidance == null)
            {
                avoidance = aiState.EntityBehaviour.GetEntity.GetCharacterAttached.GetComponent<AvoidanceSettings>();
            }

            aiState.EntityBehaviour.GetEntity.SetBoostMovement(1f);
            // Stopping and then starting gives the movement component a fresh start on every
            // entry.
            this.move.IStop();
            this.move.IStart();
        }

        public override void OnExitState()
        {
            move.IStop();
            this.characterAnimationsBase.SetMovement(0f);
            this.characterAnimationsBase.SetMovementMultiplier(0f);
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            move = null;
            this.characterAnimationsBase = null;
            base.OnDestroy();
        }

        private bool CheckFrequencyTime()
        {
            // Example: with lastUpdate 3.00, a call at 3.05 returns false, and a call at 3.11
            // returns true and stores 3.11. The comparison is strict, so exactly 0.1 s later still
            // returns false.
            float timer = Time.time;
            if (timer - this.lastUpdate > this.frequencyUpdate)
            {
                this.lastUpdate = timer;
                return true;
            }
            return false;
        }

        private void Move()
        {
            // Before the path starts, movement is paused rather than stopped, so Resume can
            // continue it once steering begins.
            if (!aiState.EntityBehaviour.GetPathfindComponent.PathStarted)
            {
                move.Pause();
                return;
            }
            // At the end of the path, pathfinding and movement are both stopped; later Executes
            // keep returning here until the path state changes.
            if (aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                aiState.EntityBehaviour.GetPathfindComponent.Stop();
                move.IStop();
                return;
            }
            // Pathfinding advances every frame, even on frames where the steering update is
            // throttled.
            aiState.EntityBehaviour.GetPathfindComponent.Update();
            if (!CheckFrequencyTime())
            {
                return;
            }
            tmpCalculateDirection = (aiState.EntityBehaviour.GetPathfindComponent.GetNextWaypointPosition - aiState.EntityBehaviour.GetEntity.IGetTransform.position).normalized;

            // avoidance method
            movementVector.x = tmpCalculateDirection.x;
            // Height is dropped before avoidance so the controller works on the horizontal plane.
            // Afterwards y is cleared again and the vector is renormalized, e.g. (3,0,4) becomes
            // (0.6,0,0.8).
            movementVector.y = 0;
            movementVector.z = tmpCalculateDirection.z;
            tmpCalculateDirection.y = 0f;
            // This instance is passed as IAvoidance, so the controller reads the avoidance
            // settings, transform and own obstacle through the properties above.
            EG_Singleton<ObstaclesControllerAI>.GetInstance().CalculateObstacleAvoidance(ref movementVector, this);
            movementVector.y = 0f;
            movementVector.Normalize();

            // The avoided, normalized vector is passed as both arguments.
            move.SetData(movementVector, movementVector);
            move.Resume();
        }
    }
}
