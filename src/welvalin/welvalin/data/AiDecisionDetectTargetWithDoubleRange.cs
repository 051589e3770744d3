/*
 * Sorts a target into distance bands around the AI entity and picks a transition for each band.
 * Action4 is the default outcome. OnEnterState derives three radii from VeryCloseDistanceAttr,
 * OffsetDistance and AttackDistanceAttr, applies the target and collision masks, and sets Action4
 * up front. Check compares pairs of overlap spheres. In one band it uses a random counter that
 * allows at most two consecutive Action2 picks before the check falls through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetWithDoubleRange : AiBaseDecision
    {
        /// <summary>
        /// Example: VeryCloseDistanceAttr 2 and OffsetDistance 1 give middleRadius 3. closeRadius
        /// then becomes 3.8, because the 1.8 is added only after middleRadius has been derived.
        /// </summary>
        private float closeRadius;
        /// <summary>
        /// AttackDistanceAttr plus 2. For example, 4 gives 6.
        /// </summary>
        private float radiusFarAWay;
        private float middleRadius;
        private readonly LayerMask targetLayerMask;
        private readonly LayerMask layermaskForCollisions;
        private readonly float offsetDistance;
        /// <summary>
        /// Counts random successes across Check calls and is reset to 0 when it reaches 2. It keeps
        /// its value between entries into the state.
        /// </summary>
        private int randActionTotalTimes;

        public AiDecisionDetectTargetWithDoubleRange()
            : base()
        {
        }

        public AiDecisionDetectTargetWithDoubleRange(List<string> parameters)
            : base(parameters)
        {
            string offsetDistance = this.parameters["OffsetDistance"].ToString();
            this.offsetDistance = float.Parse(offsetDistance, CultureInfo.InvariantCulture);

            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // TotalLayers says how many LayerToCheckN entries to read, starting from 1.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // Drops names that yield an empty mask.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // ORs the remaining masks. If nothing remains, the collision mask is empty.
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

            // The radii are computed once per instance, guarded by middleRadius, and are then
            // reused on later entries.
            if (this.middleRadius <= 0)
            {
                this.closeRadius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
                this.middleRadius = this.closeRadius + this.offsetDistance;

                this.radiusFarAWay = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr);
                this.radiusFarAWay += 2f;

                this.closeRadius += 1.8f;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);

            this.selectedTransition = SelectedTransition.Action4;
        }

        public override void Check()
        {
            // Action1 is chosen when the target is within closeRadius but not within middleRadius.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius))
            {
                this.selectedTransition = SelectedTransition.Action1;
                return;
            }

            // Action1 is chosen when the target is within middleRadius but not within closeRadius.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius))
            {
                float val = UnityEngine.Random.value;
                // Roughly half of the calls add one to the counter.
                if (val > 0.5f)
                {
                    this.randActionTotalTimes++;
                }

                // Trace: with the counter at 0, a roll of 0.7 makes it 1 and Action2 is chosen.
                // Another roll above 0.5 makes it 2, so the counter resets to 0 and control falls
                // through to the checks below.
                if (this.randActionTotalTimes < 2)
                {
                    this.selectedTransition = SelectedTransition.Action2;
                    return;
                }
                else
                {
                    this.randActionTotalTimes = 0;
                }
            }
            // Both this branch and the final line select Action4, so a fall-through from the
            // random band also ends at Action4.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radiusFarAWay) && !this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.middleRadius))
            {
                this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.closeRadius);
                this.selectedTransition = SelectedTransition.Action4;

                return;
            }

            this.selectedTransition = SelectedTransition.Action4;
        }
    }
}
