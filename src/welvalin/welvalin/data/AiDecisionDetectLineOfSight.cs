/*
 * Decision that selects Action1 when the entity has a target and two sphere casts pass. A cast of
 * radius 0.3 toward the target, within the entity's range, must hit nothing on the collision
 * layers. A cast of radius 0.65 over the distance to the target must hit the target layer.
 * Otherwise it selects Default. Both masks are built in the constructor and set on the raycast
 * component at each entry.
 */
namespace welvalin.welvalin.data
{
    using UnityEngine;
    using global::welvalin.welvalin.util;
    using System.Collections.Generic;

    [System.Serializable]
    public class AiDecisionDetectLineOfSight : AiBaseDecision
    {
        private float maxDistance;
        private readonly LayerMask layermaskForCollisions;
        private readonly LayerMask layermaskForTarget;

        public AiDecisionDetectLineOfSight()
        { }
        public AiDecisionDetectLineOfSight(List<string> parameters)
            : base(parameters)
        {
            List<LayerMask> listLayers = new List<LayerMask>();
            int totalLayers = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] layers = new string[totalLayers];
            for (int i = 0; i < totalLayers; i++)
            {
                layers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();
                LayerMask layer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layers[i]);
                if(layer != 0)
                {
                    listLayers.Add(layer);
                }
            }
            for (int i = 0; i < listLayers.Count; i++)
            {
                if (i == 0)
                {
                    layermaskForCollisions = listLayers[i];
                }
                else
                {
                    layermaskForCollisions |= listLayers[i];
                }
            }

            string targetLayer = this.parameters["TargetLayer"].ToString();
            layermaskForTarget = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(targetLayer);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            // The range attribute is read once and cached. While it reads as 0, it is fetched
            // again on each entry.
            if (maxDistance == 0)
            {
                maxDistance = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController.GetAttributeValue( GameEnums.AttributeType.RangeAttr);
            }

            // Masks are set on each entry because the raycast component is shared with other
            // decisions that set their own.
            aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(layermaskForTarget);
            aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(layermaskForCollisions);
        }
        public override void Check()
        {
            if(aiState.EntityBehaviour.GetTarget == null)
            {
                selectedTransition = AiBaseDecision.SelectedTransition.Default;
                return;
            }
            // The origin is refreshed first, so the direction starts from the current origin.
            aiState.EntityBehaviour.GetRaycastComponent.SetRayOrigin();
            Vector3 direction = aiState.EntityBehaviour.GetTarget.transform.position - aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin;

            if (!aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(aiState.EntityBehaviour.GetEntity.gameObject, direction.normalized, maxDistance, 0.3f))
            {
                // The second cast's length is the distance between the entity and target
                // positions, not from the raycast origin.
                float distance = Vector3.Distance(aiState.EntityBehaviour.GetTarget.position, aiState.EntityBehaviour.GetEntity.IGetTransform.position);
                if (aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToTarget(direction.normalized, distance, 0.65f))
                {
                    selectedTransition = AiBaseDecision.SelectedTransition.Action1;
                    
                    return;
                }
            }
            selectedTransition = AiBaseDecision.SelectedTransition.Default;
        }
    }
}
