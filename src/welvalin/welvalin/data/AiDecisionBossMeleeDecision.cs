/*
 * Acts as the melee boss's waiting decision, which changes state only in response to messages and
 * never from Check. When a stun for this entity starts, it moves to Action1; when the stun ends,
 * it moves to a transition chosen by the last destroyed part id. A part-destroyed message for this
 * entity records the part id and, after a 0.1 second timer, unpauses the entity and moves to
 * Action5. Both subscriptions are made in the parameter constructor and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeDecision : AiBaseDecision
    {
        private int partBossDestroyedId;

        /// <summary>
        /// Cached from the behaviour's target on the first entry and kept across later entries.
        /// </summary>
        private EntityController playerEntity;

        public AiDecisionBossMeleeDecision()
        {
        }

        public AiDecisionBossMeleeDecision(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            EG_MessagesController<EG_MessageStunned>.AddObserver((int)GameEnums.MessageTypes.Stunned, OnStunnedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (playerEntity == null)
                playerEntity = aiState.EntityBehaviour.GetTarget.GetComponent<EntityController>();

            selectedTransition = SelectedTransition.Default;
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
            EG_MessagesController<EG_MessageStunned>.RemoveObserver((int)GameEnums.MessageTypes.Stunned, OnStunnedReceived);

            base.OnDestroy();
        }

        public override void Check()
        {
        }

        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
                return;

            partBossDestroyedId = message.PartId;

            // The state change is deferred by 0.1 seconds. The callback reaches this instance
            // through the context argument and casts it back.
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.1f, this,
                cacheAction => ((AiDecisionBossMeleeDecision)cacheAction.Context).OnDelayDestroyedPart());
        }

        private void OnDelayDestroyedPart()
        {
            // Clears the entity's paused flag first, then starts the state mapped to Action5.
            aiState.EntityBehaviour.GetEntity.SetIsPaused(false);

            selectedTransition = SelectedTransition.Action5;
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }

        private void OnStunnedReceived(EG_MessageStunned message)
        {
            // Stun messages for other receivers are ignored.
            if (message.ReceiverId != aiState.EntityBehaviour.GetEntity.IGetId)
                return;

            if (message.IsActive)
            {
                selectedTransition = SelectedTransition.Action1;
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                return;
            }
            else
            {
                // Part id 0 maps to Action2, 1 to Action3 and 2 to Action4. Any other id leaves
                // selectedTransition unchanged before the state is started.
                switch (partBossDestroyedId)
                {
                    case 0:
                        selectedTransition = SelectedTransition.Action2;
                        break;
                    case 1:
                        selectedTransition = SelectedTransition.Action3;
                        break;
                    case 2:
                        selectedTransition = SelectedTransition.Action4;
                        break;
                }
            }

            // Runs on stun end only, since stun start has already changed state and returned.
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }
    }
}
