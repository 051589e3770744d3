/*
 * Tracks missions in which the player must activate a set of interactable objects. Each class
 * reads an id, credits, an item count and ObjId1..ObjIdN from its parameters, and listens for
 * item-activated messages. Each listed object counts once. On each match it posts a progress
 * update, and once all are matched it posts a completion message carrying the credits, after which
 * CheckInstruction reports true. ExecuteInstruction returns at once and fires the stored
 * completion callback after a short timer, while matching continues in the background. One variant
 * waits for a trigger game action with its id before showing the mission and enabling its objects;
 * the other two do this when executed, on the main or the secondary mission list.
 */
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// A mission that stays dormant until a trigger action with the matching Id arrives. The
    /// trigger registers the mission on the HUD and enables its objects. It completes once each
    /// of its TotalItems object ids has been matched by an activation message.
    /// </summary>
    [System.Serializable]
    public class MissionActivateInteractableFromTriggerInstruction : Instruction
    {
        /// <summary>
        /// Scene references resolved by Init; both must be set before a trigger arrives, because
        /// OnTriggerGameAction uses them without checks.
        /// </summary>
        private GameplayController gameplayController;
        /// <summary>
        /// Number of listed slots matched so far; the mission completes when this equals
        /// totalItems.
        /// </summary>
        private uint totalItemsActivated;
        private readonly uint totalItems;
        private readonly uint id;
        private readonly uint credits;
        private readonly string message;
        private readonly uint[] objectIds;
        /// <summary>
        /// Parallel to objectIds: entry i turns true when objectIds[i] is matched, and OnRestart
        /// clears every entry.
        /// </summary>
        private bool[] itemActivated;
        private bool completed = false;
        private GameHudScreen hudScreen;

        /// <summary>
        /// Message objects are created once and reused for every post, with SetData overwriting
        /// their fields before each one; Destroy sets them to null.
        /// </summary>
        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();
        private EG_MessageUpdateMission messageUpdateMission = new EG_MessageUpdateMission();
        private EG_MessageMissionObjectiveCompleted messageObjectiveCompleted = new EG_MessageMissionObjectiveCompleted();

        public MissionActivateInteractableFromTriggerInstruction() { }

        /// <summary>
        /// Observers are added here rather than in ExecuteInstruction, so activation and trigger
        /// messages are handled from construction until Destroy. uint.Parse throws FormatException
        /// for a value that is not a non-negative integer. Example: TotalItems 3 reads ObjId1,
        /// ObjId2 and ObjId3 into slots 0 to 2.
        /// </summary>
        public MissionActivateInteractableFromTriggerInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageItemActivated>.AddObserver((int)GameEnums.MessageTypes.ItemActivatedUI, OnItemActivated);
            EG_MessagesController<EG_MessageTriggerGameAction>.AddObserver((int)GameEnums.MessageTypes.TriggerGameAction, OnTriggerGameAction);
            id = uint.Parse(this.parameters["Id"].ToString());
            credits = uint.Parse(this.parameters["Credits"].ToString());
            totalItems = uint.Parse(this.parameters["TotalItems"].ToString());
            message = this.parameters["Mission"].ToString();
            completed = false;

            objectIds = new uint[totalItems];
            itemActivated = new bool[totalItems];
            for (int i = 0; i < totalItems; i++)
            {
                objectIds[i] = uint.Parse(this.parameters["ObjId" + (i + 1)].ToString());
            }
        }

        public override void Init()
        {
            // The unary ! uses Unity's object test, so each reference is looked up again only when
            // it is unset or destroyed. The current scene's GameplayController is preferred, with
            // a scene-wide search as fallback.
            if (!gameplayController) { var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
                if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; } else { gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>(); } }
            if (!hudScreen) { hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>(); }
        }

        /// <summary>
        /// Invokes the stored completion callback at most once: the field is cleared after the
        /// call, so later calls do nothing until it is set again.
        /// </summary>
        public override void ExecuteStoredResults()
        {
            if (onCompleteInstruction != null)
            {
                onCompleteInstruction(this);
                onCompleteInstruction = null;
            }
        }

        /// <summary>
        /// True only after OnItemActivated has matched every slot, and false again after OnRestart.
        /// </summary>
        public override bool CheckInstruction()
        {
            return completed;
        }

        /// <summary>
        /// Nothing is shown or enabled here; the mission waits for OnTriggerGameAction. After 0.06
        /// seconds the timer hands this instance back as Context, and the lambda casts it to call
        /// ExecuteStoredResults, so the callback fires while the mission itself stays open.
        /// </summary>
        public override bool ExecuteInstruction()
        {
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, cacheAction => { ((MissionActivateInteractableFromTriggerInstruction)cacheAction.Context).ExecuteStoredResults(); });
            return true;
        }

        /// <summary>
        /// Both observers are removed before the message objects are nulled, so the handlers that
        /// use those objects are no longer called.
        /// </summary>
        public override void Destroy()
        {
            EG_MessagesController<EG_MessageItemActivated>.RemoveObserver((int)GameEnums.MessageTypes.ItemActivatedUI, OnItemActivated);
            EG_MessagesController<EG_MessageTriggerGameAction>.RemoveObserver((int)GameEnums.MessageTypes.TriggerGameAction, OnTriggerGameAction);
            messageObjectiveCompleted = null;
            messageCompletedMission = null;
            messageUpdateMission = null;
            base.Destroy();
        }

        /// <summary>
        /// Resets progress so the same ids can be matched again. The observers stay registered, so
        /// a later trigger with the matching Id adds the mission again.
        /// </summary>
        public override void OnRestart()
        {
            base.OnRestart();
            totalItemsActivated = 0;
            completed = false;
            if (itemActivated != null) { System.Array.Clear(itemActivated, 0, itemActivated.Length); }
        }

        private void OnItemActivated(EG_MessageItemActivated message)
        {
            // Messages that arrive after completion are ignored, so the completion message is
            // posted once per run.
            if (completed) { return; }
            // Matched slots are marked in itemActivated, so activating the same object again is
            // not counted again.
            for (int i = 0; i < objectIds.Length; i++)
            {
                // Only an unmatched slot holding the activated value counts, and break stops after
                // the first one, so one message matches one slot. An id listed twice needs two
                // activations.
                if (message.Value == objectIds[i] && !itemActivated[i])
                {
                    itemActivated[i] = true;
                    totalItemsActivated++;
                    
                    // A single-item mission posts 0 as the count, matching the 0 item total that
                    // OnTriggerGameAction gives the HUD for it. Otherwise the running count is
                    // sent, for example 2 after the second of three items.
                    if (totalItems == 1) {
                        messageUpdateMission.SetData(0, id, 0);
                    } else {
                        messageUpdateMission.SetData(0, id, totalItemsActivated);
                    }
                    EG_MessagesController<EG_MessageUpdateMission>.Post((int)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);

                    messageObjectiveCompleted.SetData(0, message.Value);
                    EG_MessagesController<EG_MessageMissionObjectiveCompleted>.Post((int)GameEnums.MessageTypes.MissionObjectiveCompleted, messageObjectiveCompleted);
                    break;
                }
            }
            // Reached for every message, matched or not. With TotalItems 0 the counts are already
            // equal, so the first activation message of any value completes the mission.
            if (totalItems != totalItemsActivated)
            {
                return;
            }
            // Posts the mission id with its credits, then sets completed so CheckInstruction
            // returns true.
            messageCompletedMission.SetData(0, id, credits);
            EG_MessagesController<EG_MessageCompletedMission>.Post((int)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);
            completed = true;
        }

        private void OnTriggerGameAction(EG_MessageTriggerGameAction messageClbck)
        {
            // Triggers carrying any other id are ignored.
            if (messageClbck.Id != id)
            {
                return;
            }
            // A single-item mission is added with 0 items: TotalItems 1 gives 0, and TotalItems 4
            // gives 4.
            uint tmpTotalItems = totalItems==1? 0 : totalItems;
            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(message), id, tmpTotalItems);
            for (int i = 0; i < objectIds.Length; i++)
            {
                gameplayController.GetObjectsController.EnableInteractable(objectIds[i]);
                // A new objective-added message is created for each object instead of reusing a
                // field.
                EG_MessageMissionObjectiveAdded messageMissionAdded = new EG_MessageMissionObjectiveAdded();
                messageMissionAdded.SetData(0, objectIds[i]);
                EG_MessagesController<EG_MessageMissionObjectiveAdded>.Post((int)GameEnums.MessageTypes.MissionObjectiveAdded, messageMissionAdded);
            }
            // The heading is the localized NewObjective string wrapped in the green color code and
            // the closing tags; the body is the localized text stored under the Mission key plus
            // "Long".
            string strNewMission = Constants.GreenColor + EG_Singleton<EG_Core>.GetInstance().GetString(Constants.NakedStrings.NewObjective) + "[-][/c]";
            hudScreen.ShowGameMessage(strNewMission + "\n" + EG_Singleton<EG_Core>.GetInstance().GetString(message + "Long"), 0.5f);
            // After 1 second the mission list is opened through ShowNewMission, with this instance
            // again passed as the timer Context.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(1f, this, cacheAction => { ((MissionActivateInteractableFromTriggerInstruction)cacheAction.Context).ShowNewMission(); });
        }

        private void ShowNewMission()
        {
            hudScreen.ShowMissions(true);
        }
    }

    /// <summary>
    /// Activate-interactable mission that appears on the main HUD list and enables its objects as
    /// soon as it is executed, then completes once each listed object id has been activated.
    /// </summary>
    [System.Serializable]
    public class MissionActivateInteractableInstruction : Instruction
    {
        private GameplayController gameplayController;
        private uint totalItemsActivated;
        private readonly uint totalItems;
        private readonly uint id;
        private readonly uint credits;
        private readonly string message;
        private readonly uint[] objectIds;
        /// <summary>
        /// Working copy of objectIds: a matched entry is set to 0 so it cannot match again, and
        /// OnRestart copies objectIds back.
        /// </summary>
        private uint[] tmpObjectIds;
        private bool completed = false;
        private GameHudScreen hudScreen;

        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();
        private EG_MessageUpdateMission messageUpdateMission = new EG_MessageUpdateMission();

        public MissionActivateInteractableInstruction() { }

        public MissionActivateInteractableInstruction(List<string> parameters) : base(parameters)
        {
            // Only the activation observer is added, with no trigger, so ExecuteInstruction starts
            // the mission. Parameter keys and parsing follow the triggered variant; for example,
            // TotalItems 2 reads ObjId1 and ObjId2.
            EG_MessagesController<EG_MessageItemActivated>.AddObserver((int)GameEnums.MessageTypes.ItemActivatedUI, OnItemActivated);
            id = uint.Parse(this.parameters["Id"].ToString());
            credits = uint.Parse(this.parameters["Credits"].ToString());
            totalItems = uint.Parse(this.parameters["TotalItems"].ToString());
            message = this.parameters["Mission"].ToString();
            completed = false;

            objectIds = new uint[totalItems];
            tmpObjectIds = new uint[totalItems];
            for (int i = 0; i < totalItems; i++)
            {
                objectIds[i] = uint.Parse(this.parameters["ObjId" + (i + 1)].ToString());
                tmpObjectIds[i] = objectIds[i];
            }
        }

        public override void Init()
        {
            // Looks references up only when they are unset or destroyed, preferring the current
            // scene's controller.
            if (!gameplayController) { var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
                if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; } else { gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>(); } }
            if (!hudScreen) { hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>(); }
        }

        public override void ExecuteStoredResults()
        {
            if (onCompleteInstruction != null)
            {
                onCompleteInstruction(this);
                onCompleteInstruction = null;
            }
        }

        public override bool CheckInstruction()
        {
            return completed;
        }

        public override bool ExecuteInstruction()
        {
            // Registers the mission with 0 items when TotalItems is 1 and enables each listed
            // interactable. It then fires the completion callback after 0.06 seconds while
            // matching goes on through OnItemActivated.
            uint tmpTotalItems = totalItems==1 ? 0 : totalItems;
            hudScreen.AddMission(EG_Singleton<EG_Core>.GetInstance().GetString(message), id, tmpTotalItems);
            for (int i = 0; i < objectIds.Length; i++)
            {
                gameplayController.GetObjectsController.EnableInteractable(objectIds[i]);
            }
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, cacheAction => { ((MissionActivateInteractableInstruction)cacheAction.Context).ExecuteStoredResults(); });
            return true;
        }

        public override void Destroy()
        {
            // Only the observer is removed; the message objects stay set.
            EG_MessagesController<EG_MessageItemActivated>.RemoveObserver((int)GameEnums.MessageTypes.ItemActivatedUI, OnItemActivated);
            base.Destroy();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            totalItemsActivated = 0;
            completed = false;
            // Restores every working slot from objectIds so all ids can be matched again.
            for (int i = 0; i < objectIds.Length; i++)
            {
                tmpObjectIds[i] = objectIds[i];
            }
        }

        private void OnItemActivated(EG_MessageItemActivated message)
        {
            if (completed) { return; }
            // A match zeroes the slot and break stops the scan, so one message counts one slot.
            // The running count is posted as it is, with no special case for one item: a
            // single-item mission posts 1.
            for (int i = 0; i < tmpObjectIds.Length; i++)
            {
                if (message.Value == tmpObjectIds[i])
                {
                    totalItemsActivated++;
                    tmpObjectIds[i] = 0;
                    messageUpdateMission.SetData(0, id, totalItemsActivated);
                    EG_MessagesController<EG_MessageUpdateMission>.Post((int)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);
                    break;
                }
            }
            // With TotalItems 0, any activation message completes the mission, since both counts
            // are 0.
            if (totalItems != totalItemsActivated)
            {
                return;
            }
            
            messageCompletedMission.SetData(0, id, credits);
            EG_MessagesController<EG_MessageCompletedMission>.Post((int)GameEnums.MessageTypes.MissionCompletedUI, messageCompletedMission);
            completed = true;
        }
    }

    /// <summary>
    /// Same flow as MissionActivateInteractableInstruction, except that the mission goes on the
    /// HUD's secondary list and its completion is posted as MissionSecondaryCompletedUI.
    /// </summary>
    [System.Serializable]
    public class MissionActivateInteractableSecondaryInstruction : Instruction
    {
        private GameplayController gameplayController;
        private uint totalItemsActivated;
        private readonly uint totalItems;
        private readonly uint id;
        private readonly uint credits;
        private readonly string message;
        private readonly uint[] objectIds;
        private uint[] tmpObjectIds;
        private bool completed = false;
        private GameHudScreen hudScreen;

        private EG_MessageCompletedMission messageCompletedMission = new EG_MessageCompletedMission();
        private EG_MessageUpdateMission messageUpdateMission = new EG_MessageUpdateMission();

        public MissionActivateInteractableSecondaryInstruction() { }

        public MissionActivateInteractableSecondaryInstruction(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageItemActivated>.AddObserver((int)GameEnums.MessageTypes.ItemActivatedUI, OnItemActivated);
            id = uint.Parse(this.parameters["Id"].ToString());
            credits = uint.Parse(this.parameters["Credits"].ToString());
            totalItems = uint.Parse(this.parameters["TotalItems"].ToString());
            message = this.parameters["Mission"].ToString();
            completed = false;

            objectIds = new uint[totalItems];
            tmpObjectIds = new uint[totalItems];
            // TotalItems n reads ObjId1 to ObjIdn and copies each one into tmpObjectIds.
            for (int i = 0; i < totalItems; i++)
            {
                objectIds[i] = uint.Parse(this.parameters["ObjId" + (i + 1)].ToString());
                tmpObjectIds[i] = objectIds[i];
            }

        }

        public override void Init()
        {
            if (!gameplayController) { var cachedGameplayScene = EG_Singleton<EG_Core>.GetInstance().CurrentScene as GameplayScene;
                if (cachedGameplayScene != null) { gameplayController = cachedGameplayScene.GameplayController; } else { gameplayController = UnityEngine.Object.FindObjectOfType<GameplayController>(); } }
            if (!hudScreen) { hudScreen = EG_Singleton<EG_Core>.GetInstance().GetScreen<GameHudScreen>(); }
        }

        public override void ExecuteStoredResults()
        {
            if (onCompleteInstruction != null)
            {
                onCompleteInstruction(this);
                onCompleteInstruction = null;
            }
        }

        public override bool CheckInstruction()
        {
            return completed;
        }

        /// <summary>
        /// Adds the secondary mission, with 0 items when TotalItems is 1, and enables each listed
        /// interactable. It then fires the completion callback after 0.06 seconds.
        /// </summary>
        public override bool ExecuteInstruction()
        {
            uint tmpTotalItems = totalItems == 1 ? 0 : totalItems;
            hudScreen.AddSecondaryMission(EG_Singleton<EG_Core>.GetInstance().GetString(message), id, tmpTotalItems);
            for (int i = 0; i < objectIds.Length; i++)
            {
                gameplayController.GetObjectsController.EnableInteractable(objectIds[i]);
            }
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.06f, this, cacheAction => { ((MissionActivateInteractableSecondaryInstruction)cacheAction.Context).ExecuteStoredResults(); });
            return true;
        }

        public override void Destroy()
        {
            EG_MessagesController<EG_MessageItemActivated>.RemoveObserver((int)GameEnums.MessageTypes.ItemActivatedUI, OnItemActivated);
            base.Destroy();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            totalItemsActivated = 0;
            completed = false;
            for (int i = 0; i < objectIds.Length; i++)
            {
                tmpObjectIds[i] = objectIds[i];
            }
        }

        private void OnItemActivated(EG_MessageItemActivated message)
        {
            if (completed) { return; }
            for (int i = 0; i < tmpObjectIds.Length; i++)
            {
                // Zeroing the matched slot keeps a repeated activation of the same object from
                // counting twice.
                if (message.Value == tmpObjectIds[i])
                {
                    totalItemsActivated++;
                    tmpObjectIds[i] = 0;
                    messageUpdateMission.SetData(0, id, totalItemsActivated);
                    EG_MessagesController<EG_MessageUpdateMission>.Post((int)GameEnums.MessageTypes.MissionUpdateUI, messageUpdateMission);
                    break;
                }
            }
            if (totalItems != totalItemsActivated)
            {
                return;
            }

            messageCompletedMission.SetData(0, id, credits);
            // Uses the secondary completion message type, unlike the other two mission classes.
            EG_MessagesController<EG_MessageCompletedMission>.Post((int)GameEnums.MessageTypes.MissionSecondaryCompletedUI, messageCompletedMission);
            completed = true;
        }
    }
}
