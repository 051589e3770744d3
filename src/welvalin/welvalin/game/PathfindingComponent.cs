/*
 * Plans a NavMesh route to a destination slot handed out by the AIHelper singleton and tracks
 * which corner of that route an entity should head for next. SetNewPositionDestination and
 * SetNewPositionToCenterDestination are throttled by the interval set in SetUpdateIntervalTime.
 * Each of them frees the slots held before, asks AIHelper for a new point and calculates a path to
 * it. Update then advances through the corners as the transform comes within the waypoint
 * threshold; reaching the last corner, or getting no point or no usable path, ends the route. Init
 * must run first, since every path and distance uses the stored transform.
 */
#region

using System;
using global::welvalin.welvalin.data;
using global::welvalin.welvalin.util;
using UnityEngine;
using UnityEngine.AI;

#endregion


namespace welvalin.welvalin.game
{
    [Serializable]
    public class PathfindingComponent
    {
        public PathfindingComponent()
        {
        }

        // variables ////
        private Vector3[] waypoints;
        /// <summary>
        /// Reused for each NavMesh.CalculatePath call instead of creating a fresh path.
        /// </summary>
        private NavMeshPath agentPath = new NavMeshPath();
        private bool debugDrawPath;

        /// <summary>
        /// Distance at which a corner counts as reached and the next one is taken.
        /// </summary>
        private float distanceToWaypointThreshold = 1.0f;
        /// <summary>
        /// -1 means there is no waypoint to follow; GetNextWaypointPosition then reports the
        /// outside-screen position.
        /// </summary>
        private int currentWaypointIndex;
        private Transform tr;

        /// <summary>
        /// Time.time of the last accepted destination request. It starts at 0, so requests before
        /// Time.time reaches pathUpdateFrequency are ignored.
        /// </summary>
        private float lastDecisionsUpdate = 0;
        private float pathUpdateFrequency;

        /// <summary>
        /// Slot currently claimed from AIHelper for this entity's destination.
        /// </summary>
        private PositionPoint pointGiven;
        /// <summary>
        /// Slot kept after arriving; it is released on the next request, Stop or Cancel.
        /// </summary>
        private PositionPoint previousPointGiven;
        private uint id;

        // Properties /////
        public bool PathStarted { get; private set; }

        public bool PathEnded { get; private set; }

        public int GetNextWaypointIndex => currentWaypointIndex;

        public Vector3 GetNextWaypointPosition
        {
            get
            {
                if (waypoints == null)
                {
                    return Constants.Static_OutsideScreenPos;
                }

                // Guards index -1 before reading the array.
                return currentWaypointIndex <= -1 ? Constants.Static_OutsideScreenPos : waypoints[currentWaypointIndex];
            }
        }

        /* Function called to init the component */
        public void Init(uint id, Transform transform, float distanceWaypoints, bool debugActive = false)
        {
            this.id = id;
            tr = transform;
            distanceToWaypointThreshold = distanceWaypoints;
            debugDrawPath = debugActive;
        }

        public void Destroy()
        {
            if (agentPath != null)
            {
                agentPath.ClearCorners();
                agentPath = null;
            }
        }

        public void Stop()
        {
            // Releases both held slots but, unlike Cancel, leaves currentWaypointIndex as it is.
            PathEnded = true;
            PathStarted = false;
            if (pointGiven != null && EG_Singleton<AIHelper>.GetInstance() != null)
            {
                EG_Singleton<AIHelper>.GetInstance().FreeSlot(pointGiven.PathPositionType, pointGiven.Id);
                pointGiven = null;
            }

            if (previousPointGiven != null && EG_Singleton<AIHelper>.GetInstance() != null)
            {
                EG_Singleton<AIHelper>.GetInstance().FreeSlot(previousPointGiven.PathPositionType,
                    previousPointGiven.Id);
                previousPointGiven = null;
            }
        }

        public void Cancel()
        {
            if (pointGiven != null && EG_Singleton<AIHelper>.GetInstance() != null)
            {
                EG_Singleton<AIHelper>.GetInstance().FreeSlot(pointGiven.PathPositionType, pointGiven.Id);
                pointGiven = null;
            }

            if (previousPointGiven != null && EG_Singleton<AIHelper>.GetInstance() != null)
            {
                EG_Singleton<AIHelper>.GetInstance().FreeSlot(previousPointGiven.PathPositionType,
                    previousPointGiven.Id);
                previousPointGiven = null;
            }

            PathEnded = true;
            // Cancel also clears the waypoint index, so callers see the outside-screen position at
            // once.
            currentWaypointIndex = -1;
            PathStarted = false;
        }

        public void SetUpdateIntervalTime(float timeUpdate)
        {
            pathUpdateFrequency = timeUpdate;
        }

