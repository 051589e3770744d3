/*
 * Chooses the melee boss's next move after it closes in to smash. It smashes a configured number
 * of times, then on the following entry either picks Action5 at random or picks a transition based
 * on the last destroyed boss part. The counter, the part id and the parsed limits live on the
 * instance and persist across entries. The part id is updated by a handler subscribed in the
 * parameter constructor and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterMoveCloseToSmash : AiBaseDecision
    {
        private readonly int totalAttacksSmash;
        /// <summary>
        /// Threshold for Random.value, where a roll above it chooses Action5. With 0.25, roughly
        /// three breaks in four go to Action5 and one goes to the part-based branch.
        /// </summary>
        private readonly float chanceForStun;
        private int previousSmashAttacks;
        private int partBossDestroyedId;

        public AiDecisionBossMeleeLogicAfterMoveCloseToSmash()
        {
        }

        public AiDecisionBossMeleeLogicAfterMoveCloseToSmash(List<string> parameters) : base(parameters)
        {
            totalAttacksSmash = int.Parse(this.parameters["TotalAttacksSmash"].ToString());
            chanceForStun = float.Parse(this.parameters["ChanceForStun"].ToString(), CultureInfo.InvariantCulture);

            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            SetSmashAttackAction();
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

        private void SetSmashAttackAction()
        {
            // With a limit of 3, the first three entries pick Action1 and count up to 3. The
            // fourth entry resets the counter and takes the break branch, and the cycle then
            // repeats.
            if (previousSmashAttacks < totalAttacksSmash)
            {
                previousSmashAttacks++;
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                previousSmashAttacks = 0;

                if (UnityEngine.Random.value > chanceForStun)
                {
                    selectedTransition = SelectedTransition.Action5;
                }
                else
                {
                    // Part 1 gives Action3, part 2 gives Action4, and part 0 or any other id gives
                    // Action2.
                    switch (partBossDestroyedId)
                    {
                        case 1:
                            selectedTransition = SelectedTransition.Action3;
                            break;
                        case 2:
                            selectedTransition = SelectedTransition.Action4;
                            break;
                        default:
                            selectedTransition = SelectedTransition.Action2;
                            break;
                    }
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
