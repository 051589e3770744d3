/*
 * Decides whether a target within the entity's range has a clear path to it. The constructor
 * builds the target mask and a combined collision mask from parameters. OnEnterState derives a
 * radius just under RangeAttr and applies both masks to the raycast component. Check selects
 * Action1 when an overlap sphere finds the target and a cast toward it meets no collision-layer
 * object, and Default otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetWithRange : AiBaseDecision
    {
        /// <summary>
        /// Cached after the first entry. Example: RangeAttr 7 gives 6.9.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;

        private readonly LayerMask layermaskForCollisions;

        public AiDecisionDetectTargetWithRange()
            : base()
        {
        }

        public AiDecisionDetectTargetWithRange(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // TotalLayers sets how many LayerToCheckN keys are read, numbered from 1. A
            // non-integer value makes int.Parse throw.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // A name that maps to an empty mask is ignored.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // Bitwise OR of the kept masks. The result is empty if none were kept.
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
                this.radius -= 0.1f;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }

        public override void Check()
        {
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                Vector3 directionToPlayerNormalized = (this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin).normalized;
                // The length comes from the entity's transform, while the direction starts at the
                // raycast origin.
                float distanceToPlayer = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);

                // An unblocked cast selects Action1. No warning sound is played here.
                if (!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(this.aiState.EntityBehaviour.GetEntity.gameObject, directionToPlayerNormalized, distanceToPlayer, 0.1f))
                {
                    this.selectedTransition = SelectedTransition.Action1;

                    return;
                }
            }

            this.selectedTransition = SelectedTransition.Default;
        }

    }
}
