/*
 * Keeps two bosses in step at their special locations. On entry the boss is sent to the Rotate
 * state; after TimeToWait seconds it counts itself as arrived and broadcasts ArrivedAtLocation
 * with its id. Each instance also counts arrivals broadcast by other entities, and it moves on
 * with Action1 once its count reaches 2. RemoveEnemy messages about other ids lower totalBosses,
 * and from then on a boss proceeds as soon as it or another entity arrives. Observers live from
 * the parameterised constructor until OnDestroy, while the arrival timer is stopped on exit.
 */
namespace welvalin.welvalin.data
{
    using global::welvalin.welvalin.core;
    using global::welvalin.welvalin.util;
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    [Serializable]
    public class AiDecisionBoss3LogicAtSpecialLocation : AiBaseDecision
    {
        private readonly float timeToWait;
        private uint timerId;
        /// <summary>
        /// Arrivals seen since the last transition, both this boss's own and others'; reset to 0
        /// whenever Action1 is taken.
        /// </summary>
        private int totalArrived;
        /// <summary>
        /// True between this boss's own arrival and the next transition; it lets a RemoveEnemy
        /// message release a boss that is already waiting.
        /// </summary>
        private bool arrivedAtPosition;
        /// <summary>
        /// A single message instance, reused for every broadcast.
        /// </summary>
        private readonly EG_MessageArrivedAtLocation messageArrivedAtLocation = new EG_MessageArrivedAtLocation();
        /// <summary>
        /// Starts at two bosses and drops by one for each RemoveEnemy message about another entity.
        /// </summary>
        private int totalBosses = 2;

        #region Constructor

        public AiDecisionBoss3LogicAtSpecialLocation() { }

        public AiDecisionBoss3LogicAtSpecialLocation(List<string> parameters) : base(parameters)
        {
            EG_MessagesController<EG_MessageRemoveEnemy>.AddObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);
            EG_MessagesController<EG_MessageArrivedAtLocation>.AddObserver((int)GameEnums.MessageTypes.ArrivedAtLocation, OnArrivedToPosition);
            timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
        }
        #endregion

        #region Main Functions

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            // Switches the entity to the state named Rotate directly, then starts the arrival
            // timer; its id is kept so that OnExitState can cancel it.
            aiState.EntityBehaviour.StartWithState("Rotate");
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToWait, this, (EG_Timer cacheAction) => { (cacheAction.Context as AiDecisionBoss3LogicAtSpecialLocation).IsAtSpecialLocation(); });
        }

        public override void OnExitState()
        {
            arrivedAtPosition = false;
            // Cancelling the timer keeps IsAtSpecialLocation from firing after the state has been
            // left.
            EG_Singleton<EG_Core>.GetInstance().StopTimerWithID(timerId);
            selectedTransition = SelectedTransition.Default;
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            EG_MessagesController<EG_MessageRemoveEnemy>.RemoveObserver((int)GameEnums.MessageTypes.RemoveEnemy, OnRemoveEnemyClbck);
            EG_MessagesController<EG_MessageArrivedAtLocation>.RemoveObserver((int)GameEnums.MessageTypes.ArrivedAtLocation, OnArrivedToPosition);
            base.OnDestroy();
        }

        public override void Check()
        {
        }

        #endregion

        #region Auxiliar Functions

        private void IsAtSpecialLocation()
        {
            arrivedAtPosition = true;
            totalArrived++;
            messageArrivedAtLocation.SetData(aiState.EntityBehaviour.GetEntity.IGetId);
            EG_MessagesController<EG_MessageArrivedAtLocation>.Post((int)GameEnums.MessageTypes.ArrivedAtLocation, messageArrivedAtLocation);
            if (totalBosses < 2)
            {
                selectedTransition = SelectedTransition.Action1;
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                totalArrived = 0;
                arrivedAtPosition = false;
                return;
            }
            // Trace: A's timer fires first, so totalArrived is 1; B's broadcast reaches A's
            // observer, totalArrived becomes 2 and A moves on. B counted A's earlier broadcast, so
            // B reaches 2 when its own timer fires.
            if (totalArrived >= 2)
            {
                selectedTransition = SelectedTransition.Action1;
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                totalArrived = 0;
                arrivedAtPosition = false;
            }
        }

        private void OnArrivedToPosition(EG_MessageArrivedAtLocation message)
        {
            // This boss's own broadcasts come back through this observer and are skipped, since
            // IsAtSpecialLocation has already counted them.
            if (message.SenderId == aiState.EntityBehaviour.GetEntity.IGetId)
            {
                return;
            }

            // With fewer than two bosses left, an arrival by any other entity releases this boss
            // at once.
            if (totalBosses < 2)
            {
                selectedTransition = SelectedTransition.Action1;
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                totalArrived = 0;
                arrivedAtPosition = false;
                return;
            }

            totalArrived++;
            if (totalArrived >= 2)
            {
                selectedTransition = SelectedTransition.Action1;
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                totalArrived = 0;
                arrivedAtPosition = false;
            }
        }

        private void OnRemoveEnemyClbck(EG_MessageRemoveEnemy message)
        {
            if (message.EnemyId == aiState.EntityBehaviour.GetEntity.IGetId)
            {
                return;
            }

            // Decrements for each RemoveEnemy message whose id is not this entity's.
            totalBosses--;
            // A boss that is already waiting at its location moves on at once instead of waiting
            // for another arrival.
            if (arrivedAtPosition)
            {
                selectedTransition = SelectedTransition.Action1;
                aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
                totalArrived = 0;
                arrivedAtPosition = false;
            }
        }
        #endregion
    }
}
