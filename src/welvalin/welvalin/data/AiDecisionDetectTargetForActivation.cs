/*
 * Decides whether a target has come close enough to activate the AI entity, with a clear path
 * between them. The constructor builds the target mask and a combined collision mask from string
 * parameters. OnEnterState derives a radius slightly under VeryCloseDistanceAttr and applies both
 * masks to the raycast component. Check then selects Action1 when the target is inside that radius
 * and unobstructed, and Default otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetForActivation : AiBaseDecision
    {
        /// <summary>
        /// Cached after the first OnEnterState. Example: VeryCloseDistanceAttr 2 becomes 1.9,
        /// because of the 0.1 subtraction.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;

        private readonly LayerMask layermaskForCollisions;

        public AiDecisionDetectTargetForActivation()
            : base()
        {
        }

        public AiDecisionDetectTargetForActivation(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // The number of LayerToCheckN keys to read comes from TotalLayers. int.Parse throws on
            // non-numeric text.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // Names resolving to an empty mask are dropped before the masks are combined.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // ORs every kept mask into one collision mask. If none were kept, the mask remains at
            // its empty default.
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

        /// <summary>
        /// Unlike several sibling decisions, this one does not reset selectedTransition here, so it
        /// keeps its last value until the next Check.
        /// </summary>
        public override void OnEnterState()
        {
            base.OnEnterState();

            if (this.radius == 0)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
                this.radius -= 0.1f;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }

        public override void Check()
        {
            // Step one: is the target layer inside the activation radius?
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                Vector3 directionToPlayerNormalized = (this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin).normalized;
                float distanceToPlayer = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);

                // Step two uses the overload without the entity's game object. The transition
                // becomes Action1, with a warning sound, only if this cast finds no
                // collision-layer hit.
                if (!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(directionToPlayerNormalized, distanceToPlayer, 0.25f))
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
