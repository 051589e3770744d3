/*
 * Tracks a tutorial side mission that is completed by picking up one specific tutorial object. The
 * constructor reads Id, ObjId, Credits and Mission from the parameters and subscribes to pickup
 * messages. Init must run before ExecuteInstruction so that the HUD reference exists.
 * ExecuteInstruction lists the mission on the HUD and, after a short timer, releases the
 * instruction chain, so the mission stays open while later steps run. A matching pickup sets
 * completed and posts a completion message, and CheckInstruction then reports it.
 */
using System.Collections.Generic;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
	using global::welvalin.welvalin.core;
	using System;
	
	[Serializable]
	public class MissionPickupItemTutorialInstruction : Instruction
	{
		
		private GameplayController gameplayController;
		private readonly uint id;
		private readonly uint objId;
		private readonly uint credits;
		private bool completed;

		private GameHudScreen hudScreen;
		private string message;
		
		/// <summary>
		/// One message object is reused for every post instead of allocating a new one per
		/// completion.
		/// </summary>
		private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();

		public MissionPickupItemTutorialInstruction(){}

		public MissionPickupItemTutorialInstruction(List<string> parameters) : base(parameters)
		{
			id = uint.Parse(this.parameters["Id"].ToString());
			objId = uint.Parse(this.parameters["ObjId"].ToString());
			credits = uint.Parse(this.parameters["Credits"].ToString());
			message = this.parameters["Mission"].ToString();
			// The subscription is made at construction, so pickups are heard even before
			// ExecuteInstruction runs; Destroy removes it.
			EG_MessagesController<EG_MessagePickup>.AddObserver((int)GameEnums.MessageTypes.Pickup, OnPickupClbck);
		}

		public override bool CheckInstruction()
		{
			return completed;
		}

		public override bool ExecuteInstruction()
		{
			hudScreen.AddSecondaryMission(EG_Singleton<EG_Core>.GetInstance().GetString(message), id, 0);
			// The instance is passed as the timer context and cast back inside the lambda, so the
			// lambda captures nothing.
			EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this,
				(cacheAction) => {
					(cacheAction.Context as MissionPickupItemTutorialInstruction).ExecuteStoredResults();
				}
			);
			return true;
		}

		public override void Destroy()
		{
			EG_MessagesController<EG_MessagePickup>.RemoveObserver((int)GameEnums.MessageTypes.Pickup, OnPickupClbck);
			base.Destroy();
		}

		public override void OnRestart()
		{
			// Clearing the flag lets a later matching pickup complete the mission and post the
			// message again.
			completed = false;
			base.OnRestart();
		}

		public override void Init()
		{
			if (!gameplayController)
			{
				if(EG_Singleton<EG_Core>.GetInstance().CurrentScene is GameplayScene gameplayScene)
				{
					gameplayController = gameplayScene.GameplayController;
				}
				else
				{
					gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
				}
			}
			
			if (!hudScreen)
			{
				hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>();
			}
		}

		public override void ExecuteStoredResults()
		{
			// Nulling the callback after invoking it means it fires at most once per assignment.
			if (onCompleteInstruction != null)
			{
				onCompleteInstruction.Invoke(this);
				onCompleteInstruction = null;
			}
		}
		
		private void OnPickupClbck(EG_MessagePickup message)
		{
			// This guard stops duplicate matching pickups from posting the completion message a
			// second time.
			if (completed)
			{
				return;
			}
			if (message.Item is PickableObjectFindCanTutorial pickableObject)
			{
				if (objId != pickableObject.GetObjId)
				{
					return;
				}

				completed = true;
				messageCompletedMission.SetData(0, id, credits);
				EG_MessagesController<EG_MessageCompletedMission>.Post((int)GameEnums.MessageTypes.MissionSecondaryCompletedUI, messageCompletedMission);
			}
		}
	}
}
