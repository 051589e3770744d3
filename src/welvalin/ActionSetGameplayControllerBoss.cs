/*
 * Boot step that finds a GameplayController in the loaded scene and stores it on the current
 * BossRushScene. It completes in the same call, without a timer.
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
	public class ActionSetGameplayControllerBoss : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
			GameplayController gc = UnityEngine.Object.FindObjectOfType<GameplayController>();
			(EG_Core.GetInstance().CurrentScene as BossRushScene).GameplayController = gc;

			this.Complete();
		}

		//----------------------------------------------------------
	}
}
