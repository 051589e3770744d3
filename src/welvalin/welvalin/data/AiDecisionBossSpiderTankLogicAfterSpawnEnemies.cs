/*
 * Always selects Action1 when entered after the spider tank spawns enemies and resets to Default
 * on exit. Check does nothing.
 */
using System;
using System.Collections.Generic;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossSpiderTankLogicAfterSpawnEnemies : AiBaseDecision
    {
        public AiDecisionBossSpiderTankLogicAfterSpawnEnemies()
        {
        }

        public AiDecisionBossSpiderTankLogicAfterSpawnEnemies(List<string> parameters) : base(parameters)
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
