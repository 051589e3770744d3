/*
 * Acts as the final boss's decision that other decisions look up under "TakeAction", and it
 * changes state only from incoming messages, since Check is empty. The parameter constructor
 * subscribes to part-destroyed and stunned messages, and OnDestroy removes both subscriptions.
 * Each handler ignores messages meant for other entities. When a part is destroyed, its id is
 * remembered and a 0.1 timer later unpauses the entity and moves it through Action5. A stun
 * message moves it through Action1 while the stun is active, or through Action2 to Action4 by
 * remembered part when the stun ends. It also stores an effect handler id that the AfterSpawn
 * decisions copy.
 */
using System.Collections.Generic;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalDecision : AiBaseDecision
    {
        /// <summary>
        /// Part id from the last part-destroyed message for this entity. It is kept across state
        /// entries and picks the branch when a stun ends.
        /// </summary>
        private int partBossDestroyedId;
        /// <summary>
        /// Id of the delayed-part timer, kept so OnExitState can stop it. Each new part-destroyed
        /// message overwrites it.
        /// </summary>
        private uint timerId;

        /// <summary>
        /// Filled through SetHandlerId and read by the AfterSpawn decisions, which fetch this
        /// instance by name. It stays 0 until set.
        /// </summary>
        private int handlerEffectId;

        public int GetHandlerId => handlerEffectId;

        public void SetHandlerId(int id) => handlerEffectId = id;

        #region AiDecision Methods

        /// <summary>
        /// Adds no observers, so an instance built this way never reacts to part or stun messages.
        /// Only the parameter constructor subscribes.
        /// </summary>
        public AiDecisionBossFinalDecision()
        {
        }

        public AiDecisionBossFinalDecision(List<string> parameters) : base (parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            EG_MessagesController<EG_MessageStunned>.AddObserver((int)GameEnums.MessageTypes.Stunned, OnStunnedByAmmoReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;
            // Stops the 0.1 timer started by OnPartBossDestroyedReceived, so a part destroyed just
            // before leaving does not trigger the Action5 transition afterwards.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            base.OnExitState();
        }
        
        public override void OnDestroy()
        {
            // Removes the same two handler methods that the parameter constructor added.
            EG_MessagesController<EG_MessagePartBossDestroyed>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            EG_MessagesController<EG_MessageStunned>.RemoveObserver((int)GameEnums.MessageTypes.Stunned, OnStunnedByAmmoReceived);
            base.OnDestroy();
        }

        /// <summary>
        /// Empty because this decision changes state only from the message handlers, not by
        /// polling.
        /// </summary>
        public override void Check()
        {
            
        }

        #endregion 

        #region Message Receivers
        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            // Part messages reach every subscriber, so only those whose TargetId equals this
            // entity's id are used.
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) return;
            partBossDestroyedId = message.PartId;
            // The lambda gets this instance back as Context and casts it, so OnDelayDestroyedPart
            // runs on the same object after the 0.1 delay.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(0.1f, this,
                cacheAction => { (cacheAction.Context as AiDecisionBossFinalDecision).OnDelayDestroyedPart(); });
        }

        private void OnDelayDestroyedPart()
        {
            // The paused flag is cleared first. Action5 must be set before StartWithState runs,
            // because GetNextStateToTransition is derived from selectedTransition.
            aiState.EntityBehaviour.GetEntity.SetIsPaused(false);
            selectedTransition = SelectedTransition.Action5;
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }

        private void OnStunnedByAmmoReceived(EG_MessageStunned message)
        {
            if (message.ReceiverId != aiState.EntityBehaviour.GetEntity.IGetId) return;
            // IsActive true means a stun has started, which gives Action1 whatever parts are
            // destroyed.
            if (message.IsActive)
            {
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                // When the stun ends, BODY gives Action2, LEFT_GRIPPER gives Action3 and
                // RIGHT_GRIPPER gives Action4. Any other id leaves selectedTransition as it was,
                // for example Default from OnEnterState.
                switch (partBossDestroyedId)
                {
                    case (int) FinalBossDestructibleParts.BODY:
                        selectedTransition = SelectedTransition.Action2;
                        break;
                    case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                        selectedTransition = SelectedTransition.Action3;
                        break;
                    case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                        selectedTransition = SelectedTransition.Action4;   
                        break;
                }
            }
            // Runs for every stun message addressed to this entity, even when the part id matched
            // no case.
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }
        #endregion
    }
}
