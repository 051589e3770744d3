/*
 * Switches the melee boss between repeating its after-shooting follow-up and breaking off, by
 * counting entries on the instance. Most entries pick Action1. Each time the count reaches the
 * threshold read from TimeToWait, that entry picks Action2 and the count restarts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterShooting : AiBaseDecision
    {
        private readonly float numberToWait;
        private int timesAccumulated;

        public AiDecisionBossMeleeLogicAfterShooting()
        {
        }

        public AiDecisionBossMeleeLogicAfterShooting(List<string> parameters) : base(parameters)
        {
            numberToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            selectedTransition = SelectedTransition.Action1;

            // With a threshold of 2, the first two entries see counts 0 and 1 and pick Action1.
            // The third sees 2, picks Action2 and resets, so Action2 comes every third entry.
            if (timesAccumulated >= numberToWait)
            {
                timesAccumulated = 0;
                selectedTransition = SelectedTransition.Action2;
            }
            else
            {
                selectedTransition = SelectedTransition.Action1;
                timesAccumulated++;
            }
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void Check()
        {
        }
    }
}
