/*
 * Always selects Action1 on entering the state and resets to Default on exit, so the state that
 * follows is fixed. Check does nothing and no parameters are read.
 */
using System;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterStunAttack : AiBaseDecision
    {
        public AiDecisionBossMeleeLogicAfterStunAttack()
        {
        }

        public AiDecisionBossMeleeLogicAfterStunAttack(List<string> parameters) : base(parameters)
        {
        }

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
    }
}
