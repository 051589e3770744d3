/*
 * Detects whether a target is within the boss's attack distance plus an offset and, while one is,
 * mostly selects Action1, falling back to Default now and then on a random count. The radius is
 * computed on first entry and kept. The target layer is set on the raycast component on every
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.core;
using welvalin.welvalin.util;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetBossFight : AiBaseDecision
    {
        /// <summary>
        /// Stays 0 until the first entry. If the computed value is 0 or less, it is computed again
        /// on later entries.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;
        private readonly float extraOffset;
        private int randActionTotalTimes;

        public AiDecisionDetectTargetBossFight()
        {
        }

        public AiDecisionDetectTargetBossFight(List<string> parameters) : base(parameters)
        {
            var targetLayerName = this.parameters["TargetLayer"].ToString();
            targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(targetLayerName);

            extraOffset = float.Parse(this.parameters["OffsetDistance"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (radius <= 0)
            {
                radius = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr);
                radius += extraOffset;
            }

            aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(targetLayerMask);
        }

        public override void Check()
        {
            // While in range, each check has a 50% chance to raise the counter. The check that
            // brings it to 3 gives Default and resets it, and all other in-range checks give
            // Action1. Out of range always gives Default and leaves the counter as it is.
            if (aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(radius))
            {
                if (UnityEngine.Random.value > 0.5f)
                    randActionTotalTimes++;

                if (randActionTotalTimes > 2)
                {
                    selectedTransition = SelectedTransition.Default;
                    randActionTotalTimes = 0;
                }
                else
                {
                    selectedTransition = SelectedTransition.Action1;
                }
            }
            else
            {
                selectedTransition = SelectedTransition.Default;
            }
        }
    }
}
