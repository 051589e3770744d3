/*
 * Sets up the current GameplayScene's controller as a boot step. Every PathWaypoints object in the
 * scene is registered as a level path, then the controller is configured with the current user's
 * coins and level number. The step completes 0.1 seconds later through a core timer.
 */
using System;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

namespace welvalin
{
	//#####-----------------------------------------------------------
	[Serializable]
	public class ActionConfigureGameplay : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
			Setup();

			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionConfigureGameplay).Wait();
			});
		}

		//----------------------------------------------------------
		private void Setup()
		{
			PathWaypoints[] pws = UnityEngine.Object.FindObjectsOfType<PathWaypoints>();
			GameplayScene gs = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
			for(int a=0; a<pws.Length; a++)
			{
				gs.GameplayController.AddLevelPath(pws[a]);
			}
			
			// Called only after every path has been added. Coins and level number are read from
			// the current user in the data store.
			gs.GameplayController.Configure(DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetCoins, DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber);
		}

		//----------------------------------------------------------

		private void Wait()
		{
			this.Complete();
		}

		//----------------------------------------------------------
	}
}
