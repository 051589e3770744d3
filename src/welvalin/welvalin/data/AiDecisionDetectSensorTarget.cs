/*
 * Decides whether an AI entity senses a target within a radius, with nothing solid between them.
 * The constructor reads a target mask, a combined collision mask and an extra radius from string
 * parameters. OnEnterState sets the radius to SensorDistanceAttr plus that extra and hands both
 * masks to the raycast component. Check then tests an overlap sphere and a blocking cast, choosing
 * Action1 only when both succeed and Default otherwise.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectSensorTarget : AiBaseDecision
    {
        /// <summary>
        /// Parsed from RadiusToCheck with the invariant culture, so "1.5" reads as one and a half
        /// whatever the system locale is.
        /// </summary>
        private readonly float extraRadius;
        /// <summary>
        /// Derived on the first entry and cached while it is non-zero. Example: SensorDistanceAttr
        /// 8 plus RadiusToCheck 1.5 gives 9.5.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;

        private readonly LayerMask layermaskForCollisions;

        private EG_MessagePlaySound messagePlaySound = new EG_MessagePlaySound();

        public AiDecisionDetectSensorTarget()
            : base()
        {
        }

        public AiDecisionDetectSensorTarget(List<string> parameters)
            : base(parameters)
        {
            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // Expects the keys LayerToCheck1 up to LayerToCheckN, where N is the integer in
            // TotalLayers.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // Lookups that give an empty mask are ignored, so a bad name adds no bits.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // Combines the kept masks with bitwise OR. With no kept masks, the collision mask
            // stays empty.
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

            string extraRadiusStr = this.parameters["RadiusToCheck"].ToString();
            this.extraRadius = float.Parse(extraRadiusStr, CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            this.selectedTransition = SelectedTransition.Default;

            if (this.radius == 0)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.SensorDistanceAttr);
                this.radius += this.extraRadius;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }


        public override void Check()
        {
            // The overlap test only asks whether the target layer lies within the radius. It does
            // not consider the facing direction.
            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                Vector3 directionToPlayerNormalized = (this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin).normalized;
                // The cast length is the distance from the entity's transform, while the direction
                // starts at the raycast origin.
                float distanceToPlayer = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);

                // A target inside the radius counts as detected only when this cast finds nothing
                // on the collision layers. A detection plays a warning sound and selects Action1.
                if (!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(this.aiState.EntityBehaviour.GetEntity.gameObject, directionToPlayerNormalized, distanceToPlayer, 0.2f))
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
