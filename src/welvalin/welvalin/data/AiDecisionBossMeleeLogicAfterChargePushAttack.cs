/*
 * Chooses what the melee boss does after a charge push attack. It repeats the charge a configured
 * number of times, then breaks off to a transition picked by the last destroyed boss part and
 * starts counting again. The choice is made once on each entry. The counter and part id persist
 * between entries of the same instance. The part id is updated by a message handler subscribed in
 * the parameter constructor and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterChargePushAttack : AiBaseDecision
    {
        /// <summary>
        /// Number of entries that pick Action1 before one entry picks a part-based transition,
        /// parsed with int.Parse from TotalAttacksCharge.
        /// </summary>
        private readonly int totalAttacksCharge;
        private int previousChargeAttacks;
        private int partBossDestroyedId;

        public AiDecisionBossMeleeLogicAfterChargePushAttack()
        {
        }

        public AiDecisionBossMeleeLogicAfterChargePushAttack(List<string> parameters) : base(parameters)
        {
            totalAttacksCharge = int.Parse(this.parameters["TotalAttacksCharge"].ToString());

            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            SetChargeAttackAction();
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

        private void SetChargeAttackAction()
        {
            // With a total of 2, the first and second entries choose Action1 and raise the counter
            // to 1 and 2. The third entry takes the else branch and resets to 0, so the cycle
            // repeats every three entries. A total of 0 or less sends every entry to the else
            // branch.
            if (previousChargeAttacks < totalAttacksCharge)
            {
                previousChargeAttacks++;
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                previousChargeAttacks = 0;
                // Part 1 gives Action2, part 2 gives Action3, and part 0 or any other id gives
                // Action4.
                switch (partBossDestroyedId)
                {
                    case 1:
                        selectedTransition = SelectedTransition.Action2;
                        break;
                    case 2:
                        selectedTransition = SelectedTransition.Action3;
                        break;
                    default:
                        selectedTransition = SelectedTransition.Action4;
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
