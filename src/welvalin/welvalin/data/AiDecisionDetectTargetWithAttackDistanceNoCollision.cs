/*
 * Selects Action1 only when the target layer is absent from both of two overlap spheres around the
 * entity, and Default otherwise. No collision mask is used. OnEnterState derives both radii the
 * first time it runs, applies the target mask, and resets the transition.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetWithAttackDistanceNoCollision : AiBaseDecision
    {
        /// <summary>
        /// After the first entry this is fixed at 1.2, so the &lt;= 0 guard keeps the block from
        /// running again.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;
        /// <summary>
        /// Parsed from RadiusToCheck with the invariant culture.
        /// </summary>
        private readonly float radiusToCheck;
        /// <summary>
        /// Set once to AttackDistanceAttr plus RadiusToCheck. Example: 3 plus 2 gives 5.
        /// </summary>
        private float radiusExtra;

        public AiDecisionDetectTargetWithAttackDistanceNoCollision()
            : base()
        {
        }

        public AiDecisionDetectTargetWithAttackDistanceNoCollision(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            this.radiusToCheck = float.Parse(this.parameters["RadiusToCheck"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (this.radius <= 0)
            {
                // This temporary value of radius is used only to build radiusExtra; the next lines
                // overwrite it with 1.2.
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr);

                this.radiusExtra = this.radius + radiusToCheck;
                this.radius = 1.2f;
            }

            this.selectedTransition = SelectedTransition.Default;
            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
        }


        public override void Check()
        {
            // A target found inside either sphere keeps the transition at Default.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                this.selectedTransition = SelectedTransition.Default;
                return;
            }

            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radiusExtra))
            {
                this.selectedTransition = SelectedTransition.Default;
                return;
            }

            // Reached only when neither overlap test finds the target.
            this.selectedTransition = SelectedTransition.Action1;
            return;
        }
    }
}
