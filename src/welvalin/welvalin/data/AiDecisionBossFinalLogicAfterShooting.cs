/*
 * Decides what the final boss does after shooting, on each entry to the state. Every entry posts
 * the same close-doors spawner message. An entry counter then gives Action2 while it is below
 * TimeToWait and Action1 once it reaches it, resetting the count to 0.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterShooting : AiBaseDecision
    {
        /// <summary>
        /// Read from the TimeToWait parameter, but compared with a count of entries, not with
        /// elapsed time.
        /// </summary>
        private readonly float numberToWait;
        private int timesAccumulated;
        private EG_MessageCloseDoorsBossSpawner messageCloseDoors = new EG_MessageCloseDoorsBossSpawner();
        
        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterShooting()
        {
        }

        public AiDecisionBossFinalLogicAfterShooting(List<string> parameters) : base(parameters)
        {
            numberToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
            messageCloseDoors.SetData(Constants.EmptyId);
        }
        
        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            EG_MessagesController<EG_MessageCloseDoorsBossSpawner>.Post((int)GameEnums.MessageTypes.CloseDoorsSpawner, messageCloseDoors);

            // With TimeToWait 2, entries go Action2, Action2, Action1 and then repeat. With 0,
            // every entry gives Action1.
            if (timesAccumulated >= numberToWait)
            {
                timesAccumulated = 0;
                selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                timesAccumulated++;
                selectedTransition = SelectedTransition.Action2;
            }
        }

        public override void OnExitState()
        {
            selectedTransition = SelectedTransition.Default;
            base.OnExitState();
        }

        public override void OnDestroy()
        {
            // Only the message needs releasing, since this decision adds no observers.
            messageCloseDoors = null;
            base.OnDestroy();
        }

        public override void Check()
        {
        }
        
        #endregion

    }
}
