/*
 * On each entry to the state after a smash attack, picks Action2 when a random roll exceeds
 * ChanceForStun and Action1 otherwise.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterSmashAttack : AiBaseDecision
    {
        /// <summary>
        /// Parsed with the invariant culture. Because Random.value lies in 0..1, a value of 1
        /// always yields Action1 and a value of 0 almost always yields Action2.
        /// </summary>
        private readonly float chanceForStun;
        
        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterSmashAttack()
        {
        }

        public AiDecisionBossFinalLogicAfterSmashAttack(List<string> parameters) : base(parameters)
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
        
        #endregion

        private void SetAction()
        {
            // Action1 is the fallback and is replaced only when the roll beats the chance. For
            // example, with 0.25 a roll of 0.6 gives Action2.
            selectedTransition = SelectedTransition.Action1;

            if (Random.value > chanceForStun)
            {
                selectedTransition = SelectedTransition.Action2;
            }
        }
    }
}
