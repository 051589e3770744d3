/*
 * Holds an ordered list of Waypoint components for one numbered path and names each point after
 * its position.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class PathWaypoints : MonoBehaviour
{
	public int Number = 1;
	public List<Waypoint> WaypointsPath = new List<Waypoint>();
	public float OffsetDistance = 0.35f;
    public GameEnums.WaypointsPathType PathType;

	public void Destroy(){
		OnDestroy();
	}
	
	private void OnDestroy(){
		if (WaypointsPath != null) {
			WaypointsPath.Clear ();
		}
	}

	/// <summary>
	/// Clears the old list before copying, so passing that same list leaves the copy empty. Only
	/// entries with a Waypoint are named and counted, e.g. Path2_Point0, Path2_Point1.
	/// </summary>
	public void InitFromConfig (List<Waypoint> points, int number, GameEnums.WaypointsPathType pathType)
	{
		Number = number;
		PathType = pathType;
		WaypointsPath.Clear ();
		WaypointsPath = new List<Waypoint> (points);
		int count = 0;
		for (int i = 0, len = WaypointsPath.Count; i < len; i++) {
			Waypoint wr = WaypointsPath [i].GetComponent<Waypoint> ();
			if (wr != null) {
				wr.gameObject.name = "Path" + Number + "_Point" + count.ToString ();
				count++;
			}				
		}
	}


	/// <summary>
	/// Editor menu action that rebuilds the list from direct children in hierarchy order, renaming
	/// them 0, 1, 2.
	/// </summary>
	[ContextMenu ("Fill waypoints")]
	void GetAllPoints()
	{
		WaypointsPath = new List<Waypoint>();
		int count = 0;
		for (int i = 0, len = transform.childCount; i < len; i++)
		{
			Waypoint wr = transform.GetChild(i).GetComponent<Waypoint>();
			if (wr != null)
			{
				wr.gameObject.name = count.ToString();
				WaypointsPath.Add(wr);
				count++;
			}
		}
	}

}
