/*
 * Counts entries after the spider tank shoots and mostly picks Action2. Whenever the count reaches
 * the TimeToWait parameter, that entry picks Action1 and the count restarts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossSpiderTankLogicAfterShooting : AiBaseDecision
    {
        private readonly float numberToWait;
        private int timesAccumulated;

        public AiDecisionBossSpiderTankLogicAfterShooting()
        {
        }

        public AiDecisionBossSpiderTankLogicAfterShooting(List<string> parameters) : base(parameters)
        {
            numberToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            selectedTransition = SelectedTransition.Default;

            // With a threshold of 1, entries alternate between Action2 and Action1. With 0, every
            // entry gives Action1, since the count is always reset before it can grow.
            if (timesAccumulated >= numberToWait)
            {
                timesAccumulated = 0;
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                selectedTransition = SelectedTransition.Action2;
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
