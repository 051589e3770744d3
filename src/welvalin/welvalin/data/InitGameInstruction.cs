/*
 * Starts gameplay for a normal level: the controller runs its game setup, pausing is allowed
 * again, and completion is reported immediately within ExecuteInstruction. Init must run first so
 * that the controller field is set.
 */
namespace welvalin.welvalin.data
{

	using System.Collections.Generic;
	using util;
	using core;
	using UnityEngine;
    [System.Serializable]
	public class InitGameInstruction : Instruction
	{

		private GameplayController _gameplayController;





		public InitGameInstruction()
		{

		}

		public InitGameInstruction(List<string> parameters) : base(parameters)
		{
			
		}


		public override bool CheckInstruction()
		{
			return true;
		}

		public override bool ExecuteInstruction()
		{
			ShowMissions();
			return true;
		}
		
		public override void ExecuteStoredResults()
		{

			if (onCompleteInstruction != null)
			{
				onCompleteInstruction(this);
				onCompleteInstruction = null;
			}
		}


		public override void Init()
		{
			
			// The current gameplay scene's controller is preferred, and the object search is used
			// only when the current scene is another type.
			if (EG_Core.GetInstance().CurrentScene is GameplayScene gameplayScene)
			{
				_gameplayController = gameplayScene.GameplayController;
			}
			else
			{
				_gameplayController = Object.FindObjectOfType<GameplayController>();
			}
			
			
			
		}
		
		private void ShowMissions()
		{
			
			_gameplayController.InitGameInstruction();
			_gameplayController.SetGameCannotBePaused(false);
			// No delay or callback is involved, so the next instruction starts straight away.
			ExecuteStoredResults();

		}

		
	}
}
