/*
 * Sorts a target into three distance bands around the AI entity and selects Action1, Action2 or
 * Action3 for them, or Default when none match. Each band is chosen immediately, with no
 * randomness. OnEnterState loads the radii from VeryCloseDistanceAttr, AttackDistanceAttr and
 * FarAttackDistanceAttr the first time it runs and applies the target and collision masks. Check
 * then evaluates pairs of overlap spheres in a fixed order. The first band that matches decides
 * the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetWithDoubleRangeInstant : AiBaseDecision
    {
        /// <summary>
        /// Also serves as the guard for computing all three radii. While it is greater than zero,
        /// none of them are refreshed.
        /// </summary>
        private float closeRadius;
        private float radiusFarAWay;
        /// <summary>
        /// AttackDistanceAttr plus extraOffset.
        /// </summary>
        private float middleRadius;
        private readonly LayerMask targetLayerMask;
        private readonly LayerMask layermaskForCollisions;

        /// <summary>
        /// Read only in OnEnterState. Neither constructor assigns it.
        /// </summary>
        private readonly float extraOffset;

        public AiDecisionDetectTargetWithDoubleRangeInstant()
            : base()
        {
        }

        public AiDecisionDetectTargetWithDoubleRangeInstant(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // Reads the count of LayerToCheckN keys from TotalLayers.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // Masks that come back empty are skipped.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // ORs the kept masks into one. With none kept, the mask stays empty.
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
        /// selectedTransition is not reset here, so it holds its previous value until Check runs.
        /// </summary>
        public override void OnEnterState()
        {
            base.OnEnterState();

            if (this.closeRadius <= 0)
            {
                this.closeRadius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
                this.middleRadius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr) + this.extraOffset;
                this.radiusFarAWay = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.FarAttackDistanceAttr);               
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }


        public override void Check()
        {
            // Action1 is chosen when the target is inside closeRadius and outside middleRadius.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius))
            {
                this.selectedTransition = SelectedTransition.Action1;
                return;
            }

            // Action2 is chosen when the target is inside middleRadius and outside closeRadius.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius))
            {
                this.selectedTransition = SelectedTransition.Action2;
                return;
            }

            // Action3 requires the target inside radiusFarAWay and outside both inner spheres.
            // This line alone can run three overlap queries.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radiusFarAWay) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius))
            {
                this.selectedTransition = SelectedTransition.Action3;
                return;
            }

            this.selectedTransition = SelectedTransition.Default;
        }
    }
}
