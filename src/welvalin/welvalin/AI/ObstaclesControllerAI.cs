/*
 * Computes a steering correction that pushes AI movers away from nearby obstacles. The singleton
 * keeps a list of level obstacles, filled by a scene scan in Init or by AddObstacle and trimmed by
 * RemoveObstacle. For each avoider, CalculateObstacleAvoidance first narrows that list to
 * obstacles near the avoider. It then sums a reflected push from each obstacle that is close
 * enough and within the avoider's angle. That push is blended into the caller's move vector by
 * reference.
 */
using welvalin.AI;
using System.Collections.Generic;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.AI
{
    public class ObstaclesControllerAI : EG_Singleton<ObstaclesControllerAI>
    {
        /// <summary>
        /// Master list that avoidance reads; Init replaces it with a fresh scene scan, discarding
        /// anything added earlier through AddObstacle.
        /// </summary>
        [SerializeField] private List<ObstacleAI> levelObstacles = new List<ObstacleAI>();
        /// <summary>
        /// Coarse pre-filter radius in world units, compared against true centre distance (not
        /// squared) before any per-obstacle solving.
        /// </summary>
        [SerializeField] private float maxDistanceObstacles = 15f;
        /// <summary>
        /// Scratch list cleared and refilled on every avoidance call, so its contents are only
        /// meaningful inside one call.
        /// </summary>
        private List<ObstacleAI> closeObstacles = new List<ObstacleAI>();

        /// <summary>
        /// Passes false to the base regardless of the argument.
        /// </summary>
        protected override void Initialize(bool dontdestroy)
        {
            base.Initialize(false);
        }

        public override void OnDestroy()
        {
            this.levelObstacles.Clear();
            this.closeObstacles.Clear();
        }

        public void Init()
        {
            this.GetAllPoints();
        }

        public void AddObstacle(ObstacleAI obstacle)
        {
            this.levelObstacles.Add(obstacle);
        }

        /// <summary>
        /// Scans from the end and removes only the first match on IGetId, so a duplicate id leaves
        /// any earlier entry in place.
        /// </summary>
        public void RemoveObstacle(uint id)
        {
            for (int i = this.levelObstacles.Count - 1; i > -1; i--)
            {
                if (this.levelObstacles[i].IGetId == id)
                {
                    this.levelObstacles.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Squared avoidance distance lets the loop compare against the solver's squared distance
        /// without a square root.
        /// </summary>
        public void CalculateObstacleAvoidance(ref Vector3 move, IAvoidance avoider)
        {
            Vector3 position = avoider.transform.position;
            float sqrMag = Mathf.Pow(avoider.AvoidanceDistance, 2);
            Vector3 forward = avoider.transform.forward;
            float power = avoider.AvoidancePower;
            Vector3 repulsion = Vector3.zero;
            float maxAngle = avoider.AvoidanceAngle;
            float maxRepulsion = avoider.AvoidanceStrength;

            // Stage one keeps non-null obstacles within maxDistanceObstacles, excluding the
            // avoider's own obstacle so it never repels itself.
            this.closeObstacles.Clear();

            for (int i = 0; i < this.levelObstacles.Count; i++)
            {
                var its = levelObstacles[i];
                // The null test uses Unity's object equality, so destroyed obstacles still in the
                // list are skipped.
                if (its != null && avoider.OwnObstacle != its && Vector3.Distance(its.transform.position, position) <= this.maxDistanceObstacles)
                {
                    this.closeObstacles.Add(its);
                }
            }

            for (int t = 0; t < this.closeObstacles.Count; t++)
            {
                var obstacle = this.closeObstacles[t];
                Vector3 closestPoint = Vector3.positiveInfinity;
                Vector3 hitNormal = Vector3.positiveInfinity;
                float sqrDistance = float.MaxValue;

                // The solver fills the nearest point, surface normal and squared distance from the
                // avoider's position; the sentinel starting values remain if it finds nothing.
                obstacle.Solver(position, ref closestPoint, ref hitNormal, ref sqrDistance);

                // Only obstacles inside the avoidance radius whose normal lies within
                // AvoidanceAngle of forward contribute.
                if (sqrDistance < sqrMag && Vector3.Angle(forward, hitNormal) < maxAngle)
                {
                    Vector3 reflectDir = Vector3.Reflect(forward, hitNormal);

                    // Falloff is 1 − (d²/D²)^power scaled by strength and the obstacle's
                    // repulsion. Example: D=2 gives D²=4, d²=1 gives a ratio of 0.25, power 1
                    // gives 0.75, strength 2 gives 1.5, and repulsion 1 gives magnitude 1.5 along
                    // the reflected forward.
                    float relativeSqrDst = Mathf.Clamp01(sqrDistance / sqrMag);

                    relativeSqrDst = 1 - Mathf.Pow(relativeSqrDst, power);
                    relativeSqrDst *= maxRepulsion;

                    float magnitude = relativeSqrDst * obstacle.GetRepulsion;

                    repulsion += reflectDir * magnitude;
                }
            }

            // Persistance scales how much of the incoming move survives before the summed
            // repulsion is added.
            move = (move * avoider.Persistance) + repulsion;
        }

        /// <summary>
        /// Also callable from the Inspector context menu; FindObjectsOfType returns only active
        /// objects of the type.
        /// </summary>
        [ContextMenu("Get Level obstacles")]
        private void GetAllPoints()
        {
            this.levelObstacles = new List<ObstacleAI>();

            var foundObstacles = FindObjectsOfType<ObstacleAI>();

            for (int i = 0; i < foundObstacles.Length; i++)
            {
                this.levelObstacles.Add(foundObstacles[i]);
            }
        }
    }
}
