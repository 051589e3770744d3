/*
 * Sends the final boss to a scene point named by PointName and yields Action1 once pathfinding
 * reports the path ended. OnEnterState caches the point, plus the entity's FinalBossHitComponent
 * and MovementBaseComponent. It stops both components, posts a BossInPhaseFX message with a new
 * handler id, and gives that id to the AiDecisionBossFinalDecision found under the TakeAction
 * state. Check requests the destination once per trip. OnExitState cancels and stops pathfinding.
 */
using System.Collections.Generic;
using UnityEngine;
using welvalin.welvalin.game;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Decision para encontrar la ruta para llegar al personaje (1), y comenzar a patrullar (2).
    /// </summary>
    [System.Serializable]
    public class AiDecisionPathFindToFixedPositionFinalBoss : AiBaseDecision
    {
        private float rangeDistance = 0F;
        /// <summary>
        /// Ensures SetNewPositionToCenterDestination is called once per trip instead of on every
        /// Check. It is cleared on entry, on arrival and on exit.
        /// </summary>
        private bool gotDirection = false;

        private readonly string pointName = string.Empty;
        private Transform positionPointTr;
        private FinalBossHitComponent hitBossComponent;
        private MovementBaseComponent movementBaseComponent;

        private EG_MessageFX messageHitFX = new EG_MessageFX();

        public AiDecisionPathFindToFixedPositionFinalBoss() : base()
        {

        }


        public AiDecisionPathFindToFixedPositionFinalBoss(List<string> parameters) : base(parameters)
        {
            this.pointName = this.parameters["PointName"].ToString();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            if (this.positionPointTr == null)
            {
                // Resolved once and then reused. The Find runs again only while no point is
                // cached.
                this.positionPointTr = GameObject.Find(pointName).transform;
            }
            this.rangeDistance = 1F;
            this.gotDirection = false;

            // Pathfinding update interval is set to 0 on each entry.
            this.aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(0F);

            if (this.hitBossComponent == null)
            {
                // A single pass fills both component fields. It runs only while the hit component
                // is uncached, and the last match of each type wins.
                for (int i = 0; i < this.aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is FinalBossHitComponent)
                    {
                        this.hitBossComponent = this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as FinalBossHitComponent;
                    }

                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is MovementBaseComponent)
                    {
                        this.movementBaseComponent = this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as MovementBaseComponent;
                    }
                }
            }

            // Both components are stopped on each entry, before the phase effect is posted.
            this.movementBaseComponent.IStop();
            this.hitBossComponent.IStop();

            // The new id is shared by the effect message and the TakeAction decision, linking the
            // two to the same effect.
            int handlerId = IdGenerator.GetNewId();
            this.messageHitFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, this.aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition, this.aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BossInPhaseFX, this.messageHitFX);

            AiDecisionBossFinalDecision bossDecision = this.aiState.EntityBehaviour.GetDecision("TakeAction", "AiDecisionBossFinalDecision") as AiDecisionBossFinalDecision;
            bossDecision.SetHandlerId(handlerId);
        }

        public override void OnExitState()
        {
            this.gotDirection = false;
            // Cancel and Stop both run before the base exit, so the boss stops following the path
            // once the state ends.
            this.aiState.EntityBehaviour.GetPathfindComponent.Cancel();
            this.aiState.EntityBehaviour.GetPathfindComponent.Stop();
            base.OnExitState();
        }

        public override void Check()
        {
            if (!this.gotDirection)
            {
                this.aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionToCenterDestination(this.positionPointTr.position, this.rangeDistance);
                this.gotDirection = true;
            }

            // When the path ends, the flag is cleared and Action1 is chosen. Until then, each
            // Check keeps the state on Default.
            if (this.aiState.EntityBehaviour.GetPathfindComponent.PathEnded)
            {
                this.gotDirection = false;

                this.selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                this.selectedTransition = SelectedTransition.Default;
            }
        }
    }
}
