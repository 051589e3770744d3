/*
 * Path point that caches its transform and, in Awake, fills a reused list with every
 * IEntityActions component on its GameObject.
 */
using UnityEngine;
using welvalin.welvalin.game;
using System.Collections.Generic;

public class Waypoint : MonoBehaviour
{
	public int PathId = 0;
	public int Number = 0;

	public Transform WaypointTR
	{
		get;
		private set;
	}

	public List<IEntityActions> ActionsToExecute{
		get{
			return actions;
		}
	}
	private List<IEntityActions> actions = new List<IEntityActions> (5);
		
	void Awake ()
	{
		WaypointTR = transform;
		WaypointTR.GetComponents (actions);
	}
}
