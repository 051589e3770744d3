/*
 * Runs once on each entry to the state that follows the final boss's secondary attack. It posts a
 * close-doors spawner message, calls OnRestoreAfterDestroyedPart on the boss's
 * FinalBossHitComponent, and picks Action1 or Action2 by the gripper last reported destroyed. The
 * hit component is found by scanning the entity's components on first entry and then cached. Part
 * observers are added in the parameter constructor and removed in OnDestroy.
 */
using System.Collections.Generic;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterSecondaryAttack : AiBaseDecision
    {
        /// <summary>
        /// Null until the first entry finds it in the entity's component list.
        /// </summary>
        private FinalBossHitComponent hitBossComponent;
        private int partBossDestroyedId;
        /// <summary>
        /// A single message object that is posted on every entry.
        /// </summary>
        private EG_MessageCloseDoorsBossSpawner messageCloseDoors = new EG_MessageCloseDoorsBossSpawner();
        
        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterSecondaryAttack()
        {
        }

        public AiDecisionBossFinalLogicAfterSecondaryAttack(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            // Its data is filled only here, so the parameterless constructor leaves the message
            // without data and without a part subscription.
            messageCloseDoors.SetData(Constants.EmptyId);
        }
        
        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            if (hitBossComponent == null)
            {
                // The scan does not stop at the first match, so the last FinalBossHitComponent
                // found is kept. If none exists the field stays null and the
                // OnRestoreAfterDestroyedPart call below throws.
                for (int i = 0; i < aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (aiState.EntityBehaviour.GetEntity.GetIComponents[i] is FinalBossHitComponent)
                    {
                        hitBossComponent = aiState.EntityBehaviour.GetEntity.GetIComponents[i] as FinalBossHitComponent;
                    }
                }
            }
            // Posted on every entry, before the hit component is restored.
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.Post((int)GameEnums.MessageTypes.CloseDoorsSpawner, messageCloseDoors);
            hitBossComponent.OnRestoreAfterDestroyedPart();
            // Any part other than the two grippers leaves Default.
            switch (partBossDestroyedId)
            {
                case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                    selectedTransition = SelectedTransition.Action1;
                    break;
                case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                    selectedTransition = SelectedTransition.Action2;
                    break;
            }
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            // Releases the reused message and the cached component before unsubscribing.
            messageCloseDoors = null;
            hitBossComponent = null;
            EG_MessagesController<EG_MessagePartBossDestroyed>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            base.OnDestroy();
        }

        public override void Check()
        {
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
