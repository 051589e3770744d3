/*
 * Decides whether the AI entity can reach a target at attack distance. It acts only while the
 * entity lies inside the active camera's viewport. The constructor parses an offset, a target mask
 * and a combined collision mask from string parameters. OnEnterState resets the transition,
 * computes the radius as AttackDistanceAttr plus the offset, and applies both masks to the raycast
 * component. Check then gates on the viewport, tests an overlap sphere and a blocking cast, and
 * selects Action1 or Default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace welvalin.welvalin.data
{
    [Serializable]
    public class AiDecisionDetectTargetWithAttackDistance : AiBaseDecision
    {
        /// <summary>
        /// Uses a &lt;= 0 guard, so a radius that came out zero or negative is recomputed on every
        /// entry. Example: AttackDistanceAttr 3 and OffsetDistance 0.5 give 3.5.
        /// </summary>
        private float radius;
        /// <summary>
        /// Parsed from OffsetDistance with the invariant culture, so a decimal point is read the
        /// same way in every locale.
        /// </summary>
        private readonly float offset;
        private readonly LayerMask targetLayerMask;
        private readonly LayerMask layermaskForCollisions;

        public AiDecisionDetectTargetWithAttackDistance()
            : base()
        {
        }

        public AiDecisionDetectTargetWithAttackDistance(List<string> parameters)
            : base(parameters)
        {
            string offsetDistance = this.parameters["OffsetDistance"].ToString();
            this.offset = float.Parse(offsetDistance, CultureInfo.InvariantCulture);

            string targetStr = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = InspectorStorage.GetInstance().GetLayer(targetStr);

            List<LayerMask> listOfLayersToCheck = new List<LayerMask>();

            // Reads TotalLayers to learn how many LayerToCheckN keys follow, starting at
            // LayerToCheck1.
            int totalLayerMaskList = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] listOfLayers = new string[totalLayerMaskList];

            for (int i = 0; i < totalLayerMaskList; i++)
            {
                listOfLayers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();

                LayerMask layerToCheckCollision = InspectorStorage.GetInstance().GetLayer(listOfLayers[i]);
                // Empty masks are left out of the combination.
                if (layerToCheckCollision != 0)
                {
                    listOfLayersToCheck.Add(layerToCheckCollision);
                }
            }

            // ORs the kept masks together. With none kept, the collision mask stays empty.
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

            // Resets the transition first, so a stale Action1 from a previous visit is cleared
            // before any Check runs.
            this.selectedTransition = SelectedTransition.Default;

            if (this.radius <= 0)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(GameEnums.AttributeType.AttackDistanceAttr);
                this.radius += this.offset;
            }

            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }


        public override void Check()
        {
            // Returns Default without any physics query when the entity's position falls outside
            // the active camera's viewport.
            if (!Helpers.IsWithinViewport(this.aiState.EntityBehaviour.GetEntity.GetActiveCamera, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position))
            {
                this.selectedTransition = SelectedTransition.Default;
                return;
            }

            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                Vector3 directionToPlayerNormalized = (this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin).normalized;
                // The distance comes from the entity's transform, while the direction is taken
                // from the raycast origin.
                float distanceToPlayer = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);

                // A clear cast toward the target selects Action1. This variant plays no warning
                // sound.
                if (!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(this.aiState.EntityBehaviour.GetEntity.gameObject, directionToPlayerNormalized, distanceToPlayer, 0.4f))
                {
                    this.selectedTransition = SelectedTransition.Action1;

                    return;
                }
            }

            this.selectedTransition = SelectedTransition.Default;
        }

    }
}
