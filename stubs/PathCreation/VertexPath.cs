// Stand-in for Path Creator's VertexPath (with the game's end-of-path hook): point and rotation at a distance along a polyline.
using System;
using UnityEngine;

namespace PathCreation
{
    public class VertexPath
    {
        public Action onPathFinished;

        private readonly Vector3[] points;
        private readonly float[] distances;
        private readonly float length;

        public VertexPath(Vector3[] points)
        {
            this.points = points ?? new Vector3[0];
            distances = new float[this.points.Length];
            for (int i = 1; i < this.points.Length; i++)
                distances[i] = distances[i - 1] + Vector3.Distance(this.points[i - 1], this.points[i]);
            length = this.points.Length > 0 ? distances[this.points.Length - 1] : 0f;
        }

        // currentDistanceStep holds the distance of the previous lookup; onPathFinished fires once each time
        // the travelled distance reaches an end of the path since then.
        public Vector3 GetPointAtDistance(float dst, ref float currentDistanceStep, EndOfPathInstruction endOfPathInstruction)
        {
            if (points.Length == 0)
                return Vector3.zero;
            float d = Advance(dst, ref currentDistanceStep, endOfPathInstruction);
            int i = SegmentAt(d);
            if (i < 0)
                return points[0];
            float segment = distances[i + 1] - distances[i];
            float t = segment > 0f ? (d - distances[i]) / segment : 0f;
            return Vector3.Lerp(points[i], points[i + 1], t);
        }

        public Quaternion GetRotationAtDistance(float dst, ref float currentDistanceStep, EndOfPathInstruction endOfPathInstruction)
        {
            if (points.Length == 0)
                return Quaternion.identity;
            float d = Advance(dst, ref currentDistanceStep, endOfPathInstruction);
            int i = SegmentAt(d);
            if (i < 0)
                return Quaternion.identity;
            Vector3 direction = points[i + 1] - points[i];
            // Vector3.up is the up axis and the segment's own direction is used without blending;
            // Path Creator's VertexPath uses the path's interpolated direction and normal.
            return direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction, Vector3.up) : Quaternion.identity;
        }

        private float Advance(float dst, ref float currentDistanceStep, EndOfPathInstruction endOfPathInstruction)
        {
            bool reachedEnd = EndsReached(dst, endOfPathInstruction) > EndsReached(currentDistanceStep, endOfPathInstruction);
            currentDistanceStep = dst;
            float d;
            if (length <= 0f)
                d = 0f;
            else if (endOfPathInstruction == EndOfPathInstruction.Loop)
                d = Repeat(dst, length);
            else if (endOfPathInstruction == EndOfPathInstruction.Reverse)
            {
                float p = Repeat(dst, 2f * length);
                d = p <= length ? p : 2f * length - p;
            }
            else
                d = Math.Clamp(dst, 0f, length);
            if (reachedEnd && onPathFinished != null)
                onPathFinished();
            return d;
        }

        private int EndsReached(float dst, EndOfPathInstruction endOfPathInstruction)
        {
            if (length <= 0f || dst < length)
                return 0;
            return endOfPathInstruction == EndOfPathInstruction.Stop ? 1 : (int)Math.Floor(dst / length);
        }

        private static float Repeat(float value, float period)
        {
            float r = value % period;
            return r < 0f ? r + period : r;
        }

        // Index of the segment [i, i + 1] that holds distance d, or -1 when the path has no segment.
        private int SegmentAt(float d)
        {
            if (points.Length < 2)
                return -1;
            int lo = 0;
            int hi = points.Length - 2;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (distances[mid] <= d)
                    lo = mid;
                else
                    hi = mid - 1;
            }
            return lo;
        }
    }
}
