/*
 * Decides a boss's next AI transition from whether it is on camera, whether a target is within
 * attack range, and whether the path to that target is blocked. The constructor reads the target
 * layer, a counted list of collision layers merged into one mask, and an offset added to the
 * attack distance. OnEnterState computes the detection radius while it is still zero and pushes
 * both masks into the entity's raycast component, which Check then queries. Check chooses Action3
 * when the boss is off screen or the line to the target is blocked, Action1 when the target is in
 * range and clear, and Action2 when it is out of range.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using welvalin.welvalin.util;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionDetectTargetBossFightWithCollisions : AiBaseDecision
    {
        /// <summary>
        /// Detection radius. Zero means it has not been computed yet, so OnEnterState fills it on
        /// first entry.
        /// </summary>
        private float radius = 0F;

        private readonly LayerMask targetLayerMask;
        private readonly LayerMask layermaskForCollisions;
        private readonly float extraOffset;

        public AiDecisionDetectTargetBossFightWithCollisions() : base()
        {

        }

        public AiDecisionDetectTargetBossFightWithCollisions(List<string> parameters) : base(parameters)
        {
            string layer = this.parameters["TargetLayer"].ToString();
            this.targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layer);

            List<LayerMask> layermaskList = new List<LayerMask>();

            // TotalLayers gives a count N, and the keys LayerToCheck1 through LayerToCheckN are
            // read, numbered from 1.
            int totalLayers = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] allParameters = new string[totalLayers];
            for (int i = 0; i < totalLayers; i++)
            {
                allParameters[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();
                LayerMask layermask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(allParameters[i]);

                // Names that resolve to an empty mask are dropped, so they add nothing to the
                // collision mask.
                if (layermask != 0)
                {
                    layermaskList.Add(layermask);
                }
            }

            // ORs every kept mask into one value, so masks 0b0100 and 0b1000 give 0b1100. If no
            // mask was kept, the field stays at its default of 0.
            for (int i = 0; i < layermaskList.Count; i++)
            {
                if (i == 0)
                {
                    layermaskForCollisions = layermaskList[i];
                }
                else
                {
                    layermaskForCollisions |= layermaskList[i];
                }
            }

            // Parsed with the invariant culture so that "0.5" reads the same under any system
            // locale.
            this.extraOffset = float.Parse(this.parameters["OffsetDistance"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();
            // For example, an AttackDistance of 4 and an OffsetDistance of 0.5 give a radius of
            // 4.5.
            if (this.radius == 0F)
            {
                this.radius = this.aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue(
                        GameEnums.AttributeType.AttackDistanceAttr);
                this.radius += extraOffset;
            }

            // Set on every entry, not only the first, so the raycast component checks this
            // decision's layers while this state runs.
            this.aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(this.targetLayerMask);
            this.aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(this.layermaskForCollisions);
        }

        public override void Check()
        {
            // The off-screen test comes first and returns early, so no physics query runs while
            // the boss is outside the camera view.
            if (!Helpers.IsWithinViewport(this.aiState.EntityBehaviour.GetEntity.GetActiveCamera, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position))
            {
                this.selectedTransition = SelectedTransition.Action3;
                return;
            }

            if (this.aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(this.radius))
            {
                // The direction starts at the raycast origin, but the cast length is measured from
                // the entity's transform position.
                Vector3 directionl = this.aiState.EntityBehaviour.GetTarget.transform.position - this.aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin;
                float targetDistance = Vector3.Distance(this.aiState.EntityBehaviour.GetTarget.position, this.aiState.EntityBehaviour.GetEntity.IGetTransform.position);
                // Sphere cast of radius 0.45 against the collision layers. A hit means something
                // lies between the boss and the target.
                if(!this.aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(this.aiState.EntityBehaviour.GetEntity.gameObject, directionl.normalized, targetDistance, 0.45F))
                {
                    this.selectedTransition = SelectedTransition.Action1;
                }
                else
                {
                    this.selectedTransition = SelectedTransition.Action3;
                }
            }
            else
            {
                this.selectedTransition = SelectedTransition.Action2;
            }
        }

    }
}
