/*
 * Picks the final boss's move on each entry to the state that follows closing in to smash. It
 * allows TotalAttacksSmash smashes in a row as Action1. The next entry resets that run and then
 * takes the first match in this order: Action2 when the TimeToWait entry counter is due, Action5
 * when a random roll exceeds ChanceForStun, otherwise Action3 or Action4 by the gripper last
 * reported destroyed. The part id comes from part-destroyed messages for this entity, subscribed
 * in the parameter constructor and removed in OnDestroy.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterMoveCloseToSmash : AiBaseDecision
    {
        private readonly float timeForNextAttack;
        private readonly int totalAttacksSmash;
        /// <summary>
        /// Random.value lies in 0..1, and a roll above this value gives Action5. The gripper branch
        /// is therefore reached with about this probability, so 0.3 sends about 70% of the rolled
        /// entries to Action5.
        /// </summary>
        private readonly float chanceForStun;
        /// <summary>
        /// Length of the current smash run, reset to 0 when the run ends.
        /// </summary>
        private int previousSmashAttacks;
        private int partBossDestroyedId;
        /// <summary>
        /// Entries that got past the smash run since the timer branch last returned true.
        /// </summary>
        private int timesAccumulated;

        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterMoveCloseToSmash()
        {
        }

        public AiDecisionBossFinalLogicAfterMoveCloseToSmash(List<string> parameters) : base(parameters)
        {
            totalAttacksSmash = int.Parse(this.parameters["TotalAttacksSmash"].ToString());
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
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

        #endregion

        private void SetSmashAttackAction()
        {
            // With TotalAttacksSmash 3, entries 1 to 3 give Action1 and entry 4 resets and falls
            // through. A value of 0 makes every entry fall through.
            if(previousSmashAttacks < totalAttacksSmash)
            {
                previousSmashAttacks++;
                selectedTransition = SelectedTransition.Action1;
                return;
            }
            
            previousSmashAttacks = 0;

            // The timer check comes before the roll, so no stun roll is made on an entry where the
            // timer is due.
            if (CheckTimerForActionStatus(timeForNextAttack))
            {
                selectedTransition = SelectedTransition.Action2;
                return;
            }

            // Example with ChanceForStun 0.4: a roll of 0.7 gives Action5, and a roll of 0.2 goes
            // on to the gripper switch.
            if (Random.value > chanceForStun)
            {
                selectedTransition = SelectedTransition.Action5;
                return;
            }

            // A part id other than the two grippers leaves Default.
            switch(partBossDestroyedId)
            {
                case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                    selectedTransition = SelectedTransition.Action3;
                    return;
                case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                    selectedTransition = SelectedTransition.Action4;
                    return;
            }
        }
        
        private bool CheckTimerForActionStatus(float timer)
        {
            // The counter increases only on false results, so it returns true on every
            // (TimeToWait+1)-th call. A fractional value rounds up: 1.5 returns true on the third
            // call.
            if (timesAccumulated >= timer)
            {
                timesAccumulated = 0;
                return true;
            }

            timesAccumulated++;
            return false;
        }

        #region Message Receivers
        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            // Only messages aimed at this entity update the part.
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) return;
            partBossDestroyedId = message.PartId;
        }
        #endregion
    }
}
