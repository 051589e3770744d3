/*
 * Reports Action1 while the raycast component's overlap test finds a target on the configured
 * layer within the very-close distance plus RadiusToCheck, and Default otherwise. OnEnterState
 * derives the radius from the VeryCloseDistance attribute while it is not positive and sets the
 * target layers. Check performs one overlap query per call.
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
    public class AiDecisionDetectVeryCloseTargetBoss : AiBaseDecision
    {
        /// <summary>
        /// Stays non-positive until the first entry. For example, VeryCloseDistance 1.2 with a
        /// RadiusToCheck of 0.3 gives 1.5.
        /// </summary>
        private float radius = 0F;

        private readonly LayerMask targetLayerMask;
        private readonly float extraRadius;

        public AiDecisionDetectVeryCloseTargetBoss() : base()
        {

        }

        public AiDecisionDetectVeryCloseTargetBoss(List<string> parameters) : base(parameters)
        {
            string layer = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layer);
            // RadiusToCheck is added to the attribute, not used as the radius on its own.
            this.extraRadius = float.Parse(this.parameters["RadiusToCheck"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            if (this.radius <= 0F)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(
                        GameEnums.AttributeType.VeryCloseDistanceAttr);
                this.radius += extraRadius;
            }
            
            // Set on each entry so the overlap test in Check uses this decision's target layer.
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
