/*
 * Selects Action1 when a target on the configured layer lies within a radius of the entity and a
 * sphere cast toward it hits none of the configured collision layers. The constructor builds the
 * target mask and one combined collision mask from the parameters. OnEnterState computes the
 * radius and hands both masks to the entity's raycast component. Check then queries that component
 * on every call.
 */
using System.Collections.Generic;
using System.Globalization;
using welvalin.welvalin.util;
using UnityEngine;

/// <summary>
/// SI el objetivo está a una distancia menor a la de tu distancia de ataque + extraRadius y NO hay colisiones entre ambos. hace la transición del estado
/// </summary>

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class AiDecisionDetectVeryCloseTarget : AiBaseDecision
    {
        /// <summary>
        /// Parsed from RadiusToCheck with the invariant culture, so a decimal point is expected, as
        /// in "0.5".
        /// </summary>
        private readonly float extraRadius;
        /// <summary>
        /// Kept across entries. It is computed as VeryCloseDistanceAttr plus extraRadius and
        /// recomputed only while it is zero or negative.
        /// </summary>
        private float radius;
        private readonly LayerMask targetLayerMask;
        /// <summary>
        /// Bitwise OR of every LayerToCheck mask that resolves to a nonzero value.
        /// </summary>
        private readonly LayerMask layermaskForCollisions;

        public AiDecisionDetectVeryCloseTarget()
        {
        }

        public AiDecisionDetectVeryCloseTarget(List<string> parameters) : base(parameters)
        {
            string layerName = this.parameters["TargetLayer"].ToString();
            targetLayerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layerName);
            
            List<LayerMask> temporalLayerMasks = new List<LayerMask>();
            
            // TotalLayers says how many LayerToCheckN keys to read, numbered from 1. A count that
            // is not an integer makes int.Parse throw.
            int totalLayers = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] layersToCheck = new string[totalLayers];
            
            for (int i = 0; i < totalLayers; i++)
            {
                layersToCheck[i] = this.parameters["LayerToCheck"+(i+1)].ToString();
                LayerMask layerMask = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layersToCheck[i]);

                // Layer names that resolve to 0 are skipped, so they add nothing to the combined
                // mask.
                if (layerMask != 0)
                {
                    temporalLayerMasks.Add(layerMask);
                }
            }
            
            // The first kept mask seeds the result and the rest are OR-ed in; for example, 1<<8
            // and 1<<9 give 0x300. If no mask was kept, the field stays at its default of 0.
            for (int i = 0; i < temporalLayerMasks.Count; i++)
            {
                if (i == 0)
                {
                    layermaskForCollisions = temporalLayerMasks[i];
                }
                else
                {
                    layermaskForCollisions = layermaskForCollisions | temporalLayerMasks[i];

                }
            }
            
            extraRadius = float.Parse(this.parameters["RadiusToCheck"].ToString(), CultureInfo.InvariantCulture);
        }

        public override void OnEnterState()
        {
            base.OnEnterState();

            if (radius <= 0)
            {
                // Example: VeryCloseDistanceAttr 2 and extraRadius 0.5 give a radius of 2.5.
                radius = aiState.EntityBehaviour.GetEntity.GetData.GetAttributesController
                    .GetAttributeValue(GameEnums.AttributeType.VeryCloseDistanceAttr);
                radius += extraRadius;
            }
            
            // Check depends on these masks being set on the raycast component before it runs.
            aiState.EntityBehaviour.GetRaycastComponent.SetTargetLayers(targetLayerMask);
            aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(layermaskForCollisions);
        }

        public override void Check()
        {
            if (aiState.EntityBehaviour.GetRaycastComponent.CalculateOverlapSphereToTarget(radius)) // detecta objetivo
            {
                /* siempre puede que el CalculateOverlapSphereToTarget de positivo, pero no sea capaz de encontrar un punto entre medio del personaje y su objetivo, entonces hago un spherecast que verifica que no haya colisiones en ese trayecto */
                Vector3 dir = aiState.EntityBehaviour.GetTarget.transform.position - aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin;
                // The cast direction starts at the raycast origin, but its length is the distance
                // between the target and the entity's transform.
                float distance = Vector3.Distance(aiState.EntityBehaviour.GetTarget.position,aiState.EntityBehaviour.GetEntity.IGetTransform.position);
                
                // A sphere cast of radius 0.15 along that line. Any hit on a collision layer
                // counts as a blocked path and keeps Default.
                if (!aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(dir.normalized,distance,0.15f))
                {
                    selectedTransition = SelectedTransition.Action1;
                    return;
                }
            }

            selectedTransition = SelectedTransition.Default;
        }
    }
}
