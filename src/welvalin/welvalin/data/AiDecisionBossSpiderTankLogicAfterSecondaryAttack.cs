/*
 * Always selects Action1 when entered after the spider tank's secondary attack and resets to
 * Default on exit. No parameters are read and Check does nothing.
 */
using System;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossSpiderTankLogicAfterSecondaryAttack : AiBaseDecision
    {
        public AiDecisionBossSpiderTankLogicAfterSecondaryAttack()
        {
        }

        public AiDecisionBossSpiderTankLogicAfterSecondaryAttack(List<string> parameters) : base(parameters)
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
