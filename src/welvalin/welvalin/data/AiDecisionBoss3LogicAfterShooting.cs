/*
 * Counts entries after shooting and chooses Action1 once the counter reaches TimeToWait, or
 * Action2 until then. The decision is made only in OnEnterState.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    [Serializable]
    public class AiDecisionBoss3LogicAfterShooting : AiBaseDecision
    {
        private readonly float numberToWait;
        private int timesAccumulated;

        #region Constructor

        public AiDecisionBoss3LogicAfterShooting() { }

        public AiDecisionBoss3LogicAfterShooting(List<string> parameters) : base(parameters)
        {
            numberToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);          
        }

        #endregion

        #region Main Functions

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            // With TimeToWait 2: entries 1 and 2 give Action2 (counter 1, then 2), entry 3 gives
            // Action1 and resets the counter to 0, so the cycle repeats every third entry.
            if (timesAccumulated >= numberToWait)
            {
                timesAccumulated = 0;
                selectedTransition = SelectedTransition.Action1;
            } else
            {
                timesAccumulated++;
                selectedTransition = SelectedTransition.Action2;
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

        #endregion
    }
}
