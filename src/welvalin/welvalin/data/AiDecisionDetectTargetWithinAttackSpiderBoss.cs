/*
 * Reports Action1 while the raycast component's overlap test finds a target on the configured
 * layer within attack distance plus OffsetDistance, and Default otherwise. The radius is derived
 * from entity attributes in OnEnterState rather than in the constructor. Because the attribute
 * controller is reached through aiState, the radius waits for the first entry.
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
    public class AiDecisionDetectTargetWithinAttackSpiderBoss : AiBaseDecision
    {
        /// <summary>
        /// Stays non-positive until the first OnEnterState. For example, AttackDistance 3 with an
        /// offset of 0.5 gives 3.5.
        /// </summary>
        private float radius = 0F;

        private readonly LayerMask targetLayerMask;
        private readonly float extraOffset;

        public AiDecisionDetectTargetWithinAttackSpiderBoss() : base()
        {

        }

        public AiDecisionDetectTargetWithinAttackSpiderBoss(List<string> parameters) : base(parameters)
        {
            string layer = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layer);

            // Parsed with the invariant culture so the decimal separator does not depend on the
            // machine's locale.
            this.extraOffset = float.Parse(this.parameters["OffsetDistance"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            if (this.radius <= 0F)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(
                        GameEnums.AttributeType.AttackDistanceAttr);
                this.radius += extraOffset;
            }

            // Reapplied on every entry so the raycast component's target layers match this
            // decision before Check runs.
            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
        }

        public override void Check()
        {
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                this.selectedTransition = SelectedTransition.Action1;
            }
            else
            {
                this.selectedTransition = SelectedTransition.Default;
            }
        }
    }
}
