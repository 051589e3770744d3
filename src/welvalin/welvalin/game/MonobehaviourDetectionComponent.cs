/*
 * Spawns the detection prefab named in the entity data from the Resources path "Components/" as a
 * child of the entity. It resets the prefab's local scale and position so it sits on the entity,
 * initializes it with the same data, and routes its trigger enter, stay and exit events to this
 * component. IDestroy clears those three callbacks so the prefab stops calling into this
 * component.
 */
using System.Collections.Generic;
using welvalin.welvalin.data;
using UnityEngine;

namespace welvalin.welvalin.game
{
    public class MonobehaviourDetectionComponent : BaseComponent
    {
        private DetectionComponentGO detection;
        public MonobehaviourDetectionComponent() { }
        public override void InitComponent(Transform transform, EntityData data, List<BaseComponent> components, params object[] args)
        {
            this.entityId = data.GetUniqueId;
            GameObject temp = (GameObject)GameObject.Instantiate(Resources.Load("Components/" + data.GetDetectionName), transform, false);
            temp.transform.localScale = Vector3.one;
            temp.transform.localPosition = Vector3.zero;
            this.detection = temp.GetComponent<DetectionComponentGO>();
            this.detection.InitComponent(null, data);
            this.detection.OnEvntTriggerEnter = this.TriggerEnter;
            this.detection.OnEvntTriggerStay = this.TriggerStay;
            this.detection.OnEvntTriggerExit = this.TriggerExit;
        }
        public override void IDestroy()
        {
            // The null check covers a destroy that comes before InitComponent has assigned the
            // detection.
            if (this.detection != null)
            {
                this.detection.OnEvntTriggerEnter = null;
                this.detection.OnEvntTriggerStay = null;
                this.detection.OnEvntTriggerExit = null;
            }
        }
        private void TriggerEnter(Transform tr)
        {
        }
        private void TriggerStay(Transform tr)
        {
        }
        private void TriggerExit(Transform tr)
        {
        }
    }
}
