/*
 * Hands out free standing spots around a destination to AI agents, using two rings of points, one
 * close and one far. The ring is chosen by comparing the agent's distance with the close ring's
 * radius. The chosen ring is moved onto the destination, and its unused points are filtered by a
 * visibility raycast to the ring centre and by a NavMesh sample. The free point nearest the agent
 * is chosen and marked used. FreeSlot and FillSlot let callers release or claim points by id or by
 * approximate position, so occupancy persists across requests until released. Initialize builds
 * one combined collision mask from three inspector masks.
 */
using System;
using welvalin.welvalin.game;
using welvalin.welvalin.util;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace welvalin.welvalin.game
{
    public class AIHelper : EG_Singleton<AIHelper>
    {
        /// <summary>
        /// Each inspector mask here is read as a single layer and converted to its layer name in
        /// Initialize.
        /// </summary>
        [SerializeField] private LayerMask collisionLayerMask1;
        [SerializeField] private LayerMask collisionLayerMask2;
        [SerializeField] private LayerMask collisionsCharactersMask2;
        [SerializeField] private TargetPositionsAround closeCirclePositions;
        [SerializeField] private TargetPositionsAround farCirclePositions; 
        /// <summary>
        /// Combined mask fed to the visibility raycasts; starts at 0 and is built only in
        /// Initialize.
        /// </summary>
        private LayerMask layermaskForCollisions;
        /// <summary>
        /// Shared hit buffer of 16 passed to every visibility check, reused between calls.
        /// </summary>
        private RaycastHit[] hits = new RaycastHit[16];
        /// <summary>
        /// Holds the last result of either Process method, which also returns it.
        /// </summary>
        private PositionPoint pointFound;

        
        protected override void Initialize(bool dontdestroy = false)
        {
            base.Initialize(false);

            // Log2 of a single-bit mask gives its layer index; for example, value 256 gives layer
            // 8. The name of that layer is then looked up in InspectorStorage.
            if (this.collisionsCharactersMask2.value != 0)
            {
                var layerName = LayerMask.LayerToName((int)Mathf.Log((float)this.collisionsCharactersMask2.value, 2));
                var layerToUse = InspectorStorage.GetInstance().GetLayer(layerName);
                // Plain assignment, not OR, so this block must run before the other two, which OR
                // onto it.
                this.layermaskForCollisions = layerToUse;
            }

            if (this.collisionLayerMask1.value != 0)
            {
                var layerName = LayerMask.LayerToName((int)Mathf.Log((float)this.collisionLayerMask1.value, 2));
                this.layermaskForCollisions = this.layermaskForCollisions | InspectorStorage.GetInstance().GetLayer(layerName);
            }

            if (this.collisionLayerMask2.value != 0)
            {
                var layerName = LayerMask.LayerToName((int)Mathf.Log((float)this.collisionLayerMask2.value, 2));
                var layerToUse = InspectorStorage.GetInstance().GetLayer(layerName);
                this.layermaskForCollisions = this.layermaskForCollisions | layerToUse;
            }
        }

        public override void OnDestroy()
        {
            this.hits = null;
            this.pointFound = null;
        }

        /// <summary>
        /// Releases the first point in the chosen ring whose Id matches; an unknown id or Max
        /// changes nothing.
        /// </summary>
        public void FreeSlot(GameEnums.PathPositionsType pathPositionType, int positionId)
        {
            switch (pathPositionType)
            {
                case GameEnums.PathPositionsType.Close:
                    for (var i = 0; i < this.closeCirclePositions.Points.Count; i++)
                    {
                        if (this.closeCirclePositions.Points[i].Id == positionId)
                        {
                            this.closeCirclePositions.Points[i].IsUsed = false;
                            return;
                        }
                    }
                    break;
                case GameEnums.PathPositionsType.Far:
                    for (var i = 0; i < this.farCirclePositions.Points.Count; i++)
                    {
                        if (this.farCirclePositions.Points[i].Id == positionId)
                        {
                            this.farCirclePositions.Points[i].IsUsed = false;
                            return;
                        }
                    }
                    break;
                case GameEnums.PathPositionsType.Max:
                    break;
            }
        }

        /// <summary>
        /// Claims the first point lying within 0.45 units (close ring) or 0.6 units (far ring) of
        /// the position, as judged by Helpers.IsVectorApproximately; if none is near enough,
        /// nothing is marked.
        /// </summary>
        public void FillSlot(GameEnums.PathPositionsType pathPositionType, Vector3 position)
        {
            switch (pathPositionType)
            {
                case GameEnums.PathPositionsType.Close:
                    for (var i = 0; i < this.closeCirclePositions.Points.Count; i++)
                    {
                        if (Helpers.IsVectorApproximately(position, this.closeCirclePositions.Points[i].Transform.position, 0.45f))
                        {
                            this.closeCirclePositions.Points[i].IsUsed = true;
                            return;
                        }
                    }
                    break;
                case GameEnums.PathPositionsType.Far:
                    for (var i = 0; i < this.farCirclePositions.Points.Count; i++)
                    {
                        if (Helpers.IsVectorApproximately(position, this.farCirclePositions.Points[i].Transform.position, 0.6f))
                        {
                            this.farCirclePositions.Points[i].IsUsed = true;
                            return;
                        }
                    }
                    break;
                case GameEnums.PathPositionsType.Max:
                    break;
            }
        }

        /// <summary>
        /// Distances up to the close ring's DistancePointsFromCenter use the close ring, larger
        /// ones use the far ring. The result is null when no point qualifies.
        /// </summary>
        public PositionPoint ProcessNewDestination(Vector3 destination, Vector3 ourPosition, float distance, float offsetDistance = 0f)
        {
            if (distance <= this.closeCirclePositions.DistancePointsFromCenter)
            {
                this.pointFound = GetAvailablePointsAroundPosition(destination, ourPosition, offsetDistance);
            }
            else
            {
                this.pointFound = GetAvailablePointsFarAroundPosition(destination, ourPosition, offsetDistance);
            }

            return this.pointFound;
        }

        /// <summary>
        /// Returns the ring's CentralPoint after moving the ring onto the destination, without
        /// checking or changing any occupancy flags.
        /// </summary>
        public PositionPoint ProcessNewDestinationToCenterPoint(Vector3 destination, float distance)
        {
            if (distance <= this.closeCirclePositions.DistancePointsFromCenter)
            {
                this.pointFound = GetCentrePositionClose(destination);
            }
            else
            {
                this.pointFound = GetCentrePositionFar(destination);
            }

            return this.pointFound;
        }

        private PositionPoint GetCentrePositionClose(Vector3 destination)
        {
            this.closeCirclePositions.transform.position = destination;
            return this.closeCirclePositions.CentralPoint;
        }

        private PositionPoint GetCentrePositionFar(Vector3 destination)
        {
            this.farCirclePositions.transform.position = destination;
            return this.farCirclePositions.CentralPoint;
        }

        /// <summary>
        /// The ring is moved to the destination first, so point positions are read at their new
        /// location.
        /// </summary>
        private PositionPoint GetAvailablePointsAroundPosition(Vector3 destination, Vector3 ourPosition, float offsetDistance = 0f)
        {
            this.closeCirclePositions.transform.position = destination;

            // Cheap exit when every point is already used, skipping all raycasts and NavMesh
            // queries.
            if (!CheckIfAvailablePointsClose())
            {
                return null;
            }

            var choosenIndex = -1;
            var distance = float.PositiveInfinity;

            for (var i = this.closeCirclePositions.Points.Count - 1; i > -1; i--)
            {
                var position = this.closeCirclePositions.Points[i].transform.position;
                // A candidate must be unused, must have a clear raycast to the ring centre against
                // the combined mask, and must have NavMesh within 1 unit in any area (mask -1).
                if (!this.closeCirclePositions.Points[i].IsUsed &&
                    Helpers.CheckStraightRaycastVisibility(position, this.closeCirclePositions.transform.position,
                        (int)this.layermaskForCollisions, 0.35f, 0.2f, this.hits) &&
                    NavMesh.SamplePosition(position, out var navMeshHit, 1f, -1))
                {
                    // Score is horizontal squared distance plus a constant 0.16 from the fixed y
                    // of 0.4, so ranking depends only on x and z. Example: from the origin, (3,4)
                    // scores 25.16 and (1,1) scores 2.16, so (1,1) wins.
                    var dir1 = Vector3.zero;
                    dir1.x = position.x - ourPosition.x;
                    dir1.y = 0.4f;
                    dir1.z = position.z - ourPosition.z;
                    var mag = Vector3.Dot(dir1, dir1);
                    // Strict less-than with a reverse loop means that on a tie the higher index is
                    // kept.
                    if (mag < distance)
                    {
                        distance = mag;
                        choosenIndex = i;
                    }
                }
            }

            // 2 menos sera el mas cercano
            if (choosenIndex == -1)
            {
                return null;
            }

            // Marked used here, so the caller must later release it through FreeSlot or the point
            // stays unavailable.
            this.closeCirclePositions.Points[choosenIndex].IsUsed = true;
            return this.closeCirclePositions.Points[choosenIndex];
        }

        /// <summary>
        /// Same selection as the close ring, applied to the far ring with identical raycast and
        /// NavMesh limits.
        /// </summary>
        private PositionPoint GetAvailablePointsFarAroundPosition(Vector3 destination, Vector3 ourPosition, float offsetDistance = 0f)
        {
            this.farCirclePositions.transform.position = destination;
            if (!CheckIfAvailablePointsFar())
            {
                return null;
            }

            var choosenIndex = -1;
            var distance = float.PositiveInfinity;

            for (var i = this.farCirclePositions.Points.Count - 1; i > -1; i--)
            {
                var position = this.farCirclePositions.Points[i].transform.position;

                if (!this.farCirclePositions.Points[i].IsUsed &&
                    Helpers.CheckStraightRaycastVisibility(position, this.farCirclePositions.transform.position,
                        (int)this.layermaskForCollisions, 0.35f, 0.2f, this.hits) &&
                    NavMesh.SamplePosition(position, out var navMeshHit, 1f, -1))
                {
                    var dir1 = Vector3.zero;
                    dir1.x = position.x - ourPosition.x;
                    dir1.y = 0.4f;
                    dir1.z = position.z - ourPosition.z;
                    var mag = Vector3.Dot(dir1, dir1);
                    if (mag < distance)
                    {
                        distance = mag;
                        choosenIndex = i;
                    }
                }
            }

            // 2 menos sera el mas cercano
            if (choosenIndex == -1)
            {
                return null;
            }

            this.farCirclePositions.Points[choosenIndex].IsUsed = true;
            return this.farCirclePositions.Points[choosenIndex];
        }

        /// <summary>
        /// True if any point in the close ring is unused; an empty ring yields false.
        /// </summary>
        private bool CheckIfAvailablePointsClose()
        {
            var foundAvailableIndex = false;
            for (var i = this.closeCirclePositions.Points.Count - 1; i > -1; i--)
            {
                if (!this.closeCirclePositions.Points[i].IsUsed)
                {
                    foundAvailableIndex = true;
                    break;
                }
            }

            return foundAvailableIndex;
        }

        /// <summary>
        /// True if any point in the far ring is unused; an empty ring yields false.
        /// </summary>
        private bool CheckIfAvailablePointsFar()
        {
            var foundAvailableIndex = false;
            for (var i = this.farCirclePositions.Points.Count - 1; i > -1; i--)
            {
                if (!this.farCirclePositions.Points[i].IsUsed)
                {
                    foundAvailableIndex = true;
                    break;
                }
            }

            return foundAvailableIndex;
        }
    }
}
