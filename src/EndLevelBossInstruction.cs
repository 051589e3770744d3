using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using welvalin;
using UnityEngine;

/// <summary>
/// Arms the end-level point for a boss stage; reaching it moves the flow onward.
/// </summary>
[System.Serializable]
public class EndLevelBossInstruction : Instruction
{
	//FF ************************************************************************ VARIABLES

	//DD INSPECTOR ***********************
#pragma warning disable 0649
	//inspector variables with set values

	//private variables private variables

	private GameplayController gameplayController;

#pragma warning restore 0649

	//DD CLASS ***********************

	public EndLevelBossInstruction() : base()
	{
	}

	public EndLevelBossInstruction(List<string> parameters) : base(parameters)
	{
	}

	public override bool CheckInstruction()
	{
		return true;
	}

	/// <summary>
	/// Init must run first, because it sets gameplayController.
	/// </summary>
	public override bool ExecuteInstruction()
	{
		//activate the end level point
		gameplayController.GetEndLevelPoint.Init(EndLevelCallback);

		// The collider and point are enabled only now, having been turned off in Init and
		// OnRestart, so the point cannot trigger early.
		gameplayController.GetEndLevelPoint.GetDetection.EnableCollider();
		gameplayController.GetEndLevelPoint.ActivePoint();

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

	public override void OnRestart()
	{
		base.OnRestart();

		// OnRestart can run before Init, when no controller has been found yet.
		if (gameplayController == null)
			return;

		//deactivate the end level point
		gameplayController.GetEndLevelPoint.DeactivePoint();
		gameplayController.GetEndLevelPoint.GetDetection.DisableCollider();
	}

	//commands all the elements to init (like creation of special particles or stuff like that not to leave when actually calling execute)
	public override void Init()
	{
		// A boss-rush scene supplies its own controller; other scenes fall back to a scene search.
		if (EG_Core.GetInstance().CurrentScene is BossRushScene)
			gameplayController = (EG_Core.GetInstance().CurrentScene as BossRushScene).GameplayController;
		else
			gameplayController = Object.FindObjectOfType<GameplayController>();

		gameplayController.GetEndLevelPoint.DeactivePoint();
    }

	/// <summary>
	/// Locks pausing and input before changing flow so the player cannot act during the move.
	/// </summary>
	private void EndLevelCallback(Transform transform)
	{
		//stop any other input
		this.gameplayController.SetGameCannotBePaused(true);
		this.gameplayController.DisableControls();
		this.gameplayController.GetGameplayFlowController.ChangeToNextFlow();
	}
}
