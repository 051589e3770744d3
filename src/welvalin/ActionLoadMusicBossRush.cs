/*
 * Boot step for the boss rush scene that asks the core to load the level music and the ambient
 * music named by the GameplayController. It passes true for both and completes 0.2 seconds later.
 */
using System;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;

namespace welvalin
{
	[Serializable]
	public class ActionLoadMusicBossRush : EG_BootAction
	{
		//----------------------------------------------------------
		protected override void DoStart()
		{
			// CurrentScene must be a BossRushScene whose GameplayController has already been set.
			BossRushScene gm = EG_Core.GetInstance().CurrentScene as BossRushScene;

			EG_Core.GetInstance().LoadMusic(gm.GameplayController.GetLevelMusic.Name, true);
			EG_Core.GetInstance().LoadMusic(gm.GameplayController.GetAmbientMusic.Name, true);

			// --- allow some time to load music ---
			EG_Core.GetInstance().StartTimer(0.2F, this, delegate(EG_Timer cacheAction) {
				(cacheAction.Context as ActionLoadMusicBossRush).OnLoadCompleted();
			});
		}

		//----------------------------------------------------------

		private void OnLoadCompleted()
		{
			this.Complete();
		}

		//----------------------------------------------------------
	}
}
