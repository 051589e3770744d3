/*
 * Selects Action1 as soon as the state is entered and resets to Default on exit. Check does
 * nothing, so no other transition is selected.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class AiDecisionBoss3LogicAfterActivate : AiBaseDecision
    {
        #region Constructor

        public AiDecisionBoss3LogicAfterActivate() { }

        public AiDecisionBoss3LogicAfterActivate(List<string> parameters) : base(parameters) { }
        #endregion

        #region Main Functions

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Action1;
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
