/*
 * Picks the final boss's move on each entry to the state that follows its move to the third part,
 * and subscribes to no messages. The TimeToWait entry counter is checked first and gives Action1
 * when due. Otherwise up to TotalAttacksCharge entries give Action2, and the entry after that run
 * resets the count and gives Action3. Both counters persist across entries.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterMoveToThirdPart : AiBaseDecision
    {
        private readonly float timeForNextAttack;
        private readonly int totalAttacksCharge;
        private int previousChargeAttacks;
        private int timesAccumulated;
        
        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterMoveToThirdPart()
        {
        }

        public AiDecisionBossFinalLogicAfterMoveToThirdPart(List<string> parameters) : base(parameters)
        {
            totalAttacksCharge = int.Parse(this.parameters["TotalAttacksCharge"].ToString());
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            SetAttackAction();
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;
            base.OnExitState();
        }

        public override void Check()
        {
        }

        #endregion

        /// <summary>
        /// Runs on every entry, so the count includes entries that end in a charge.
        /// </summary>
        private bool CheckTimerForActionStatus(float timer)
        {
            if (timesAccumulated >= timer)
            {
                timesAccumulated = 0;
                return true;
            }

            timesAccumulated++;
            return false;
        }

        private void SetAttackAction()
        {
            // Example with TimeToWait 1 and TotalAttacksCharge 2: successive entries give Action2,
            // Action1, Action2, Action1, Action3, Action1, because the timer is due on every
            // second entry.
            if (CheckTimerForActionStatus(timeForNextAttack))
            {
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            if (previousChargeAttacks < totalAttacksCharge)
            {
                previousChargeAttacks++;
                selectedTransition = SelectedTransition.Action2;
                return;
            }
            
            // Every path through this method sets a transition, so no entry ends with Default.
            previousChargeAttacks = 0;
            selectedTransition = SelectedTransition.Action3;
        }
    }
}
