/*
 * Picks boss transitions from which distance band around the boss the target is in: close, middle
 * or far. The constructor reads a wait time, an offset, the target layer and a counted list of
 * collision layers. OnEnterState derives the three radii from entity attributes while middleRadius
 * is not positive, sets the masks and resets the transition to Default. On each Check, the close
 * band gives Action1 at once. The middle band gives Action2 only after five random successes. The
 * far band gives Action3 once accumulated frame time reaches the wait time. Every other case gives
 * Default.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    /// <summary>
    /// Decision de buscar objetivo de los enemigos.
    /// </summary>
    [System.Serializable]
    public class AiDecisionDetectTargetWithDoubleRangeBoss : AiBaseDecision
    {
        /// <summary>
        /// The three band radii. A non-positive middleRadius marks them as not yet computed.
        /// </summary>
        private float closeRadius = 0F;
        private float radiusFarAWay = 0F;
        private float middleRadius = 0F;

        private readonly LayerMask targetLayerMask;
        private readonly LayerMask layermaskForCollisions;
        private readonly float offsetDistance;

        /// <summary>
        /// Counts random successes while the target is in the middle band. Neither OnEnterState nor
        /// leaving the band resets it, so the count carries over between entries.
        /// </summary>
        private int randActionTotalTimes = 0;
        /// <summary>
        /// Seconds from the TimeToWait parameter. timesAccumulated adds Time.deltaTime on each
        /// Check while the target stays in the far band.
        /// </summary>
        private readonly float numberToWait;
        private float timesAccumulated = 0F;

        public AiDecisionDetectTargetWithDoubleRangeBoss() : base()
        {

        }

        public AiDecisionDetectTargetWithDoubleRangeBoss(List<string> parameters) : base(parameters)
        {
            this.numberToWait = float.Parse(this.parameters["TimeToWait"].ToString(), CultureInfo.InvariantCulture);
            this.offsetDistance = float.Parse(this.parameters["OffsetDistance"].ToString(), CultureInfo.InvariantCulture);
            string layer = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layer);

            List<LayerMask> layermaskList = new List<LayerMask>();

            // Same layer list format as its sibling decisions: TotalLayers, then LayerToCheck1
            // through LayerToCheckN. Empty masks are skipped.
            int totalLayers = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] allParameters = new string[totalLayers];
            for (int i = 0; i < totalLayers; i++)
            {
                allParameters[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();
                LayerMask layermask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(allParameters[i]);

                if (layermask != 0)
                {
                    layermaskList.Add(layermask);
                }
            }


            // ORs the kept masks together. The field stays at 0 when no listed layer resolved.
            for (int i = 0; i < layermaskList.Count; i++)
            {
                if (i == 0)
                {
                    layermaskForCollisions = layermaskList[i];
                }
                else
                {
                    layermaskForCollisions |= layermaskList[i];
                }
            }
        }
        public override void OnEnterState()
        {
            base.OnEnterState();
            // For example, VeryCloseDistance 2, OffsetDistance 1 and AttackDistance 6 give a
            // middle radius of 3, a far radius of 9 and a close radius of 3.8.
            if (this.middleRadius <= 0F)
            {
                this.closeRadius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(
                        GameEnums.AttributeType.VeryCloseDistanceAttr);
                // middleRadius is taken before closeRadius gets its extra 1.8, so the middle band
                // is VeryCloseDistance plus OffsetDistance, and the close band is
                // VeryCloseDistance plus 1.8.
                this.middleRadius = this.closeRadius + offsetDistance;

                this.radiusFarAWay = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(
                        GameEnums.AttributeType.AttackDistanceAttr);
                this.radiusFarAWay += 3F;
                this.closeRadius += 1.8F;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
            // Clears any transition left from an earlier run of this state, so entry starts at
            // Default.
            this.selectedTransition = SelectedTransition.Default;
        }

        public override void Check()
        {
            // Requires the target inside the close radius but outside the middle one. This branch
            // can only fire when OffsetDistance is below 1.8, which makes the close radius the
            // larger one. The next branch can only fire when OffsetDistance is above 1.8.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius))
            {
                this.selectedTransition = SelectedTransition.Action1;
            }
            else if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius))
            {
                // Random.value lies between 0 and 1, so each Check in this band has about a 40%
                // chance to count.
                float chanceToAttack = UnityEngine.Random.value;
                if(chanceToAttack > 0.6F)
                {
                    this.randActionTotalTimes++;
                }

                // The counter must pass 4, so the fifth success yields Action2 and starts the
                // count again from 0.
                if(this.randActionTotalTimes > 4)
                {
                    this.randActionTotalTimes = 0;
                    this.selectedTransition = SelectedTransition.Action2;
                }
                else
                {
                    this.selectedTransition = SelectedTransition.Default;
                }
            }
            else if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radiusFarAWay)
                && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius)
                && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius))
            {
                this.selectedTransition = SelectedTransition.Default;


                // The timer only advances in this band and is not reset when the target leaves it.
                // With TimeToWait 2, Action3 fires once the added deltaTime values reach 2
                // seconds.
                if (this.timesAccumulated >= this.numberToWait)
                {
                    this.timesAccumulated = 0F;
                    this.selectedTransition = SelectedTransition.Action3;
                }
                else
                {
                    this.timesAccumulated += Time.deltaTime;
                }
            }
            else
            {
                // The target is outside every band, or the chosen radii make neither inner branch
                // possible.
                this.selectedTransition = SelectedTransition.Default;
            }
        }
    }
}
