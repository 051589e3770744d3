/*
 * Carries one int Value with a sender id. It is zeroed by the parameterless constructor and
 * replaced by SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateHealthHud : EG_Message
    {
        public int Value { get; private set; }

        public EG_MessageUpdateHealthHud() : base()
        {
            IsLocal = true;
            SenderId = 0;
            Value = 0;
        }
        
        public EG_MessageUpdateHealthHud(uint id) : base(id)
        {
        }
        
        /// <summary>
        /// value is signed and stored unchecked, so negatives pass through.
        /// </summary>
        public void SetData(uint senderId, int value)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
        }
    }
}
