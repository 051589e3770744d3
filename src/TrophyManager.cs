/*
 * Runs as a singleton that pumps Steam callbacks every 30 seconds once Steam is initialized, and
 * unlocks achievements by number, storing the stats right away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TrophyManager : ValriRix.Singleton<TrophyManager>
{
	// Use this for initialization
	void Awake ()
    {
        StartCoroutine(SteamCallback());	
	}
	
	IEnumerator SteamCallback()
    {
        while (true)
        {
            // The loop has no exit; it stops only when the coroutine's object is destroyed or
            // deactivated.
            yield return new WaitForSeconds(30.0f);

            if (SteamManager.Initialized)
            {
                Steamworks.SteamAPI.RunCallbacks();
            }
            yield return null;
        }        
    }

	
	public void AddAchievement(int id)
    {
        Debug.LogError("ACHIEVEMENT " + id + " UNLOCKED");
        if (SteamManager.Initialized)
        {
            // The integer ID is sent as its decimal text, so achievement 5 is looked up as "5".
            Steamworks.SteamUserStats.SetAchievement(id.ToString());
            Steamworks.SteamUserStats.StoreStats();
        }
        else
        {
            Debug.LogError("Steam not initialized, could not save achievement");
        }
    }
}
