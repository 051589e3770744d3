/*
 * Boot step that finds the scene's PoolGameController and has it build the bullet pool. It
 * completes 0.2 seconds later through a core timer rather than at once.
 */
using System;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin
{
	//#####-----------------------------------------------------------
	[Serializable]
	public class ActionInitBulletsPool : EG_BootAction
	{
		PoolGameController poolGameController;

		//----------------------------------------------------------

		protected override void DoStart()
		{
            // FindObjectOfType returns the first active loaded object of that type, or null if the
            // scene has none.
            poolGameController = UnityEngine.Object.FindObjectOfType<PoolGameController>();

			poolGameController.InitBulletsPool();

			this.Delay();
		}

		//----------------------------------------------------------

		private void Delay()
		{
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionInitBulletsPool).Complete();
			});
		}
	}
}
