/*
 * Waits a configured time after the melee boss's attack at distance, then moves on according to
 * which boss part was last reported destroyed. Entering starts a timer whose callback, DoAction,
 * picks the transition and starts the next state, and exiting stops that timer by its stored id.
 * The part id is kept current by a part-destroyed message handler, registered in the parameter
 * constructor and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.data;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionBossMeleeLogicAfterAttackAtDistance : AiBaseDecision
    {
        /// <summary>
        /// Delay in seconds before DoAction runs, read from TimeToWait with the invariant culture.
        /// </summary>
        private readonly float timeToWait;
        private int partBossDestroyedId;
        /// <summary>
        /// Id of the timer started on entry, needed to stop that timer on exit.
        /// </summary>
        private uint timerId;

        public AiDecisionBossMeleeLogicAfterAttackAtDistance()
        {
        }

        public AiDecisionBossMeleeLogicAfterAttackAtDistance(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);

            timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToWait, this,
                cacheAction => ((AiDecisionBossMeleeLogicAfterAttackAtDistance)cacheAction.Context).DoAction());
        }

        public override void OnExitState()
        {
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            selectedTransition = SelectedTransition.Default;

            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessagePartBossDestroyed>.RemoveObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);

            base.OnDestroy();
        }

        public override void Check()
        {
        }

        private void DoAction()
        {
            // Part id 1 gives Action1 and part id 2 gives Action2. Part id 0, which is the value
            // before any matching message, and every other id give Default.
            switch (partBossDestroyedId)
            {
                case 1:
                    selectedTransition = SelectedTransition.Action1;
                    break;
                case 2:
                    selectedTransition = SelectedTransition.Action2;
                    break;
                default:
                    selectedTransition = SelectedTransition.Default;
                    break;
            }

            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }

        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            // Only messages targeting this entity update the part id.
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
                return;

            partBossDestroyedId = message.PartId;
        }
    }
}
