/*
 * Tracks how many primary missions have been completed. Init registers for completed-mission
 * messages, finds the gameplay controller and posts an objectives message with the primary and
 * secondary totals read in the constructor. OnMissionCompleted raises a counter, and
 * CheckInstruction reports true once that counter has matched the primary total.
 * ExecuteInstruction does no work, so progress is read only through CheckInstruction. OnRestart
 * clears the counter and flag, and Destroy unregisters the observer.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Completes once the number of completed-mission messages equals InitialNumberMissions.
    /// Secondary missions post their completion as another message type, so they are not counted.
    /// </summary>
    [System.Serializable]
    public class CheckPrimaryMissionsCompletedInstruction : Instruction
    {
        #region private vars
        private GameplayController gameplayController;
        /// <summary>
        /// One message instance per instruction, filled in the constructor and posted by Init; its
        /// first value is 0 in every SetData call here.
        /// </summary>
        private EG_MessageObjectives messageObjectives = new EG_MessageObjectives();
        private readonly int totalPrimaryMissions;
        private readonly int totalSecondaryMissions;
        private int counterMissionCompleted;
        private bool isCompleted;
        #endregion

        #region constructors
        public CheckPrimaryMissionsCompletedInstruction() { }

        public CheckPrimaryMissionsCompletedInstruction(List<string> parameters) : base(parameters)
        {
            isCompleted = false;
            // Both counts must parse as integers or construction throws; they are then cast to
            // uint for the objectives message.
            totalPrimaryMissions = int.Parse(this.parameters["InitialNumberMissions"].ToString());
            totalSecondaryMissions = int.Parse(this.parameters["InitialNumberSecondaryMissions"].ToString());
            messageObjectives.SetData(0, (uint)totalPrimaryMissions, (uint)totalSecondaryMissions);
        }
        #endregion

        #region public methods
        public override bool CheckInstruction()
        {
            return isCompleted;
        }

        public override bool ExecuteInstruction()
        {
            return true;
        }

        public override void Destroy()
        {
            gameplayController = null;
            EG_MessagesController<EG_MessageCompletedMission>.RemoveObserver((int)GameEnums.MessageTypes.MissionCompletedUI, OnMissionCompleted);
            base.Destroy();
        }

        public override void OnRestart()
        {
            isCompleted = false;
            counterMissionCompleted = 0;
            base.OnRestart();
        }

        public override void Init()
        {
            // Unity's object test is false for a null or destroyed controller, so the observer is
            // added only while no live controller is held. OnRestart keeps the controller, so an
            // Init after a restart returns here.
            if (gameplayController)
            {
                return;
            }
            EG_MessagesController<EG_MessageCompletedMission>.AddObserver((int)GameEnums.MessageTypes.MissionCompletedUI, OnMissionCompleted);
            if (EG_Singleton<EG_Core>.GetInstance().CurrentScene is GameplayScene gameplayScene)
            {
                gameplayController = gameplayScene.GameplayController;
            }
            else
            {
                gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
            }
            EG_MessagesController<EG_MessageObjectives>.Post((int)GameEnums.MessageTypes.Objectives, messageObjectives);
        }

        private void OnMissionCompleted(EG_MessageCompletedMission message)
        {
            counterMissionCompleted++;
            // Equality is tested, so the flag is set by the message that brings the count to the
            // total, for example the third when InitialNumberMissions is 3. Later messages leave
            // it true until OnRestart.
            if (counterMissionCompleted == totalPrimaryMissions)
            {
                isCompleted = true;
            }
        }
        #endregion
    }
}
