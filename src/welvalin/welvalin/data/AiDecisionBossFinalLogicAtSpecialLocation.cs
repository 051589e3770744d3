/*
 * Drives a boss phase that rotates for a configured wait and then picks one of three follow-up
 * transitions at random. The odds come from parameters and from which boss part was last reported
 * destroyed. The constructor reads the wait and three probabilities and subscribes to
 * part-destroyed messages, and OnDestroy unsubscribes. Entering the state starts the Rotate state
 * and a timer whose callback, IsAtSpecialLocation, makes the choice and starts the chosen state.
 * Leaving the state stops that timer. partBossDestroyedId is the state shared between the message
 * handler and the choice.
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
    public class AiDecisionBossFinalLogicAtSpecialLocation : AiBaseDecision
    {
        /// <summary>
        /// Seconds passed to the timer started on entry, parsed from the TimeToWait parameter.
        /// </summary>
        private readonly float timeToWait;

        /// <summary>
        /// Compared against Random.value, where a roll above it counts as a hit. For part id 0, a
        /// value of 0.3 gives Action1 roughly 70% of the time and Action2 otherwise.
        /// </summary>
        private readonly float chanceForHeavyBot;
        private readonly float chanceForCritter;
        private readonly float chanceForMine;
        /// <summary>
        /// Id of the last part reported destroyed for this entity. It stays 0 until a matching
        /// message arrives.
        /// </summary>
        private int partBossDestroyedId;
        /// <summary>
        /// Id returned by StartTimerId on entry, used to stop that same timer on exit.
        /// </summary>
        private uint timerId;

        public AiDecisionBossFinalLogicAtSpecialLocation()
        {
        }

        public AiDecisionBossFinalLogicAtSpecialLocation(List<string> parameters) : base(parameters)
        {
            // Only the constructor with parameters subscribes; the parameterless one leaves the
            // handler unregistered, while OnDestroy removes it in both cases.
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);

            // The invariant culture makes a value such as 1.5 parse with a dot as the decimal
            // separator, whatever the device locale.
            timeToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);

            chanceForHeavyBot = float.Parse(this.parameters["ChanceForHeavyBot"].ToString(), CultureInfo.InvariantCulture);
            chanceForCritter = float.Parse(this.parameters["ChanceForCritter"].ToString(), CultureInfo.InvariantCulture);
            chanceForMine = float.Parse(this.parameters["ChanceForMine"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;

            aiState.EntityBehaviour.StartWithState("Rotate");
            // The callback gets this instance back through the context argument and casts it in
            // order to call IsAtSpecialLocation.
            timerId = EG_Singleton<EG_Core>.GetInstance().StartTimerId(timeToWait, this,
                cacheAction => ((AiDecisionBossFinalLogicAtSpecialLocation)cacheAction.Context).IsAtSpecialLocation());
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

        private void IsAtSpecialLocation()
        {
            var hit = false;

            EG_Singleton<EG_Core>.GetInstance().PlaySound("boss_voice_are_you_winning_son", 1);

            // Each part id pairs a hit with one transition and a miss with another. Part 2 sends a
            // hit to Action3 rather than Action1, and ids other than 0, 1 and 2 always give
            // Action1.
            switch (partBossDestroyedId)
            {
                case 0:
                    hit = UnityEngine.Random.value > chanceForHeavyBot;
                    selectedTransition = hit ? SelectedTransition.Action1 : SelectedTransition.Action2;
                    break;
                case 1:
                    hit = UnityEngine.Random.value > chanceForCritter;
                    selectedTransition = hit ? SelectedTransition.Action1 : SelectedTransition.Action3;
                    break;
                case 2:
                    hit = UnityEngine.Random.value > chanceForMine;
                    selectedTransition = hit ? SelectedTransition.Action3 : SelectedTransition.Action2;
                    break;
                default:
                    selectedTransition = SelectedTransition.Action1;
                    break;
            }

            // The choice takes effect immediately here, because Check is empty and never selects a
            // state.
            aiState.EntityBehaviour.StartWithState(GetNextStateToTransition);
        }

        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            // Messages aimed at other entities are ignored, so only this boss's own parts change
            // the choice.
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId)
                return;

            partBossDestroyedId = message.PartId;
        }
    }
}
