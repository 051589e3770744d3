/*
 * Always picks the Action1 transition when the state is entered and resets it to Default on exit,
 * so the state that follows this one is fixed and no condition chooses it. Check does nothing.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossFinalLogicAfterStunAttack : AiBaseDecision
    {
        public AiDecisionBossFinalLogicAfterStunAttack()
        {
        }

        public AiDecisionBossFinalLogicAfterStunAttack(List<string> parameters) : base(parameters)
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
