/*
 * Names an entity by EntityId together with a sender id. Both constructors start EntityId at 0,
 * and SetData replaces it.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageShootSecondaryDone : EG_Message
    {
        public uint EntityId { get; private set; }

        public EG_MessageShootSecondaryDone(): base()
        {
            IsLocal = true;
            SenderId = 0;
            EntityId = 0;
        }
        
        public EG_MessageShootSecondaryDone(uint id): base(id)
        {
            EntityId = 0;
        }

        /// <summary>
        /// Overwrites the sender and EntityId independently and sets IsLocal.
        /// </summary>
        public void SetData(uint senderId, uint entityId)
        {
            IsLocal = true;
            SenderId = senderId;
            EntityId = entityId;
        }
    }
}
