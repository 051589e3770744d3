/*
 * Holds the current state for a random time between MinTime and MaxTime. Once the entity's time in
 * the state reaches it, selects Action1 and starts the next state directly.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Esta decisión hace la transición del estado actual hacia otro una vez pasada la cantidad de tiempo en el estado actual
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionWaitState : AiBaseDecision
    {
        private readonly float timeMin;
        private readonly float timeMax;
        /// <summary>
        /// Drawn again on each entry. It is protected, so subclasses can read or change it.
        /// </summary>
        protected float randomTime;

        public AiDecisionWaitState()
        {
        }

        public AiDecisionWaitState(List<string> parameters) : base(parameters)
        {
            timeMin = float.Parse(this.parameters["MinTime"].ToString(), CultureInfo.InvariantCulture);
            timeMax = float.Parse(this.parameters["MaxTime"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // Unity's float Random.Range includes both ends. For example, MinTime 2 and MaxTime 4
            // might give 3.1.
            randomTime = Random.Range(timeMin, timeMax);
        }

        public override void Check()
        {
            if (aiState.EntityBehaviour.GetTimeInState >= randomTime)
            {
                selectedTransition = SelectedTransition.Action1;
                // Besides setting Action1, this starts the next transition state on the entity
                // behaviour right away.
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
