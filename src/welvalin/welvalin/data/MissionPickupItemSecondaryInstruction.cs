/*
 * Runs a secondary mission that completes when a particular PickableObject, matched by its object
 * id, is picked up. Execution adds the mission to the HUD's secondary list, enables that pickable
 * and finishes through a 0.06-second timer. The pickup handler, registered in the constructor,
 * sets the completed flag read by CheckInstruction and posts the secondary completed-mission
 * message with the credits. Init must run before ExecuteInstruction, which uses both cached
 * references.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using global::welvalin.welvalin.data;

    [Serializable]
    public class MissionPickupItemSecondaryInstruction : Instruction
    {
        private GameplayController gameplayController;
        private readonly uint id;
        private readonly uint objId;
        private readonly uint credits;
        private bool completed;
        private GameHudScreen hudScreen;
        private string message;
        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();

        public MissionPickupItemSecondaryInstruction()
        { }

        /// <summary>
        /// Parsing comes before subscription, so a parameter that uint.Parse rejects throws before
        /// any handler is registered.
        /// </summary>
        public MissionPickupItemSecondaryInstruction(List<string> parameters) : base(parameters)
        {
            id = uint.Parse(this.parameters[Constants.ParametersToParse.Id].ToString());
            objId = uint.Parse(this.parameters[Constants.ParametersToParse.ObjId].ToString());
            credits = uint.Parse(this.parameters[Constants.ParametersToParse.Credits].ToString());
            message = this.parameters[Constants.ParametersToParse.Mission].ToString();
            EG_MessagesController<EG_MessagePickup>.AddObserver((uint)GameEnums.MessageTypes.Pickup, this.OnPickupClbck);
        }

        public override bool CheckInstruction()
        {
            return completed;
        }

        public override bool ExecuteInstruction()
        {
            hudScreen.AddSecondaryMission(EG_Singleton<EG_Core>.GetInstance().GetString(this.message), this.id, 0);
            gameplayController.GetObjectsController.EnablePickableObject(objId);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionPickupItemSecondaryInstruction).ExecuteStoredResults();
            });

            return true;
        }

        public override void Destroy()
        {
            EG_MessagesController<EG_MessagePickup>.RemoveObserver((uint)GameEnums.MessageTypes.Pickup, this.OnPickupClbck);
            base.Destroy();
        }

        /// <summary>
        /// Only the completed flag is reset; the handler stays registered, so the same pickup can
        /// complete the mission again after a restart.
        /// </summary>
        public override void OnRestart()
        {
            completed = false;
            base.OnRestart();
        }

        /// <summary>
        /// Unity's bool test treats a destroyed controller as missing, so it is found again from
        /// the current gameplay scene or by a scene-wide search.
        /// </summary>
        public override void Init()
        {
            if (!gameplayController)
            {
                GameplayScene gameplayScene = EG_Core.GetInstance().CurrentScene as GameplayScene;
                if (gameplayScene != null)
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
                hudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
            }
        }

        /// <summary>
        /// Calls and clears the completion callback, so it runs once for each assignment.
        /// </summary>
        public override void ExecuteStoredResults()
        {
            if (this.onCompleteInstruction != null)
            {
                this.onCompleteInstruction(this);
                this.onCompleteInstruction = null;
            }
        }

        private void OnPickupClbck(EG_MessagePickup message)
        {
            if (completed)
                return;

            // Items that are not PickableObject give null and are ignored.
            PickableObject po = message.Item as PickableObject;
            if (po != null)
            {
                // Matches on GetObjId, and the completed flag keeps any later pickup from posting
                // again.
                if (objId != po.GetObjId)
                {
                    return;
                }

                completed = true;

                messageCompletedMission.SetData(0, id, credits);
                EG_MessagesController<EG_MessageCompletedMission>.Post((uint)GameEnums.MessageTypes.MissionSecondaryCompletedUI, messageCompletedMission);                
            }
        }
    }
}
