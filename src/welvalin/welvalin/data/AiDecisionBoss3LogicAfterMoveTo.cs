/*
 * After a move, picks Action1 once every few entries and Action2 otherwise, using a counter
 * measured against TimeToWait. The choice is made on entry, and Check is empty.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    [Serializable]
    public class AiDecisionBoss3LogicAfterMoveTo : AiBaseDecision
    {
        private readonly float timeForNextAttack;
        private int timesAccumulated;

        #region Constructor

        public AiDecisionBoss3LogicAfterMoveTo() { }

        public AiDecisionBoss3LogicAfterMoveTo(List<string> parameters) : base(parameters)
        {
            // Parsed with the invariant culture, so the value needs a dot as decimal separator.
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);          
        }

        #endregion

        #region Main Functions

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

        #endregion

        #region Auxiliar Functions

        private void DoAction()
        {
            selectedTransition = CheckTimerForActionStatus(timeForNextAttack) ? SelectedTransition.Action1 : SelectedTransition.Action2;
        }

        private bool CheckTimerForActionStatus(float timer)
        {
            // Strict greater-than: with TimeToWait 2, the counter goes 0, 1, 2 and returns false
            // each time, then the fourth call sees 3 > 2, returns true and resets, so true comes
            // on every fourth call.
            if (timesAccumulated > timer)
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
