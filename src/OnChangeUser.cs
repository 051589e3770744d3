/*
 * Restarts from the publisher scene: it pops all screens, destroys MenuIntroGO if that object
 * exists and loads a new PublisherScene.
 */
using UnityEngine;

using welvalin;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

public static class OnChangeUser
{
	public static void ReloadOnChangeUser()
	{
		EG_Singleton<EG_Core>.GetInstance().GetScreensController ().PopAllScreens (null);

		if (GameObject.Find("MenuIntroGO")!=null)
		{
			GameObject.Destroy(GameObject.Find("MenuIntroGO"));
		}

		PublisherScene scene = new PublisherScene ();
		EG_Singleton<EG_Core>.GetInstance().LoadNewScene(scene, false);
	}
}
