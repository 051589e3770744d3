/*
 * Runs a mission that stays dormant until a trigger game action carries its id, then enables a set
 * of interactables and pickables, tracks pickup of the first listed object, and completes once
 * every listed object has been activated. The constructor subscribes four message handlers and
 * parses the parameter list. Init must run before a trigger arrives, because the trigger handler
 * uses the cached gameplay controller and HUD screen. The instruction itself finishes almost at
 * once through a short timer, and CheckInstruction reports the completed flag that the activation
 * handler sets. OnRestart restores the counter and the working id array, and Destroy unsubscribes
 * all four handlers.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;

    [Serializable]
    public class MissionActivateInteractableWithPickableFromTriggerInstruction : Instruction
    {
        private GameplayController gameplayController;
        /// <summary>
        /// Count of distinct listed ids activated so far; the mission completes when it equals
        /// totalItems.
        /// </summary>
        private uint totalItemsActivated;
        private readonly uint totalItems;
        private readonly uint id;
        private readonly uint credits;
        private readonly string message;
        /// <summary>
        /// Ids read from keys built as the ObjId key followed by 1 up to totalItems; they are not
        /// changed after construction.
        /// </summary>
        private readonly uint[] objectIds;
        /// <summary>
        /// Working copy of objectIds: a slot is set to 0 once its id is activated so the same id is
        /// not counted twice, and OnRestart copies objectIds back into it.
        /// </summary>
        private uint[] tmpObjectIds;
        private bool completed;
        private GameHudScreen hudScreen;

        /// <summary>
        /// These message objects are reused for every post and nulled in Destroy.
        /// </summary>
        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();
        private EG_MessageUpdateMission messageUpdateMission = new EG_MessageUpdateMission();
        private EG_MessageMissionObjectiveCompleted messageObjectiveCompleted = new EG_MessageMissionObjectiveCompleted();

        /// <summary>
        /// Pickable picked up for objectIds[0]; its visual is shown when a hacked computer is used
        /// and hidden on completion.
        /// </summary>
        private Pickable tmpPickable;
        /// <summary>
        /// Transform of an InteractableForExplosives whose id is one of objectIds, used as the
        /// position for the pickable's visual.
        /// </summary>
        private Transform pivotPointForVisual;

        public MissionActivateInteractableWithPickableFromTriggerInstruction()
        { }

        /// <summary>
        /// Handlers are registered here, not in Init, so messages are received from construction
        /// until Destroy. uint.Parse throws if a required parameter is not an unsigned number.
        /// </summary>
        public MissionActivateInteractableWithPickableFromTriggerInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageItemActivated>.AddObserver((uint)GameEnums.MessageTypes.ItemActivatedUI, this.OnItemActivated);
            EG_MessagesController<EG_MessageTriggerGameAction>.AddObserver((uint)GameEnums.MessageTypes.TriggerGameAction, this.OnTriggerGameAction);
            EG_MessagesController<EG_MessagePickup>.AddObserver((uint)GameEnums.MessageTypes.Pickup, this.OnPickupItemClbck);
            EG_MessagesController<EG_MessageObjectUsed>.AddObserver((uint)GameEnums.MessageTypes.GenericObjectUsed, this.OnUsedObject);

            id = uint.Parse(this.parameters[Constants.ParametersToParse.Id].ToString());
            credits = uint.Parse(this.parameters[Constants.ParametersToParse.Credits].ToString());
            totalItems = uint.Parse(this.parameters[Constants.ParametersToParse.TotalItems].ToString());
            message = this.parameters[Constants.ParametersToParse.Mission].ToString();
            completed = false;
            
            objectIds = new uint[totalItems];
            tmpObjectIds = new uint[totalItems];
            tmpPickable = null;
            // Example: with totalItems 2, ids are read from the ObjId key with 1 and with 2
            // appended, filling slots 0 and 1 of both arrays.
            for (int i = 0; i < totalItems; ++i)
            {
                objectIds[i] = uint.Parse(this.parameters[string.Concat(Constants.ParametersToParse.ObjId, (i + 1))].ToString());
                tmpObjectIds[i] = objectIds[i];
            }
        }

        public override void Init()
        {
            // Unity's bool test treats a destroyed controller like null, so a stale reference is
            // looked up again; the current gameplay scene is preferred, with a scene-wide search
            // as the fallback.
            if (!gameplayController)
            {
                GameplayScene gameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
                if (gameplayScene != null)
                {
                    gameplayController = gameplayScene.GameplayController;
                }
                else
                {
                    gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>();
                }
            }

            if(!hudScreen)
            {
                hudScreen = EG_Core.GetInstance().GetScreen<GameHudScreen>();
            }

            // Compares every listed id against every InteractableForExplosives without breaking,
            // so when several match, the last match in loop order (highest i, then highest j) is
            // kept.
            if (pivotPointForVisual == null)
            {
                InteractableForExplosives[] interactables = UnityEngine.Object.FindObjectsOfType<InteractableForExplosives>();
                for(int i = 0; i < totalItems; ++i)
                {
                    for(int j = 0; j < interactables.Length; ++j)
                    {
                        if(interactables[j].GetObjectId == objectIds[i])
                        {
                            pivotPointForVisual = interactables[j].transform;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Invokes the completion callback once and clears it, so a second firing of the timer does
        /// nothing.
        /// </summary>
        public override void ExecuteStoredResults()
        {
            if (this.onCompleteInstruction != null)
            {
                this.onCompleteInstruction(this);
                this.onCompleteInstruction = null;
            }
        }

        public override bool CheckInstruction()
        {
            return completed;
        }

        /// <summary>
        /// Returns at once; the completion callback is deferred by a 0.06-second timer that reaches
        /// this instance through the Context passed as its second argument.
        /// </summary>
        public override bool ExecuteInstruction()
        {
            EG_Core eg_Core = EG_Singleton<EG_Core>.GetInstance();

            eg_Core.StartTimer(0.06f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionActivateInteractableWithPickableFromTriggerInstruction).ExecuteStoredResults();
            });

            return true;
        }

        public override void Destroy()
        {
            EG_MessagesController<EG_MessageItemActivated>.RemoveObserver((uint)GameEnums.MessageTypes.ItemActivatedUI, this.OnItemActivated);
            EG_MessagesController<EG_MessageTriggerGameAction>.RemoveObserver((uint)GameEnums.MessageTypes.TriggerGameAction, this.OnTriggerGameAction);
            EG_MessagesController<EG_MessagePickup>.RemoveObserver((uint)GameEnums.MessageTypes.Pickup, this.OnPickupItemClbck);
            EG_MessagesController<EG_MessageObjectUsed>.RemoveObserver((uint)GameEnums.MessageTypes.GenericObjectUsed, this.OnUsedObject);

            messageCompletedMission = null;
            messageObjectiveCompleted = null;
            messageUpdateMission = null;
            base.Destroy();
        }

        /// <summary>
        /// Only the counters, the flag, the stored pickable and the working id copy are reset;
        /// pivotPointForVisual and the cached references are kept.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();
            totalItemsActivated = 0;
            completed = false;

            tmpPickable = null;

            for (int i = 0; i < objectIds.Length; ++i)
            {
                tmpObjectIds[i] = objectIds[i];
            }
        }

        

        private void OnUsedObject(EG_MessageObjectUsed message)
        {
            if (completed)
                return;

            // Only uses whose Value equals the HackedComputerUI type count, and the first listed
            // pickable must already have been picked up.
            if (message.Value != (uint)GameEnums.MessageTypes.HackedComputerUI)
                return;

            if(tmpPickable != null)
            {
                tmpPickable.EnableVisualObject(pivotPointForVisual.position);
            }
        }

        private void OnPickupItemClbck(EG_MessagePickup message)
        {
            if (completed)
                return;

            if (!message.Item)
                return;

            // Only the first listed id is treated as the pickable; pickups of other ids are
            // ignored.
            if (message.Item.GetCustomId != objectIds[0])
            {
                return;
            }

            tmpPickable = message.Item;

            // Reports the objective for objectIds[0] as done; a later pickup of the same id
            // replaces tmpPickable and posts again.
            messageObjectiveCompleted.SetData(0, objectIds[0]);
            EG_MessagesController<EG_MessageMissionObjectiveCompleted>.Post((uint)GameEnums.MessageTypes.MissionObjectiveCompleted, messageObjectiveCompleted);
        }

        private void OnItemActivated(EG_MessageItemActivated message)
        {
            if (completed)
                return;

            // Each message matches at most one slot because of the break. Example: with ids {7,
            // 9}, activating 9 zeroes slot 1 and posts count 1, activating 9 again finds no slot
            // and posts nothing, and activating 7 posts 2 and completes.
            for(int i = 0; i < tmpObjectIds.Length; ++i)
            {
                if (message.Value == tmpObjectIds[i])
                {
                    totalItemsActivated++;
                    tmpObjectIds[i] = 0;
                    messageUpdateMission.SetData(0, id, totalItemsActivated);
                    EG_MessagesController<EG_MessageUpdateMission>.Post((uint)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);                  
                    break;
                }
            } 
            // The total check runs even when nothing matched; with totalItems 0 the counts are
            // already equal, so the first activation message completes the mission.
            if(totalItems != totalItemsActivated)
            {
                return;
            }

            if(tmpPickable != null)
            {
                tmpPickable.DisableVisualObject();
            }

            messageCompletedMission.SetData(0, id, credits);
            EG_MessagesController<EG_MessageCompletedMission>.Post((uint)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);

            this.completed = true;

        }

        /// <summary>
        /// Triggers for other ids are ignored; there is no completed check, so every matching
        /// trigger adds the mission again and re-enables its objects.
        /// </summary>
        private void OnTriggerGameAction(EG_MessageTriggerGameAction messageClbck)
        {
            if (messageClbck.Id != this.id)
                return;

            // A single-item mission passes 0 as the HUD count: 3 items pass 3, while 1 item passes
            // 0.
            uint tmpTotalItems = totalItems == 1 ? 0 : totalItems;

            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(this.message), this.id, tmpTotalItems);

            // All interactables are enabled before any pickable is enabled and its objective
            // announced.
            for (int i = 0; i < objectIds.Length; ++i)
            {
                gameplayController.GetObjectsController.EnableInteractable(objectIds[i]);
            }


            for (int i = 0; i < objectIds.Length; ++i)
            {
                gameplayController.GetObjectsController.EnablePickableObject(objectIds[i]);

                EG_MessageMissionObjectiveAdded messageToAddObjectives = new EG_MessageMissionObjectiveAdded();
                messageToAddObjectives.SetData(0, objectIds[i]);
                EG_MessagesController<EG_MessageMissionObjectiveAdded>.Post((uint)GameEnums.MessageTypes.MissionObjectiveAdded, messageToAddObjectives);
            }

            // The localized new-objective heading is wrapped in the HUD's color markup and shown
            // above the localized text stored under the mission key with "Long" appended.
            string tmpMessage = "[c][00ff00ff]" + EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.NewObjective) + "[-][/c]";

            hudScreen.ShowGameMessage(tmpMessage + "\n" + EG_Singleton<EG_Core>.GetInstance().GetString( this.message + "Long" ), 0f);

            // Two seconds after the message, ShowNewMission opens the mission list.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(2f, this, (cacheAction) =>
            {
                (cacheAction.Context as MissionActivateInteractableWithPickableFromTriggerInstruction).ShowNewMission();
            });
            
        }

        private void ShowNewMission()
        {
            hudScreen.ShowMissions(true);
        }
    }
}
