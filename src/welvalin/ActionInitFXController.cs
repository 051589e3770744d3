/*
 * Boot step that has the FXController singleton build its pools. It then completes after a 0.2
 * second core timer, not at once.
 */
using System;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin
{
	[Serializable]
	public class ActionInitFXController : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
            FXController.GetInstance().InitPools();
            Delay();
		}

		//----------------------------------------------------------
		private void Delay()
		{	
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionInitFXController).Complete();
            });
        }
    }
}
