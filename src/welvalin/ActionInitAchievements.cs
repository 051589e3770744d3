/*
 * Boot step that asks the core to set up its achievement listeners, then completes right away with
 * no timer delay.
 */
using System;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin
{
	//#####-----------------------------------------------------------
	//-- initialize listeners
	[Serializable]
	public class ActionInitAchievements : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
			EG_Core.GetInstance().InitAchievementsListeners();

			this.Complete();
		}
	}
}
