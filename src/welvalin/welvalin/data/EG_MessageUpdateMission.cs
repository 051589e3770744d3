/*
 * Carries two unsigned numbers, Value and Amount, for a sender. They are zeroed by the
 * parameterless constructor and replaced together by SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateMission : EG_Message
    {
        public uint Value { get; private set; }
        public uint Amount { get; private set; }

        public EG_MessageUpdateMission() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
            Amount = 0;
        }
        
        public EG_MessageUpdateMission(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// No relation between value and amount is enforced; each is stored as given.
        /// </summary>
        public void SetData(uint senderId, uint value, uint amount)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
            Amount = amount;
        }
    }
}
