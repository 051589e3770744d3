/*
 * After a smash attack, picks Action1 or Action2 at random on each entry, with the split set by
 * the ChanceForStun parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterSmashAttack : AiBaseDecision
    {
        private readonly float chanceForStun;

        public AiDecisionBossMeleeLogicAfterSmashAttack()
        {
        }

        public AiDecisionBossMeleeLogicAfterSmashAttack(List<string> parameters) : base(parameters)
        {
            chanceForStun = float.Parse(this.parameters["ChanceForStun"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            SetAction();
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void Check()
        {
        }

        private void SetAction()
        {
            selectedTransition = SelectedTransition.Action1;

            // Action1 is kept unless Random.value exceeds chanceForStun. A value of 0.4 gives
            // Action1 about 40% of the time and Action2 about 60%.
            if (UnityEngine.Random.value > chanceForStun)
                selectedTransition = SelectedTransition.Action2;
        }
    }
}