        public void SetNewPositionDestination(Vector3 destination, float distance)
        {
            // Throttle: with a frequency of 0.5 and the last request at 10.0, a call at 10.3 does
            // nothing and a call at 10.5 goes through.
            if (Time.time - lastDecisionsUpdate < pathUpdateFrequency)
            {
                return;
            }

            lastDecisionsUpdate = Time.time;

            // Both branches release any previous slot and request a new point from the current
            // position; an existing current slot is also freed before the request.
            if (pointGiven != null)
            {
                if (previousPointGiven != null)
                {
                    EG_Singleton<AIHelper>.GetInstance()
                        .FreeSlot(previousPointGiven.PathPositionType, previousPointGiven.Id);
                    previousPointGiven = null;
                }

                EG_Singleton<AIHelper>.GetInstance().FreeSlot(pointGiven.PathPositionType, pointGiven.Id);
                pointGiven =
                    EG_Singleton<AIHelper>.GetInstance().ProcessNewDestination(destination, tr.position, distance);
            }
            else if (pointGiven == null)
            {
                if (previousPointGiven != null)
                {
                    EG_Singleton<AIHelper>.GetInstance()
                        .FreeSlot(previousPointGiven.PathPositionType, previousPointGiven.Id);
                    previousPointGiven = null;
                }

                pointGiven =
                    EG_Singleton<AIHelper>.GetInstance().ProcessNewDestination(destination, tr.position, distance);
            }

            // When no point is available, this counts as arrival, which clears the route.
            if (pointGiven == null)
            {
                OnTargetReached();
            }
            else
            {
                CalculatePath(tr.position, pointGiven.Transform.position);
            }
        }

        public void SetNewPositionToCenterDestination(Vector3 destination, float distance)
        {
            if (Time.time - lastDecisionsUpdate < pathUpdateFrequency)
            {
                return;
            }

            lastDecisionsUpdate = Time.time;
            // Previous slots are freed on this path before the new point is requested.
            if (previousPointGiven != null)
            {
                EG_Singleton<AIHelper>.GetInstance()
                    .FreeSlot(previousPointGiven.PathPositionType, previousPointGiven.Id);
                previousPointGiven = null;
            }

            if (pointGiven != null)
            {
                EG_Singleton<AIHelper>.GetInstance().FreeSlot(pointGiven.PathPositionType, pointGiven.Id);
            }

            // Unlike SetNewPositionDestination, this request does not pass the entity's position.
            pointGiven =
                EG_Singleton<AIHelper>.GetInstance().ProcessNewDestinationToCenterPoint(destination, distance);
            if (pointGiven == null)
            {
                OnTargetReached();
            }
            else
            {
                CalculatePath(tr.position, pointGiven.Transform.position);
            }
        }

        // Entry point to update
        public void Update()
        {
            // Without a claimed point there is nothing to follow, which also covers the state
            // after arrival.
            if (pointGiven == null)
            {
                currentWaypointIndex = -1;
            }
            else
            {
                DetermineNextWaypoint();
            }
        }

        // Use our NavAgent to calculate a path for us
        private void CalculatePath(Vector3 startingPos, Vector3 targetPos)
        {
            // The flags are reset first, so a calculation with too few corners falls through to
            // OnTargetReached with the route ended.
            currentWaypointIndex = 0;
            PathStarted = false;
            PathEnded = false;
            NavMesh.CalculatePath(startingPos, targetPos, NavMesh.AllAreas, agentPath);
            waypoints = agentPath.corners;
            // Fewer than two corners leaves nothing past the start to walk to, so it is treated as
            // arrival.
            if (agentPath.corners.Length < 2)
            {
                OnTargetReached();
            }
            else
            {
                // Corner 0 is the start position, so following begins at corner 1.
                currentWaypointIndex = 1;
                PathEnded = false;
                PathStarted = true;
            }
        }

        // Follow the next point on the path
        private void DetermineNextWaypoint()
        {
            if (!PathStarted)
            {
                return;
            }

            if (waypoints.Length == 0)
            {
                return;
            }

            if ((currentWaypointIndex < 0))
            {
                return;
            }

            // Only the current corner is checked each frame. With a threshold of 1.0, a corner 0.8
            // away is passed and the next one becomes the target; at the last corner the route
            // ends.
            if (Vector3.Distance(tr.position, waypoints[currentWaypointIndex]) <= distanceToWaypointThreshold)
            {
                if (currentWaypointIndex + 1 < waypoints.Length)
                {
                    currentWaypointIndex++;
                }
                else
                {
                    OnTargetReached();
                }
            }
        }


        private void OnTargetReached()
        {
            PathEnded = true;
            currentWaypointIndex = -1;
            if (pointGiven != null)
            {
                // The claimed point is kept as previousPointGiven, so it stays reserved until the
                // next request or a stop.
                previousPointGiven = pointGiven;
                previousPointGiven.IsUsed = pointGiven.IsUsed;
                previousPointGiven.Transform = pointGiven.Transform;
                // If the entity stopped more than 0.55 away from the point, its slot is released
                // and a slot is filled at the entity's actual position instead.
                if (!Helpers.IsVectorApproximately(tr.position, pointGiven.Transform.position, 0.55f))
                {
                    EG_Singleton<AIHelper>.GetInstance().FreeSlot(pointGiven.PathPositionType, pointGiven.Id);
                    EG_Singleton<AIHelper>.GetInstance().FillSlot(pointGiven.PathPositionType, tr.position);
                }

                pointGiven = null;
            }
        }
    }
}
