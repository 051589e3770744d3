/*
 * Boot step that has the core singleton initialise its achievements, then completes at once in the
 * same call, without waiting.
 */
using System;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin
{
	//#####-----------------------------------------------------------
	//-- initialize CORE achievements
	[Serializable]
	public class ActionInitAchievementsCore : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
            EG_Singleton<EG_Core>.GetInstance().InitAchievements();

			this.Complete();
		}
	}
}
