/*
 * Carries two unsigned numbers, Value and Amount, with a sender id. The parameterless constructor
 * zeroes both, and SetData replaces both together.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageCompletedMission : EG_Message
    {
        public uint Value { get; private set; }
        public uint Amount { get; private set; }

        public EG_MessageCompletedMission() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
            Amount = 0;
        }
        /// <summary>
        /// Value and Amount stay at the uint default of 0, and IsLocal is not set here.
        /// </summary>
        public EG_MessageCompletedMission(uint id) : base(id)
        {
        }
        
        public void SetData(uint senderId, uint value, uint amount)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            Amount = amount;
        }
    }
}
