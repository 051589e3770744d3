/*
 * Carries one int Value with a sender id. Value starts at 0 from either constructor and is
 * replaced by SetData.
 */
using UnityEngine;

namespace welvalin.welvalin.data
{
    [System.Serializable]
    public class EG_MessageUpdateObjectiveUI : EG_Message
    {
        public int Value { get; private set; }

        public EG_MessageUpdateObjectiveUI() : base()
        {
            IsLocal = true;
            SenderId = 0;
        }
        
        public EG_MessageUpdateObjectiveUI(uint id) : base(id)
        {
            Value = 0;
        }
        
        /// <summary>
        /// Stores the signed value unchecked, sets the sender, and marks the message local.
        /// </summary>
        public void SetData(uint senderId, int value)
        {
            IsLocal = true;
            SenderId = senderId;
            Value = value;
        }
    }
}
