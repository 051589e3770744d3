/*
 * Picks between two follow-ups for the spider tank boss at random on each entry, and resets to
 * Default on exit. Check does nothing.
 */
using System;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossSpiderTankAfterActivate : AiBaseDecision
    {
        public AiDecisionBossSpiderTankAfterActivate()
        {
        }

        public AiDecisionBossSpiderTankAfterActivate(List<string> parameters) : base(parameters)
        {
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
            // A Random.value above 0.7 chooses Action2, which happens on about 30% of entries; the
            // rest get Action1.
            var action1 = UnityEngine.Random.value > 0.7f;

            selectedTransition = action1 ? SelectedTransition.Action2 : SelectedTransition.Action1;
        }
    }
}
