/*
 * Moves the gameplay flow to its next stage as soon as it is executed, and always passes its
 * check. Init takes the controller from a boss-rush scene or searches the scene for it, and must
 * run before ExecuteInstruction.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.factory;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class ObjectivesCompleteBossInstruction : Instruction
    {
        #region private vars
        private GameplayController gameplayController;
        #endregion

        #region constructors
        public ObjectivesCompleteBossInstruction() { }

        public ObjectivesCompleteBossInstruction(List<string> parameters) : base(parameters) { }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return true;
        }

        public override bool ExecuteInstruction()
        {
            // The flow change happens synchronously inside ExecuteInstruction, before it returns
            // true.
            gameplayController.GetGameplayFlowController.ChangeToNextFlow();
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
            if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is BossRushScene bossRushScene)
            {
                gameplayController = bossRushScene.GameplayController;
            }
            else
            {
                gameplayController = Object.FindObjectOfType<GameplayController>();
            }
        }
        #endregion
    }
}
