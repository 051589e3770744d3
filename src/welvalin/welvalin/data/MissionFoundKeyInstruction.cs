/*
 * Runs a mission that completes when the player picks up a particular key. Execution adds the
 * mission to the HUD with count 0, enables the key's pickable object and finishes through a
 * 0.06-second timer. The pickup handler, registered in the constructor, sets the completed flag
 * read by CheckInstruction and posts the completed-mission message with the credits. Init must run
 * before ExecuteInstruction, which uses both cached references.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;

    [Serializable]
    public class MissionFoundKeyInstruction : Instruction
    {
        private GameplayController gameplayController;
        private readonly uint keyId;
        private bool completed;
        private readonly uint id;
        private readonly uint credits;
        private GameHudScreen hudScreen;
        private readonly string message;

        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();

        public MissionFoundKeyInstruction()
        { }

        /// <summary>
        /// The key id, mission id and credits must be unsigned numbers, or uint.Parse throws.
        /// </summary>
        public MissionFoundKeyInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePickup>.AddObserver((uint)GameEnums.MessageTypes.Pickup, this.OnPickupClbck);
            keyId = uint.Parse(this.parameters[Constants.ParametersToParse.KeyId].ToString());
            id = uint.Parse(this.parameters[Constants.ParametersToParse.Id].ToString());
            credits = uint.Parse(this.parameters[Constants.ParametersToParse.Credits].ToString());
            message = this.parameters[Constants.ParametersToParse.Mission].ToString();
        }

        public override bool CheckInstruction()
        {
            return completed;
        }

        public override bool ExecuteInstruction()
        {           
            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(this.message), this.id, 0);
            gameplayController.GetObjectsController.EnablePickableObject(keyId);

            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionFoundKeyInstruction).ExecuteStoredResults();
            });

            return true;
        }

        public override void Destroy()
        {
            completed = false;
            EG_MessagesController<EG_MessagePickup>.RemoveObserver((uint)GameEnums.MessageTypes.Pickup, this.OnPickupClbck);
            base.Destroy();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            completed = false;
        }

        public override void Init()
        {
            // Unity's bool test treats a destroyed controller as missing, so the reference is
            // found again from the current gameplay scene or, failing that, a scene-wide search.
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
        /// Calls the completion callback once and clears it, so a repeated call does nothing.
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

            // The cast gives null for items that are not PickableKey, and those pickups are
            // ignored.
            PickableKey keyItem = message.Item as PickableKey;
            if(!keyItem)
            {
                return;
            }

            // Only the configured key counts, and once completed, later pickups return early.
            if (keyId != keyItem.GetCustomId)
                return;

            completed = true;

            messageCompletedMission.SetData(0, id, credits);
            EG_MessagesController<EG_MessageCompletedMission>.Post((uint)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);

         
        }
    }
}
