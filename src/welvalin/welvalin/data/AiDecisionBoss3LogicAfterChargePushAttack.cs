/*
 * Decides what follows a charge push attack. The first TotalAttacksCharge entries repeat the
 * charge with Action1. The next entry resets that count and picks Action3 or Action2, depending on
 * a second counter gated by TimeToWait. The choice is made once, in OnEnterState; Check is empty.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    [Serializable]
    public class AiDecisionBoss3LogicAfterChargePushAttack : AiBaseDecision
    {
        private readonly float timeForNextAttack;
        private readonly int totalAttacksCharge;
        private int previousChargeAttacks;
        private int timesAccumulated;

        #region Constructor

        public AiDecisionBoss3LogicAfterChargePushAttack() { }

        public AiDecisionBoss3LogicAfterChargePushAttack(List<string> parameters) : base(parameters)
        {
            // TotalAttacksCharge is parsed with the current culture, while TimeToWait uses the
            // invariant culture and so expects a dot as decimal separator.
            totalAttacksCharge = int.Parse(this.parameters["TotalAttacksCharge"].ToString());
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(),CultureInfo.InvariantCulture);        
        }
        #endregion

        #region Main Functions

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

        public override void Check()
        {
        }

        #endregion

        #region Auxiliar Functions

        /// <summary>
        /// Example with TotalAttacksCharge 3 and TimeToWait 1: entries 1 to 3 give Action1, entry 4
        /// gives Action2 (timer 0 to 1), entries 5 to 7 give Action1, and entry 8 gives Action3
        /// with the timer reset to 0.
        /// </summary>
        private void SetChargeAttackAction()
        {
            if (previousChargeAttacks < totalAttacksCharge)
            {
                previousChargeAttacks++;
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                previousChargeAttacks = 0;
                if(CheckTimerForActionStatus(timeForNextAttack))
                {
                    selectedTransition = SelectedTransition.Action3;
                }
                else
                {
                    selectedTransition = SelectedTransition.Action2;
                }
            }
        }

        private bool CheckTimerForActionStatus(float timer)
        {
            // An integer count is compared with a float, so a TimeToWait of 1.5 behaves like 2;
            // with >= this returns true on every (TimeToWait+1)th call.
            if (timesAccumulated >= timer)
            {
                timesAccumulated = 0;
                return true;
            }
            else
            {
                timesAccumulated++;
                return false;
            }
        }

        #endregion
    }
}
