/*
 * Keeps the boss in a state whose exit is chosen only by broadcast messages, since Check is empty.
 * The parameterised constructor registers observers for stun and secondary-attack messages and
 * OnDestroy removes them, so they remain registered across entries and exits of the state. Each
 * handler ignores messages about other entities, sets a transition and starts the next state at
 * once.
 */
namespace welvalin.welvalin.data
{
    using global::welvalin.welvalin.game;
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class AiDecisionBoss3Decision : AiBaseDecision
    {
        #region Constructor

        public AiDecisionBoss3Decision() { }

        /// <summary>
        /// The parameterless constructor registers no observers.
        /// </summary>
        public AiDecisionBoss3Decision(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageStunned>.AddObserver((int)GameEnums.MessageTypes.Stunned, OnStunnedReceived);
            EG_MessagesController<EG_MessageBossDoSecondaryAttack>.AddObserver((int)GameEnums.MessageTypes.BossSecondaryAttack, OnChangeAttackToSecondary);            
        }

        #endregion

        #region Main Functions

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
            EG_MessagesController<EG_MessageStunned>.RemoveObserver((int)GameEnums.MessageTypes.Stunned, OnStunnedReceived);
            EG_MessagesController<EG_MessageBossDoSecondaryAttack>.RemoveObserver((int)GameEnums.MessageTypes.BossSecondaryAttack, OnChangeAttackToSecondary);
            base.OnDestroy();
        }

        public override void Check()
        {
        }

        #endregion

        #region Auxiliar Functions

        private void OnStunnedReceived(EG_MessageStunned message)
        {
            // Stun messages are matched on ReceiverId.
            if (message.ReceiverId != aiState.EntityBehaviour.GetEntity.IGetId)
            {
                return;
            }

            // An active stun selects Action1 and an inactive one selects Action2; the state switch
            // happens right here rather than in Check.
            selectedTransition = message.IsActive ? SelectedTransition.Action1 : SelectedTransition.Action2;
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }

        private void OnChangeAttackToSecondary(EG_MessageBossDoSecondaryAttack message)
        {
            // Unlike stun, this message is matched on SenderId, so only this boss's own request is
            // handled.
            if (message.SenderId != aiState.EntityBehaviour.GetEntity.IGetId)
            {
                return;
            }
            // The entity is unpaused before it is switched to the Action3 state.
            aiState.EntityBehaviour.GetEntity.SetIsPaused(false);
            selectedTransition = SelectedTransition.Action3;
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }
        #endregion
    }
}
