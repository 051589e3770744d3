/*
 * Reports a numeric Value aimed at a TargetId, with a float Time, from a sender. Only Value is
 * reset explicitly in the parameterless constructor; TargetId and Time start at their type
 * defaults of 0.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageObjectUsed : EG_Message
    {
        public uint Value { get; private set; }
        public uint TargetId { get; private set; }
        public float Time { get; private set; }

        public EG_MessageObjectUsed() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
        }
        
        public EG_MessageObjectUsed(uint id) : base(id)
        {

        }
        
        
        /// <summary>
        /// Sets all three payload properties plus the sender, so a refilled instance keeps nothing
        /// from its earlier contents.
        /// </summary>
        public void SetData(uint senderId, uint value, uint target, float time)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            TargetId = target;
            Time = time;
        }
    }
}
