/*
 * Decision that keeps the Default transition until 0.2 seconds after its state is entered. It then
 * starts the entity's components and selects Action1 on the next Check.
 */
namespace welvalin.welvalin.data
{
    using System.Collections.Generic;
    using global::welvalin.welvalin.util;
    using global::welvalin.welvalin.core;

    [System.Serializable]
    public class AiDecisionAwake : AiBaseDecision
    {
        private bool hasEnded = false;

        public AiDecisionAwake()
        { }
        public AiDecisionAwake(List<string> parameters)
            :base(parameters)
        { }
        public override void OnEnterState()
        {
            // Reset on every entry, so each entry waits its own 0.2 seconds.
            hasEnded = false;

            base.OnEnterState();
            EG_Singleton<EG_Core>.GetInstance().StartTimer(0.2f, this, cacheAction => (cacheAction.Context as AiDecisionAwake).OnActivationEnded());
        }
        /// <summary>
        /// Check only reads the flag set by the timer callback.
        /// </summary>
        public override void Check()
        {
            if (hasEnded)
            {
                selectedTransition = AiBaseDecision.SelectedTransition.Action1;
            }
            else
            {
                selectedTransition = AiBaseDecision.SelectedTransition.Default;
            }
        }
        private void OnActivationEnded()
        {
            hasEnded = true;

            aiState.EntityBehaviour.GetEntity.StartComponents();
        }
    }
}
