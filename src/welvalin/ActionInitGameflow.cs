/*
 * Boot step that starts the gameplay flow at the intro for the current level. It waits until the
 * scene's GameplayController and its flow controller are both present. CheckGameplayController
 * looks the controller up and, while either is missing, retries itself every 0.2 seconds. Once
 * both exist it calls Init and sets initDone. Wait polls that flag and completes the step only
 * when it is true, so the two timer chains share just the flag.
 */
using System;
using UnityEngine;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin
{
	//#####-----------------------------------------------------------
	[Serializable]
	public class ActionInitGameflow : EG_BootAction
	{
		/// <summary>
		/// Set only by CheckGameplayController after Init. Reset in DoStart, so a restarted step
		/// waits again.
		/// </summary>
		private bool initDone;

		//----------------------------------------------------------
		protected override void DoStart()
		{
			initDone = false;
			Setup();

			// This 0.1 second completion timer is started again until Init has run, so the step
			// completes only after Init.
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1F, this, delegate(EG_Timer cacheAction){
				(cacheAction.Context as ActionInitGameflow).Wait();
			});
		}

		//----------------------------------------------------------
		private void Setup()
		{
			this.CheckGameplayController();
		}

		//----------------------------------------------------------
		private void CheckGameplayController()
		{
			GameplayScene gs = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
			if(gs.GameplayController==null)
			{	
				GameplayController gc = UnityEngine.Object.FindObjectOfType<GameplayController>();
				gs.GameplayController = gc;

				EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2F, this, delegate(EG_Timer cacheAction){
					(cacheAction.Context as ActionInitGameflow).CheckGameplayController();
				});

				return;
			}

			// A controller can be found while its flow controller is still null, so it is looked
			// up again and checked later.
			if(gs.GameplayController.GetGameplayFlowController==null)
			{
				GameplayController gc = UnityEngine.Object.FindObjectOfType<GameplayController>();
				gs.GameplayController = gc;

				EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2F, this, delegate(EG_Timer cacheAction){
					(cacheAction.Context as ActionInitGameflow).CheckGameplayController();
				});

				return;
			}

			gs.GameplayController.GetGameplayFlowController.Init(DataDDBB.GetInstance().GetCurrentUserData.GetUser.GetLevel.GetLevelNumber, GameEnums.GameFlow.Intro);
			initDone = true;
		}

		//----------------------------------------------------------

		private void Wait()
		{
			if(!initDone)
			{
				EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1F, this, delegate(EG_Timer cacheAction){
					(cacheAction.Context as ActionInitGameflow).Wait();
				});
				return;
			}
			this.Complete();
		}
	
		//----------------------------------------------------------
	}
}
