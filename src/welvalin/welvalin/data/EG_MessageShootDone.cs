/*
 * Identifies an entity by EntityId alongside a sender id. Both constructors set EntityId to 0
 * until SetData provides it.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageShootDone : EG_Message
    {
        public uint EntityId { get; private set; }

        public EG_MessageShootDone(): base()
        {
            IsLocal = true;
            SenderId = 0;
            EntityId = 0;
        }
        
        public EG_MessageShootDone(uint id): base(id)
        {
            EntityId = 0;
        }

        /// <summary>
        /// Stores EntityId and the sender separately, and marks the message local.
        /// </summary>
        public void SetData(uint senderId, uint entityId)
        {
            IsLocal = true;
            SenderId = senderId;
            EntityId = entityId;
        }
    }
}
