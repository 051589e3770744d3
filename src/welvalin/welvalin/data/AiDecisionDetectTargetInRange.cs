/*
 * Selects Action1 whenever the target layer lies within a radius taken from the entity's
 * RangeAttr, and Default otherwise. There is no line-of-sight test, so OnEnterState sets only the
 * target mask and leaves the raycast component's collision layers as they were.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetInRange : AiBaseDecision
    {
        /// <summary>
        /// Computed on the first entry and cached. Example: RangeAttr 10 gives 9.9.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;

        public AiDecisionDetectTargetInRange()
            : base()
        {
        }

        public AiDecisionDetectTargetInRange(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (this.radius == 0)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RangeAttr);
                this.radius -= 0.1f;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
        }

        public override void Check()
        {
            // A single overlap test decides the outcome. No sound is played.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                selectedTransition = SelectedTransition.Action1;

                return;
            }

            this.selectedTransition = SelectedTransition.Default;
        }
    }
}
