/*
 * Holds a level number and a death-restart flag on a singleton component.
 */
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.CloudScriptModels;
using ValriRix;

public class CustomAnalyticsData : Singleton<CustomAnalyticsData>
{
	public int levelNumber = -1;
	public bool deathRestart = false;

}
