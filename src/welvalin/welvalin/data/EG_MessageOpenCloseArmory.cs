/*
 * Has no payload: only the sender id and local flag carry information, so the message type itself
 * is the signal.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageOpenCloseArmory : EG_Message
    {
        public EG_MessageOpenCloseArmory() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        public EG_MessageOpenCloseArmory(uint id) : base(id)
        {

        }

        /// <summary>
        /// Sets the sender and marks the message local.
        /// </summary>
        public void SetData(uint senderId)
        {
            IsLocal = true;
            SenderId = senderId;
        }
    }
}
