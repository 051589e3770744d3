/*
 * Decision that selects Action1 once the entity is within radius of its current waypoint and a
 * sphere cast of radius 0.25, from the raycast origin to a point 1 unit above the waypoint, hits
 * nothing on the configured layers. In every other case it selects Default. Layers come from the
 * keys LayerToCheck1 to LayerToCheckN.
 */
namespace welvalin.welvalin.data
{
    using UnityEngine;
    using global::welvalin.welvalin.util;
    using System.Collections.Generic;
    using System.Globalization;

    [System.Serializable]
    public class AiDecisionCheckCurrentPosition : AiBaseDecision
    {
        private readonly float radius;
        /// <summary>
        /// Length of the cast, set on each check to the distance from the raycast origin to the aim point.
        /// </summary>
        private float maxDistance;
        private readonly LayerMask layermaskForCollisions;

        public AiDecisionCheckCurrentPosition()
        { }
        public AiDecisionCheckCurrentPosition(List<string> parameters)
            :base(parameters)
        {
            radius = float.Parse(this.parameters["RadiusToCheck"].ToString(), CultureInfo.InvariantCulture);

            List<LayerMask> listLayers = new List<LayerMask>();
            int totalLayers = int.Parse(this.parameters["TotalLayers"].ToString());
            string[] layers = new string[totalLayers];
            // Layer names are numbered from 1. A name whose mask is 0 is dropped, and if all are
            // dropped the collision mask stays 0.
            for (int i = 0; i < totalLayers; i++)
            {
                layers[i] = this.parameters["LayerToCheck" + (i + 1)].ToString();
                LayerMask layer = EG_Singleton<InspectorStorage>.GetInstance().GetLayer(layers[i]);
                if (layer != 0)
                {
                    listLayers.Add(layer);
                }
            }
            // Masks are combined with OR, so 256 and 512 give 768.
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
        }
        public override void Check()
        {
            if (Helpers.IsVectorApproximately(aiState.EntityBehaviour.GetCurrentWaypointPosition, aiState.EntityBehaviour.GetEntity.IGetTransform.position, radius))
            {
                // The collision mask is set on the shared raycast component before every cast,
                // because other decisions set their own layers on it.
                aiState.EntityBehaviour.GetRaycastComponent.SetCollisionLayers(layermaskForCollisions);
                Vector3 toWaypoint = new Vector3(aiState.EntityBehaviour.GetCurrentWaypointPosition.x, aiState.EntityBehaviour.GetCurrentWaypointPosition.y + 1, aiState.EntityBehaviour.GetCurrentWaypointPosition.z) - aiState.EntityBehaviour.GetRaycastComponent.GetRaycastOrigin;
                maxDistance = toWaypoint.magnitude;
                Vector3 direction = toWaypoint.normalized;

                // A hit means something blocks the way to the waypoint, so the decision stays on
                // Default.
                if (!aiState.EntityBehaviour.GetRaycastComponent.CalculateSphereCastToCollisions(aiState.EntityBehaviour.GetEntity.gameObject, direction, maxDistance, 0.25f))
                {
                    selectedTransition = AiBaseDecision.SelectedTransition.Action1;
                }
                else
                {
                    selectedTransition = AiBaseDecision.SelectedTransition.Default;
                }
            }
            else
            {
                selectedTransition = AiBaseDecision.SelectedTransition.Default;
            }
        }
    }
}
