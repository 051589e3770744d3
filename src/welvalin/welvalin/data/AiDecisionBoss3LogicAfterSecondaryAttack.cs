/*
 * Selects Action1 immediately on entering the state and clears it back to Default on exit. Check
 * is empty, so the state that follows a secondary attack is always the one reached through the
 * Action1 transition.
 */
namespace welvalin.welvalin.data
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class AiDecisionBoss3LogicAfterSecondaryAttack : AiBaseDecision
    {
        #region Constructor

        public AiDecisionBoss3LogicAfterSecondaryAttack() { }

        public AiDecisionBoss3LogicAfterSecondaryAttack(List<string> parameters) : base(parameters) { }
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
