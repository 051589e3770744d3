/*
 * Decides whether an AI entity should react to a target it can see straight ahead. The constructor
 * turns string parameters into a target mask and a combined collision mask. OnEnterState loads the
 * check distance from the entity's RangeAttr and pushes both masks onto the entity's raycast
 * component. Check then runs two casts through that component and picks Action1 or Default.
 * OnEnterState has to run before Check, because Check depends on the distance and masks it sets
 * up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectLineOfSightInFront : AiBaseDecision
    {
        /// <summary>
        /// Zero until the first OnEnterState, then cached. While it stays non-zero, later changes
        /// to RangeAttr are not read again.
        /// </summary>
        private float maxDistance;

        private readonly LayerMask layermaskForCollisions;

        private readonly LayerMask layermaskForTarget;

        public AiDecisionDetectLineOfSightInFront()
            : base()
        {
        }

        public AiDecisionDetectLineOfSightInFront(List<string> parameters)
            : base(parameters)
        {
            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // TotalLayers gives a count N, and the loop reads the keys LayerToCheck1 through
            // LayerToCheckN. For N = 2 these are LayerToCheck1 and LayerToCheck2. int.Parse throws
            // if the count is not an integer.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // A name that resolves to an empty mask is skipped, so it adds no bits to the
                // collision mask.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // ORs the kept masks together. For example, masks 0b0100 and 0b1000 give 0b1100. If
            // every name was skipped, the field keeps its default empty mask.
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

            string target = this.parameters["TargetLayer"].ToString();
            this.layermaskForTarget = InspectorStorage.GetInstance().GetLayer(target);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            this.selectedTransition = SelectedTransition.Default;

            if (this.maxDistance == 0)
            {
                this.maxDistance = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.RangeAttr);
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.layermaskForTarget);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }


        public override void Check()
        {
            if (this.aiState.EntityBehaviour.GetTarget == null)
            {
                this.selectedTransition = SelectedTransition.Default;

                return;
            }

            // First test: a cast along the entity's forward vector, limited to maxDistance, has to
            // find something on the target layer.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToTarget(this.aiState.EntityBehaviour.GetEntity.IGetTransform.forward, this.maxDistance, 5f))
            {
                // The cast length is measured from the entity's transform, while the direction is
                // taken from the raycast origin.
                float distanceToPlayer = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);
                Vector3 directionToPlayerNormalized = (this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin);
                directionToPlayerNormalized = directionToPlayerNormalized.normalized;

                // Second test: a cast toward the target has to hit nothing on the collision
                // layers. Only when both tests pass is Action1 chosen and a warning sound played.
                if (!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(this.aiState.EntityBehaviour.GetEntity.gameObject, directionToPlayerNormalized, distanceToPlayer, 0.3f))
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
