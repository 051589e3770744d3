/*
 * Sends the boss to a scene point named by the PointName parameter and yields Action1 once
 * pathfinding reports the path ended. OnEnterState resolves the point and the
 * ShieldHitBoss2Component and caches both. It stops that component, posts a BossInPhaseFX message
 * under a new handler id, and hands the same id to the SpecialAttack action. Check requests the
 * destination once per trip. OnExitState cancels and stops pathfinding, so no movement continues
 * after leaving the state.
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
    public class AiDecisionPathFindToFixedPositionBoss3 : AiBaseDecision
    {
        private float rangeDistance = 0F;
        /// <summary>
        /// Keeps the destination from being resubmitted on every Check. It is cleared on entry, on
        /// arrival and on exit.
        /// </summary>
        private bool gotDirection = false;

        private string pointName = string.Empty;
        private Transform positionPointTr;
        private ShieldHitBoss2Component hitBossComponent;

        private EG_MessageFX messageHitFX = new EG_MessageFX();

        public AiDecisionPathFindToFixedPositionBoss3() : base()
        {

        }


        public AiDecisionPathFindToFixedPositionBoss3(List<string> parameters) : base(parameters)
        {
            this.pointName = this.parameters["PointName"].ToString();
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            if (this.positionPointTr == null)
            {
                // Cached after the first lookup, so GameObject.Find runs only until a point has
                // been stored.
                this.positionPointTr = GameObject.Find(pointName).transform;
            }
            // Reset on each entry and passed to the pathfinding component along with the point's
            // position.
            this.rangeDistance = 1F;
            this.gotDirection = false;

            this.aiState.EntityBehaviour.GetPathfindComponent.SetUpdateIntervalTime(0F);

            if (this.hitBossComponent == null)
            {
                // Searched only while no component is cached. If several components match, the
                // last one in the list is kept.
                for (int i = 0; i < this.aiState.EntityBehaviour.GetEntity.GetIComponents.Count; i++)
                {
                    if (this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] is ShieldHitBoss2Component)
                    {
                        this.hitBossComponent = this.aiState.EntityBehaviour.GetEntity.GetIComponents[i] as ShieldHitBoss2Component;
                    }
                }
            }
            this.hitBossComponent.IStop();

            // One id is used for both the posted effect message and the SpecialAttack action, so
            // they refer to the same effect instance.
            int handlerId = IdGenerator.GetNewId();
            this.messageHitFX.SetData((int)GameEnums.MessageTypes.BossInPhaseFX, this.aiState.EntityBehaviour.GetEntity.IGetCenterTransformPosition, this.aiState.EntityBehaviour.GetEntity.IGetTransform, handlerId);
            EG_MessagesController<EG_MessageFX>.Post((int)GameEnums.MessageTypes.BossInPhaseFX, this.messageHitFX);

            // The action is looked up by state name and by type name, then cast.
            AiActionAttackBoss3Special bossAction = this.aiState.EntityBehaviour.GetAction("SpecialAttack", "AiActionAttackBoss3Special") as AiActionAttackBoss3Special;
            bossAction.SetHandlerId(handlerId);
        }

        public override void OnExitState()
        {
            this.gotDirection = false;
            this.aiState.EntityBehaviour.GetPathfindComponent.Cancel();
            this.aiState.EntityBehaviour.GetPathfindComponent.Stop();
            base.OnExitState();
        }

        public override void Check()
        {
            if (!this.gotDirection)
            {
                // The point's current position is read when the request is made, so a point moved
                // since entry is still used.
                this.aiState.EntityBehaviour.GetPathfindComponent.SetNewPositionToCenterDestination(this.positionPointTr.position, this.rangeDistance);
                this.gotDirection = true;
            }

            // On arrival, gotDirection is cleared so that a later Check in this state would
            // request the path again.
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
