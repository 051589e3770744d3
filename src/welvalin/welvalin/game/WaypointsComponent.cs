/*
 * Tracks an entity's progress along a list of waypoint transforms. ISetData supplies the points,
 * an arrival tolerance, the path type and two callbacks, and IStart then aims at the first
 * waypoint. The caller feeds positions to CheckCurrentPositionInPath. When one matches the target
 * in x and z within the tolerance, the reached callback gets that waypoint's actions, and
 * GotoNextNode picks the next target by loop, ping-pong or straight rules. A straight path reports
 * its end through the finish callback, which is then cleared.
 */
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class WaypointsComponent : BaseComponent
    {
        List<Waypoint> points                       = new List<Waypoint>(20);

        /// <summary>
        /// Index of the waypoint being approached; nextWaypointId is only advanced on straight
        /// paths.
        /// </summary>
        int currentWaypointId                       = 0;
        int nextWaypointId                          = 0;

        /// <summary>
        /// Cached target position, refreshed by IStart and GotoNextNode.
        /// </summary>
        Vector3 nextMovementPosition                = Vector3.zero;
        int directionPath                           = 1; // +1 for ping pong
        /// <summary>
        /// Tolerance on x and z for counting a waypoint as reached; it stays 0 until ISetData
        /// supplies a float.
        /// </summary>
        float offsetDestination                     = 0.0f;
        Action<List<IEntityActions>, uint> onWaypointReached = null;
        Action<uint> onFinishedPath                          = null;
        GameEnums.WaypointsPathType waypointsType;

        public override void InitComponent(Transform transform,
                                           EntityData data,
                                           List<BaseComponent> components,
                                           params object[] args)
        {
        }

        public override void ISetData(params object[] args)
        {
            for (int i = 0; i < args.Length; ++i)
            {
                object arg              = args[i];
                if (arg is List<Waypoint>)
                {
                    List<Waypoint> nakePoints = new List<Waypoint>();
                    nakePoints              = (List<Waypoint>)arg;

                    // The list is copied, so later changes to the caller's list do not reach this
                    // component, and IDestroy clearing it leaves the caller's list intact.
                    points                  = new List<Waypoint>(nakePoints);
                }
                else if (arg is float)
                {
                    // Only a boxed float matches; a double or int argument falls through and is
                    // ignored.
                    offsetDestination       = (float)arg;
                }
                else if(arg is GameEnums.WaypointsPathType)
                {
                    waypointsType           = (GameEnums.WaypointsPathType)arg;
                }
                else if(arg is Action<List<IEntityActions>, uint>)
                {
                    onWaypointReached       = (Action<List<IEntityActions>, uint>)arg;
                }
                else if(arg is Action<uint>)
                {
                    onFinishedPath          = (Action<uint>)arg;
                }
            }
        }

        public override void IStart()
        {
            base.IStart();

            currentWaypointId       = 0;
            // With one point both indices stay 0.
            nextWaypointId          = points.Count > 1 ? 1 : 0;
            // Needs at least one point; an empty list throws here.
            nextMovementPosition    = points[currentWaypointId].WaypointTR.position;
        }

        public override void IDestroy()
        {
            onWaypointReached       = null;
            onFinishedPath          = null;
            points.Clear();
            base.IDestroy();
        }

        public Vector3 GetCurrentPoint()
        {
            return points[currentWaypointId].WaypointTR.position;
        }

        public Vector3 GetNextPoint()
        {
            return points[nextWaypointId].WaypointTR.position;
        }

        public Vector3 GetFirstPoint()
        {
            return points[0].WaypointTR.position;
        }

        /// <summary>
        /// Returns the same value as GetDirection: the forward axis of the current waypoint.
        /// </summary>
        public Vector3 GetPointDirection()
        {
            return points[currentWaypointId].WaypointTR.forward;
        }

        public Vector3 GetDirection()
        {
            return points[currentWaypointId].WaypointTR.forward;
        }

        void GotoNextNode()
        {
            switch (waypointsType)
            {
                case GameEnums.WaypointsPathType.Loop:
                {
                    directionPath                 = 1;
                    // At the last index the value becomes -1, so the step lands on 0. With 3
                    // points the order is 0,1,2,0, and a single point stays at 0.
                    if (currentWaypointId >= points.Count - 1)
                    {
                        currentWaypointId   = -1;
                    }
                    currentWaypointId              += directionPath;
                    break;
                }
                case GameEnums.WaypointsPathType.PingPong:
                {
                    // With 3 points the order is 0,1,2,1,0,1,... A single point keeps the index
                    // at 0.
                    if (currentWaypointId >= points.Count - 1)
                    {
                        directionPath = -1;
                    }
                    else if (currentWaypointId <= 0)
                    {
                        directionPath = 1;
                    }
                    if (points.Count > 1)
                    {
                        currentWaypointId += directionPath;
                    }
                    break;
                }
                case GameEnums.WaypointsPathType.Straight:
                {
                    currentWaypointId             += 1;
                    // The next index wraps to 0 past the end of the list, independently of the
                    // current index.
                    nextWaypointId                 = nextWaypointId + 1 >= points.Count ? 0 : nextWaypointId+1;
                    // The path ends after the last point is reached. The finish callback fires
                    // once and is then cleared, and the path restarts from 0.
                    if (currentWaypointId >= points.Count)
                    {
                        currentWaypointId       = 0;
                        nextWaypointId          = 0;
                        if (onFinishedPath != null)
                        {
                            onFinishedPath(entityId);
                            onFinishedPath = null;
                        }
                    }
                    break;
                }
            }

            // For a non-empty list, each branch leaves currentWaypointId inside the list, so this
            // lookup picks the new target.
            nextMovementPosition                = points[currentWaypointId].WaypointTR.position;

        }

        public void CheckCurrentPositionInPath(Vector3 position)
        {
            // Height is ignored; only x and z are compared against the tolerance.
            if (position.x.IsApproximately(nextMovementPosition.x, offsetDestination) && position.z.IsApproximately(nextMovementPosition.z, offsetDestination))
            {
                // The callback gets the actions of the waypoint just reached, because it runs
                // before GotoNextNode moves the index; the second argument is always 0.
                onWaypointReached?.Invoke(points[currentWaypointId].ActionsToExecute, 0);
                GotoNextNode();
            }
        }
    }
}
