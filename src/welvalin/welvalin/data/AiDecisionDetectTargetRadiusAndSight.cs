/*
 * Decides whether a target is both within the entity's range and visible. The constructor reads
 * the target mask and a combined collision mask from parameters. OnEnterState sets the radius
 * directly from RangeAttr, with no adjustment, and applies both masks to the raycast component.
 * Check chooses Action1 when an overlap sphere finds the target and a cast toward it meets nothing
 * on the collision layers, and Default in every other case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetRadiusAndSight : AiBaseDecision
    {
        /// <summary>
        /// Filled on the first entry and then reused while non-zero. It equals RangeAttr exactly;
        /// for example, 6 stays 6.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;
        private readonly LayerMask layermaskForCollisions;

        public AiDecisionDetectTargetRadiusAndSight()
            : base()
        {
        }

        public AiDecisionDetectTargetRadiusAndSight(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // TotalLayers sets how many LayerToCheckN keys are read, numbered from 1.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // Skips names that map to an empty mask.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // Merges the kept masks with OR. The collision mask stays empty when nothing was kept.
            for (int i = 0; i < listOfLayersToCheck.Count; i++)
            {
                if (i == 0)
                {
                    this.layermaskForCollisions = listOfLayersToCheck[i];
                }
                else
                {
                    this.layermaskForCollisions = this.layermaskForCollisions | listOfLayersToCheck[i];
                }
            }
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (this.radius == 0)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RangeAttr);
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }

        public override void Check()
        {
            // The sphere only establishes proximity. Visibility is decided by the cast below.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                Vector3 directionToPlayerNormalized = (this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin).normalized;
                // The distance is taken from the entity's transform, while the direction starts at
                // the raycast origin.
                float distanceToPlayer = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);

                // Succeeds only when nothing on the collision layers blocks the path. In that case
                // a warning sound plays and Action1 is chosen.
                if (!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(this.aiState.EntityBehaviour.GetEntity.gameObject, directionToPlayerNormalized, distanceToPlayer, 0.35f))
                {
                    this.aiState.EntityBehaviour.GetEntity.GetCharacterVisuals.PlayRandomWarningEnemySound();

                    this.selectedTransition = SelectedTransition.Action1;
                    return;
                }
            }

            this.selectedTransition = SelectedTransition.Default;
        }
    }
}
