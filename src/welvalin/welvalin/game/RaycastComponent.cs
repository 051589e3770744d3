/*
 * Runs sphere casts and overlap checks from a point 1.3 units above a transform into preallocated
 * result buffers, using collision and target layers that are set separately. Init supplies the
 * transform and the two setters supply the masks. Each query recomputes the origin, stores its hit
 * count and returns whether anything was found, and callers then read the count and the buffer
 * that match the query they ran.
 */
#region

using global::welvalin.welvalin.data;
using global::welvalin.welvalin.util;
using UnityEngine;

#endregion


namespace welvalin.welvalin.game
{
    [System.Serializable]
    public class RaycastComponent
    {
        // Variables
        private LayerMask layermaskForCollisions;
        private LayerMask layermaskForTarget;

        private Vector3 raycastOrigin = Vector3.zero;
        private Vector3 raycastDirection = Vector3.zero;

        private Transform tr;
        /// <summary>
        /// Count for the latest collision sphere cast; in the overload that skips an object, it
        /// still includes that object.
        /// </summary>
        private int totalHitsFound;
        /// <summary>
        /// Shared by CalculateSphereCastToTarget and CalculateOverlapSphereToTarget, so it
        /// describes whichever ran last; the matching array is hitTargetResults or hitColliders
        /// respectively.
        /// </summary>
        private int totalHitsTargetFound;
        private int totalhitsAvoidingSelf;


        /// <summary>
        /// Fixed buffers cap results at 20, 20 and 15 hits, and entries past the count hold data
        /// from earlier queries.
        /// </summary>
        private readonly RaycastHit[] hitCollisions = new RaycastHit[20];
        private readonly RaycastHit[] hitTargetResults = new RaycastHit[20];
        private readonly Collider[] hitColliders = new Collider[15];

        // Properties
        public Vector3 GetRaycastOrigin => raycastOrigin;

        public int GetTotalHits => totalHitsFound;

        public int GetTotalHitsTarget => totalHitsTargetFound;

        public RaycastHit[] GetHitCollisions => hitCollisions;

        public RaycastHit[] GetHitTargetResults => hitTargetResults;
        public Collider[] GetHitColliders => hitColliders;


        // Functions

        public void Init(Transform transform)
        {
            tr = transform;
        }

        public void SetCollisionLayers(LayerMask layercollisions)
        {
            layermaskForCollisions = layercollisions;
        }

        public void SetTargetLayers(LayerMask layertarget)
        {
            layermaskForTarget = layertarget;
        }

        public void SetRayOrigin()
        {
            var org = tr.position;
            // The origin is raised 1.3 units above the transform's pivot.
            raycastOrigin = new Vector3(org.x, org.y + 1.3f, org.z);
        }

        public bool CalculateSphereCastToCollisions(GameObject targetToAvoid, Vector3 direction, float maxdistance,
            float radius)
        {
            SetRayOrigin();

            raycastDirection = direction;
            totalHitsFound = Physics.SphereCastNonAlloc(raycastOrigin, radius, raycastDirection, hitCollisions,
                maxdistance, layermaskForCollisions);
            totalhitsAvoidingSelf = 0;
            // Counts hits whose game object differs by instance ID from targetToAvoid, so that
            // object is not counted as an obstacle, while GetTotalHits still includes it.
            for (var i = 0; i < totalHitsFound; i++)
            {
                if (hitCollisions[i].transform.gameObject.GetInstanceID() != targetToAvoid.GetInstanceID())
                {
                    totalhitsAvoidingSelf++;
                }
            }

            return totalhitsAvoidingSelf != 0;
        }

        public bool CalculateSphereCastToCollisions(Vector3 direction, float maxdistance, float radius)
        {
            SetRayOrigin();

            raycastDirection = direction;
            totalHitsFound = Physics.SphereCastNonAlloc(raycastOrigin, radius, raycastDirection, hitCollisions,
                maxdistance, layermaskForCollisions);


            // This overload counts every hit, including the caster's own colliders if they are on
            // the collision layers.
            return totalHitsFound != 0;
        }

        public bool CalculateSphereCastToTarget(Vector3 direction, float maxdistance, float radius)
        {
            SetRayOrigin();

            raycastDirection = direction;
            totalHitsTargetFound = Physics.SphereCastNonAlloc(raycastOrigin, radius, raycastDirection,
                hitTargetResults, maxdistance, layermaskForTarget);

            return totalHitsTargetFound > 0;
        }

        public bool CalculateOverlapSphereToTarget(float radius)
        {
            SetRayOrigin();
            // The overlap test ignores raycastDirection and fills hitColliders rather than
            // hitTargetResults.
            totalHitsTargetFound = Physics.OverlapSphereNonAlloc(raycastOrigin, radius, hitColliders, layermaskForTarget);

            return totalHitsTargetFound > 0;
        }
    }
}
