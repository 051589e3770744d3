using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using welvalin;
using UnityEngine;

[System.Serializable]
public class InitBossRushInstruction : Instruction
{
    //FF ************************************************************************ VARIABLES

    //DD INSPECTOR ***********************
    #pragma warning disable 0649
    //inspector variables with set values

    //private variables
    private GameplayController gameplayController;
    #pragma warning restore 0649

    //DD CLASS ***********************

    public InitBossRushInstruction() : base()
    {
    }

    /// <summary>
    /// No parameters are read; the list is only passed to the base class.
    /// </summary>
    public InitBossRushInstruction(List<string> parameters) : base(parameters)
    {
    }

    public override bool CheckInstruction()
    {
        return true;
    }

    public override bool ExecuteInstruction()
    {
        //first show missions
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

    //commands all the elements to init (like creation of special particles or stuff like that not to leave when actually calling execute)
    public override void Init()
    {
        if (EG_Core.GetInstance().CurrentScene is BossRushScene)
            gameplayController = (EG_Core.GetInstance().CurrentScene as BossRushScene).GameplayController;
        else
            gameplayController = Object.FindObjectOfType<GameplayController>();
    }

    /// <summary>
    /// Completes at once: it sets up the game, allows pausing and signals completion in the same
    /// call.
    /// </summary>
    private void ShowMissions()
    {
        gameplayController.InitGameInstruction();
        gameplayController.SetGameCannotBePaused(false);

        ExecuteStoredResults();
    }
}
