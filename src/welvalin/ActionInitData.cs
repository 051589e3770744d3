/*
 * Boot step that runs the data store's BaseInit. It then waits 0.15 seconds on a core timer before
 * it completes through AllDone.
 */
using System;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

namespace welvalin
{	
	[Serializable]
	public class ActionInitData : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
			DataDDBB.GetInstance().BaseInit();
			
			// --- just give some time to execute the rest of co routines ---
			this.Delay();
		}	

		//----------------------------------------------------------
		private void Delay()
		{
			// The timer callback reaches this action through its Context and calls AllDone, which
			// is the only path to Complete.
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.15F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionInitData).AllDone();
			});
		}

		//----------------------------------------------------------
		private void AllDone()
		{
			this.Complete();
		}

		//----------------------------------------------------------
	}
}
