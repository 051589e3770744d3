/*
 * Keeps the spider tank boss in its current state until a BossSecondaryAttack message arrives. It
 * then unpauses the entity, selects Action1 and starts that state at once. The subscription is
 * made in the parameter constructor and removed in OnDestroy, and Check does nothing.
 */
using System;
using System.Collections.Generic;
using welvalin.welvalin.core;
using welvalin.welvalin.data;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossSpiderTankDecision : AiBaseDecision
    {
        public AiDecisionBossSpiderTankDecision()
        {
        }

        public AiDecisionBossSpiderTankDecision(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageBossDoSecondaryAttack>.AddObserver((int)GameEnums.MessageTypes.BossSecondaryAttack, OnChangeAttackToSecondary);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageBossDoSecondaryAttack>.RemoveObserver((int)GameEnums.MessageTypes.BossSecondaryAttack, OnChangeAttackToSecondary);

            base.OnDestroy();
        }

        public override void Check()
        {
        }

        /// <summary>
        /// No entity id is compared, so any BossSecondaryAttack message that reaches this observer
        /// triggers the switch.
        /// </summary>
        private void OnChangeAttackToSecondary(EG_MessageBossDoSecondaryAttack message)
        {
            aiState.EntityBehaviour.GetEntity.SetIsPaused(false);

            selectedTransition = SelectedTransition.Action1;

            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }
    }
}
