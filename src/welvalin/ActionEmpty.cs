/*
 * Boot step that does no work of its own. It completes after a 0.1 second core timer, so it only
 * adds that pause to the boot sequence.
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
	public class ActionEmpty : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
            // The callback reaches the action through the timer's Context instead of capturing
            // this.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionEmpty).Wait();
			});
		}

		//----------------------------------------------------------

		private void Wait()
		{
			this.Complete();
		}

		//----------------------------------------------------------
	}
}
