/*
 * Decides, after the spider tank moves, between Action1 and Action2 by counting entries on the
 * instance. The count is compared against the TimeToWait parameter, which is used here as a number
 * of entries rather than as seconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossSpiderTankAfterMoveTo : AiBaseDecision
    {
        private readonly float timeForNextAttack;
        private int timesAccumulated;

        public AiDecisionBossSpiderTankAfterMoveTo()
        {
        }

        public AiDecisionBossSpiderTankAfterMoveTo(List<string> parameters) : base(parameters)
        {
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            DoAction();
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void Check()
        {
        }

        private void DoAction()
        {
            selectedTransition = CheckTimerForActionStatus(timeForNextAttack)
                ? SelectedTransition.Action1
                : SelectedTransition.Action2;
        }

        /// <summary>
        /// Returns true and resets when the count has reached the threshold; otherwise it
        /// increments the count and returns false. With a threshold of 3, the fourth, eighth and
        /// every fourth entry after return true and get Action1, and the rest get Action2.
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
    }
}
