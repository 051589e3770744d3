/*
 * Carries a ReceiverId and an IsActive flag from a sender, keeping the sender and receiver ids as
 * separate values.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageStunned : EG_Message
    {
        public uint ReceiverId { get; private set; }
        public bool IsActive { get; private set; }

        public EG_MessageStunned() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        public EG_MessageStunned(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// Overwrites the receiver, the flag and the sender together, and marks the message local.
        /// </summary>
        public void SetData(uint senderId, uint receiverId, bool isactive)
        {
            IsLocal = true;
            SenderId = senderId;
            ReceiverId = receiverId;
            IsActive = isactive;
        }
    }
}
