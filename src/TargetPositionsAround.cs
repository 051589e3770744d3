/*
 * Holds a central point, a distance value and a list of position points; a context-menu command
 * rebuilds the list from the direct children that carry a PositionPoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetPositionsAround : MonoBehaviour
{
    public PositionPoint CentralPoint;
    public float DistancePointsFromCenter;
    public List<PositionPoint> Points = new List<PositionPoint>();

    //Methods
    [ContextMenu("Fill points")]
    void GetAllPoints()
    {
        // A fresh list drops stale entries before refilling.
        Points = new List<PositionPoint>();
        var count = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            var childPoint = transform.GetChild(i).GetComponent<PositionPoint>();
            if (childPoint != null)
            {
                // Matching children are renamed by their index among matches. With children A (no
                // PositionPoint), B and C, B becomes "0" and C becomes "1", so each name equals
                // the list index.
                childPoint.gameObject.name = count.ToString();
                Points.Add(childPoint);
                count++;
            }
        }
    }
}
