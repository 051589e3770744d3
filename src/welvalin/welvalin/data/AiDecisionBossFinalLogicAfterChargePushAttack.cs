/*
 * Chooses the final boss's next move each time it enters the state that follows a charge-push
 * attack. It allows TotalAttacksCharge charges in a row as Action1. The next entry resets that run
 * and then either takes Action4 when the TimeToWait entry counter is due, or picks Action2 or
 * Action3 by the gripper last reported destroyed. Counters persist across entries, and Check is
 * empty, so the choice is made once per entry.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterChargePushAttack : AiBaseDecision
    {
        /// <summary>
        /// Parsed with the invariant culture so a value such as "1.5" reads the same on any locale.
        /// It is compared with a count of entries, not with elapsed time.
        /// </summary>
        private readonly float timeForNextAttack;
        /// <summary>
        /// Number of consecutive Action1 charges allowed before the other branches are considered.
        /// </summary>
        private readonly int totalAttacksCharge;
        private int previousChargeAttacks;
        private int partBossDestroyedId;
        private int timesAccumulated;

        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterChargePushAttack()
        {
        }

        public AiDecisionBossFinalLogicAfterChargePushAttack(List<string> parameters) : base(parameters)
        {
            // int.Parse uses the current culture and throws a FormatException on a non-integer
            // value, so a bad parameter fails at construction.
            totalAttacksCharge = int.Parse(this.parameters["TotalAttacksCharge"].ToString());
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            selectedTransition = SelectedTransition.Default;
            SetChargeAttackAction();
        }

        public override void OnExitState()
        {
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

        #endregion

        private void SetChargeAttackAction()
        {
            // Example with TotalAttacksCharge 2: entries 1 and 2 give Action1 with counts 1 and 2,
            // and entry 3 resets the count to 0 and falls through. A value of 0 sends every entry
            // past this check.
            if(previousChargeAttacks < totalAttacksCharge)
            {
                previousChargeAttacks++;
                selectedTransition = SelectedTransition.Action1;
                return;
            }
            
            previousChargeAttacks = 0;

            // Called once per fall-through. With TimeToWait 2 the counter goes 0 to 1, then 1 to
            // 2, and on the third call 2 >= 2 resets it and returns true.
            if (CheckTimerForActionStatus(timeForNextAttack))
            {
                selectedTransition = SelectedTransition.Action4;
                return;
            }

            // Only the two grippers are handled. Any other part id leaves Default, the value set
            // in OnEnterState.
            switch(partBossDestroyedId)
            {
                case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                    selectedTransition = SelectedTransition.Action2;
                    return;
                case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                    selectedTransition = SelectedTransition.Action3;
                    return;
            }
        }
        
        private bool CheckTimerForActionStatus(float timer)
        {
            // Counts calls, not elapsed time. A TimeToWait of 0 makes every call return true.
            if (timesAccumulated >= timer)
            {
                timesAccumulated = 0;
                return true;
            }

            timesAccumulated++;
            return false;
        }

        #region Message Receivers
        private void OnPartBossDestroyedReceived(EG_MessagePartBossDestroyed message)
        {
            // Part messages aimed at other entities are ignored.
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) return;
            partBossDestroyedId = message.PartId;
        }
        #endregion
    }
}
