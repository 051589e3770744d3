/*
 * Picks the melee boss's move after it has chased the player, based on whether the player
 * currently has an active stun modifier and on the last destroyed boss part. The player's
 * EntityController is looked up from the behaviour's target on first entry and cached. The part id
 * is updated by a message handler registered in the parameter constructor and removed in
 * OnDestroy. Logic runs once per entry, after the transition has been reset to Default.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterMoveToChase : AiBaseDecision
    {
        private int partBossDestroyedId;

        private EntityController playerEntity;

        public AiDecisionBossMeleeLogicAfterMoveToChase()
        {
        }

        public AiDecisionBossMeleeLogicAfterMoveToChase(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (playerEntity == null)
                playerEntity = aiState.EntityBehaviour.GetTarget.GetComponent<EntityController>();

            selectedTransition = SelectedTransition.Default;

            Logic();
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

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

        private void Logic()
        {
            // A non-null StunAttr modifier on the player marks the player as stunned. That case
            // picks a part-specific transition with no randomness.
            if (playerEntity.GetData.GetAttributesController.GetActiveModifier(GameEnums.AttributeType.StunAttr) !=
                null)
            {
                // Part 1 gives Action1 and part 2 gives Action2. Part 0 or any other id keeps the
                // Default set on entry.
                switch (partBossDestroyedId)
                {
                    case 1:
                        selectedTransition = SelectedTransition.Action1;
                        break;
                    case 2:
                        selectedTransition = SelectedTransition.Action2;
                        break;
                }
            }
            else
            {
                // A Random.value above 0.5 gives Action3 for parts 1 and 2, about half the time.
                // Otherwise the same part-specific transition as in the stunned case is used, and
                // part 0 still keeps Default.
                var action1 = UnityEngine.Random.value > 0.5f;
                switch (partBossDestroyedId)
                {
                    case 1:
                        selectedTransition = action1 ? SelectedTransition.Action3 : SelectedTransition.Action1;
                        break;
                    case 2:
                        selectedTransition = action1 ? SelectedTransition.Action3 : SelectedTransition.Action2;
                        break;
                }
            }
        }

        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
                return;

            partBossDestroyedId = message.PartId;
        }
    }
}
