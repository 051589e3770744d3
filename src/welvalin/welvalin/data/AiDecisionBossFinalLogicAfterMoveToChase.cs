/*
 * Picks the final boss's move each time it enters the state that follows chasing its target. The
 * target's EntityController is cached on first entry. If that entity has an active stun modifier,
 * the boss takes Action1 or Action2 by destroyed gripper. Otherwise it takes Action4 when the
 * TimeToWait entry counter is due. If not, a random roll chooses between Action3 and the gripper's
 * own Action1 or Action2. The part id comes from part-destroyed messages for this entity.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.game;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionBossFinalLogicAfterMoveToChase : AiBaseDecision
    {
        private int partBossDestroyedId;
        private readonly float timeForNextAttack;
        private int timesAccumulated;
        /// <summary>
        /// Fetched from GetTarget on the first entry only and reused on later entries.
        /// </summary>
        private EntityController playerEntity;
        /// <summary>
        /// Fixed at 0.4 rather than read from the parameters, so rolls above it, about 60%, set
        /// Action3.
        /// </summary>
        private readonly float chanceForStun = .4f;

        #region AiDecision Methods

        public AiDecisionBossFinalLogicAfterMoveToChase()
        {
        }

        public AiDecisionBossFinalLogicAfterMoveToChase(List<string> parameters) : base(parameters)
        {
            // Only TimeToWait comes from the parameters.
            timeForNextAttack = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
            EG_MessagesController<EG_MessagePartBossDestroyed>.AddObserver((int)GameEnums.MessageTypes.PartBossDestroyed, OnPartBossDestroyedReceived);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // GetComponent runs only while the cache is null. Logic dereferences the result, so a
            // target without an EntityController makes the next entry throw.
            if (playerEntity == null) playerEntity = aiState.EntityBehaviour.GetTarget.GetComponent<EntityController>();
            selectedTransition = SelectedTransition.Default;
            Logic();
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

        private void Logic()
        {
            // A non-null StunAttr modifier on the target takes priority over the timer and the
            // roll, and this branch does not advance the timer counter.
            if (playerEntity.GetData.GetAttributesController.GetActiveModifier(GameEnums.AttributeType.StunAttr) != null)
            {
                switch(partBossDestroyedId)
                {
                    case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                        selectedTransition = SelectedTransition.Action1;
                        return;
                    case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                        selectedTransition = SelectedTransition.Action2;
                        return;
                }

                // If the target is stunned but no gripper is recorded, Default stays.
                return;
            }
            
            if (CheckTimerForActionStatus(timeForNextAttack))
            {
                selectedTransition = SelectedTransition.Action4;
                return;
            }

            // Example: a roll of 0.9 exceeds 0.4, so either gripper gives Action3. A roll of 0.1
            // gives Action1 for the left gripper or Action2 for the right.
            bool thrownSomething = Random.value > chanceForStun;
            
            // Without a recorded gripper, Default remains even though the timer counter has
            // already advanced on this entry.
            switch(partBossDestroyedId)
            {
                case (int) FinalBossDestructibleParts.LEFT_GRIPPER:
                    selectedTransition = thrownSomething ? SelectedTransition.Action3 : SelectedTransition.Action1;
                    return;
                case (int) FinalBossDestructibleParts.RIGHT_GRIPPER:
                    selectedTransition = thrownSomething ? SelectedTransition.Action3 : SelectedTransition.Action2;
                    return;
            }
        }
        
        private bool CheckTimerForActionStatus(float timer)
        {
            // Counts the entries that reach this check and returns true on every (TimeToWait+1)-th
            // one, for example the third when TimeToWait is 2.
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
            // Messages for other entities are ignored.
            if (aiState.EntityBehaviour.GetEntity.IGetId != message.TargetId) return;
            partBossDestroyedId = message.PartId;
        }
        #endregion
    }
}
