/*
 * Selects Action1 whenever the raycast component's overlap sphere finds a target on the configured
 * layer within VeryCloseDistanceAttr plus RadiusToCheck. It does not check for obstacles in
 * between. The constructor reads the layer and the extra radius, OnEnterState computes the radius
 * and sets the target layer, and Check queries the component on every call.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.util;
using UnityEngine;

/// <summary>
/// SI el objetivo está a una distancia menor a la de tu distancia de ataque + extraRadius, sin verificar colisiones entre ambos. hace la transición del estado
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionDetectVeryCloseTargetNoCollision : AiBaseDecision
    {
        private readonly float extraRadius;
        /// <summary>
        /// Kept across entries and recomputed only while it is zero or negative. For example,
        /// VeryCloseDistanceAttr 1.5 plus RadiusToCheck 0.5 gives 2.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;

        public AiDecisionDetectVeryCloseTargetNoCollision()
        {
        }

        public AiDecisionDetectVeryCloseTargetNoCollision(List<string> parameters) : base(parameters)
        {
            string layerName = this.parameters["TargetLayer"].ToString();
            targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layerName);
            
            // Parsed with the invariant culture, so a decimal point is expected.
            extraRadius = float.Parse(this.parameters["RadiusToCheck"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (radius <= 0)
            {
                radius = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
                radius += extraRadius;
            }
            
            // Check's overlap test uses this target layer, so it must be set before the first
            // Check.
            aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(targetLayerMask);
        }

        public override void Check()
        {
            if (aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(radius))
            {
                selectedTransition = SelectedTransition.Action1;
                return;
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
