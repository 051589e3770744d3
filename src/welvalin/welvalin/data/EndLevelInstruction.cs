/*
 * Arms the level's end point. Init finds the gameplay controller and keeps the end point and its
 * collider off. ExecuteInstruction registers EndLevelCallback and turns both on. Reaching the
 * point blocks pausing, disables controls and moves the gameplay flow to its next stage, and
 * OnRestart turns the point off again.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.util;
using welvalin.welvalin.game;
using welvalin.welvalin.core;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EndLevelInstruction : Instruction
    {
        #region private vars
        private GameplayController gameplayController;
        #endregion

        #region constructors
        public EndLevelInstruction() { }

        public EndLevelInstruction(List<string> parameters) : base(parameters) { }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return true;
        }

        /// <summary>
        /// Requires Init to have run, since gameplayController is set only there; the callback is
        /// registered before the collider is enabled.
        /// </summary>
        public override bool ExecuteInstruction()
        {
            //Init init point
            gameplayController.GetEndLevelPoint.Init(EndLevelCallback);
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
            // Without a prior Init there is no controller and nothing to turn off.
            if (gameplayController == null)
            {
                return;
            }
            gameplayController.GetEndLevelPoint.DeactivePoint();
            gameplayController.GetEndLevelPoint.GetDetection.DisableCollider();
        }

        public override void Init()
        {
            if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is GameplayScene gameplayScene)
            {
                gameplayController = gameplayScene.GameplayController;
            }
            else
            {
                gameplayController = Object.FindObjectOfType<GameplayController>();
            }
            gameplayController.GetEndLevelPoint.DeactivePoint();
            gameplayController.GetEndLevelPoint.GetDetection.DisableCollider();
        }

        private void EndLevelCallback(Transform transform)
        {
            // Pausing is blocked and controls are disabled before the flow changes, so neither is
            // available while the next flow starts.
            gameplayController.SetGameCannotBePaused(true);
            gameplayController.DisableControls();
            gameplayController.GetGameplayFlowController.ChangeToNextFlow();
        }
        #endregion
    }
}
