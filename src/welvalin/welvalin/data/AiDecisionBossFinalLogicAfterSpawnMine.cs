/*
 * Runs the final boss's wait-then-continue state that follows a spawn. On entry it starts a single
 * TimeToWait timer unless one is already pending. When the timer fires, it posts a stop message
 * for the in-phase effect, restarts the hit component, posts close-doors and transitions by
 * destroyed part. The FinalBossHitComponent and the "TakeAction" AiDecisionBossFinalDecision are
 * cached on entry, and the latter's handler id is copied each time. Exiting stops the timer, so
 * leaving early skips the callback.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterSpawnMine : AiBaseDecision
    {
        /// <summary>
        /// Delay for StartTimerId, parsed with the invariant culture.
        /// </summary>
        private readonly float timeToWait;
        private int partBossDestroyedId;
        /// <summary>
        /// Id of the timer started in OnEnterState, kept for OnExitState.
        /// </summary>
        private uint timerId;

        private bool returningToStateAfterSpawnEnemies;
        /// <summary>
        /// Copied again on every entry, so a SetHandlerId call made between entries is used.
        /// </summary>
        private int handlerEffectId;

        private FinalBossHitComponent hitBossComponent;
        /// <summary>
        /// Resolved once by state and type name. If the found decision has another type, the as
        /// cast yields null and the GetHandlerId read throws.
        /// </summary>
        private AiDecisionBossFinalDecision aiDecisionBossFinalDecision;

        /// <summary>
        /// Both messages are allocated once and reused. The stop-effect message gets fresh data
        /// before each post.
        /// </summary>
        private EG_MessageStopFX messageStopFX = new EG_MessageStopFX();
        private EG_MessageCloseDoorsBossSpawner messageCloseDoors = new EG_MessageCloseDoorsBossSpawner();
        
        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterSpawnMine()
        {
        }

        public AiDecisionBossFinalLogicAfterSpawnMine(List<string> parameters) : base(parameters)
        {
            // Only this constructor sets the close-doors data and adds the part observer.
            messageCloseDoors.SetData(Constants.EmptyId);
            timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            if (hitBossComponent == null)
            {
                // The loop has no break, so the last matching component is kept. Without one the
                // field stays null and the callback's IStart call throws.
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is FinalBossHitComponent)
                    {
                        hitBossComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as FinalBossHitComponent;
                    }
                }
            }
            if (aiDecisionBossFinalDecision == null)
            {
                aiDecisionBossFinalDecision = aiState.EntityBehaviour.GetDecision("TakeAction", "AiDecisionBossFinalDecision") as AiDecisionBossFinalDecision;
            }
            handlerEffectId = aiDecisionBossFinalDecision.GetHandlerId;
            
            // This flag stops a second timer from being started if the state is re-entered while
            // one is pending. The flag is cleared when the callback runs or the state is left.
            if (!returningToStateAfterSpawnEnemies)
            {
                returningToStateAfterSpawnEnemies = true;
                // The callback receives this instance as Context and casts it back to call
                // DoActionAfterSpawnEnemies.
                timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToWait, this,
                    cacheAction => { (cacheAction.Context as AiDecisionBossFinalLogicAfterSpawnMine).DoActionAfterSpawnEnemies(); });
            }
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;
            // Stopping the timer here also clears the flag, so a later entry starts a new timer.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            returningToStateAfterSpawnEnemies = false;
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            base.OnDestroy();
        }

        public override void Check()
        {
            
        }
        
        #endregion

        #region Private Methods

        private void DoActionAfterSpawnEnemies()
        {
            // Uses the BossInPhaseFX type and the handler id copied from the final decision on
            // entry.
            messageStopFX.SetData((int) GameEnums.MessageTypes.BossInPhaseFX, handlerEffectId);
            EG_MessagesController<EG_MessageStopFX>.Post((int)GameEnums.MessageTypes.StopFx, messageStopFX);
            hitBossComponent.IStart();
            // Cleared before the transition, so a return to this state through StartWithState can
            // start a new timer.
            returningToStateAfterSpawnEnemies = false;
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.Post((int)GameEnums.MessageTypes.CloseDoorsSpawner, messageCloseDoors);
            // BODY gives Action1, LEFT_GRIPPER gives Action2 and RIGHT_GRIPPER gives Action3. Any
            // other id keeps Default.
            switch (partBossDestroyedId)
            {
                case (int) FinalBossDestructibleParts.BODY:
                    selectedTransition = SelectedTransition.Action1;
                    break;
                case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                    selectedTransition = SelectedTransition.Action2;
                    break;
                case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                    selectedTransition = SelectedTransition.Action3;
                    break;
            }
            // Always called, so with no matching part the transition is taken with Default.
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }
        #endregion
        #region Message Receivers
        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) return;
            partBossDestroyedId = message.PartId;
        }
        #endregion
    }
}
