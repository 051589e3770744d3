/*
 * Carries a Value and a TargetId from a sender. The parameterless constructor zeroes Value, and
 * TargetId starts at 0 by default.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessagePickedUpKey : EG_Message
    {
        public uint Value { get; private set; }
        public uint TargetId { get; private set; }

        public EG_MessagePickedUpKey() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
        }
        
        public EG_MessagePickedUpKey(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// Overwrites both payload values and the sender id, and marks the message local.
        /// </summary>
        public void SetData(uint senderId, uint value, uint target)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            TargetId = target;
        }
    }
}
